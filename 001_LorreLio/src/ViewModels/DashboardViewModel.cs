/*
 * Runs the property list screen. It fills Items and UnfilteredItems from App.PropertySummaries,
 * marks rows that have local appointments, and opens the add, clone, edit and details pages. Each
 * page is opened by pushing it and then sending the chosen property over MessagingCenter.
 * Pull-to-refresh first pushes local changes with Sync.SyncToAPI, then pulls summaries, user data
 * and appointments, and then calls GetData to rebuild the list and, when asked, fetch full
 * properties. Most other updates arrive as MessagingCenter messages registered in the constructor;
 * their handlers patch App.PropertySummaries and the two lists or call GetData again. Full
 * property records are read from App.YourProperties, and when one is missing the handlers fetch it
 * by UUID and wait for it before navigating.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using LorreLio.Service;
using LorreLio.ViewModels.Help;
using LorreLio.ViewModels.Property;
using Newtonsoft.Json;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace LorreLio.ViewModels
{
	/// <summary>
	/// Items is the list the page shows, possibly filtered, and UnfilteredItems is the full list
	/// that searches run over. After each reload both lists hold the same PropertySummaryViewModel
	/// objects, which are also the objects in App.PropertySummaries. A flag set through one list
	/// can therefore be seen through the others.
	/// </summary>
	public class DashboardViewModel : BaseViewModel, IViewModel
	{
	    private IRestService Rest { get; set; }
	    private ISyncService Sync { get; set; }
        private IPropertyAutoSyncRepository PropertyAutoSyncRepository { get; set; }
        private IRestrictedAccessFlagsRepository RestrictedAccessFlagsRepository { get; set; }
        public IUserService UsrSvc { get; set; }
	    public IAppointmentService AppointmentService { get; private set; }

        /// <summary>
        /// Replaced with a fresh list built from Items on every GetDataLocal or GetData rebuild.
        /// </summary>
        public List<PropertySummaryViewModel> UnfilteredItems { get; set; }
	    /// <summary>
	    /// Set only by GetDataLocal. Once it is set, GetData reuses this list instead of reading
	    /// the appointments again.
	    /// </summary>
	    public List<AppointmentSummaryViewModel> Appointments{ get; private set; }
		public ObservableList<PropertySummaryViewModel> Items { get; set; }
        /// <summary>
        /// Copied from App.PropertySummariesAreFromLocalDb on each rebuild so the page can bind to
        /// it.
        /// </summary>
        public bool PropertySummariesAreFromLocalDb { get; set; }
        /// <summary>
        /// A new Command is built on every get. Any parameter that is not a
        /// PropertySummaryViewModel is ignored.
        /// </summary>
        public ICommand GoToPropertyDetailsCommand{
            get {
                return new Command(parameter =>
                {
                    var view = parameter as PropertySummaryViewModel;
                    if (view != null)
                    {
                        GoToItem(view);     
                    }
                });
            }
        }

        /// <summary>
        /// Set to true by the constructor and while GetData runs a full fetch, and set back to
        /// false when GetData ends. GoToItem keeps waiting while this is true, so taps made before
        /// the first GetData finishes are held back.
        /// </summary>
        public bool SyncingAllProperties { get; private set; }

        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand
        {
            get
            {

                // The refresh runs in stages. It shows the cached list, pushes local edits, and
                // only pulls from the server if the push went well or there is nothing local to
                // push. While it runs, the Title updates open the SyncProgress dialog.
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    SyncProgress.Title = "Connected to server   (Stage 1a of 10)";
                    OnPropertyChanged("IsRefreshing");

                    // The list is filled from the local summaries straight away, so the page shows
                    // rows while the network calls run.
                    GetDataLocal();

                    var results = await Sync.SyncToAPI();

                    SyncProgress.Title = "Connected to server   (Stage 1b of 10)";

                    // && binds tighter than ||, so this reads as (no Errors and Success) or no
                    // local properties. With zero local properties the pull runs even when the
                    // push reported an error.
                    if (string.IsNullOrEmpty(results.Errors) && results.Success|| results.NumberOfLocalProperties==0)
                    {
                        await Sync.GetSummariesFromAPI();

                        // The user, subscription limit, images and appointments are fetched only
                        // when online. The summaries above are requested either way.
                        if (NetworkHelpers.IsInternetConnection("You are currently offline."))
                        {
                            App.User = await UsrSvc.GetUserSummaryViewModel();
                            // MaxProperties is the limit that Add and CloneProperty check before
                            // opening the add page.
                            App.MaxProperties = (await UsrSvc.HasHitSubscriptionLimitViewModel()).MaxProperties;
                            if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                            {
                                await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                            }
                            if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                            {
                                await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);
                            }

                            SyncProgress.Title = "Connected to server   (Stage 1c of 10)";

                            await AppointmentService.GetRemoteAppointments();
                        }

                        SyncProgress.Title = "Connected to server   (Stage 1d of 10)";

                        // With summariesOnly false, GetData rebuilds the list and also calls
                        // Sync.GetFromAPI with localOnly false. SyncingAllProperties stays true
                        // until that call ends.
                        await GetData(false, false);
                    }
                    else
                    {
	                    // The generic text is used only when Errors is null.
	                    var title = results.Errors ?? "Error Reported. Try Again...";

	                    App.Dialogs.Toast(new ToastConfig(title)
	                    {
	                        MessageTextColor = Color.White,
	                        Duration = TimeSpan.FromSeconds(3),
	                        BackgroundColor = Color.Red
	                    });

	                    // Reading SyncProgress shows the dialog again if it is hidden, so Hide
	                    // here acts on a dialog that the getter has just made visible.
	                    SyncProgress.Hide();
                    }

                    IsRefreshing = false;
                    OnPropertyChanged("IsRefreshing");


                });
            }
        }
        /// <summary>
        /// Before showing the edit row, the stored auto-sync flag for this user and property is
        /// copied onto the row, so the toggle shows the saved choice rather than a stale one.
        /// </summary>
        public ICommand SwipeToEditCommand{
            get {
                return new Command(parameter=> {
                    var view = parameter as PropertySummaryViewModel;
                    if (view != null) {
                        
                        // Both PropUUID and App.User.UUID are nullable GUIDs. .Value throws
                        // InvalidOperationException if either is empty.
                        var localAutoSync = PropertyAutoSyncRepository.GetByPropertyId(view.PropUUID.Value, App.User.UUID.Value);
                        if (localAutoSync != null) {                            
                            view.AutoSync = localAutoSync.AutoSync;
                        }

                        SetEditVisible(view);
                    }
                   
                
                });
                
            }
        }

	    private string searchText;
	    /// <summary>
	    /// The setter filters the list itself; there is no separate filter call. Only strings of
	    /// two or more characters trigger it, so typing "a" leaves the list as it was. Matching is
	    /// a case-insensitive substring match on Address: "Ma" becomes "ma" and matches "12 Main
	    /// St".
	    /// </summary>
	    public string SearchText
	    {
	        get { return searchText; }
	        set
	        {
	            searchText = value;

	            if (UnfilteredItems != null && searchText != null && searchText.Length>1)
	            {

	                // This branch is reached only for whitespace of length two or more, such as
	                // two spaces. It restores the full list.
	                if (string.IsNullOrWhiteSpace(searchText))
	                {
	                    Items.Clear();
	                    Items.AddRange(UnfilteredItems.ToList());
	                    OnPropertyChanged("Items");
	                }
	                else
	                {
	                    var term = searchText.ToLower();
	                    Items.Clear();
	                    Items.AddRange(UnfilteredItems.Where(i=>i.Address.ToLower().Contains(term)).ToList());
	                    OnPropertyChanged("Items");
	                }
	            }
	        }
	    }
        /// <summary>
        /// Every row in both lists has its edit row hidden, and then the given row shows its own.
        /// Only that row is left open.
        /// </summary>
        private void SetEditVisible(PropertySummaryViewModel view) {

            foreach (var prop in Items) {
               prop.EditPropertyVisible = false;

            }
            foreach (var prop in UnfilteredItems)
            {
                prop.EditPropertyVisible = false;

            }
            view.EditPropertyVisible = true;
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Each get builds a new Command around the same handler.
        /// </summary>
        public ICommand AddCommand { get { return new Command<object>(Add); } }      
        public ICommand EditCommand { get { return new Command<object>(Edit); } }
      
        public ICommand EditPropertyCommand { get { return new Command<object>(EditProperty); } }
        public ICommand ClonePropertyCommand { get { return new Command<object>(CloneProperty); } }
        public ICommand SyncFlagPropertyCommand { get { return new Command<object>(SyncFlagProperty); } }

        
        /// <summary>
        /// The sub-header ADD button runs the same Add handler as AddCommand.
        /// </summary>
        public ICommand SubHeaderSaveCommand {
            get { return new Command<object>(Add); }
        }

        /// <summary>
        /// The limit check is skipped when App.PropertySummaries is null. Otherwise the count must
        /// stay below MaxProperties: with 5 summaries and a limit of 5, the toast shows and no page
        /// opens.
        /// </summary>
        private async void Add(object obj) {

            if (App.PropertySummaries != null) {
                if (App.PropertySummaries.Count() >= App.MaxProperties) {
                    App.Dialogs.Toast(new ToastConfig("Please upgrade your account to add more properties.")
                    {
                        MessageTextColor = Color.White,
                        Duration = TimeSpan.FromSeconds(5),
                        BackgroundColor = Color.FromArgb(255, 192, 0)
                    });

                    return;
                }
            }

            // The page is pushed first. The blank Property with an empty Address goes out on
            // Messages.AddProperty only after the push completes.
            await Navi.PushPage(PageFac.GetPage(Pages.AddProperty));

            MessagingCenter.Send(this, Messages.AddProperty, new LorreLio.Models.Property { Address = "" });
            
        }
        /// <summary>
        /// A clone needs the full record for its contacts, photo and rooms, so a missing record is
        /// fetched by UUID before anything opens.
        /// </summary>
        private async void CloneProperty(object obj)
        {
            var prop = obj as PropertySummaryViewModel;

            // A clone is a new property, so the account's property limit applies: Add shows the
            // upgrade toast and opens nothing.
            if (App.PropertySummaries != null && App.PropertySummaries.Count() >= App.MaxProperties) { Add(obj); return; }

            // The lookup matches the record's UUID against the row's PropUUID. It gives null when
            // App.YourProperties is null or has no match.
            var mprop = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();

            if (mprop == null)
            {
                App.Dialogs.ShowLoading("Syncing property - please wait...");

                await Sync.GetFromAPI(new List<Guid>{ prop.PropUUID.Value});

                mprop = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();
                App.Dialogs.HideLoading();
                // If the fetch still leaves no record, the handler returns without opening the
                // page or saying anything.
                if (mprop == null) return;

            }
            
            await Navi.PushPage(PageFac.GetPage(Pages.AddProperty));


            // Address, beds, bathrooms, type and furnishings come from the summary row. Contacts,
            // photo, image URL and rooms come from the full record. UUID is not set in this
            // initializer.
            MessagingCenter.Send(this, Messages.AddProperty, new LorreLio.Models.Property { Address = prop.Address, Beds = prop.Beds, Bathrooms = prop.Bathrooms, PropertyType = prop.PropertyType, Furnishings = prop.Furnishings, Contacts = mprop.Contacts, PhotoBinary = mprop.PhotoBinary, ImageUrl = mprop.ImageUrl, Rooms = mprop.Rooms });
        }
        /// <summary>
        /// Toggles auto-sync for one property. Switching on stores the choice and syncs the
        /// property both ways at once. Switching off clears the stored flags, pushes the local
        /// copy, and drops the property from App.YourProperties. Nothing changes when
        /// IsInternetConnection() returns false. Any exception is reported and shown as a toast.
        /// </summary>
        private async void SyncFlagProperty(object obj)
        {
            try
            {
                var prop = obj as PropertySummaryViewModel;
                
                if(IsInternetConnection()){
                    // IsSynced is set to follow the new AutoSync value, so the row's synced mark
                    // changes along with the toggle.
                    prop.AutoSync = !prop.AutoSync;
                    prop.IsSynced = prop.AutoSync;
                    
                    var item = PropertyAutoSyncRepository.GetByPropertyId(prop.PropUUID.Value, App.User.UUID.Value);

                    // A record with AutoSync true is written whenever no stored record exists for
                    // this user and property, or the toggle is now on.
                    if (item == null || prop.AutoSync == true)
                    {                        
                        PropertyAutoSyncRepository.InsertOrReplace(new PropertyAutoSync { PropertyUUID = prop.PropUUID.Value, UserId = App.User.UUID.Value, AutoSync = true });
                    }
                    else
                    {
                        // Switching off removes the property from App.PropertiesSyncingLocally. It
                        // then clears AutoSync and NeedsSync on every stored record for this
                        // property, whichever user it belongs to.
                        App.PropertiesSyncingLocally?.Remove(item.PropertyUUID);
                        item.AutoSync = false;
                        item.NeedsSync = false;

                        foreach (var a in PropertyAutoSyncRepository.List().Where(x => x.PropertyUUID == item.PropertyUUID)) {
                            a.AutoSync = false;
                            a.NeedsSync = false;
                            PropertyAutoSyncRepository.InsertOrReplace(a);
                        }
                    }
                    // The full record decides whether there is a local copy to push before
                    // pulling, or to clear.
                    var mprop = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();
                    
                    // If the toggle is on, will sync all records immediately
                    if (prop.AutoSync)
                    {
                        App.Dialogs.ShowLoading("Syncing property - please wait...");
                        if (mprop != null)
                        {
                            // Local changes are pushed before the pull, so the copy fetched next
                            // already includes them.
                            await Sync.SyncToAPI(prop.PropUUID);
                        }
                        await Sync.GetFromAPI(new List<Guid>{ prop.PropUUID.Value});

                        App.Dialogs.HideLoading();

                    }
                    else
                    {
                        // Switching off sends the locally held copy to the server, and clears it
                        // from the device only once the server has taken it.
                        if (mprop != null)
                        {
                            App.Dialogs.ShowLoading("Syncing property - please wait...");

                            var pushed = await Sync.SyncToAPI(prop.PropUUID);

                            App.Dialogs.HideLoading();
                            if (pushed.Success)
                            {
                            App.Dialogs.ShowLoading("Clearing local property data...");
                            await Sync.ClearLocalProperty(prop.PropUUID.Value);
                            App.Dialogs.HideLoading();
                            }
                        }

                        // The flags are cleared on the matching row in UnfilteredItems and in
                        // Items, whether or not the same object is in both lists.
                        var mAutoProp = UnfilteredItems.FirstOrDefault(i => i.PropUUID == prop.PropUUID);

                        if (mAutoProp != null)
                        {
                            mAutoProp.IsSynced = false;
                            mAutoProp.AutoSync = false;
                        }

                        var mAutoPropFiltered = Items.FirstOrDefault(i => i.PropUUID == prop.PropUUID);

                        if (mAutoPropFiltered != null)
                        {
                            mAutoPropFiltered.IsSynced = false;
                            mAutoPropFiltered.AutoSync = false;
                        }
                        // Removing the record means that the next GoToItem, EditProperty or
                        // CloneProperty on this property will fetch it again.
                        if (App.YourProperties!=null)
                            App.YourProperties = App.YourProperties.Where(p => p.UUID != prop.PropUUID.Value).ToList();
                    }

                    OnPropertyChanged("Items");
                }
            } catch (Exception ex) {
                // The exception goes to App Center Crashes before the toast.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                App.Dialogs.Toast("Sorry, couldn't sync this property. Try again");
            }


        }

	    /// <summary>
	    /// Opens the edit page with an up-to-date record. If the record is missing or is still
	    /// listed in App.PropertiesSyncingLocally, the handler pushes any local copy, asks for a
	    /// pull, and then polls once a second. On each pass it sets App.PriorityTosync to this
	    /// property. The loop ends once the record is present and no longer listed in
	    /// App.PropertiesSyncingLocally.
	    /// </summary>
	    private async void EditProperty(object obj)
	    {
	        var prop = obj as PropertySummaryViewModel;

	        var mProp = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();

	        if (mProp == null || App.PropertiesSyncingLocally?.Contains(prop.PropUUID.Value) == true)
	        {
	            App.Dialogs.ShowLoading("Syncing property - please wait...");

	            var busy = true;

	            if (mProp != null)
	            {
	                await Sync.SyncToAPI(prop.PropUUID);
	            }
	            
	            await Sync.GetFromAPI(new List<Guid> { prop.PropUUID.Value});

	            while (busy)
	            {
	                await Task.Delay(1000);

	                mProp = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();

	                if (mProp != null && App.PropertiesSyncingLocally?.Contains(prop.PropUUID.Value) != true)
	                    busy = false;
	                App.PriorityTosync = prop.PropUUID;
	            }
	            
	            App.Dialogs.HideLoading();
	        }

	        // The page is pushed first, and then the record is sent on Messages.EditProperty.
	        await Navi.PushPage(PageFac.GetPage(Pages.EditProperty));


	        MessagingCenter.Send(this, Messages.EditProperty, mProp);
        }
	    /// <summary>
	    /// Offers Edit or Clone from an action sheet. Cancel, or any other answer, matches neither
	    /// branch and does nothing.
	    /// </summary>
	    private async void Edit(object obj)
	    {
	        var prop = obj as PropertySummaryViewModel;

	        var mProp = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();

	        var action = await App.Dialogs.ActionSheetAsync("Select Option", "Cancel", null,
	            default(CancellationToken?), new[] {"Edit", "Clone"});

	        if (action == "Edit")
	        {
	            // Unlike EditProperty, no push or pull is requested here. The handler only polls
	            // once a second until the record appears and is no longer listed in
	            // App.PropertiesSyncingLocally.
	            if (mProp == null || App.PropertiesSyncingLocally?.Contains(prop.PropUUID.Value) == true)
	            {
	                App.Dialogs.ShowLoading("Syncing property - please wait...");

	                var busy = true;
	                
	                while (busy)
	                {
	                    await Task.Delay(1000);

	                    mProp = App.YourProperties?.Where(p => p.UUID == prop.PropUUID).FirstOrDefault();

	                    if (mProp != null && App.PropertiesSyncingLocally?.Contains(prop.PropUUID.Value) != true)
	                        busy = false;
	                    App.PriorityTosync = prop.PropUUID;
	                }

	                App.Dialogs.HideLoading();
	            }

	            // This branch opens the AddProperty page but sends the record on
	            // Messages.EditProperty.
	            await Navi.PushPage(PageFac.GetPage(Pages.AddProperty));

	            MessagingCenter.Send(this, Messages.EditProperty, mProp);

	        }
	        else if (action == "Clone")
	        {
	            // A property not held locally has no contacts or rooms here to clone.
	            if (mProp == null) return;

	            // Unlike CloneProperty, no limit check is made, and ImageUrl is not copied into
	            // the new Property.
	            await Navi.PushPage(PageFac.GetPage(Pages.AddProperty));


	            MessagingCenter.Send(this, Messages.AddProperty,
	                new LorreLio.Models.Property
	                {
	                    Address = prop.Address,
	                    Beds = prop.Beds,
	                    Bathrooms = prop.Bathrooms,
	                    PropertyType = prop.PropertyType,
	                    Furnishings = prop.Furnishings,
	                    Contacts = mProp.Contacts,
	                    PhotoBinary = mProp.PhotoBinary,
	                    Rooms = mProp.Rooms
	                });
	        }

	    }

        /// <summary>
        /// Opens the details page for a row once its full record is present and no sync is touching
        /// it. It also sets the restricted-access flag and stores the row's auto-sync choice for
        /// this user.
        /// </summary>
        private async void GoToItem(PropertySummaryViewModel view)
        {
            var mProp = App.YourProperties?.Where(p => p.UUID == view.PropUUID).FirstOrDefault();

            // A single-property fetch is made only when no full sync is running. During a full
            // sync, the handler waits in the loop below for that sync to bring the record.
            if (mProp == null && !this.SyncingAllProperties)
            {
                App.Dialogs.ShowLoading("Syncing property - please wait...");
                await Sync.GetFromAPI(new List<Guid> {view.PropUUID.Value});

                mProp = App.YourProperties?.Where(p => p.UUID == view.PropUUID).FirstOrDefault();

                App.Dialogs.HideLoading();

            }

            // With no record and no full sync left to supply one, there is nothing to open.
            if (mProp == null && !SyncingAllProperties)
                return;

            // Polls every 500 ms while the property is missing, a full sync is running, or the
            // property is in PropertiesSyncingLocally. It leaves once all three have cleared, or
            // when a full sync has ended without bringing the property.
            while (mProp == null || SyncingAllProperties ||
                   App.PropertiesSyncingLocally?.Contains(view.PropUUID.Value) == true)
            {
                mProp = App.YourProperties?.FirstOrDefault(p => p.UUID == view.PropUUID);
                if (mProp == null && !SyncingAllProperties)
                    return;
                await Task.Delay(500);
            }

            // App.ViewingRestrictedAccessProperty is true when any stored restricted-access flag
            // has this property's UUID.
            App.ViewingRestrictedAccessProperty =
                RestrictedAccessFlagsRepository.List().FirstOrDefault(f => f.PropUUID == view.PropUUID) != null;

            var item = PropertyAutoSyncRepository.GetByPropertyId(view.PropUUID.Value, App.User.UUID.Value);

            // A record with AutoSync true is written when none exists or the row's AutoSync is
            // true. Otherwise the existing record takes the row's false value.
            if (item == null || view.AutoSync == true)
            {
                PropertyAutoSyncRepository.InsertOrReplace(new PropertyAutoSync
                    {PropertyUUID = view.PropUUID.Value, UserId = App.User.UUID.Value, AutoSync = true});
            }
            else
            {
                item.AutoSync = view.AutoSync;
                PropertyAutoSyncRepository.InsertOrReplace(item);
            }


            // Any open edit row is closed before leaving the dashboard.
            ClearEdits();

            await Navi.PushPage(PageFac.GetPage(Pages.PropertyDetails));

            // The record is sent on Messages.DashBoardItemClicked after the details page has been
            // pushed.
            MessagingCenter.Send(this, Messages.DashBoardItemClicked, mProp);
        }

        /// <summary>
        /// Closes the edit row on every item in both lists and tells the view that Items changed.
        /// </summary>
        public void ClearEdits() {
            foreach (var prop in Items) {
               prop.EditPropertyVisible = false;

            }
            foreach (var prop in UnfilteredItems) {
                prop.EditPropertyVisible = false;

            }
            OnPropertyChanged("Items");
        }

	    /// <summary>
	    /// Stores the services and starts with empty lists. The header is set for the dashboard,
	    /// and SyncingAllProperties is set to true so that GoToItem waits until a GetData call has
	    /// finished.
	    /// </summary>
	    public DashboardViewModel(
          IAppNavigation _app,
          IPageFactory _page,
          IRestService _rest,
          ISyncService _sync,
          IPropertyAutoSyncRepository _propertyAutoSyncRepository,
          IRestrictedAccessFlagsRepository _restrictedAccessFlagsRepository,
          IUserService _user,
	        IAppointmentService _appointmentService)
      {
            Navi = _app;
            PageFac = _page;
			Rest = _rest;
			Sync = _sync;
			PropertyAutoSyncRepository = _propertyAutoSyncRepository;
			RestrictedAccessFlagsRepository = _restrictedAccessFlagsRepository;
			UsrSvc = _user;
	        AppointmentService = _appointmentService;
			Items = new ObservableList<PropertySummaryViewModel>();
			// This copies the still-empty Items. The first rebuild replaces it.
			UnfilteredItems = new List<PropertySummaryViewModel>(Items);

			BackButtonVisible = false;
            MenuButtonVisible = true;
            SaveButtonVisible = false;
            PageTitle = "My Properties";
            SubHeaderTitle = "  ";
            SubHeaderSaveText = "ADD";
            OnPropertyChanged("PageTitle");
            SyncingAllProperties = true;
            // The subscriptions are tied to this instance. Each one fires only for its own sender
            // type and argument type.
            RegisterMessaging();
        }


        public void RegisterMessaging()
	    {                                           

            // Progress reports from SyncService and MenuPageViewModel update the dialog on the
            // main thread. Touching SyncProgress also shows the dialog if it is hidden.
            MessagingCenter.Subscribe<SyncService, DialogProgress>(this, Messages.SyncProgress, (sends, arg) => {

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SyncProgress.Title = arg.Title;
                    SyncProgress.PercentComplete = arg.Percent;
                });

                
            });


            MessagingCenter.Subscribe<MenuPageViewModel, DialogProgress>(this, Messages.SyncProgress, (sends, arg) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SyncProgress.Title = arg.Title;
                    SyncProgress.PercentComplete = arg.Percent;
                });


            });

            // When the dashboard reappears, raising the Items change makes the view re-read the
            // row flags changed while it was away.
            MessagingCenter.Subscribe<DashboardViewModel, bool>(this, Messages.DashboardAppeared, (sender, arg) =>
            {

                if (Items != null) {
                    OnPropertyChanged("Items");
                }

            });

            // Marks the row in UnfilteredItems as synced and auto-synced. NextAppointmentDay is
            // set from the first local appointment in the list that has the same UUID. The row in
            // Items gets only the flags.
            MessagingCenter.Subscribe<SyncService, Guid>(this, Messages.PropertySynced, (sender, uuid) =>
            {

                var match = UnfilteredItems.FirstOrDefault(i => i.PropUUID == uuid);
                
                if (match!=null) {
                    match.IsSynced = true;
                    match.AutoSync = true;

                    var booking = AppointmentService.GetLocalAppointmentsWithPropertyData().FirstOrDefault(x => x.PropUUID == uuid);
                    
                    if(booking!=null){
                        match.NextAppointmentDay = booking.From.Day;                                
                    }
                }

                var filtered = Items.FirstOrDefault(i => i.PropUUID == uuid);

                if (filtered != null) {
                    filtered.IsSynced = true;
                    filtered.AutoSync = true;
                }               
            });

	        // After a full login, GetData runs a full fetch, and the message's bool is passed on
	        // as localOnly.
	        MessagingCenter.Subscribe<LoginService, bool>(this, Messages.LoginCompleted, async (sender, arg) =>
	        {
		        await GetData(false, arg);

            });


	        // Fast login shows only the cached summaries and appointments. It makes no network
	        // calls, but setting Title opens the progress dialog.
	        MessagingCenter.Subscribe<LoginService, bool>(this, Messages.LoginCompletedFastLoad, (sender, arg) =>
	        {
		        GetDataLocal();
                SyncProgress.Title = "Connected to server   (Stage 1 of 10)";
                
	        });
                        
            // The message name RoomAdded is used with two argument types. A bool argument only
            // triggers a summaries-only reload from memory.
            MessagingCenter.Subscribe<AddPropertyViewModel, bool>(this, Messages.RoomAdded,async (sender, arg) =>
            {
                await GetData(true, true);

            });


            // A Guid argument stores auto-sync as true for this user, then reloads. The flags are
            // set after GetData because the reload swaps in the objects from
            // App.PropertySummaries.
            MessagingCenter.Subscribe<AddPropertyViewModel,Guid >(this, Messages.RoomAdded, async (sender, arg) =>
            {
                var item = PropertyAutoSyncRepository.GetByPropertyId(arg,App.User.UUID.Value);

                if (item == null)
                {

                    PropertyAutoSyncRepository.InsertOrReplace(new PropertyAutoSync { PropertyUUID = arg, UserId = App.User.UUID.Value, AutoSync = true });
                }
                else
                {
                    item.AutoSync = true;
                    PropertyAutoSyncRepository.InsertOrReplace(item);

                }
                await GetData(true, true);
                var mAutoProp = UnfilteredItems.FirstOrDefault(i => i.PropUUID == arg);
                if (mAutoProp != null)
                {
                    mAutoProp.IsSynced = true;
                    mAutoProp.AutoSync = true;
                }
                var mAutoPropFiltered = Items.FirstOrDefault(i => i.PropUUID == arg);
                if (mAutoPropFiltered != null)
                {
                    mAutoPropFiltered.IsSynced = true;
                    mAutoPropFiltered.AutoSync = true;
                }

            });

	        // A bool of true gives a summaries-only rebuild. False also runs a full fetch with
	        // localOnly false.
	        MessagingCenter.Subscribe<MenuPageViewModel, bool>(this, Messages.PropertySynced, async (sender, arg) =>
	        {
                await GetData(arg, arg);
            });
                       
            // An archived property is removed from Items, App.PropertySummaries and
            // UnfilteredItems, so neither reloads nor searches bring it back.
            MessagingCenter.Subscribe<AddPropertyViewModel, LorreLio.Models.Property>(this, Messages.PropertyArchived,(sender, arg) =>
            {

                var match = Items.FirstOrDefault(x => x.PropUUID == arg.UUID);
               
                
                Items.Remove(match);

                App.PropertySummaries.RemoveAll(x => x.PropUUID == arg.UUID);
                
               var match2= UnfilteredItems.FirstOrDefault(x => x.PropUUID == arg.UUID);

                UnfilteredItems.Remove(match2);
                    OnPropertyChanged("Items");
            });


            // The matching summary is patched in place and then the list is rebuilt, which raises
            // the Items change.
            MessagingCenter.Subscribe<AddPropertyViewModel, LorreLio.Models.Property>(this, Messages.PropertyUpdated, async (sender, arg) =>
            {
                var match = App.PropertySummaries.FirstOrDefault(x => x.PropUUID == arg.UUID);
                match.Furnishings = arg.Furnishings;
                match.Address = arg.Address;
                match.PropertyType = arg.PropertyType;
                match.PhotoBinary = arg.PhotoBinary;
                match.ImageUrl = arg.ImageUrl;
                match.Beds = arg.Beds;
                match.Bathrooms = arg.Bathrooms;

                await GetData(true, true);
            });

            // This handler patches the same summary fields but makes no reload and raises no
            // change notification.
            MessagingCenter.Subscribe<RoomsViewModel, LorreLio.Models.Property>(this, Messages.PropertyUpdated, (sender, arg) =>
            {
                var match = App.PropertySummaries.FirstOrDefault(x => x.PropUUID == arg.UUID);
                match.Furnishings = arg.Furnishings;
                match.Address = arg.Address;
                match.PropertyType = arg.PropertyType;
                match.PhotoBinary = arg.PhotoBinary;
                match.ImageUrl = arg.ImageUrl;
                match.Beds = arg.Beds;
                match.Bathrooms = arg.Bathrooms;

            });
            // Unlike the SearchText setter, this search has no minimum length. Any blank term
            // restores the full list, and the Items change is always raised.
            MessagingCenter.Subscribe<DashboardSubHeaderView, string >(this, Messages.DoSearch, (sender, arg) =>
            {

                if (UnfilteredItems != null)
                {
                    if(string.IsNullOrWhiteSpace(arg))
                    {
                        Items.Clear();
                        Items.AddRange(UnfilteredItems.ToList());
                    }
                    else
                    {
                        var term = arg.ToLower();
                        Items.Clear();
                        Items.AddRange(UnfilteredItems.Where(i=>i.Address.ToLower().Contains(term)).ToList());
                    }
                    OnPropertyChanged("Items");
                }
            });
        }

        /// <summary>
        /// Created on first use and kept for the life of the view model.
        /// </summary>
        private Acr.UserDialogs.IProgressDialog syncProgress;

        /// <summary>
        /// Every get shows the dialog if it is not showing, so even a call that only sets Title or
        /// runs Hide makes it visible first. The Abort button's callback shows an alert.
        /// </summary>
        public Acr.UserDialogs.IProgressDialog SyncProgress
        {
            get
            {
                if (syncProgress == null)
                {
                    syncProgress = UserDialogs.Instance.Progress("Performing initial sync with the server", () =>
                    {
                        UserDialogs.Instance.Alert("Sync was cancelled");
                    }, "Abort", true, MaskType.None);

                }
                if (!syncProgress.IsShowing) {
                    syncProgress.Show();
                }

                return syncProgress;
            }
            set { syncProgress = value; }
        }

        /// <summary>
        /// Rebuilds both lists from the non-archived summaries, sorted with AutoSync true first and
        /// then by Id ascending. For example, Id 3 (auto), Id 1 (not) and Id 2 (auto) give the
        /// order 2, 3, 1. It stores the local appointments in Appointments, raises the header and
        /// list changes, and clears IsRefreshing. It makes no network calls.
        /// </summary>
        private void GetDataLocal() {
            base.SaveSubHeaderButtonVisible = true;
            base.SubHeaderTitle = " ";
            base.SubHeaderSaveText = "ADD";

            if (Items != null && App.PropertySummaries != null)
            {
                Items.Clear();
                Items.AddRange(App.PropertySummaries.Where(x => x.Archived == false).OrderByDescending(x => x.AutoSync).ThenBy(p => p.Id).ToList());
                UnfilteredItems = new List<PropertySummaryViewModel>(Items);
            }

            // The list cached here is the one that later GetData calls reuse.
            Appointments = AppointmentService.GetLocalAppointmentsWithPropertyData();

            foreach (var item in Items) {
                var booking = Appointments.FirstOrDefault(x => x.PropUUID == item.PropUUID);
                if (booking != null) {
                    // A row with a booking gets the booking's day of the month, so a booking on
                    // the 14th gives 14. The row is also marked as auto-synced and synced.
                    item.NextAppointmentDay = booking.From.Day;
                    item.AutoSync = true;
                    item.IsSynced = true;
                }
               

            }
           
            OnPropertyChanged("Items");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            OnPropertyChanged("SaveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderSaveText");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            
            this.PropertySummariesAreFromLocalDb = App.PropertySummariesAreFromLocalDb;
            OnPropertyChanged("PropertySummariesAreFromLocalDb");

            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");
        }


        

        /// <summary>
        /// Rebuilds the list in the same way as GetDataLocal. With summariesOnly false it then runs
        /// Sync.GetFromAPI with localOnly passed through. With the defaults (true, true), only the
        /// rebuild happens. SyncingAllProperties, the progress dialog and IsRefreshing are reset at
        /// the end, even after an error.
        /// </summary>
        private async Task GetData(bool summariesOnly =  true,bool localOnly = true)
	    {
            base.SaveSubHeaderButtonVisible = true;
            base.SubHeaderTitle = " ";
            base.SubHeaderSaveText = "ADD";


            if (Items != null && App.PropertySummaries!=null)
	        {
	            Items.Clear();
	            Items.AddRange(App.PropertySummaries.Where(x=>x.Archived==false).OrderByDescending(x => x.AutoSync).ThenBy(p =>p.Id).ToList());
	            UnfilteredItems = new List<PropertySummaryViewModel>(Items);
	        }
            

            // The cached Appointments from GetDataLocal are used when present. Otherwise the
            // appointments are read here but not stored.
            var bookings = Appointments ?? AppointmentService.GetLocalAppointmentsWithPropertyData();

            foreach (var item in Items)
            {
                var booking = bookings.FirstOrDefault(x => x.PropUUID == item.PropUUID);
                if (booking != null)
                {
                    item.NextAppointmentDay = booking.From.Day;
                    item.AutoSync = true;
                    item.IsSynced = true;
                }


            }

            OnPropertyChanged("Items");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");
            OnPropertyChanged("SaveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderSaveText");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            this.PropertySummariesAreFromLocalDb = App.PropertySummariesAreFromLocalDb;
                OnPropertyChanged("PropertySummariesAreFromLocalDb");

	        try
	        {
                if (!summariesOnly)
	            {
	                SyncingAllProperties = true;
	                // Null is passed in place of a UUID list, unlike the single-property calls
	                // elsewhere.
	                await Sync.GetFromAPI(null, localOnly);
	            }
	        }
	        catch (Exception ex)
	        {
	            App.Dialogs.HideLoading();
	            App.Dialogs.Toast("Sorry, an error has been reported to support");
	            // The subject is the exception message padded with dots to 20 characters, cut to
	            // 20, with "..." added. "Timeout" becomes "Timeout" followed by 13 dots, and then
	            // "...".
	            var s = JsonConvert.SerializeObject(new IssueReport
	            {
	                FirstName = App.User?.FirstName??"No Name",
	                LastName = App.User?.LastName ?? "No Name",
	                Subject = $"{ex.Message.PadRight(20, '.').Substring(0, 20)}...",
	                Complaint = false,
	                Message = ex.ToString()
	            });

                try {
                    // Any failure of the report post is swallowed, so the method still goes on to
                    // the reset steps below.
                    await Rest.PostClient<string>("api/messaging/reportissue", s);
                } catch (Exception) { } // Don't worry about this

                
	        }

            // Clearing this releases any GoToItem that is waiting for a full sync.
            SyncingAllProperties = false;
            SyncProgress.Hide();
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");
        }

        
    }
}

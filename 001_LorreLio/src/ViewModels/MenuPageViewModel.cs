/*
 * Drives the side menu by building its fixed list of entries and exposing commands for logging out
 * and for a full sync. Logout clears the stored session settings and then shows the login modal.
 * It runs from the logout command or when a DeleteDatabase message arrives from a
 * MenuPageViewModel sender. Sync pushes local data to the server first, and only then pulls
 * summaries, the user profile with its images, and appointments. It reports progress and
 * completion through MessagingCenter.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Service;
using LorreLio.Views;
using LorreLio.Views.MenuPages.Appointments;
using LorreLio.Views.MenuPages.Help;
using LorreLio.Views.MenuPages.Dashboard;
using LorreLio.Views.MenuPages.Profile;
using LorreLio.Views.MenuPages.Settings;
using Xamarin.Forms;
using MenuItem = LorreLio.Views.MenuItem;

namespace LorreLio.ViewModels
{
    public class MenuPageViewModel : BaseViewModel, IViewModel
    {
        public ObservableCollection<MenuItem> MenuItems { get; set; }
        /// <summary>
        /// Each read of these properties returns a new Command instance wrapping the handler.
        /// </summary>
        public ICommand LogoutCommand => new Command(BtnLogout_Clicked);
        public ICommand SyncCommand => new Command(SyncAll);

        IAppNavigation Navi { get; set; }
        IPageFactory PageFac { get; set; }
        ISyncService Sync { get; set; }
        public IUserService UsrSvc { get; set; }
        public IAppointmentService AppointmentService { get; set; }

        MenuItem NewTrips { get; set; }

        public MenuPageViewModel(IAppNavigation _navi, IPageFactory _page, ISyncService _sync, IUserService _user
            , IAppointmentService _appointmentService) : base() 
        {
            Navi = _navi;
            PageFac = _page;
            Sync = _sync;
            UsrSvc = _user;
            AppointmentService = _appointmentService;
            // Subscribes before the menu list exists, keyed on this instance as subscriber.
            RegisterMessaging();

            MenuItems = new ObservableCollection<MenuItem>();
            MenuItems.Add(new MenuItem() { Title = "My Profile", IconSource = "ic_person_white_24dp.png", TargetType = typeof(Profile) });
            MenuItems.Add(new MenuItem() { Title = "My Properties", IconSource = "ic_home_white_24dp.png", TargetType = typeof(Dashboard) });
            MenuItems.Add(new MenuItem() { Title = "My Appointments", IconSource = "baseline_event_white_24.png", TargetType = typeof(Appointments) });
            MenuItems.Add(new MenuItem() { Title = "Help", IconSource = "ic_help_outline_white_24dp.png", TargetType = typeof(Views.MenuPages.Help.Help) });
            MenuItems.Add(new MenuItem() { Title = "Settings", IconSource = "ic_settings_white_24dp.png", TargetType = typeof(SettingsPage) });

            OnPropertyChanged("MenuItems");
        }

        public void ToggleNewTripMenu()
        {

            // Adds the entry when absent and removes it when present, so successive calls
            // alternate its visibility.
            if (!MenuItems.Contains(NewTrips))
            {
                MenuItems.Add(NewTrips);
            }
            else{
                MenuItems.Remove(NewTrips);
            }

        }

        public void RegisterMessaging()
        {
            // Only messages sent with a MenuPageViewModel sender and a bool argument match; the
            // argument itself is ignored.
            MessagingCenter.Subscribe<MenuPageViewModel, bool>(this, Helpers.Messages.DeleteDatabase, async (sends, arg) =>
            {
                await Logout();
            });
        }

        public async Task Logout()
        {
            App.Dialogs.ShowLoading("Logging out...");
            // Session values are cleared before the login modal is pushed, so the login page
            // starts with no token or customer id.
            Settings.Token = null;
            Settings.StripeCustomerId = string.Empty;
            Settings.DriverMode = false;
            App.Shortcuts = null;
            await Navi.PushLoginModal();
            // If PushLoginModal throws, this line is not reached and the loading dialog stays up.
            App.Dialogs.HideLoading();
        }

        /// <summary>
        /// Declared async void because the Command wraps a plain action, so nothing awaits this
        /// call or sees its exceptions.
        /// </summary>
        async void BtnLogout_Clicked()
        {
            await Logout();
        }

        async void SyncAll()
        {
            MessagingCenter.Send<MenuPageViewModel, DialogProgress>(this, Messages.SyncProgress, new DialogProgress()
            {
                Title = "Connected to server   (Stage 1 of 10)"
                ,Percent = 0
            });
            var response = await Sync.SyncToAPI();
            // && binds tighter than ||, so the test is (no errors and success) or no local
            // properties; for example, a failed push with 0 local properties still goes on to
            // download.
            if (string.IsNullOrEmpty(response.Errors) && response.Success || response.NumberOfLocalProperties == 0)
            {
                await Sync.GetSummariesFromAPI();
                // Summaries are fetched regardless, but the profile, images and appointments are
                // fetched only with a connection.
                if (NetworkHelpers.IsInternetConnection())
                {
                    App.User = await UsrSvc.GetUserSummaryViewModel();

                    if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                        await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                    if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                        await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);

                    await AppointmentService.GetRemoteAppointments();
                }
                // Sent after the downloads finish, including when the offline branch skipped them.
                MessagingCenter.Send(this, Helpers.Messages.PropertySynced, false);
            }
            else
            {
                // On failure the server errors are shown in a red toast for three seconds and
                // nothing is downloaded.
                App.Dialogs.Toast(new ToastConfig(response.Errors)
                {
                    MessageTextColor = System.Drawing.Color.White
                    ,Duration = TimeSpan.FromSeconds(3)
                    ,BackgroundColor = System.Drawing.Color.Red
                });
            }
        }
    }
}

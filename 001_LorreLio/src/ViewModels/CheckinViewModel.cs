/*
 * Runs the check-in report screen for a property by reacting to messages from other view models
 * and from the Checkin page. Handlers load a property, a new report or a draft report into shared
 * base-class state (ThisProperty, ThisReport, Rooms, Contacts, the Step flags) and then raise
 * change notifications so the bound page redraws. The constructor stores the repositories, sets
 * fixed labels and subscribes every handler through RegisterMessaging, so a message sent before
 * this object exists is not seen. Starting a report returns the page to step 1, builds a fresh
 * signature pad and sets App.DisableBack. Loading a draft reloads its saved item conditions and
 * their photos from the repositories.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.ViewModels.Property;
using LorreLio.ViewModels.Property.Contacts;
using LorreLio.ViewModels.Property.Reports;
using System.Collections.Generic;
using Xamarin.Forms;

using System.Linq;
using System.Threading.Tasks;
using LorreLio.Views.Controls;
using System;
using System.Windows.Input;

namespace LorreLio.ViewModels
{
    /// <summary>
    /// Bound view model for the check-in report page; most of its state and helpers live in
    /// BaseReportViewModel and are changed here only through message handlers and the sub-header
    /// button.
    /// </summary>
    public class CheckinViewModel : BaseReportViewModel, IViewModel
    {
        /// <summary>
        /// Each read builds a new Command; the sub-header ADD button goes through
        /// CheckinAddHandler, which picks its action from whichever step is visible.
        /// </summary>
        public ICommand SubHeaderSaveCommand { get { return new Command(CheckinAddHandler); } }
        public ICommand AddNewContactCommand { get { return new Command(AddSignature); } }

        /// <summary>
        /// Starts the page on step 3 only; step 1 is shown later, when a CheckIn or
        /// CheckInFromDraft message delivers a property.
        /// </summary>
        public CheckinViewModel(IAppNavigation _app,
                                    IPageFactory _page,
                                    IReportRepository _repSvc,
                                    IReportInventoryConditionRepository _repInvSvc,
                                    IReportInventoryConditionPhotoRepository _repInvPhotoSvc,
                                    IContactRepository _icont,
                                    ISignatureRepositoryRepository _isig,
                                    IPropertyInventoryRepository _propertyInventoryRepository,
                                    IRoomInventoryRepository roomRepo,
                                    IPropertyRepository _propRepo,
                                    IRoomRepository _roomSvc)
        {
            Navi = _app;
            PageFac = _page;
            RepRepo = _repSvc;
            RepInvRepo = _repInvSvc;
            RepInvPhotoRepo = _repInvPhotoSvc;
            ContRepo = _icont;
            SigRepo = _isig;
            // Speech is taken from the speech recognition plugin's shared instance rather than
            // injected like the repositories.
            Speech = Plugin.SpeechRecognition.CrossSpeechRecognition.Current;
            RoomInventoryRepo = roomRepo;
            RoomRepo = _roomSvc;
            PropRepo = _propRepo;

            PropertyInventoryRepository = _propertyInventoryRepository;

            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;
            SaveSubHeaderButtonVisible = true;
            SubHeaderSaveText = "ADD";
            PageTitle = "Check In Report";
            BackText = "BACK";
            SaveText = "FINISH";
            ReportType = "CheckIn";

            Step1Visible = false;
            Step2Visible = false;
            Step3Visible = true;

            // SetButtonColours runs after the visibility flags and labels are set, and the
            // subscriptions are in place before any other view model can send to this one.
            SetButtonColours();
            RegisterMessaging();
            UpdateMicPermission();
        }

        /// <summary>
        /// Each subscription is matched by sender type, payload type and message text, so
        /// Messages.CheckIn is handled separately for a Property or a PropertyReport, and for a
        /// CreateReportViewModel or a ReportsViewModel sender.
        /// </summary>
        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<AddContactViewModel, PropertyContact>(this, Messages.ContactSaved, (sender, arg) =>
            {
                // The contacts tab may share this property and have added the contact already.
                if (!ThisProperty.Contacts.Contains(arg))
                    ThisProperty.Contacts.Add(arg);
                // Contacts holds names only, with archived contacts removed, so indexes into it do
                // not match positions in ThisProperty.Contacts.
                Contacts = ThisProperty.Contacts.Where(x => !x.Archived).Select(c => c.Name).ToList();
                OnPropertyChanged("Contacts");
                // The newly added contact is last in the filtered Contacts list.
                SignatureContactIndex = Contacts.Count - 1;

                // Clears the signature strokes so the newly chosen contact signs on an empty pad;
                // this needs Pad to have been built by a property-loading handler first.
                Pad.Clear();
                OnPropertyChanged("SignatureContactIndex");
            }); //e.o. Messaging Center

            // Starts a brand-new report for the property sent by CreateReportViewModel and resets
            // every step, the signature pad and the item conditions.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.Property>(this, Messages.CheckIn, async (sender, arg) =>
            {
                App.Dialogs.ShowLoading();
                InvItems = new List<string>();
                InvItemsOptions = new List<string>();
                ThisProperty = arg;
                PropertyImage = ThisProperty.Image;

                // A new UUID keys this report; saved item conditions and photos are found again by
                // matching their ReportId to it, as LoadReportForDraft does.
                ThisReport = new PropertyReport() { UUID = Guid.NewGuid() };
                ThisReport.ReportName = "Check In Report";
                ThisReport.ReportType = "CheckIn";
                SubHeaderTitle = "Check In Report";
                SaveSubHeaderButtonVisible = true;
                SubHeaderSaveText = "ADD";
                ThisProperty = arg;
                // Rooms lists only rooms that are not archived, ordered by SortOrder and then
                // alphabetically by Title within equal SortOrder.
                Rooms = new ObservableList<PropertyRooms>(ThisProperty.Rooms.Where(r => !r.Archived).OrderBy(s => s.SortOrder).ThenBy(r => r.Title).ToList());

                Contacts = ThisProperty.Contacts.Where(x => !x.Archived).Select(c => c.Name).ToList();

                // An address such as "1 Main St, Springfield" gives PageTitle "1 Main St" and, on
                // non-phone devices, SubHeading " Springfield" with newlines stripped. With no
                // comma, SubHeading is cleared.
                if (ThisProperty.Address.Contains(","))
                {
                    PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                    SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
                }
                else
                {
                    PageTitle = ThisProperty.Address;
                    SubHeading = "";
                }
                SummaryComment = string.Empty;
                Step1Visible = true;
                Step2Visible = false;
                Step2bVisible = false;

                // The handler waits 100 ms after showing step 1 and only then hides steps 3 and 4,
                // so the lines after this await run later on the same handler.
                await Task.Delay(100);
                Step3Visible = false;
                Step4Visible = false;
                IsDirty = false;
                SaveButtonVisible = true;
                SaveText = "Create";
                BackText = "BACK";
                SetButtonColours();
                // A new pad per report keeps strokes from an earlier report off this one; it is
                // wrapped in a filling StackLayout and exposed as SignatureView for binding.
                Pad = new CustomSignaturePad();
                this.SignatureView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { Pad },
                };
                // A new report starts with no recorded item conditions.
                ThisReportInventoryStates = new List<PropertyReportItemCondition>();

                // Passes false here, whereas draft loading passes true.
                GetCheckInProgressImages(false);
                App.DisableBack = true;

                // Every property changed above is announced by name, because plain assignments
                // here are not relied on to notify the page.
                OnPropertyChanged("PropertyImage");
                OnPropertyChanged("SaveButtonVisible");
                OnPropertyChanged("SaveText");
                OnPropertyChanged("SignatureView");
                OnPropertyChanged("SaveSubHeaderButtonVisible");
                OnPropertyChanged("SubHeaderSaveText");
                OnPropertyChanged("InvItems");
                OnPropertyChanged("IsDirty");
                OnPropertyChanged("BackText");
                OnPropertyChanged("Step1Visible");
                OnPropertyChanged("Step2Visible");
                OnPropertyChanged("Step2bVisible");
                OnPropertyChanged("Step3Visible");
                OnPropertyChanged("Step4Visible");
                OnPropertyChanged("Signature");
                OnPropertyChanged("Rooms");
                OnPropertyChanged("ThisProperty");
                OnPropertyChanged("ThisReport");
                OnPropertyChanged("SubHeaderTitle");
                OnPropertyChanged("PageTitle");
                OnPropertyChanged("SubHeading");
                OnPropertyChanged("ShowSubHeading");
                OnPropertyChanged("Contacts");
                OnPropertyChanged("ThisReportInventoryStates");
                // Pairs with the ShowLoading call at the start of the handler.
                App.Dialogs.HideLoading();
            }); // end of Checkin Messaging Center

            // Same setup for a property sent by ReportsViewModel, except that it creates no
            // ThisReport and does not set PropertyImage, reset ThisReportInventoryStates or call
            // GetCheckInProgressImages; the report itself comes from the PropertyReport
            // subscription below.
            MessagingCenter.Subscribe<ReportsViewModel, Models.Property>(this, Messages.CheckIn, async (sender, arg) =>
            {
                App.Dialogs.ShowLoading();
                InvItems = new List<string>();
                InvItemsOptions = new List<string>();
                ThisProperty = arg;
                SubHeaderTitle = "Check In Report";
                SaveSubHeaderButtonVisible = true;
                SubHeaderSaveText = "ADD";
                Rooms = new ObservableList<PropertyRooms>(ThisProperty.Rooms.Where(r => !r.Archived).OrderBy(s => s.SortOrder).ThenBy(r => r.Title).ToList());

                Contacts = ThisProperty.Contacts.Where(x => !x.Archived).Select(c => c.Name).ToList();
                if (ThisProperty.Address.Contains(","))
                {
                    PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                    SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
                }
                else
                {
                    PageTitle = ThisProperty.Address;
                    SubHeading = "";
                }
                SummaryComment = string.Empty;
                Step1Visible = true;
                Step2Visible = false;
                Step2bVisible = false;

                await Task.Delay(100);
                Step3Visible = false;
                Step4Visible = false;
                IsDirty = false;
                SaveButtonVisible = true;
                SaveText = "Create";
                BackText = "BACK";
                SetButtonColours();
                Pad = new CustomSignaturePad();
                this.SignatureView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { Pad },
                };
                App.DisableBack = true;

                OnPropertyChanged("SaveButtonVisible");
                OnPropertyChanged("SaveText");
                OnPropertyChanged("SignatureView");
                OnPropertyChanged("SaveSubHeaderButtonVisible");
                OnPropertyChanged("SubHeaderSaveText");
                OnPropertyChanged("InvItems");
                OnPropertyChanged("IsDirty");
                OnPropertyChanged("BackText");
                OnPropertyChanged("Step1Visible");
                OnPropertyChanged("Step2Visible");
                OnPropertyChanged("Step2bVisible");
                OnPropertyChanged("Step3Visible");
                OnPropertyChanged("Step4Visible");
                OnPropertyChanged("Signature");
                OnPropertyChanged("Rooms");
                OnPropertyChanged("ThisProperty");
                OnPropertyChanged("SubHeaderTitle");
                OnPropertyChanged("PageTitle");
                OnPropertyChanged("SubHeading");
                OnPropertyChanged("ShowSubHeading");
                OnPropertyChanged("Contacts");
                App.Dialogs.HideLoading();
            }); //e.o. Messaging Center

            // A PropertyReport from ReportsViewModel is opened as a draft.
            MessagingCenter.Subscribe<ReportsViewModel, PropertyReport>(this, Messages.CheckIn, async (sender, arg) =>
            {
                LoadReportForDraft(arg);
            });

            // Property half of opening a draft from CreateReportViewModel; LoadReportForDraft sets
            // neither ThisProperty, Rooms nor the titles, so those come from this message.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.Property>(this, Messages.CheckInFromDraft, async (sender, arg) =>
            {
                LoadPropertyForDraft(arg);
            });

            MessagingCenter.Subscribe<CreateReportViewModel, PropertyReport>(this, Messages.CheckInFromDraft, (sender, arg) =>
            {
                LoadReportForDraft(arg);
            });

            // Swaps in the report object only; no change notification is raised and the item
            // conditions are not reloaded.
            MessagingCenter.Subscribe<CreateReportViewModel, PropertyReport>(this, Messages.CheckIn, (sender, arg) =>
            {
                ThisReport = arg;
            });

            // Adds a room saved on the add-room page to the property if it is not already there
            // and rebuilds Rooms.
            MessagingCenter.Subscribe<AddRoomViewModel, PropertyRooms>(this, Messages.RoomSaved, (sender, arg) =>
            {
                App.Dialogs.ShowLoading();
                if (!ThisProperty.Rooms.Contains(arg))
                {
                    ThisProperty.Rooms.Add(arg);
                }
                // Orders by SortOrder alone, so rooms with equal SortOrder keep their order in
                // ThisProperty.Rooms, unlike the SortOrder-then-Title order used when a property
                // is loaded.
                Rooms = new ObservableList<PropertyRooms>(ThisProperty.Rooms.Where(r => !r.Archived).OrderBy(s => s.SortOrder).ToList());
                foreach (PropertyRooms item in Rooms)
                {
                    // Only the saved room gets the selected_not.png check-in image; the other
                    // rebuilt entries keep their current image.
                    if (item == arg)
                    {
                        item.CheckInImage = ImageSource.FromFile("selected_not.png");
                    }
                }
                OnPropertyChanged("Rooms");
                App.Dialogs.HideLoading();
            });

            // Filters the item suggestions as the user types, while AddNewItemName keeps the raw
            // text.
            MessagingCenter.Subscribe<Views.MenuPages.Property.Reports.Checkin, string>(this, "UpdateSearch", (sender, arg) =>
            {
                AddNewItemName = arg;
                var text = arg.ToLower();

                // Empty or whitespace-only text hides the results but leaves InvItems as it was.
                if (string.IsNullOrWhiteSpace(text))
                {
                    DisplaySearchResults = false;
                }
                else
                {
                    // Match is case-insensitive and by substring, so "cha" matches "Chair" and
                    // "Armchair"; InvItemsOptions has to have been filled by PopulateSearchItems
                    // first.
                    InvItems = InvItemsOptions.Where(i => i.ToLower().Contains(text)).ToList();

                    if (InvItems.Count > 0)
                    {
                        DisplaySearchResults = true;
                    }
                    else
                    {
                        DisplaySearchResults = false;
                    }

                }
                OnPropertyChanged("DisplaySearchResults");
                OnPropertyChanged("InvItems");

            }); // eo messaging center

            // Picking a suggestion puts its text in AddNewItemName and closes the result list.
            MessagingCenter.Subscribe<Views.MenuPages.Property.Reports.Checkin, string>(this, "SearchItemSelected", (sender, arg) =>
            {
                AddNewItemName = arg;
                DisplaySearchResults = false;
                OnPropertyChanged("DisplaySearchResults");
            }); // e.o. Messaging Center

            MessagingCenter.Subscribe<Views.MenuPages.Property.Reports.Checkin>(this, "PopulateSearchItems", (sender) =>
            {
                SetInvItems();
            }); // e.o. Messaging Center

        } // eo register messaging


        /// <summary>
        /// Loads the property half of a draft, with the same resets as the ReportsViewModel
        /// property handler but running synchronously; SaveButtonVisible and SaveText are announced
        /// later by LoadReportForDraft.
        /// </summary>
        private void LoadPropertyForDraft(Models.Property arg)
        {
            App.Dialogs.ShowLoading();
            InvItems = new List<string>();
            InvItemsOptions = new List<string>();
            ThisProperty = arg;
            SubHeaderTitle = "Check In Report";
            SaveSubHeaderButtonVisible = true;
            SubHeaderSaveText = "ADD";
            Rooms = new ObservableList<PropertyRooms>(ThisProperty.Rooms.Where(r => !r.Archived).OrderBy(s => s.SortOrder).ThenBy(r => r.Title).ToList());

            Contacts = ThisProperty.Contacts.Where(x => !x.Archived).Select(c => c.Name).ToList();
            if (ThisProperty.Address.Contains(","))
            {
                PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
            }
            else
            {
                PageTitle = ThisProperty.Address;
                SubHeading = "";
            }
            SummaryComment = string.Empty;
            Step1Visible = true;
            Step2Visible = false;
            Step2bVisible = false;

            Task.Delay(100);
            Step3Visible = false;
            Step4Visible = false;
            IsDirty = false;
            SaveButtonVisible = true;
            SaveText = "Create";
            BackText = "BACK";
            SetButtonColours();
            Pad = new CustomSignaturePad();
            this.SignatureView = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { Pad },
            };
            App.DisableBack = true;

            OnPropertyChanged("SignatureView");
            OnPropertyChanged("SaveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderSaveText");
            OnPropertyChanged("InvItems");
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("BackText");
            OnPropertyChanged("Step1Visible");
            OnPropertyChanged("Step2Visible");
            OnPropertyChanged("Step2bVisible");
            OnPropertyChanged("Step3Visible");
            OnPropertyChanged("Step4Visible");
            OnPropertyChanged("Signature");
            OnPropertyChanged("Rooms");
            OnPropertyChanged("ThisProperty");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("PageTitle");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("Contacts");
            App.Dialogs.HideLoading();
        }


        /// <summary>
        /// Opens a saved report as a draft; it overwrites the report's name and type with the
        /// check-in values and leaves property, rooms and titles to the property message.
        /// </summary>
        private void LoadReportForDraft(PropertyReport arg)
        {
            ThisReport = arg;
            ThisReport.ReportName = "Check In Report";
            ThisReport.ReportType = "CheckIn";

            // Item conditions are matched to the report by ReportId, the UUID given when the
            // report was created.
            ThisReportInventoryStates = RepInvRepo.List().Where(i => i.ReportId == ThisReport.UUID).ToList();
            foreach (PropertyReportItemCondition state in ThisReportInventoryStates)
            {
                // attach the photos here
                var photos = RepInvPhotoRepo.List().Where(i => i.ReportId == ThisReport.UUID && i.RoomId == state.RoomId && i.InventoryId == state.InventoryId);
                state.PhotoUrls = photos.ToList();
            }

            GetCheckInProgressImages(true);

            OnPropertyChanged("ThisReport");
            OnPropertyChanged("ThisReportInventoryStates");

            // A reopened draft hides previous inspections and labels the save button DONE instead
            // of Create.
            SetButtonColours();
            ShowPreviousInspections = false;
            SaveText = "DONE";

            OnPropertyChanged("SaveButtonVisible");
            OnPropertyChanged("SaveText");
            OnPropertyChanged("ShowPreviousInspections");
        }

        /// <summary>
        /// Rebuilds InvItemsOptions for ThisRoom, keeping Inventory entries linked to the room and
        /// adding them in descending SortOrder. ThisRoom must be set.
        /// </summary>
        void SetInvItems()
        {
            // Clearing first keeps repeated calls from adding duplicate names.
            InvItemsOptions.Clear();

            // Names in the room type's default filter are excluded from startingItems below.
            var DefaultInventory = InventoryFilters.GetFilter(ThisRoom.Type);

            // get all inventory ids for this room
            var roomInvIds = ThisRoom.Inventory?.Where(x => !x.Archived).Select(i => i.UUID);

            var startingItems = new List<PropertyInventory>();

            foreach (var o in App.AllInventory.Where(o => !DefaultInventory.Contains(o.Name) && (ThisRoom.Inventory != null && (ThisRoom.Inventory.Any(c => c.PropertyInventoryId == o.UUID) || roomInvIds.Contains(o.UUID)))))
            {
                if (!startingItems.Any(i => i.Name == o.Name))
                {
                    startingItems.Add(o);
                }
            }

            // Only inventory whose UUID appears as a PropertyInventoryId in ThisRoom.Inventory is
            // added; with SortOrder values 1, 3 and 2 the names go in as 3, 2, 1. If
            // ThisRoom.Inventory is null the list stays empty.
            foreach (PropertyInventory inv in Inventory.OrderByDescending(i => i.SortOrder))
            {
                if (ThisRoom.Inventory != null && ThisRoom.Inventory.Any(c => c.PropertyInventoryId == inv.UUID))
                {
                    InvItemsOptions.Add(inv.Name); // Get name from list of all Property Names
                }
            }

            OnPropertyChanged("InvItemsOptions");
        }

        /// <summary>
        /// Chooses what ADD does by checking step 4 first, then step 2, and otherwise adding a
        /// room.
        /// </summary>
        async void CheckinAddHandler(object obj)
        {
            if (Step4Visible)
            {
                // On the signature step, ADD adds a contact.
                AddContact(obj);
            }
            else if (Step2Visible)
            {
                AddItemButtonVisible = true;
                OnPropertyChanged("AddItemButtonVisible");
                // On the item step, ADD starts a blank item whose group is derived from the
                // current room's type and opens the search box, so ThisRoom must be set.
                ThisInventory = new PropertyInventory() { Group = InventoryFilters.GetGroupFromRoom(ThisRoom.Type), Name = "" };
                CheckInventory(null);
                DisplaySearch = true;
                OnPropertyChanged("DisplaySearch");
            }
            else
            {
                // The page is pushed before the property UUID is sent, so the add-room page is on
                // screen when the message goes out; the saved room comes back through the
                // RoomSaved subscription.
                await Navi.PushPage(PageFac.GetPage(Pages.AddRoom));
                MessagingCenter.Send<CheckinViewModel, Guid?>(this, Messages.AddRoom, ThisProperty.UUID);
            }
        }

    }
}

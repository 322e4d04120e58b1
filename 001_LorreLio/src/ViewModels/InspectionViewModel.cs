/*
 * Drives the inspection-report screens by loading a property, and for drafts a saved report, into
 * state inherited from BaseReportViewModel, then steering the UI through the Step1 to Step4
 * visibility flags. Other view models send that data through MessagingCenter. A new inspection
 * arrives as a Property under Messages.Inspection from CreateReportViewModel and gets a fresh
 * report with a new Guid. A draft arrives as a Property and a PropertyReport in separate messages,
 * handled by LoadPropertyForDraft and LoadReportForDraft. Room, contact and search messages keep
 * Rooms, Contacts and the inventory search lists in step with the pages that edit them. The single
 * sub-header ADD command picks its action from whichever step is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.ViewModels.Property;
using LorreLio.ViewModels.Property.Contacts;
using LorreLio.ViewModels.Property.Reports;
using LorreLio.Views.Controls;
using LorreLio.Views.MenuPages.Property;
using LorreLio.Views.MenuPages.Property.Reports;
using Plugin.SpeechRecognition;
using Xamarin.Forms;

namespace LorreLio.ViewModels
{
    public class InspectionViewModel : BaseReportViewModel, IViewModel

    {
        /// <summary>
        /// Each read builds a new Command bound to InspectionAddHandler, so the action is chosen
        /// when the button runs, from the step flags at that moment.
        /// </summary>
        public ICommand SubHeaderSaveCommand
        {
            get { return new Command(InspectionAddHandler); }
        }

        public ICommand AddNewContactCommand
        {
            get { return new Command(AddSignature); }
        }
        
        /// <summary>
        /// All repositories are stored on members of BaseReportViewModel. The view starts with only
        /// Step3 visible until a load message switches to Step1.
        /// </summary>
        public InspectionViewModel(IAppNavigation _app, IPageFactory _page, IReportRepository _repSvc,
            IReportInventoryConditionRepository _repInvSvc, IReportInventoryConditionPhotoRepository _repInvPhotoSvc,
            IContactRepository _icont, ISignatureRepositoryRepository _isig, IRoomInventoryRepository roomRepo, IPropertyRepository _propRepo, IPropertyInventoryRepository _propertyInventoryRepository, IRoomRepository _roomSvc)
        {
            Navi = _app;
            PageFac = _page;
            RepRepo = _repSvc;
            RepInvRepo = _repInvSvc;
            RepInvPhotoRepo = _repInvPhotoSvc;
            ContRepo = _icont;
            SigRepo = _isig;
            RoomInventoryRepo = roomRepo;
            RoomRepo = _roomSvc;
            PropertyInventoryRepository = _propertyInventoryRepository;
            PropRepo = _propRepo;
            Speech = CrossSpeechRecognition.Current;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;
            PageTitle = "Inspection Report";
            BackText = "CANCEL";
            SaveText = "Create";
            ReportType = "Inspection";
            SaveSubHeaderButtonVisible = true;
            SubHeaderSaveText = "ADD";
            Step1Visible = false;
            Step2Visible = false;
            Step3Visible = true;
            Step4Visible = false;

            // SetButtonColours runs after SaveText and the visibility flags are set here, and each
            // loader calls it again after changing them.
            SetButtonColours();
            RegisterMessaging();
            UpdateMicPermission();
        }

        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe <AddContactViewModel, PropertyContact>
                (this, Helpers.Messages.ContactSaved, (sender, arg) =>
                {
                    // The contacts tab may share this property and have added the contact already.
                    if (!ThisProperty.Contacts.Contains(arg))
                        ThisProperty.Contacts.Add(arg);
                    // Contacts holds only the names of non-archived contacts, so
                    // SignatureContactIndex counts positions in that filtered list, not in
                    // ThisProperty.Contacts.
                    Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();
                    OnPropertyChanged("Contacts");

                    // The signature pad made by the last property load is wiped as the selection
                    // moves to the new contact.
                    Pad.Clear();
                    // The new contact was appended last, so the last index of the Contacts list
                    // shown selects it.
                    SignatureContactIndex = Contacts.Count - 1;
                    OnPropertyChanged("SignatureContactIndex");
                });

            // Messages.Inspection carries both a Property and a PropertyReport. MessagingCenter
            // keys subscriptions by sender type and argument type as well as by message, so each
            // message reaches only the handler for its own type.
            MessagingCenter.Subscribe<ReportsViewModel, LorreLio.Models.Property>
                (this, Messages.Inspection, async (sender, arg) => 
                {
                    LoadPropertyForDraft(arg);
                }
            );
                
            MessagingCenter.Subscribe<ReportsViewModel, PropertyReport>
                (this, Messages.Inspection, async (sender, arg) => 
                {
                    LoadReportForDraft(arg);
                }
            );
                
            // InspectionFromDraft is wired like the ReportsViewModel pair above: a draft's
            // property and its report come in two separate messages and are loaded independently.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.Property>
                (this, Helpers.Messages.InspectionFromDraft, async (sender, arg) => 
                {
                    LoadPropertyForDraft(arg);
                }
            );
                
            MessagingCenter.Subscribe<CreateReportViewModel, PropertyReport>
                (this, Helpers.Messages.InspectionFromDraft, (sender, arg) => 
                {
                    LoadReportForDraft(arg);
                }
            );
            
            // Starts a new inspection. Unlike the draft path, it creates ThisReport with a fresh
            // Guid, empties ThisReportInventoryStates and calls GetCheckInProgressImages with
            // false.
            MessagingCenter.Subscribe<CreateReportViewModel, LorreLio.Models.Property>
                (this, Helpers.Messages.Inspection, async (sender, arg) => 
                {
                    App.Dialogs.ShowLoading();
                    // Both search lists are recreated empty, so SetInvItems and the UpdateSearch
                    // handler work only on this property's items.
                    InvItems = new List<string>();
                    InvItemsOptions = new List<string>();
                    ThisProperty = arg;
                    PropertyImage = ThisProperty.Image;
                    ThisReport = new PropertyReport() {UUID = Guid.NewGuid()};
                    ThisReport.ReportName = "Inspection Report";
                    ThisReport.ReportType = "Inspection";
                    ThisProperty = arg;
                    // Rooms shows only non-archived rooms, ordered by SortOrder, with Title
                    // breaking ties.
                    Rooms = new ObservableList<PropertyRooms>(arg.Rooms.Where(r => r.Archived == false).OrderBy(s => s.SortOrder)
                        .ThenBy(r => r.Title).ToList());
                    Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();
                    SubHeaderTitle = "Inspection Report";
                    SummaryComment = string.Empty;
                    Step1Visible = true;
                    Step2Visible = false;
                    Step2bVisible = false;
                    // The handler resumes after 100 ms to clear Step3Visible and Step4Visible. The
                    // OnPropertyChanged calls further down then announce all the step flags
                    // together.
                    await Task.Delay(100);
                    Step3Visible = false;
                    Step4Visible = false;
                    IsDirty = false;
                    // The address is split at the first comma: "12 High St, Town" gives the title
                    // "12 High St" and the subheading " Town". Phones get no subheading, and with
                    // no comma SubHeading is cleared.
                    if (ThisProperty.Address.Contains(","))
                    {
                        PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                        SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n","");

                    }
                    else
                    {
                        PageTitle = ThisProperty.Address;
                        SubHeading = "";
                    }
                    
                    // Each load makes a new signature pad wrapped in SignatureView, and the
                    // ContactSaved handler clears it through Pad.
                    Pad = new CustomSignaturePad();
                    
                    SignatureView = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand,
                        Children = {Pad}
                    };
                    OnPropertyChanged("SignatureView");
                    OnPropertyChanged("Signature");
                    
                    SaveButtonVisible = true;
                    SaveText = "Create";
                    BackText = "BACK";
                    SetButtonColours();
                    ThisReportInventoryStates = new List<PropertyReportItemCondition>();
                    GetCheckInProgressImages(false);
                    App.DisableBack = true;
                    SaveSubHeaderButtonVisible = true;
                    SubHeaderSaveText = "ADD";
                    OnPropertyChanged("PropertyImage");
                    OnPropertyChanged("SaveButtonVisible");
                    OnPropertyChanged("SaveText");
                    OnPropertyChanged("SaveSubHeaderButtonVisible");
                    OnPropertyChanged("SubHeaderSaveText");
                    OnPropertyChanged("IsDirty");
                    OnPropertyChanged("BackText");
                    OnPropertyChanged("Step1Visible");
                    OnPropertyChanged("Step2Visible");
                    OnPropertyChanged("Step2bVisible");
                    OnPropertyChanged("Step3Visible");
                    OnPropertyChanged("Step4Visible");
                    OnPropertyChanged("Rooms");
                    OnPropertyChanged("ThisProperty");
                    OnPropertyChanged("ThisReport");
                    OnPropertyChanged("SubHeaderTitle");
                    OnPropertyChanged("PageTitle");
                    OnPropertyChanged("SubHeading");
                    OnPropertyChanged("ShowSubHeading");
                    OnPropertyChanged("Contacts");
                    OnPropertyChanged("ThisReportInventoryStates");
                    App.Dialogs.HideLoading();
                }
            );
            
            // Only replaces ThisReport and raises no change notice. If this arrives after the
            // property message above, the Guid report created there is replaced.
            MessagingCenter.Subscribe<CreateReportViewModel, LorreLio.Models.PropertyReport>
                (this, Helpers.Messages.Inspection, (sender, arg) => 
                {
                    ThisReport = arg;
                }
            );
                
            // The saved room is added only if it is not already present. Rooms is then rebuilt
            // from non-archived rooms ordered by SortOrder alone, without the Title tie-break used
            // by the load paths.
            MessagingCenter.Subscribe<AddRoomViewModel, PropertyRooms>
                (this, Helpers.Messages.RoomSaved, (sender, arg) =>
                {
                    App.Dialogs.ShowLoading();

                    if (!ThisProperty.Rooms.Contains(arg))
                    {
                        ThisProperty.Rooms.Add(arg);
                    }
                
                    Rooms = new ObservableList<PropertyRooms>(ThisProperty.Rooms.Where(r => r.Archived == false).OrderBy(s => s.SortOrder).ToList());
                
                    // Only the saved room, matched with ==, gets the selected_not.png check-in
                    // image; other rooms keep theirs. An archived room was filtered out above, so
                    // it is never marked.
                    foreach (var r in Rooms)
                    {
                        if (r == arg)
                        {
                            r.CheckInImage = ImageSource.FromFile("selected_not.png");
                        }
                    }

                    OnPropertyChanged("Rooms");
                    App.Dialogs.HideLoading();
                }
            );
            
            // AddNewItemName keeps the text exactly as typed, while matching is done in lower
            // case. For example, options Bed, Bedside Table and Sofa with input "BED" give
            // InvItems of Bed and Bedside Table, and the results are shown.
            MessagingCenter.Subscribe<Inspection, string>
                (this, "UpdateSearch", (sender, arg) =>
                {
                    AddNewItemName = arg;
                    var criteria = arg.ToLower();

                    // Blank input only hides the results, and InvItems keeps its last filtered
                    // contents.
                    if (string.IsNullOrWhiteSpace(criteria))
                    {
                        DisplaySearchResults = false;
                        // Hide the results
                    }
                    else
                    {
                        InvItems = InvItemsOptions.Where(i => i.ToLower().Contains(criteria)).ToList();

                        // A search with no match hides the list, leaving InvItems empty.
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
                }
            );
            
            // Picking a result copies it into AddNewItemName and hides the list, leaving InvItems
            // unchanged.
            MessagingCenter.Subscribe<Inspection, string>
                (this, "SearchItemSelected", (sender, arg) =>
                {
                    AddNewItemName = arg;
                    DisplaySearchResults = false;

                    OnPropertyChanged("DisplaySearchResults");
                }
            );
            
            MessagingCenter.Subscribe<Inspection>
                (this, "PopulateSearchItems", (sender) =>
                {
                    // SetInvItems reads ThisRoom.Type and ThisRoom.Inventory, so a room must be
                    // selected before the Inspection page sends this.
                    SetInvItems();
                }
            );
        }
        
        /// <summary>
        /// Fills InvItemsOptions, the source list that the UpdateSearch handler filters, with the
        /// names of inventory linked to ThisRoom.
        /// </summary>
        private void SetInvItems()
        {
            // Clearing requires InvItemsOptions to exist already; both property load paths create
            // it as an empty list.
            InvItemsOptions.Clear();
            var DefaultInventory =  InventoryFilters.GetFilter(ThisRoom.Type);
            var itms = new List<PropertyInventory>();
            
            var roomInvIds = (ThisRoom.Inventory ?? new List<PropertyRoomInventory>()).Where(x => x.Archived == false).Select(i => i.UUID);
            
            foreach (var item in App.AllInventory.Where(o => DefaultInventory.Contains(o.Name) || ThisRoom.Inventory != null && ThisRoom.Inventory.Any(c => c.PropertyInventoryId == o.UUID) || roomInvIds.Contains(o.UUID)))
            {
                if (!itms.Any(i => i.Name == item.Name))
                {
                    itms.Add(item);
                }
            }
            
            // Options come from Inventory, highest SortOrder first, and keep only items whose UUID
            // appears as a PropertyInventoryId in ThisRoom.Inventory. A room whose Inventory is
            // null gets no options. For example, linked items Lamp with SortOrder 2 and Chair with
            // SortOrder 5 give the order Chair, Lamp.
            foreach (var inv in Inventory.OrderByDescending(i => i.SortOrder))
            {
                if (ThisRoom.Inventory != null && ThisRoom.Inventory.Any(c => c.PropertyInventoryId == inv.UUID))
                {
                    InvItemsOptions.Add(inv.Name);
                }
            }
            
            OnPropertyChanged("InvItemsOptions");
        }
        
        /// <summary>
        /// Handles the single sub-header ADD button. Step4Visible is checked first, so if Step2 is
        /// also visible a contact is still added. Step2 starts a blank inventory item, and any
        /// other step opens the add-room page.
        /// </summary>
        private async void InspectionAddHandler(object obj)
        {
            if (Step4Visible)
            {
                AddContact(obj);
            }
            else if (Step2Visible)
            {
                AddItemButtonVisible = true;
                OnPropertyChanged("AddItemButtonVisible");
                
                // The blank item takes its group from the current room's type, starts with an
                // empty name and has Update set, so ThisRoom must already be chosen.
                ThisInventory = new PropertyInventory
                {
                    Group = InventoryFilters.GetGroupFromRoom(ThisRoom.Type), Name = "", Update = true
                };
                
                CheckInventory(null);
                DisplaySearch = true;
                OnPropertyChanged("DisplaySearch");
            }
            else
            {
                // Add Room view
                await Navi.PushPage(PageFac.GetPage(Pages.AddRoom));
                MessagingCenter.Send(this, Helpers.Messages.AddRoom, ThisProperty.UUID);
            }
        }

        /// <summary>
        /// Loads the property half of a draft, matching the new-report handler step by step. It
        /// leaves ThisReport, ThisReportInventoryStates and PropertyImage untouched and runs
        /// without a delay, so a report loaded by LoadReportForDraft keeps its states whichever
        /// message comes first.
        /// </summary>
        private void LoadPropertyForDraft(LorreLio.Models.Property arg)
        {
            App.Dialogs.ShowLoading();
            InvItems = new List<string>();
            InvItemsOptions = new List<string>();
            ThisProperty = arg;
            ThisProperty = arg;
            Rooms = new ObservableList<PropertyRooms>(arg.Rooms.Where(r => r.Archived == false).OrderBy(s => s.SortOrder)
                .ThenBy(r => r.Title).ToList());
            Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();
            SubHeaderTitle = "Inspection Report";
            SummaryComment = string.Empty;
            Step1Visible = true;
            Step2Visible = false;
            Step2bVisible = false;
            Step3Visible = false;
            Step4Visible = false;
            IsDirty = false;
            if (ThisProperty.Address.Contains(","))
            {
                PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                // Line breaks after the comma are removed as well, so "1 Main St,\nTown" gives the
                // subheading "Town".
                SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n","");

            }
            else
            {
                PageTitle = ThisProperty.Address;
                SubHeading = "";
            }
            
            Pad = new CustomSignaturePad();
            
            SignatureView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {Pad}
            };
            OnPropertyChanged("SignatureView");
            OnPropertyChanged("Signature");
            
            SaveButtonVisible = true;
            SaveText = "Create";
            BackText = "BACK";
            SetButtonColours();
            App.DisableBack = true;
            SaveSubHeaderButtonVisible = true;
            SubHeaderSaveText = "ADD";
            OnPropertyChanged("SaveSubHeaderButtonVisible");
            OnPropertyChanged("SubHeaderSaveText");
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("BackText");
            OnPropertyChanged("Step1Visible");
            OnPropertyChanged("Step2Visible");
            OnPropertyChanged("Step2bVisible");
            OnPropertyChanged("Step3Visible");
            OnPropertyChanged("Step4Visible");
            OnPropertyChanged("Rooms");
            OnPropertyChanged("ThisProperty");
            OnPropertyChanged("ThisReport");
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("PageTitle");
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("Contacts");
            OnPropertyChanged("ThisReportInventoryStates");
            App.Dialogs.HideLoading();
        }
        
        /// <summary>
        /// Loads the report half of a draft. The name and type are overwritten with the inspection
        /// values whatever the stored report held, and then its saved item conditions are read
        /// back.
        /// </summary>
        private void LoadReportForDraft(PropertyReport arg)
        {
            ThisReport = arg;
            ThisReport.ReportName = "Inspection Report";
            ThisReport.ReportType = "Inspection";
            // States are those whose ReportId equals this report's UUID. An empty result is
            // possible, in which case the photo loop below does nothing.
            ThisReportInventoryStates = RepInvRepo.List().Where(i => i.ReportId == ThisReport.UUID).ToList();
            
            foreach (var state in ThisReportInventoryStates)
            {
                // Each state gets the photos saved for the same report, room and inventory item.
                // The photo repository is listed once per state, so 3 states make 3 List calls.
                var img = RepInvPhotoRepo.List().Where(i =>
                    i.ReportId == ThisReport.UUID && i.RoomId == state.RoomId && i.InventoryId == state.InventoryId);
                state.PhotoUrls = img.ToList();
            }

            // GetCheckInProgressImages gets true here but false for a new report, and the save
            // button reads DONE instead of Create.
            GetCheckInProgressImages(true);
            SaveText = "DONE";
            OnPropertyChanged("SaveButtonVisible");
            OnPropertyChanged("SaveText");
            OnPropertyChanged("ThisReport");
            OnPropertyChanged("ThisReportInventoryStates");
            SetButtonColours();
        }
    }
}

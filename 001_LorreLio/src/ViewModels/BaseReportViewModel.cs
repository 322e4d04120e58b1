/*
 * Drives a multi-step property report screen for check-in, check-out and inspection reports: a
 * room list, one room's items, a single item editor, a summary-comment page and a signing page,
 * each shown by a Step flag. Edits to an item are held as PropertyReportItemCondition entries in
 * ThisReportInventoryStates, keyed by inventory id and room id, and reach the report tables only
 * when SaveRoom or CreateReport runs. LoadRoomItems and CheckInventory read the latest check-in or
 * inspection for the same property so that earlier conditions show beside the current ones.
 * Commands route taps to click handlers that change ThisInventory and the button colours, and
 * BackFunction moves back through the steps, deleting draft rows when the user agrees. ThisReport,
 * ThisProperty, ThisRoom and the repositories are read directly, so they must be set before any
 * command runs.
 */
using Acr.UserDialogs;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.Services;
using LorreLio.Views.Controls;
using Plugin.SpeechRecognition;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using LayoutOptions = Xamarin.Forms.LayoutOptions;

namespace LorreLio.ViewModels
{
    /// <summary>
    /// Shared by the check-in, check-out and inspection screens. Several methods compare the
    /// lowercased runtime type name with checkinviewmodel and inspectionviewmodel to decide whether
    /// the sub-header save button and report titles appear, so renaming those subclasses changes
    /// that behaviour.
    /// </summary>
    public class BaseReportViewModel : BaseViewModel
    {
        #region Colors
        /// <summary>
        /// Button background colours bound by the view. The Set...Colours methods return every
        /// button of a group to its default shade, and the click handlers then give only the chosen
        /// button its highlight shade, so one button per group stands out.
        /// </summary>
        public Color ConditionMissing { get; set; }
        public Color ConditionBad { get; set; }
        public Color ConditionOk { get; set; }
        public Color ConditionGood { get; set; }
        public Color CleanDirty { get; set; }
        public Color CleanOk { get; set; }
        public Color CleanGood { get; set; }
        public Color PresentYes { get; set; }
        public Color PresentNo { get; set; }
        #endregion
        /// <summary>
        /// Rooms of the property. The progress methods set each room's CheckInImage, CheckOutImage
        /// and CheckLastInspectionImage from the draft entries and the last report, then announce
        /// Rooms.
        /// </summary>
        public ObservableList<PropertyRooms> Rooms { get; set; }
        /// <summary>
        /// Items of the open room, rebuilt by LoadRoomItems. Its elements are usually the same
        /// objects held in App.AllInventory, so icons and flags set on them also show up in that
        /// shared list.
        /// </summary>
        public ObservableCollection<PropertyInventory> Inventory { get; set; }

        /// <summary>
        /// Earlier check-in and inspection entries for the item open in CheckInventory, newest
        /// expiry date first. The list is empty for check-in reports.
        /// </summary>
        public List<PropertyReportItemCondition> PreviousInspections { get; set; }
        /// <summary>
        /// Draft entries for this report, looked up by the pair of InventoryId and RoomId.
        /// SaveInventoryAsync and SaveSummaryComment replace the entry for a pair, BackFunction
        /// deletes entries, and SaveRoom and CreateReport stamp them with the report id and write
        /// them out.
        /// </summary>
        public List<PropertyReportItemCondition> ThisReportInventoryStates { get; set; }
        public List<PropertyReport> PreviousCheckInReports { get; set; }
        public List<PropertyReportItemCondition> PreviousCheckInReportItems { get; set; }
        /// <summary>
        /// Filled by GetCheckoutProgressImages with the reports of the current report type for this
        /// property and with their condition rows.
        /// </summary>
        public List<PropertyReport> PreviousCheckOutReports { get; set; }
        public List<PropertyReportItemCondition> PreviousCheckOutReportItems { get; set; }

        /// <summary>
        /// Item being edited. The click handlers write Condition, Cleanliness and ItemIsPresent on
        /// it, and SaveInventoryAsync copies those values into the draft entry.
        /// </summary>
        public PropertyInventory ThisInventory { get; set; }
        public PropertyRooms ThisRoom { get; set; }
        public PropertyReport ThisReport { get; set; }

        /// <summary>
        /// Contact names for the signing picker. SignatureContactIndex indexes into this list, and
        /// the chosen name is matched by exact name against the stored contacts of this property.
        /// </summary>
        public List<string> Contacts { get; set; }
        public List<string> InvItems { get; set; }
        public List<string> InvItemsOptions { get; set; }
        public string SummaryComment { get; set; }
        /// <summary>
        /// Index 0 gives Tenant. Any other index gives Landlord, including the -1 default that
        /// means no contact is picked.
        /// </summary>
        public string Signature
        {
            get
            {
                if(SignatureContactIndex != 0)
                {
                    return "Landlord";
                }
                else
                {
                    return "Tenant";
                }
            }
        }
        public string SelectedContactName { get; set; }
        public string PreviousInspectionsCount { get; set; }
        public View PhotosView { get; set; }
        public View SignatureView { get; set; }
        /// <summary>
        /// Pad read by CheckSignature. AddContact and AddSignature swap in a fresh pad after they
        /// store a signature.
        /// </summary>
        public CustomSignaturePad Pad { get; set; }
        /// <summary>
        /// Notes, ExpiryDate and Supplier are edit buffers for the open item. CheckInventory resets
        /// them or reloads them from a draft, and SaveInventoryAsync copies them into the draft
        /// entry.
        /// </summary>
        public string Notes { get; set; }
        public DateTime ExpiryDate { get; set; }
        
        
        /// <summary>
        /// Shared icons that are assigned to item and history entries. The condition and
        /// cleanliness switches pick GoodCondition, OkCondition, BadCondition or
        /// ConditionMissingImage and fall back to DefaultCondition.
        /// </summary>
        public ImageSource GoodCondition { get; set; } = ImageSource.FromFile("ConditionGood.png");
        public ImageSource BadCondition { get; set; } = ImageSource.FromFile("ConditionBad.png");
        public ImageSource OkCondition { get; set; } = ImageSource.FromFile("ConditionOk.png");
        public ImageSource DefaultCondition { get; set; } = ImageSource.FromFile("ConditionDefault.png");
        public ImageSource ConditionMissingImage { get; set; } = ImageSource.FromFile("ConditionMissing.png");
        /// <summary>
        /// Room progress icons, for not started, partly done and done.
        /// </summary>
        public ImageSource SelectedNot { get; set; } = ImageSource.FromFile("selected_not.png");
        public ImageSource SelectedPartial { get; set; } = ImageSource.FromFile("selected_partial.png");
        public ImageSource Selected { get; set; } = ImageSource.FromFile("selected.png");

        /// <summary>
        /// Notes and photo indicators. A Has variant shows when a draft or earlier entry carries
        /// non-blank notes or at least one photo.
        /// </summary>
        public ImageSource DefaultNotes { get; set; } = ImageSource.FromFile("DefaultNotes.png");
        public ImageSource DefaultPhoto { get; set; } = ImageSource.FromFile("DefaultPhoto.png");
        public ImageSource HasNotes { get; set; } = ImageSource.FromFile("HasNotes.png");
        public ImageSource HasPhoto { get; set; } = ImageSource.FromFile("HasPhoto.png");
        /// <summary>
        /// -1 means no contact is picked. CheckSignature refuses a signature while the index holds
        /// -1, and the signing methods set it back to -1 after storing one.
        /// </summary>
        public int SignatureContactIndex { get; set; } = -1;
        /// <summary>
        /// Step flags select the visible page: 1 is the room list, 2 a room's items, 2b the summary
        /// comment, 3 the item editor and 4 acceptance and signing. These are auto-properties, so
        /// any code that changes them has to raise the change notices itself.
        /// </summary>
        public bool Step1Visible { get; set; }
        public bool Step2Visible { get; set; }
        public bool Step2bVisible { get; set; }
        public bool Step3Visible { get; set; } = true;
        public bool Step4Visible { get; set; }
        /// <summary>
        /// Set by the click handlers and cleared by SaveInventoryAsync. When it is true, leaving
        /// the item editor asks before clearing.
        /// </summary>
        public bool IsDirty { get; set; }
        /// <summary>
        /// Type written onto draft entries and photo rows. ThisReport.ReportType is a separate
        /// value, and it chooses titles, comparison reports and progress routines.
        /// </summary>
        public string ReportType { get; set; }
        public bool ShowHideCondition { get; set; }
        public bool ShowHidePhoto { get; set; }
        public bool ShowHideNotes { get; set; }
        public string PhotoAndNotesLabel { get; set; }
        /// <summary>
        /// Turned on only for Compliance items by CheckInventory. While it is on, ShowHideHowClean
        /// is false.
        /// </summary>
        public bool ShowHidePresentAndValid { get; set; } = false;
        public bool ShowHideExpiryDate { get; set; }
        public bool SupplierVisible { get; set; }
        public string Supplier { get; set; }
        /// <summary>
        /// Computed, not stored, so callers raise its change notice after ItemIsPresent or
        /// ShowHidePresentAndValid changes, as ConditionClick and CheckInventory do.
        /// </summary>
        public bool ShowHideHowClean
        {
            get
            {
                if (ThisInventory == null)
                    return false;

                return ThisInventory.ItemIsPresent && !ShowHidePresentAndValid;
            }
        }
        public bool DisplaySearchResults { get; set; }
        public bool DisplaySearch { get; set; }
        public string AddNewItemName { get; set; }
        public bool MicVisible { get; set; }
        /// <summary>
        /// Also serves as the recording flag. StartMic treats its recording shade as listening and
        /// any other value as idle.
        /// </summary>
        public Color MicColor { get; set; } = Color.FromHex("#B5B5B5");
        public bool ShowPreviousInspections { get; set; } = true;

        /// <summary>
        /// Repositories assigned from outside this class. Nothing here sets them, and the load,
        /// save and delete paths call them directly.
        /// </summary>
        public ISignatureRepositoryRepository SigRepo { get; set; }
        public IReportRepository RepRepo { get; set; }
        public IContactRepository ContRepo { get; set; }
        public IReportInventoryConditionRepository RepInvRepo { get; set; }
        public IReportInventoryConditionPhotoRepository RepInvPhotoRepo { get; set; }
        public IPropertyInventoryRepository PropertyInventoryRepository { get; set; }
        public IRoomInventoryRepository RoomInventoryRepo { get; set; }
        public IRoomRepository RoomRepo { get; set; }
        public IPropertyRepository PropRepo { get; set; }

        /// <summary>
        /// Photos and notes start visible. CheckInventory recalculates every visibility flag from
        /// the group of each item it opens.
        /// </summary>
        public BaseReportViewModel()
        {
            //Set Global Defaults
            ShowHidePhoto = true;
            ShowHideNotes = true;
            PhotoAndNotesLabel = "Photos & Notes";
            SubHeaderTitle = "Reports";
        }

        #region ViewRoom Command

        //Command for view room
        public ICommand ViewRoomCommand
        {
            get
            {
                // Each read of the getter builds a new Command. A room whose Type is exactly
                // Summary Comments opens the comment page, and any other room opens its item list.
                // The step flags are announced here because neither ViewRoom nor
                // ViewSummaryComments announces them.
                return new Command(parameter =>
                {
                    if (parameter is PropertyRooms room)
                    {
                        if(room.Type == "Summary Comments")
                        {
                            ViewSummaryComments(room);
                        }
                        else
                        {
                            ViewRoom(room);
                        }
                        OnPropertyChanged(nameof(Inventory));
                        OnPropertyChanged(nameof(Step1Visible));
                        OnPropertyChanged(nameof(Step2Visible));
                        OnPropertyChanged(nameof(Step2bVisible));
                        OnPropertyChanged(nameof(Step3Visible));
                        OnPropertyChanged(nameof(Step4Visible));
                    }
                });
            }
        }
        #endregion

        #region Inventory Commands

        public ICommand CheckInventoryCommand
        {
            get
            {
                return new Command(parameter =>
                {
                    // Parameters that are not inventory items are ignored, and the same holds for
                    // the other item commands below.
                    if (parameter is PropertyInventory inv)
                    {
                        CheckInventory(inv);
                    }
                });
            }
        }

        //Command for when clean buttons pressed
        public ICommand CleanCommand
        {
            get
            {
                // The parameter string goes straight to CleanlinessClick, which compares it
                // case-insensitively with CLEAN, OK and DIRTY.
                return new Command(CleanlinessClick);
            }
        }

        //Command for when present button pressed
        public ICommand PresentCommand
        {
            get
            {
                // The parameter is compared case-insensitively with YES and NO.
                return new Command(PresentClick);
            }
        }

        //Command for when condition button pressed
        public ICommand ConditionCommand
        {
            get
            {
                // The parameter is compared case-insensitively with MISSING, GOOD, OK and BAD.
                return new Command(ConditionClick);
            }
        }

        //Command for when condition button is long pressed
        public ICommand AllGoodCommand
        {
            get
            {
                // A long press marks the item good in one step and saves it without leaving the
                // room's item list.
                return new Command(parameter =>
                {
                    if (parameter is PropertyInventory obj)
                    {
                        AllGoodClick(obj);
                    }
                });
            }
        }

        public ICommand ShowAllGoodCommand
        {
            get
            {
                return new Command(parameter =>
                {
                    // Shows the quick-set tick on one item before the long-press path is used.
                    if (parameter is PropertyInventory obj)
                    {
                        ShowAllGood(obj);
                    }
                });
            }
        }

        public ICommand AddPhotoCommand
        {
            get
            {
                // Adds a photo to the item open in the editor.
                return new Command(AddPhoto);
            }
        }

        public ICommand StartMicCommand
        {
            get
            {
                // Toggles dictation into Notes.
                return new Command(StartMic);
            }
        }
        #endregion

        #region Back/Save/SubHeaderSave
        //Command for back button press
        public override ICommand BackCommand
        {
            get
            {
                return new Command(BackFunction);
            }
        }
        //Command for save button
        public override ICommand SaveCommand
        {
            get
            {
                // The step flags are tested in this order, and only the first true one acts. In
                // the item editor the awaited save returns to the room page, so RefreshScreen has
                // to follow it for the bindings to see the new step and inventory. From the room
                // list or the signing page, CreateReport handles both cases: the first call moves
                // to signing and the second completes the report.
                return new Command(async (o) =>
                {
                    if (Step3Visible)
                    {
                        await SaveInventoryAsync(true);
                        RefreshScreen();
                        // Only these two subclasses, matched by lowercased runtime type name, show
                        // the sub-header save button again after an item save.
                        if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() == "inspectionviewmodel")
                        {
                            SaveSubHeaderButtonVisible = true;
                            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                        }
                    }
                    else if (Step2Visible)
                    {
                        SaveRoom();
                    }
                    else if (Step1Visible || Step4Visible)
                    {
                        CreateReport();
                    }
                    else if (Step2bVisible)
                    {
                        SaveSummaryComment();
                    }
                });
            }
        }
        /// <summary>
        /// Raises change notices for the page header, the buttons, the step flags and Inventory
        /// after changes that did not announce themselves.
        /// </summary>
        public void RefreshScreen()
        {
            OnPropertyChanged(nameof(ThisRoom));
            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
            OnPropertyChanged(nameof(SaveText));
            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SubHeaderTitle));
            OnPropertyChanged(nameof(BackText));
            OnPropertyChanged(nameof(Inventory));
            OnPropertyChanged(nameof(Step1Visible));
            OnPropertyChanged(nameof(Step2Visible));
            OnPropertyChanged(nameof(Step2bVisible));
            OnPropertyChanged(nameof(Step3Visible));
            OnPropertyChanged(nameof(Step4Visible));
        }
        //Command for Subheader save button
        public ICommand SubHeaderSaveCommand
        {
            get
            {
                // On the signing page this button reads ADD. It records the current contact's
                // signature when it can, then opens the add-contact page.
                return new Command(AddContact);
            }
        }
        #endregion

        #region Set Colors

        //Set the condition button colours to default
        public void SetConditionColours()
        {
            // Called before each condition highlight, so only the newly chosen condition button
            // keeps its highlight shade.
            ConditionBad = Color.FromHex("#F9E0DA");
            ConditionOk = Color.FromHex("#FEF5CF");
            ConditionGood = Color.FromHex("#E8F8DC");
            ConditionMissing = Color.FromHex("#F6F6F6");
            OnPropertyChanged(nameof(ConditionBad));
            OnPropertyChanged(nameof(ConditionOk));
            OnPropertyChanged(nameof(ConditionGood));
            OnPropertyChanged(nameof(ConditionMissing));
        }

        //Set the cleanliness colors to default
        public void SetCleanlinessColors()
        {
            CleanDirty = Color.FromHex("#F9E0DA");
            CleanOk = Color.FromHex("#FEF5CF");
            CleanGood = Color.FromHex("#E8F8DC");
            OnPropertyChanged(nameof(CleanDirty));
            OnPropertyChanged(nameof(CleanOk));
            OnPropertyChanged(nameof(CleanGood));
        }

        //Set the present colors to default
        public void SetPresentColors()
        {
            PresentNo = Color.FromHex("#F9E0DA");
            PresentYes = Color.FromHex("#E8F8DC");
            OnPropertyChanged(nameof(PresentYes));
            OnPropertyChanged(nameof(PresentNo));
        }

        //Set All buttons to default
        public void SetButtonColours()
        {
            // Used when an item opens and after a save, so no highlight from the previous item
            // remains.
            SetConditionColours();
            SetCleanlinessColors();
            SetPresentColors();
        }
        #endregion

        #region Clicks

        //Check whather the inventory item is clean, ok or dirty
        public void CleanlinessClick(object obj)
        {
            // A null value, as from a saved entry with no cleanliness, leaves the colours and the
            // item unchanged.
            if (obj == null)
                return;

            IsDirty = true;

            SetCleanlinessColors();

            // The value is stored as given, not upper-cased. For example, Clean highlights the
            // clean button through ToUpper but is saved as Clean. An unknown value clears all
            // highlights and is still stored.
            var clean = obj?.ToString();

            switch (clean.ToUpper())
            {
                case "CLEAN":
                    CleanGood = Color.FromHex("#44ab43");
                    OnPropertyChanged(nameof(CleanGood));
                    break;
                case "OK":
                    CleanOk = Color.FromHex("#f8ce06");
                    OnPropertyChanged(nameof(CleanOk));
                    break;
                case "DIRTY":
                    CleanDirty = Color.FromHex("#e4332a");
                    OnPropertyChanged(nameof(CleanDirty));
                    break;
            }
            ThisInventory.Cleanliness = clean;
            OnPropertyChanged(nameof(ThisInventory));
        }

        //Check whether the inventory item is present
        public void PresentClick(object obj)
        {
            // Choosing present sets the condition to GOOD, and choosing absent sets it to BAD,
            // which overwrites any condition chosen earlier. CheckInventory calls ConditionClick
            // afterwards to restore a saved condition.
            IsDirty = true;
            SetPresentColors();

            // Values other than yes and no only reset the colours and raise the notice.
            var present = obj?.ToString();

            switch (present.ToUpper())
            {
                case "YES":
                    ThisInventory.ItemIsPresent = true;
                    ThisInventory.Condition = "GOOD";
                    PresentYes = Color.FromHex("#44ab43");
                    OnPropertyChanged(nameof(PresentYes));
                    break;
                case "NO":
                    ThisInventory.ItemIsPresent = false;
                    ThisInventory.Condition = "BAD";
                    PresentNo = Color.FromHex("#e4332a");
                    OnPropertyChanged(nameof(PresentNo));
                    break;
            }
            OnPropertyChanged(nameof(ThisInventory));
        }

        //Long Tap Function
        public async void AllGoodClick(PropertyInventory obj)
        {
            // Sets present, CLEAN and GOOD directly instead of going through the click handlers,
            // so no button colours change. Notes, supplier and the photo buffer are emptied, so
            // the saved entry carries no notes and no photos.
            ThisInventory = obj;

            ThisInventory.QuickSetGoodVisible = false;
            ThisInventory.ItemIsPresent = true;
            ThisInventory.Cleanliness = "CLEAN";
            ThisInventory.Condition = "GOOD";
            Notes = string.Empty;
            Supplier = string.Empty;
            Images = new List<PropertyReportItemConditionPhotos>();
            ThisInventory.ConditionImage = GoodCondition;

            // loadRoom false keeps the room's item list open instead of reloading it through
            // ViewRoom.
            await SaveInventoryAsync(false);

            OnPropertyChanged("QuickSetGoodVisible");
            OnPropertyChanged(nameof(ThisInventory));
            OnPropertyChanged(nameof(Inventory));
            OnPropertyChanged(nameof(ThisRoom));
        }

        public void ShowAllGood(PropertyInventory obj)
        {
            // ThisInventory changes even for Key, Utility and Compliance items, which never get
            // the tick. For any other item, every tick in the room is hidden first so only this
            // one shows.
            ThisInventory = obj;

            if (obj.Group == "Key" || obj.Group == "Utility" || obj.Group == "Compliance")
                return;

            ResetQuickTick();

            ThisInventory.QuickSetGoodVisible = true;

            OnPropertyChanged("QuickSetGoodVisible");
            OnPropertyChanged(nameof(ThisInventory));
            OnPropertyChanged(nameof(Inventory));

        }

        public void ResetQuickTick()
        {
            // Walks Inventory, so a room must already be loaded.
            foreach (PropertyInventory i in Inventory)
            {
                i.QuickSetGoodVisible = false;
            }
        }

        //Clicks which button was selected
        public void ConditionClick(object obj)
        {
            // Presence is set to true first, and only MISSING turns it off again. Picking any
            // other condition after marking the item absent therefore makes the item present.
            if (obj == null)
                return;

            IsDirty = true;

            SetConditionColours();

            var condition = obj?.ToString();

            ThisInventory.ItemIsPresent = true;

            switch (condition.ToUpper())
            {
                case "MISSING":
                    ThisInventory.ItemIsPresent = false;
                    ConditionMissing = Color.FromHex("#3B3B3B");
                    OnPropertyChanged(nameof(ConditionMissing));
                    break;
                case "GOOD":
                    ConditionGood = Color.FromHex("#46af46");
                    OnPropertyChanged(nameof(ConditionGood));
                    break;
                case "OK":
                    ConditionOk = Color.FromHex("#f8cf06");
                    OnPropertyChanged(nameof(ConditionOk));
                    break;
                case "BAD":
                    ConditionBad = Color.FromHex("#e5362d");
                    OnPropertyChanged(nameof(ConditionBad));
                    break;
            }
            // Stored as given. Readers elsewhere lower-case it, so Good and GOOD both map to the
            // good icon.
            ThisInventory.Condition = condition;
            OnPropertyChanged(nameof(ThisInventory));
            // The cleanliness section depends on ItemIsPresent, which may have just changed.
            OnPropertyChanged(nameof(ShowHideHowClean));
        }

        //SaveInventory data start load room data
        public void ViewRoom(PropertyRooms room)
        {
            // Swipe gestures on the home page stay off while a room is open. ExitReport and
            // CreateReport turn them back on.
            SaveSubHeaderButtonVisible = false;
            ViewModelLocator.HomePage.IsGestureEnabled = false;
            if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() == "inspectionviewmodel")
            {
                SaveSubHeaderButtonVisible = true;
            }

            // Items are loaded before the step flags change, so the room page opens with its list
            // already built.
            LoadRoomItems(room);

            Step1Visible = false;
            Step2Visible = true;
            Step3Visible = false;
            Step4Visible = false;
            // The back button reads CLEAR because going back from the room page offers to wipe
            // that room's draft entries.
            BackText = "CLEAR";
            SaveButtonVisible = true;
            SaveText = "DONE";
            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SaveText));
            OnPropertyChanged(nameof(BackText));
        }

        //SaveInventory data start load room data
        public void ViewSummaryComments(PropertyRooms room)
        {
            //Override GC to release any memory leaks first.
            GC.Collect();

            // The room's first inventory link becomes the comment item, and a room with no links
            // opens nothing. When that id is not in App.AllInventory, an unnamed Inventory-group
            // placeholder without a UUID is used, and SaveSummaryComment later inserts it as a new
            // item.
            if (room.Inventory == null || !room.Inventory.Any())
                return;

            var summaryCommentInv = App.AllInventory.FirstOrDefault(c => c.UUID == room.Inventory.First().PropertyInventoryId);
            ThisInventory = summaryCommentInv;
            if (summaryCommentInv == null)
            {
                ThisInventory = summaryCommentInv = new PropertyInventory { Group = "Inventory" };
            }

            SaveSubHeaderButtonVisible = false;
            ViewModelLocator.HomePage.IsGestureEnabled = false;
            LoadRoomItems(room);

            Step1Visible = false;
            Step2Visible = false;
            Step2bVisible = true;
            Step3Visible = false;
            Step4Visible = false;
            SaveButtonVisible = true;
            // LoadRoomItems shows the sub-header save button for check-in reports, so it is hidden
            // again after that call.
            SaveSubHeaderButtonVisible = false;
            SaveText = "Done";
            BackText = "BACK";

            OnPropertyChanged(nameof(SummaryComment));
            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
            OnPropertyChanged(nameof(SaveText));
        }

        //When given a room load all items within room
        public void LoadRoomItems(PropertyRooms room)
        {
            //For each image option perform the same process
            //Get the previous inspection version of the item and set that image
            //if there is no previous inspection you must use the previous check in version
            //If there is neither of those two then use the default as it is a new option

            PropertyReport lastReport = null;
            // ThisRoom is set first because the photo filter below and every later save read it.
            ThisRoom = room;

            // The title defaults to Check In and is replaced for CheckOut and Inspection, so any
            // other report type keeps the Check In wording.
            SubHeaderTitle = $"Check In {room.Title}";

            if (ThisReport.ReportType == "CheckOut")
            {
                SubHeaderTitle = $"Check Out {room.Title}";
            }

            if (ThisReport.ReportType == "Inspection")
            {
                SubHeaderTitle = $"Inspect {room.Title}";
            }

            if(ThisReport.ReportType =="CheckIn")
            {
                SaveSubHeaderButtonVisible = true;
            }

            // A new list replaces the old one, so the view rebinds to this room only.
            Inventory = new ObservableList<PropertyInventory>();

            if (room.Inventory != null)
            {
                // Reports, condition rows and photo rows are read fresh from the repositories on
                // each visit.
                AllReports = new ObservableCollection<PropertyReport>(RepRepo.List().ToList());
                AllInventory = new ObservableCollection<PropertyReportItemCondition>(RepInvRepo.List().ToList());
                AllInventoryPhotos = new ObservableCollection<PropertyReportItemConditionPhotos>(RepInvPhotoRepo.List().ToList());
                
                if (ThisReport.ReportType == "CheckOut" || ThisReport.ReportType =="Inspection")
                {
                    // The comparison report is the latest-dated CheckIn or Inspection report for
                    // this property. For example, with a check-in and a later inspection, the
                    // inspection is used. Check-in reports skip this step and show no earlier
                    // values.
                    lastReport = AllReports
                    .OrderBy(i => i.Date)
                    .Where(r => {
                        if (r.ReportType == "CheckIn" || r.ReportType == "Inspection")
                        {
                            return r.PropertyUUID == ThisProperty.UUID;
                        }
                        else
                        {
                            return false;
                        }
                    }).LastOrDefault();
                }

                

                // Archived links are skipped. An id with no match in App.AllInventory still gets a
                // row, as an empty Inventory-group placeholder.
                foreach (var inv in room.Inventory.Where(x => x.Archived == false))
                {
                    var AddInv = App.AllInventory.FirstOrDefault(c => c.UUID == inv.PropertyInventoryId);

                    if(AddInv == null)
                        AddInv = new PropertyInventory { Group = "Inventory" };

                    // Every icon and text is reset first, so values from an earlier visit do not
                    // carry over on these shared objects.
                    AddInv.ConditionImage = DefaultCondition;
                    AddInv.NotesImage = DefaultNotes;
                    AddInv.PhotoImage = DefaultPhoto;

                    AddInv.ConditionImageCheckin = DefaultCondition;
                    AddInv.NotesImageCheckin = DefaultNotes;
                    AddInv.PhotoImageCheckin = DefaultPhoto;

                    AddInv.ReportGroupSpecificText = string.Empty;
                    AddInv.ReportGroupSpecificTextCheckin = string.Empty;
                    AddInv.QuickSetGoodVisible = false;

                    if (ThisReport.ReportType == "CheckOut"|| ThisReport.ReportType == "Inspection")
                    {
                        if (lastReport != null)
                        {
                            // The Checkin-suffixed properties show the comparison report's entry
                            // beside the current one. If several entries match, the last one is
                            // used.
                            var r = AllInventory
                                        .LastOrDefault(i => i.ReportId == lastReport?.UUID &&
                                                            i.InventoryId == AddInv.UUID &&
                                                            i.RoomId == inv.PropertyRoomId);

                            if (r != null)
                            {
                                r.PhotoUrls = AllInventoryPhotos
                                                .Where(c => c.RoomId == ThisRoom.UUID &&
                                                    c.InventoryId == AddInv.UUID &&
                                                        (c.ReportType == "CheckIn" || c.ReportType == "Inspection") && c.ReportId == lastReport.UUID).ToList();


                                AddInv.NotesImageCheckin = string.IsNullOrWhiteSpace(r.Notes) ? DefaultNotes : HasNotes;
                                AddInv.PhotoImageCheckin = r.PhotoUrls != null && r.PhotoUrls.Count > 0 ? HasPhoto : DefaultPhoto;

                                // For Utility and Key items, the earlier notes text is shown as
                                // the group-specific text.
                                if (AddInv.Group == "Utility")
                                {
                                    AddInv.ReportGroupSpecificTextCheckin = r.Notes;
                                }
                                if (AddInv.Group == "Key")
                                {
                                    AddInv.ReportGroupSpecificTextCheckin = r.Notes;
                                }

                                // A condition outside the four known values leaves the default
                                // icon.
                                switch (r.Condition?.ToLower())
                                {
                                    case "missing":
                                        AddInv.ConditionImageCheckin = ConditionMissingImage;
                                        break;
                                    case "good":
                                        AddInv.ConditionImageCheckin = GoodCondition;
                                        break;
                                    case "ok":
                                        AddInv.ConditionImageCheckin = OkCondition;
                                        break;
                                    case "bad":
                                        AddInv.ConditionImageCheckin = BadCondition;
                                        break;
                                }
                            }
                        }
                    }

                    // Draft entries overlay the current-column icons. Any item that has a draft
                    // entry also makes the save button read DONE.
                    if (ThisReportInventoryStates != null)
                    {
                        var savedState = ThisReportInventoryStates.Where(c => c.InventoryId ==
                                                                                inv.PropertyInventoryId && c.RoomId == inv.PropertyRoomId).FirstOrDefault();
                        if (savedState != null)
                        {

                            SaveButtonVisible = true;
                            SaveText = "DONE";

                            AddInv.NotesImage = string.IsNullOrWhiteSpace(savedState.Notes) ? DefaultNotes : HasNotes;
                            AddInv.PhotoImage = savedState.PhotoUrls != null && savedState.PhotoUrls.Count > 0 ? HasPhoto : DefaultPhoto;

                            if (AddInv.Group == "Utility")
                            {
                                AddInv.ReportGroupSpecificText = savedState.Notes;
                            }
                            if (AddInv.Group == "Key")
                            {
                                AddInv.ReportGroupSpecificText = savedState.Notes;
                            }
                            // Compliance items take their icon from the item's own ItemIsPresent
                            // flag, not from the draft entry, and copy the draft's expiry date.
                            if (AddInv.Group == "Compliance")
                            {
                                if (AddInv.ItemIsPresent)
                                    AddInv.ConditionImage = GoodCondition;
                                else
                                    AddInv.ConditionImage = BadCondition;

                                AddInv.ExpiryDate = savedState.ExpiryDate;
                            }
                            else
                            {
                                switch (savedState.Condition?.ToLower())
                                {
                                    case "missing":
                                        AddInv.ConditionImage = ConditionMissingImage;
                                        break;
                                    case "good":
                                        AddInv.ConditionImage = GoodCondition;
                                        break;
                                    case "ok":
                                        AddInv.ConditionImage = OkCondition;
                                        break;
                                    case "bad":
                                        AddInv.ConditionImage = BadCondition;
                                        break;
                                }
                            }
                        }
                    }

                    Inventory.Add(AddInv);
                }
            }
        }

        /// <summary>
        /// This method will allow the user to select between both landlord and tenant via a photo icon.
        /// When the user changes lists - any previously signed signatures will appear.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckSignature()
        {
            // The pad is read as PNG, and a null or empty stream counts as unsigned. On failure
            // the loading overlay is hidden because CreateReport shows it before calling here.
            var sigResult = await Pad.GetImageStreamAsync(SignatureImageFormat.Png);
            if (sigResult != null && sigResult.Length != 0 && SignatureContactIndex != -1)
            {
                // The bytes are kept on ThisReport.SignatureImage, and the Signature records added
                // by CreateReport, AddContact and AddSignature copy them from there.
                ThisReport.SignatureImage = ImageHelper.ReadFully(sigResult);
                return true;
            }
            else
            {
                App.Dialogs.HideLoading();
                await App.Dialogs.AlertAsync("Please choose a contact and sign for this report before submitting");
                return false;
            }
        }
        #endregion

        internal void UpdateMicPermission()
        {
            // On Android the mic button is always hidden.
            if(Device.RuntimePlatform == Device.Android)
            {
                MicVisible = false;
                OnPropertyChanged(nameof(MicVisible));
                return;
            }
            // Elsewhere the button turns visible only when permission comes back Available. Any
            // other result raises the change notice but leaves MicVisible as it was.
            if(Speech != null)
            {
                Speech.RequestPermission().Subscribe(o =>
                {
                    if(o == SpeechRecognizerStatus.Available)
                    {
                        MicVisible = true;
                    }
                    OnPropertyChanged(nameof(MicVisible));
                });
            }
        }

        #region Save Methods

        public ISpeechRecognizer Speech { get; set; }
        public bool AddItemButtonVisible { get; set; }

        /// <summary>
        /// Restores swipe gestures and App.DisableBack while leaving the report. Back is the base
        /// navigation call.
        /// </summary>
        private void ExitReport()
        {
            ViewModelLocator.HomePage.IsGestureEnabled = true;
            Back(null);
            BackText = "CANCEL";
            App.DisableBack = false;
            OnPropertyChanged(nameof(BackText));
        }

        /// <summary>
        /// Resets the sub-header label to ADD and passes false, so leaving a room asks before
        /// clearing its drafts.
        /// </summary>
        public void BackFunction()
        {
            SubHeaderSaveText = "ADD";
            OnPropertyChanged(nameof(SubHeaderSaveText));
            BackFunction(false);
        }

        public async void BackFunction(bool hasBeenSaved)
        {
            // The sub-header button is hidden first, and the step blocks below show it again for
            // the check-in and inspection screens. Every block that changes the step flags only
            // turns on a step whose block was already tested, so one call moves back one level.
            SaveSubHeaderButtonVisible = false;
            AddNewItemName = string.Empty;

            if (Step1Visible)
            {
                // okText is Discard and cancelText is Save, so a false result means Save. The
                // draft stays in storage and the report list is told to refresh.
                var discard = await App.Dialogs.ConfirmAsync("Do you wish to save and resume this report later?", "Save for later?", "Discard", "Save");
                if (!discard)
                {
                    ExitReport();
                    MessagingCenter.Send(this, Messages.UpdateReports);
                }
                else
                {
                    var result = await App.Dialogs.ConfirmAsync("Are you sure you want to discard this report? This report data cannot be recovered", "Discard Report?", "Discard", "Cancel");
                    // Confirming discard deletes every draft condition row and the report row, but
                    // only when the report already has an id. Cancelling keeps the room list open.
                    if (result)
                    {
                        //clear temp data
                        if(ThisReport.UUID!= null)
                        {
                            foreach (var s in ThisReportInventoryStates)
                            {
                                RepInvRepo.Delete(s.UUID.Value);
                            }

                            RepRepo.Delete(ThisReport.UUID.Value);

                            MessagingCenter.Send(this, Messages.UpdateReports);
                        }
                        ExitReport();
                    }
                    else if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() == "inspectionviewmodel")
                    {
                        if (this.GetType().Name.ToLower() == "checkinviewmodel")
                        {
                            SubHeaderTitle = "Check In Report";
                        }
                        else
                        {
                            SubHeaderTitle = "Inspection Report";
                        }
                        SaveSubHeaderButtonVisible = true;
                        OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                        OnPropertyChanged(nameof(SubHeaderTitle));
                    }
                }
            }

            if (Step2Visible || Step2bVisible)
            {
                // SaveRoom and SaveSummaryComment pass true and skip this prompt. The summary page
                // never prompts.
                if (Step2Visible && hasBeenSaved == false)
                {
                    var clear = await App.Dialogs.ConfirmAsync("This will clear this rooms data. Are you sure you wish to continue?","",
                                "Clear", "Cancel");

                    if (clear)
                    {
                        // Clearing deletes this room's draft rows and their photo rows from
                        // storage, then drops them from the list.
                        foreach (var state in ThisReportInventoryStates.Where(r => r.RoomId == ThisRoom.UUID))
                        {
                            if (state.UUID.HasValue)
                            {
                                RepInvRepo.Delete(state.UUID.Value);
                            }
                            if (state.PhotoUrls != null)
                            {
                                foreach (var photo in state.PhotoUrls)
                                {
                                    if (photo.UUID.HasValue)
                                    {
                                        RepInvPhotoRepo.Delete(photo.UUID.Value);
                                    }
                                }
                            }
                        }

                        ThisReportInventoryStates.RemoveAll(r => r.RoomId ==ThisRoom.UUID);

                        // The room is marked not started on the image for the current report type:
                        // check-out for CheckOut and check-in for every other type.
                        if (ThisReport.ReportType == "CheckOut")
                        {
                            ThisRoom.CheckOutImage = SelectedNot;
                        }
                        else
                        {
                            ThisRoom.CheckInImage = SelectedNot;
                        }
                    }
                    else
                        return;
                }

                // Back on the room list, the save button reads FINISH and runs CreateReport.
                SaveButtonVisible = true;
                SaveText = "FINISH";
                BackText = "BACK";
                Step1Visible = true;
                Step2Visible = false;
                Step2bVisible = false;
                Step3Visible = false;
                Step4Visible = false;
                OnPropertyChanged(nameof(BackText));
                OnPropertyChanged(nameof(SaveText));
                OnPropertyChanged(nameof(SaveButtonVisible));
                OnPropertyChanged(nameof(Step1Visible));
                OnPropertyChanged(nameof(Step2Visible));
                OnPropertyChanged(nameof(Step2bVisible));
                OnPropertyChanged(nameof(Step3Visible));
                OnPropertyChanged(nameof(Step4Visible));
                if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() =="inspectionviewmodel")
                {
                    if (this.GetType().Name.ToLower() == "checkinviewmodel")
                    {
                        SubHeaderTitle = "Check In Report";
                    }
                    else
                    {
                        SubHeaderTitle = "Inspection Report";
                    }
                    SaveSubHeaderButtonVisible = true;
                    OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                    OnPropertyChanged(nameof(SubHeaderTitle));
                }
            }

            if (Step3Visible)
            {
                // If nothing was edited since the last save, the editor closes without asking.
                bool clear = true;
                if (IsDirty)
                {
                    clear = await App.Dialogs.ConfirmAsync("Leaving will clear entered data, are you sure?", "", "Clear", "Cancel");

                }
                if (clear)
                {
                    SubHeaderTitle = ThisRoom.Title;
                    Step1Visible = false;
                    Step2Visible = true;
                    Step2bVisible = false;
                    Step3Visible = false;
                    Step4Visible = false;
                    OnPropertyChanged(nameof(Step1Visible));
                    OnPropertyChanged(nameof(Step2Visible));
                    OnPropertyChanged(nameof(Step2bVisible));
                    OnPropertyChanged(nameof(Step3Visible));
                    OnPropertyChanged(nameof(Step4Visible));
                    // Leaving also deletes any draft entry already stored for this item in this
                    // room, including one saved on an earlier visit, and resets the item's icons
                    // to their defaults.
                    if (ThisInventory != null)
                    {
                        //Remove saved data for this item
                        foreach (var state in ThisReportInventoryStates.Where(r =>
                                r.RoomId == ThisRoom.UUID && r.InventoryId == ThisInventory.UUID))
                        {
                            if (state.UUID.HasValue)
                            {
                                RepInvRepo.Delete(state.UUID.Value);
                            }
                            if (state.PhotoUrls != null)
                            {
                                foreach (var photo in state.PhotoUrls)
                                {
                                    if (photo.UUID.HasValue)
                                    {
                                        RepInvPhotoRepo.Delete(photo.UUID.Value);
                                    }
                                }
                            }
                        }
                        //Remove From Dictionary
                        ThisReportInventoryStates.RemoveAll(r =>
                                r.RoomId == ThisRoom.UUID && r.InventoryId == ThisInventory.UUID);
                        //Set Images Back To Default
                        ThisInventory.NotesImage = DefaultNotes;
                        ThisInventory.PhotoImage = DefaultPhoto;
                        ThisInventory.ConditionImage = DefaultCondition;
                    }
                    if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() == "inspectionviewmodel")
                    {
                        // The search box is cleared so a half-typed new item name does not remain.
                        MessagingCenter.Send(this, "ClearSearchInput");
                        SubHeaderTitle = $"Check in {ThisRoom.Title}";
                        SaveSubHeaderButtonVisible = true;
                        OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                    }
                    OnPropertyChanged(nameof(SubHeaderTitle));
                }
            }

            if (Step4Visible)
            {
                // From the signing page, back returns to the room list.
                SaveButtonVisible = true;
                SaveText = "FINISH";
                Step1Visible = true;
                Step2Visible = false;
                Step2bVisible = false;
                Step3Visible = false;
                Step4Visible = false;
                OnPropertyChanged(nameof(SaveText));
                OnPropertyChanged(nameof(SaveButtonVisible));
                OnPropertyChanged(nameof(Step1Visible));
                OnPropertyChanged(nameof(Step2Visible));
                OnPropertyChanged(nameof(Step2bVisible));
                OnPropertyChanged(nameof(Step3Visible));
                OnPropertyChanged(nameof(Step4Visible));
                if (this.GetType().Name.ToLower() == "checkinviewmodel" || this.GetType().Name.ToLower() == "inspectionviewmodel")
                {
                    if (this.GetType().Name.ToLower() == "checkinviewmodel")
                    {
                        SubHeaderTitle = "Check In Report";
                    }
                    else
                    {
                        SubHeaderTitle = "Inspection Report";
                    }
                    SaveSubHeaderButtonVisible = true;
                    OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                    OnPropertyChanged(nameof(SubHeaderTitle));
                }

            }
            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
        }

        #endregion

        #region General Logic Methods

        //Check a specific inventory item for given criteria
        public void CheckInventory(PropertyInventory Inv)
        {
            System.GC.Collect();
            // A null argument keeps the current ThisInventory.
            if (Inv != null)
            {
                ThisInventory = Inv;
                DisplaySearch = false;
                OnPropertyChanged(nameof(DisplaySearch));
            }
            //Set all 
            SetButtonColours();

            // Each item gets a fresh photo buffer, and saved photos are copied back into it below.
            Images = new List<PropertyReportItemConditionPhotos>();

            Step1Visible = false;
            Step2Visible = false;
            Step3Visible = true;
            Step4Visible = false;

            // The address is split at its first comma. For example, Part1, Part2 gives the title
            // Part1 and the subheading " Part2" with line breaks removed, or an empty subheading
            // on phones. Without a comma the whole address becomes the title and the subheading
            // keeps its old value.
            if (ThisProperty.Address.Contains(","))
            {
                PageTitle = ThisProperty.Address.Substring(0, ThisProperty.Address.IndexOf(","));
                SubHeading = (Device.Idiom == TargetIdiom.Phone) ? "" : 
                    ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
            }
            else
                PageTitle = ThisProperty.Address;

            SubHeaderTitle = $"Check In {ThisInventory.Name}";

            if (ThisReport.ReportType == "CheckOut")
            {
                SubHeaderTitle = $"Check Out {ThisInventory.Name}";
            }

            if (ThisReport.ReportType == "Inspection")
            {
                SubHeaderTitle = $"Inspect {ThisInventory.Name}";
            }

            SaveButtonVisible = true;
            SaveText = "DONE";

            PhotosView = null;
            Notes = string.Empty;
            // Expiry starts at the current UTC time and the ratings start blank. They are replaced
            // only when a saved state for this item in this room exists.
            ExpiryDate = DateTime.UtcNow;
            Supplier = string.Empty;
            ThisInventory.Condition = ThisInventory.Cleanliness = null;


            // Both ratings were just cleared, so every non-Compliance item starts as present. A
            // Compliance item whose ExpiryDate is not null replays its own ItemIsPresent through
            // PresentClick to colour the buttons, which also sets Condition to GOOD or BAD.
            if((string.IsNullOrEmpty(ThisInventory.Condition) || ThisInventory.Condition != "MISSING") && ThisInventory.Group != "Compliance")
            {
                ThisInventory.ItemIsPresent = true;
            }
            else
            {
                if(ThisInventory.Group == "Compliance")
                {
                    if(ThisInventory.ExpiryDate != null)
                    {
                        if (ThisInventory.ItemIsPresent)
                            PresentClick("Yes");
                        else
                            PresentClick("No");
                    }
                }
            }
            BackText = "CLEAR";

            if (ThisReportInventoryStates != null)
            {
                var savedState = ThisReportInventoryStates.Where(c => c.InventoryId ==
                                    ThisInventory.UUID && c.RoomId == ThisRoom.UUID).FirstOrDefault();

                // A saved draft is replayed through the click handlers in this order: PresentClick
                // sets presence and a GOOD or BAD condition, CleanlinessClick sets cleanliness,
                // and ConditionClick restores the saved condition and presence last. For example,
                // IsPresent false with Condition null leaves the item absent and BAD, because
                // ConditionClick ignores null, while Condition OK makes it present and OK.
                if (savedState != null)
                {
                    ExpiryDate = savedState.ExpiryDate;
                    Notes = savedState.Notes;
                    Supplier = savedState.Supplier;
                    PresentClick(savedState.IsPresent ? "Yes" : "No");
                    CleanlinessClick(savedState.Cleanliness);
                    ConditionClick(savedState.Condition);
                    // PhotosView was cleared above, so a new strip and a new InventoryImages list
                    // are created here.
                    if (PhotosView == null)
                    {
                        PhotosView = new StackLayout { Orientation = StackOrientation.Horizontal };
                        ThisInventory.InventoryImages = new List<PropertyReportItemConditionPhotos>();
                    }
                    OnPropertyChanged(nameof(PhotosView));
                    if (savedState.PhotoUrls != null)
                    {
                        // Each stored photo is shown from its bytes and recorded twice: as a path
                        // record in InventoryImages and as a byte record in Images, which the next
                        // save writes into the draft. Tapping a thumbnail asks, then removes it
                        // from the strip and its path record from InventoryImages.
                        foreach (var photo in savedState.PhotoUrls)
                        {
                            //Each time we show the screen we load from the PhotoUrls List
                            var image = new Image { Source = ImageSource.FromStream(() => new MemoryStream(photo.PhotoBinary)) };
                            image.HeightRequest = 50;


                            image.VerticalOptions = LayoutOptions.Center;
                            image.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async () =>
                                {
                                    if (await App.Dialogs.ConfirmAsync("Remove this photo?"))
                                    {
                                        ((StackLayout)PhotosView).Children.Remove(image);

                                        ThisInventory.InventoryImages.RemoveAll(i => i.PhotoUrl == photo.PhotoUrl);
                                    }
                                })
                            });


                            ((StackLayout)PhotosView).Children.Add(image);

                            ThisInventory.InventoryImages.Add(new PropertyReportItemConditionPhotos
                            {
                                PhotoUrl = photo.PhotoUrl,
                                InventoryId = ThisInventory.UUID.Value,
                                RoomId = savedState.RoomId
                            });

                            // The stored photo id is kept when present, so the entry keeps the
                            // same id across saves.
                            Images.Add(new PropertyReportItemConditionPhotos
                            {
                                UUID = photo.UUID ?? Guid.NewGuid(),
                                PhotoBinary = photo.PhotoBinary,
                                InventoryId = ThisInventory.UUID.Value,
                                ReportId = ThisReport.UUID.Value,
                                ReportType = ReportType,
                                RoomId = savedState.RoomId
                            });
                            OnPropertyChanged(nameof(PhotosView));
                        }
                    }


                }
            }

            //Need PreviousInspections

            ShowPreviousInspections = true;

            // Check-in reports hide the earlier-inspections panel.
            if(ThisReport.ReportType=="CheckIn")
            {
                ShowPreviousInspections=false;
            }
            
            AllInventory = new ObservableCollection<PropertyReportItemCondition>(RepInvRepo.List().ToList());

            AllInventoryPhotos = new ObservableCollection<PropertyReportItemConditionPhotos>(RepInvPhotoRepo.List().ToList());

            if(ThisReport.ReportType !="CheckIn" && AllInventory != null)
            {
                try
                {
                    // Earlier entries for this item, in this room and property, from CheckIn or
                    // Inspection reports, excluding Compliance rows and archived or deleted rows,
                    // sorted by ExpiryDate newest first. Any exception while filtering leaves the
                    // list empty.
                    PreviousInspections = AllInventory.Where(c => c.Archived == false && c.Delete == false && c.InventoryId
                                    == Inv.UUID && c.RoomId == ThisRoom.UUID &&
                                    (c.ReportType == "CheckIn" || c.ReportType =="Inspection")
                                        && c.Group != "Compliance"
                                        && c.PropertyUUID == ThisProperty.UUID)
                                    .OrderByDescending(p => p.ExpiryDate).ToList();
                }
                catch (Exception)
                {
                    PreviousInspections = new List<PropertyReportItemCondition>();
                }
            }
            else
            {
                PreviousInspections = new List<PropertyReportItemCondition>();
            }



            foreach (var insp in PreviousInspections)
            {
                // Entries whose report cannot be found stay in the list without a header or icons.
                var rep = RepRepo.GetById(insp.ReportId);
                if(rep!=null)
                {
                    var reportType = insp.ReportType == "CheckIn" ? "Check In" : "Inspection";
                    // The header joins the report kind, where any type other than CheckIn reads
                    // Inspection, with the report date formatted as day, short month name and
                    // four-digit year.
                    insp.PreviousInspectionHeader = $"{reportType} ({rep.Date.ToString("d MMM yyyy")})";

                    insp.Group = Inv.Group;
                    // A missing condition has no icon of its own here and shows the default icon.
                    switch (insp?.Condition?.ToLower())
                    {
                        case "good":
                            insp.ConditionImage = GoodCondition;
                            break;
                        case "bad":
                            insp.ConditionImage = BadCondition;
                            break;
                        case "ok":
                            insp.ConditionImage = OkCondition;
                            break;
                        default:
                            insp.ConditionImage = DefaultCondition;
                            break;
                    }

                    // Cleanliness reuses the condition icons: clean maps to good, ok to ok and
                    // dirty to bad.
                    switch (insp?.Cleanliness?.ToLower())
                    {
                        case "clean":
                            insp.CleanlinessImage = GoodCondition;
                            break;
                        case "ok":
                            insp.CleanlinessImage = OkCondition;
                            break;
                        case "dirty":
                            insp.CleanlinessImage = BadCondition;
                            break;
                        default:
                            insp.CleanlinessImage = DefaultCondition;
                            break;
                    }
                    insp.PhotoUrls = AllInventoryPhotos.Where(c => c.RoomId == ThisRoom.UUID &&
                                                            c.InventoryId == Inv.UUID && (c.ReportType == "CheckIn" || c.ReportType == "Inspection") && c.ReportId == insp.ReportId).ToList();
                }

            }

            // For example, two matches give "2 previous inspections".
            PreviousInspectionsCount = PreviousInspections.Count + " previous inspections";

            // All sections start visible, then the group decides the rest. Utility shows the
            // supplier field and focuses it, Key focuses notes, and Compliance shows the expiry
            // date and the present-and-valid toggle, hides notes and labels the section Photos.
            // All three groups hide the condition section.
            ShowHideCondition = true;
            ShowHidePhoto = true;
            ShowHideNotes = true;
            ShowHidePresentAndValid = false;
            ShowHideExpiryDate = false;
            SupplierVisible = ThisInventory.Group.ToLower() == "utility" ;
            PhotoAndNotesLabel = "Photos & Notes";

            if (ThisInventory.Group.ToLower() == "key" || SupplierVisible || ThisInventory.Group.ToLower() == "compliance")
            {
                if (SupplierVisible)
                {
                    MessagingCenter.Send(this, Messages.FocusTextSupplier, true);
                }
                else
                {
                    if (ThisInventory.Group.ToLower() == "key")
                    {
                        MessagingCenter.Send(this, Messages.FocusTextNotes, true);
                    }
                    else
                    {
                        ShowHideExpiryDate = true;
                        ShowHidePresentAndValid = true;
                        ShowHideNotes = false;
                        PhotoAndNotesLabel = "Photos";
                    }
                }
                ShowHideCondition = false;
            }

            // Key and Utility items carry no ratings, so both ratings are blanked and the item is
            // marked not present, which also hides the cleanliness section.
            if (!ShowHideCondition && ThisInventory.Group.ToLower() != "compliance")
            {
                ThisInventory.Cleanliness = "";
                ThisInventory.Condition = "";
                ThisInventory.ItemIsPresent = ShowHideCondition;
            }

            SaveSubHeaderButtonVisible = false;

            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
            OnPropertyChanged(nameof(ShowHideHowClean));
            OnPropertyChanged(nameof(ShowHideExpiryDate));
            OnPropertyChanged(nameof(ShowHidePresentAndValid));
            OnPropertyChanged(nameof(PhotoAndNotesLabel));
            OnPropertyChanged(nameof(ShowHidePhoto));
            OnPropertyChanged(nameof(ShowHideNotes));
            OnPropertyChanged(nameof(ShowHideCondition));
            OnPropertyChanged(nameof(PreviousInspections));
            OnPropertyChanged(nameof(PreviousInspectionsCount));
            OnPropertyChanged(nameof(BackText));
            OnPropertyChanged(nameof(Step1Visible));
            OnPropertyChanged(nameof(Step2Visible));
            OnPropertyChanged(nameof(Step3Visible));
            OnPropertyChanged(nameof(Step4Visible));
            OnPropertyChanged(nameof(ThisInventory));
            OnPropertyChanged(nameof(SubHeaderTitle));
            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SaveText));
            OnPropertyChanged(nameof(PhotosView));
            OnPropertyChanged(nameof(Notes));
            OnPropertyChanged(nameof(ExpiryDate));
            OnPropertyChanged(nameof(Supplier));
            OnPropertyChanged(nameof(SupplierVisible));
            OnPropertyChanged("ReportGroupSpecificText");
            OnPropertyChanged(nameof(PageTitle));
            OnPropertyChanged(nameof(SubHeading));
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged(nameof(ShowPreviousInspections));

            // Scrolls the editor back to the top.
            MessagingCenter.Send(this, Messages.ScrollToPosition,0);
        }
        #endregion
        /// <summary>
        /// Photo byte records for the open item. CheckInventory and AllGoodClick replace the list,
        /// AddPhoto appends to it, and SaveInventoryAsync stores this same list object as the
        /// draft's PhotoUrls.
        /// </summary>
        public List<PropertyReportItemConditionPhotos> Images { get; set; }

        public ICommand EditPhotoCommand
        {
            get
            {
                return new Command(p =>
                {
                    PhotoClick("Property");
                });
            }
        }
        /// <summary>
        /// Replaces the property's photo, not an item photo. Both branches set PropertyImage to the
        /// picked image source and keep the file path only when that source is null.
        /// </summary>
        private async void PhotoClick(object obj)
        {
            var img = await ImageHelper.GetPhoto(false, true, false);

            if (img != null)
            {
                PropertyImage = img.FilePath;
                ThisProperty.PhotoBinary = img.bytes;
                ThisProperty.Image = img.ImgSource;

                if (obj.ToString() == "Property")
                {
                    PropertyImage = img?.ImgSource ?? PropertyImage;
                    OnPropertyChanged(nameof(PropertyImage));
                }
                else
                {
                    PropertyImage = img?.ImgSource ?? PropertyImage;
                    OnPropertyChanged(nameof(PropertyImage));
                }

                // An update count of 0 is reported as the database being busy. Otherwise the
                // cached copy in App.YourProperties gets the same bytes.
                if (PropRepo.Update(ThisProperty, true) == 0)
                {
                    await App.Dialogs.AlertAsync("The database is currently in use please wait before saving", "Error");
                }
                else
                {
                    var property = App.YourProperties?.FirstOrDefault(p => p.UUID == ThisProperty.UUID);
                    if (property != null)
                    {
                        App.YourProperties.FirstOrDefault(p => p.UUID == ThisProperty.UUID).PhotoBinary = img.bytes;
                    }
                }
            }
        }
        /// <summary>
        /// Subscription to the speech stream, and disposing it stops listening. SaveInventoryAsync
        /// also disposes it before saving.
        /// </summary>
        public IDisposable Listener { get; private set; }
        /// <summary>
        /// Snapshots of repository lists, read again by LoadRoomItems, CheckInventory and the
        /// progress methods each time they run.
        /// </summary>
        public ObservableCollection<PropertyReport> AllReports { get; private set; }
        public ObservableCollection<PropertyReportItemCondition> AllInventory { get; private set; }
        public ObservableCollection<PropertyReportItemConditionPhotos> AllInventoryPhotos { get; private set; }

        public void StartMic(object obj)
        {
            // A tap while recording stops listening and returns the button to its idle shade.
            if(MicColor == Color.FromHex("#CB1616"))
            {
                MicColor = Color.FromHex("#B5B5B5");
                OnPropertyChanged(nameof(MicColor));
                Listener?.Dispose();
            }
            else
            {
                // Nothing happens while MicVisible is false. Each recognised phrase is appended to
                // Notes with a trailing space, so door followed by scuffed gives "door scuffed ".
                // When the stream completes at a pause, the button returns to idle.
                if (MicVisible)
                {
                    App.Dialogs.Toast("Start talking to record notes.");
                    try
                    {
                        // A missing recogniser ends in the same toast as an unsupported one,
                        // through the catch below.
                        if (!Speech.IsSupported)
                        {
                            App.Dialogs.Toast("Speech recognition is not compatible with this device");
                            return;
                        }
                        MicColor = Color.FromHex("#CB1616");
                        OnPropertyChanged(nameof(MicColor));
                        Listener = Speech
                        .ListenUntilPause()
                        .Subscribe(phrase =>
                        {
                            Notes += phrase + " ";
                            OnPropertyChanged(nameof(Notes));
                        }, ()=>
                        {
                            MicColor = Color.FromHex("#B5B5B5");
                            OnPropertyChanged(nameof(MicColor));
                        });
                    }
                    catch(Exception)
                    {
                        App.Dialogs.Toast("Speech recognition is not compatible with this device");
                    }
                }
            }
        }

        public async void AddPhoto(object obj)
        {
            try
            {
                var img = await ImageHelper.GetPhoto(true, false, true);

                if (img != null)
                {
                    // The strip and the InventoryImages list are created with the item's first
                    // photo.
                    if (PhotosView == null)
                    {
                        PhotosView = new StackLayout { Orientation = StackOrientation.Horizontal };
                        ThisInventory.InventoryImages = new List<PropertyReportItemConditionPhotos>();
                    }

                    var image = new Image { Source = img.ImgSource };
                    image.HeightRequest = 50;


                    image.VerticalOptions = LayoutOptions.Center;
                    image.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            if (await App.Dialogs.ConfirmAsync("Remove this photo?"))
                            {
                                ((StackLayout)PhotosView).Children.Remove(image);

                                ThisInventory.InventoryImages.RemoveAll(i => i.PhotoUrl == img.FilePath);
                            }
                        })
                    });


                    ((StackLayout)PhotosView).Children.Add(image);
                    // A new item has no id yet. Guid.Empty lets the records be built now, and
                    // SaveInventoryAsync, which treats Empty as new, inserts the item and points
                    // InventoryId in Images at the new id.
                    if (ThisInventory.UUID == null)
                    {
                        ThisInventory.UUID = Guid.Empty;
                    }
                    ThisInventory.InventoryImages.Add(new PropertyReportItemConditionPhotos
                    {
                        PhotoUrl = img.FilePath,
                        InventoryId = ThisInventory.UUID.Value,
                        RoomId = ThisRoom.UUID.Value
                    });

                    // The byte record gets its own new id and the screen's ReportType.
                    // ThisReport.UUID must already have a value.
                    Images.Add(new PropertyReportItemConditionPhotos
                    {
                        UUID = Guid.NewGuid(),
                        PhotoBinary = img.bytes,
                        InventoryId = ThisInventory.UUID.Value,
                        ReportId = ThisReport.UUID.Value,
                        ReportType = ReportType,
                        RoomId = ThisRoom.UUID.Value
                    });

                    OnPropertyChanged(nameof(PhotosView));
                }
            }
            catch (Exception)
            {
                App.Dialogs.Alert(Messages.SelectPhotoError);
            }
        }

        //Save The Room
        public async void SaveRoom()
        {
            // Marks the room done for the current report type: CheckOut uses the check-out flag
            // and image, and every other type uses the check-in ones.
            if(ThisReport.ReportType =="CheckOut")
            {
                ThisRoom.CheckOutComplete = true;
                ThisRoom.CheckOutImage = ImageSource.FromFile("selected.png");
            }
            else
            {
                ThisRoom.CheckInComplete = true;
                ThisRoom.CheckInImage = ImageSource.FromFile("selected.png");
            }
            ThisReport.PropertyUUID = ThisProperty.UUID;
            ThisReport.Date = DateTime.UtcNow;
            // The report is stored with Archived true while rooms are being saved one by one, and
            // CreateReport stores it with Archived false when the report is completed.
            ThisReport.Archived = true;
            RepRepo.InsertOrReplace(ThisReport,true);
            ThisReport.Inventory = new List<PropertyReportItemCondition>();

            // Every stored condition row of this report is deleted, then the whole in-memory list
            // is written again, so entries removed from the list also disappear from storage.
            // ThisReport.UUID must have a value.
            foreach (var s in RepInvRepo.List().Where(s=>s.ReportId == ThisReport.UUID).ToList())
            {
                RepInvRepo.Delete(s.UUID.Value);
            }
            foreach (var item in ThisReportInventoryStates)
            {
                item.ReportId = ThisReport.UUID.Value;
                // An entry keeps its id across saves and gets a new one only on its first write.
                item.UUID = item.UUID ?? Guid.NewGuid();
                item.PropertyUUID = ThisProperty.UUID;
                RepInvRepo.InsertOrReplace(item, false);

                // Photo rows are written as they are and keep their file paths. CreateReport
                // clears the paths when it writes them.
                if (item.PhotoUrls != null)
                {
                    foreach (var p in item.PhotoUrls)
                    {
                        RepInvPhotoRepo.InsertOrReplace(p, false);
                    }
                }

                ThisReport.Inventory.Add(item);
            }

            // Passing true skips the clear-room prompt and returns to the room list.
            BackFunction(true);
        }
        /// <summary>
        /// Runs the save on the UI thread and returns the task. Callers that await it see the
        /// state list updated before they refresh the screen. It writes only to the in-memory
        /// ThisReportInventoryStates list; nothing reaches the report tables until SaveRoom or
        /// CreateReport runs.
        /// </summary>
        public Task SaveInventoryAsync(bool loadRoom = true)
        {
            // Dictation is stopped and the earlier-inspections panel hidden before the save.
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                ShowPreviousInspections = false;
                Listener?.Dispose();

                //If Inventory is null import the item as a new instance.
                if (ThisInventory.UUID == null || ThisInventory.UUID == Guid.Empty)
                {
                    // A new custom item needs a name from the search box. Without one the method
                    // alerts and returns, and nothing is saved.
                    if (string.IsNullOrWhiteSpace(AddNewItemName))
                    {
                        await App.Dialogs.AlertAsync("Please give the item a name");
                        return;
                    }
                    if (ThisInventory.InventoryImages == null)
                    {
                        ThisInventory.InventoryImages = new List<PropertyReportItemConditionPhotos>();
                    }
                    // The new item belongs to the open room, takes its group from the room type,
                    // and takes over the photo path records already attached to the placeholder.
                    var item = new PropertyInventory
                    {
                        PropertyRoomId = ThisRoom.UUID,
                        Name = AddNewItemName,
                        ItemIsPresent = true,
                        SelectedImageSource = ImageSource.FromFile("selected.png"),
                        Selected = true,
                        Add = true,
                        Group = InventoryFilters.GetGroupFromRoom(ThisRoom.Type),
                        InventoryImages = ThisInventory.InventoryImages
                    };
                    // The repository insert returns the new id, and the photo byte records
                    // collected while the item had no id are pointed at it.
                    ThisInventory.UUID = PropertyInventoryRepository.Insert(item);
                    item.UUID = ThisInventory.UUID;
                    foreach (var i in Images)
                    {
                        i.InventoryId = item.UUID.Value;
                    }
                    // The item is added to the room list, the awaiting-sync list and
                    // App.AllInventory, and is linked to the room through a new
                    // PropertyRoomInventory row stored together with the room.
                    Inventory.Add(item);

                    //Used to track new custom items.
                    if (App.CustomInventoryAwaitingSync == null)
                    {
                        App.CustomInventoryAwaitingSync = new List<PropertyInventory>();
                    }
                    App.CustomInventoryAwaitingSync.Add(item);

                    //Update the static list in app
                    if (App.AllInventory != null)
                    {
                        App.AllInventory.Add(item);
                    }

                    var roomInventory = new PropertyRoomInventory
                    {
                        PropertyInventoryId = ThisInventory.UUID.Value,
                        PropertyRoomId = ThisRoom.UUID.Value,
                        UUID = Guid.NewGuid(),
                        Update = true,
                        LastUpdated = DateTime.UtcNow
                    };
                    ThisRoom.Inventory.Add(roomInventory);
                    RoomInventoryRepo.Insert(roomInventory);
                    ThisRoom.Update = true;
                    RoomRepo.InsertOrReplace(ThisRoom, true);
                    MessagingCenter.Send(this, "ClearSearchInput");
                    AddNewItemName = string.Empty;
                }


                // A fresh entry is used unless one already exists for this item and room. In that
                // case the existing object is taken out and refilled, so it keeps its id.
                PropertyReportItemCondition report = new PropertyReportItemCondition();

                if (ThisReportInventoryStates == null)
                {
                    ThisReportInventoryStates = new List<PropertyReportItemCondition>();
                }

                if (ThisReportInventoryStates.Any(c => c.InventoryId ==
                                                    ThisInventory.UUID && c.RoomId == ThisRoom.UUID))
                {
                    report = ThisReportInventoryStates.Where(c => c.InventoryId ==
                                                    ThisInventory.UUID && c.RoomId == ThisRoom.UUID).FirstOrDefault();
                    ThisReportInventoryStates.Remove(report);
                }


                report.PropertyUUID = ThisProperty.UUID;
                report.Cleanliness = ThisInventory.Cleanliness;
                report.Condition = ThisInventory.Condition;
                report.Notes = Notes;
                report.ExpiryDate = ExpiryDate;
                report.IsPresent = ThisInventory.ItemIsPresent;
                report.ReportType = ReportType;
                // ReportId stays empty until SaveRoom or CreateReport assigns the report id.
                report.ReportId = Guid.Empty;
                report.InventoryId = ThisInventory.UUID.Value;
                report.RoomId = ThisRoom.UUID.Value;
                // The entry shares the Images list object instead of holding a copy.
                report.PhotoUrls = Images;
                report.Supplier = Supplier;
                report.SortOrder = ThisInventory.SortOrder;

                if (ThisReportInventoryStates.Any(c => c.InventoryId ==
                                                    ThisInventory.UUID && c.RoomId == ThisRoom.UUID))
                {
                    ThisReportInventoryStates.Remove(ThisReportInventoryStates.Where(c => c.InventoryId
                    == ThisInventory.UUID && c.RoomId == ThisRoom.UUID).FirstOrDefault());
                }

                ThisReportInventoryStates.Add(report);

                //Restore Check In Default within Rooms
                SetButtonColours();
                // Clearing IsDirty lets the next back press from the editor leave without asking.
                IsDirty = false;

                // Room progress icons are recalculated after each save by the routine for the
                // report type.
                if (ThisReport.ReportType == "CheckOut")
                {
                    GetCheckoutProgressImages();
                }
                else
                {
                    GetCheckInProgressImages();
                }

                // AllGoodClick passes false and stays on the room page. SaveCommand passes true
                // and reopens the room through ViewRoom.
                if (loadRoom)
                {
                    this.ViewRoom(ThisRoom);
                }
            });
        }

        //Save Summary Comment
        public async void SaveSummaryComment()
        {
            // A blank or whitespace comment is refused.
            if(string.IsNullOrWhiteSpace(SummaryComment))
            {
                await App.Dialogs.AlertAsync("Please enter a comment");
                return;
            }
            //If Inventory is null import the item as a new instance.
            if (ThisInventory.UUID == null || ThisInventory.UUID == Guid.Empty)
            {
                // The new item takes its name from AddNewItemName, which may be empty here, and
                // goes in the Inventory group. Unlike in SaveInventoryAsync, ThisInventory is
                // replaced by the new object.
                var item = new PropertyInventory
                {
                    PropertyRoomId = ThisRoom.UUID,
                    Name = AddNewItemName,
                    ItemIsPresent = true,
                    SelectedImageSource = ImageSource.FromFile("selected.png"),
                    Selected = true,
                    Add = true,
                    Group = "Inventory",
                    InventoryImages = new List<PropertyReportItemConditionPhotos>()
                };
                ThisInventory.UUID = PropertyInventoryRepository.Insert(item);
                ThisInventory = item;
                item.UUID = ThisInventory.UUID;                

                Inventory.Add(item);

                //Used to track new custom items.
                if (App.CustomInventoryAwaitingSync == null)
                {
                    App.CustomInventoryAwaitingSync = new List<PropertyInventory>();
                }
                App.CustomInventoryAwaitingSync.Add(item);

                //Update the static list in app
                if (App.AllInventory != null)
                {
                    App.AllInventory.Add(item);
                }

                var roomInventory = new PropertyRoomInventory
                {
                    PropertyInventoryId = ThisInventory.UUID.Value,
                    PropertyRoomId = ThisRoom.UUID.Value,
                    UUID = Guid.NewGuid(),
                    LastUpdated = DateTime.UtcNow
                };
                ThisRoom.Inventory.Add(roomInventory);
                RoomInventoryRepo.Insert(roomInventory);
                ThisRoom.Update = true;

                AddNewItemName = string.Empty;
            }

            PropertyReportItemCondition report = new PropertyReportItemCondition();

            if (ThisReportInventoryStates == null)
            {
                ThisReportInventoryStates = new List<PropertyReportItemCondition>();
            }
            if (ThisReportInventoryStates.Any(c => c.InventoryId ==
                                                ThisInventory.UUID && c.RoomId == ThisRoom.UUID))
            {
                report = ThisReportInventoryStates.Where(c => c.InventoryId ==
                                                ThisInventory.UUID && c.RoomId == ThisRoom.UUID).FirstOrDefault();
                ThisReportInventoryStates.Remove(report);
            }
            report.PropertyUUID = ThisProperty.UUID;
            // Only the comment text, expiry, report type and keys are filled in. Condition,
            // cleanliness and presence stay as they were on the entry.
            report.Notes = SummaryComment;
            report.ExpiryDate = ExpiryDate;
            report.ReportType = ReportType;
            report.ReportId = Guid.Empty;
            report.InventoryId = ThisInventory.UUID.Value;
            report.RoomId = ThisRoom.UUID.Value;
            report.SortOrder = ThisInventory.SortOrder;
            

            if (ThisReportInventoryStates.Any(c => c.InventoryId ==
                                                ThisInventory.UUID && c.RoomId == ThisRoom.UUID))
            {
                ThisReportInventoryStates.Remove(ThisReportInventoryStates.Where(c => c.InventoryId ==
                ThisInventory.UUID && c.RoomId == ThisRoom.UUID).FirstOrDefault());
            }

            ThisReportInventoryStates.Add(report);

            //Restore Check In Default within Rooms
            ThisRoom.CheckInImage = ImageSource.FromFile("selected.png");
            SetButtonColours();
            // Passing true skips the clear prompt and returns to the room list.
            BackFunction(true);
        }

        public async void CreateReport()
        {
            // Called from the room list, it only switches to the signing page. Called from the
            // signing page, it asks for confirmation, and a No answer shows the signing page
            // again.
            bool complete = Step4Visible;
            if(complete)
            {

                complete = await App.Dialogs.ConfirmAsync("Once complete, the report can only be edited via the web portal", 
                    "Complete Report?", "Yes", "No");
            }
            if (!complete)
            {
                Step4Visible = true;
                Step3Visible = false;
                Step2Visible = false;
                Step1Visible = false;
                SubHeaderSaveText = "ADD";
                SubHeaderTitle = "Acceptance";
                SaveSubHeaderButtonVisible = true;
                ViewModelLocator.HomePage.IsGestureEnabled = false;
                OnPropertyChanged(nameof(Step1Visible));
                OnPropertyChanged(nameof(Step2Visible));
                OnPropertyChanged(nameof(Step3Visible));
                OnPropertyChanged(nameof(Step4Visible));
                OnPropertyChanged(nameof(SubHeaderSaveText));
                OnPropertyChanged(nameof(SubHeaderTitle));
                OnPropertyChanged("ShowSubView");
                OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
                MessagingCenter.Send(this, Messages.FocusPicker, true);
                return;
            }
            // From here the report is finalised: the signature is checked, then the report row,
            // draft rows, photo rows and signature rows are written, and the page closes.
            ViewModelLocator.HomePage.IsGestureEnabled = true;
            App.Dialogs.ShowLoading("Saving");

            // If the signature check fails, the report stays unsaved and the signing page remains
            // open.
            var signatureValid = await CheckSignature();

            if (!signatureValid)
            {
                App.Dialogs.HideLoading();
                return;
            }

            ThisReport.PropertyUUID = ThisProperty.UUID;
            ThisReport.Date = DateTime.UtcNow;
            ThisReport.Archived = false;

            if (SignatureContactIndex == -1)
            {
                SignatureContactIndex = 0;
            }

            // The picked name is looked up among the stored contacts of this property. When no
            // contact matches, the report is saved without a new signature record.
            var contactSigned = ContRepo.List().ToList().FirstOrDefault(c=>c.Name == Contacts[SignatureContactIndex] &&  
                                                              c.PropertyUUID == ThisProperty.UUID);


            if (ThisReport.Signatures == null)
            {
                ThisReport.Signatures = new List<Signature>();
            }

            if (contactSigned != null)
            {
                ThisReport.Signatures.Add(new Signature
                {
                    SignatureImage = ThisReport.SignatureImage,
                    UUID = Guid.NewGuid(),
                    Contact = contactSigned,
                    ContactId = contactSigned.UUID.Value,
                    ReportId = ThisReport.UUID.Value
                });
            }

            // Unlike SaveRoom, existing condition rows are not deleted first. Each draft entry is
            // inserted or replaced by its id.
            RepRepo.InsertOrReplace(ThisReport, true);
            ThisReport.Inventory = new List<PropertyReportItemCondition>();

            foreach (var item in ThisReportInventoryStates)
            {
                item.ReportId = ThisReport.UUID.Value;
                item.UUID = item.UUID ?? Guid.NewGuid();
                item.PropertyUUID = ThisProperty.UUID;
                RepInvRepo.InsertOrReplace(item, true);

                if (item.PhotoUrls != null)
                {
                    if (item.PhotoUrls != null)
                    {
                        foreach (var p in item.PhotoUrls)
                        {
                            // Photo rows lose their file path and take the report id and the
                            // screen's report type before they are stored.
                            p.PhotoUrl = string.Empty;
                            p.ReportId = ThisReport.UUID.Value;
                            p.ReportType = ReportType;
                            RepInvPhotoRepo.InsertOrReplace(p, true);
                        }
                    }
                }

                ThisReport.Inventory.Add(item);
            }

            foreach (var s in ThisReport.Signatures)
            {
                s.ReportId = ThisReport.UUID.Value;
                SigRepo.InsertOrReplace(s, true);

            }
            SaveSubHeaderButtonVisible = false;

            App.Dialogs.HideLoading();
            App.DisableBack = false;
            // The page is closed before the created message is sent: CheckOutCreated for
            // check-outs and CheckInCreated for every other type. Syncing is requested after that.
            await Navi.PopPageAsync();
            if (ThisReport.ReportType == "CheckOut")
            {
                MessagingCenter.Send(this, Messages.CheckOutCreated, ThisReport);
            }
            else
            {
                MessagingCenter.Send(this, Messages.CheckInCreated, ThisReport);
            }
            // Without a connection the report stays local and the user is told to sync later.
            if(IsInternetConnection())
            {
                MessagingCenter.Send(this, Messages.SyncPushToAPI, ThisReport);
            }
            else
            {
                App.Dialogs.Alert("You will need to sync your changes with the server when you have a valid internet connection.", "Warning", "Ok");
            }
            OnPropertyChanged(nameof(SaveSubHeaderButtonVisible));
            return;
        }
        public async void AddContact(object obj)
        {
            // A valid signature for a picked contact is recorded and the pad replaced. A contact
            // that cannot be found, or has already signed, is refused.
            var sigValid = await CheckSignature();
            if (sigValid)
            {
                string name = Contacts[SignatureContactIndex]; 
                var contactSigned = ContRepo.List().ToList().FirstOrDefault(c => c.Name == name &&
                                                                  c.PropertyUUID == ThisProperty.UUID);

                if (contactSigned == null || (ThisReport.Signatures != null && ThisReport.Signatures.Any(ss => ss.Contact.UUID.Equals(contactSigned.UUID))))
                {
                    await App.Dialogs.AlertAsync("Please choose a different contact.");
                }
                else
                {
                    StackLayout stackLayout = (StackLayout)SignatureView;
                    stackLayout.Children.Clear();
                    // The picker is reset to no choice and a fresh pad replaces the cleared one.
                    // SignatureView must be a StackLayout.
                    SignatureContactIndex = -1;
                    if (ThisReport.Signatures == null)
                    {
                        ThisReport.Signatures = new List<Signature>();
                    }
                    ThisReport.Signatures.Add(new Signature
                    {
                        SignatureImage = ThisReport.SignatureImage,
                        UUID = Guid.NewGuid(),
                        Contact = contactSigned,
                        ContactId = contactSigned.UUID.Value,
                        ReportId = ThisReport.UUID.Value
                    }); 
                    
                    Pad = new CustomSignaturePad();
                    stackLayout.Children.Add(Pad);

                    OnPropertyChanged(nameof(SignatureView));
                    OnPropertyChanged(nameof(SignatureContactIndex));
                }
            }

            // The add-contact page opens in every case, even after a failed signature check, and
            // is then given the property id.
            await Navi.PushPage(PageFac.GetPage(Interfaces.Pages.AddContact));
            MessagingCenter.Send(this, Messages.AddContact, ThisProperty.UUID);
            return;
        }
        public async void AddSignature(object obj)
        {
            // Records the pad's signature for the picked contact and prepares the pad for another
            // signer.
            var sigValid = await CheckSignature();
            if (!sigValid)
                return;

            var contacts = ContRepo.List();
            var allContacts = contacts.Where(x=>x.Archived == false).ToList();

            // For example, with 3 contact names and 2 recorded signatures the counts match (3 == 2
            // + 1), so no further signature is taken.
            if(ThisReport.Signatures != null && 
                ThisReport.Signatures.Count > 0 && 
                Contacts.Count == ThisReport.Signatures.Count + 1)
            {
                await App.Dialogs.AlertAsync("You have already signed all contacts.");
                return;
            }

            if (allContacts == null)
            {
                contacts = ContRepo.List();
                allContacts = contacts.Where(x => x.Archived == false).ToList();
            }

            if (allContacts != null)
            {
                // The user confirms first. Declining leaves the pad and the picker unchanged.
                var result = await App.Dialogs.ConfirmAsync("Add another signature?");

                if (result)
                {
                    // Contacts is filled from all unarchived contacts only when it is null, and
                    // the index defaults to the first name.
                    if (Contacts == null)
                    {
                        Contacts = allContacts.Select(c=>c.Name).ToList();
                    }

                    if(SignatureContactIndex == - 1)
                    {
                        SignatureContactIndex = 0;
                    }

                    if (allContacts == null)
                        throw new Exception("contactSigned is null line 1036");
                    if (Contacts == null)
                        throw new Exception("Contacts is null line 1040");

                    var name = Contacts[SignatureContactIndex];

                    var contactSigned = allContacts.FirstOrDefault(c => c.Name == name &&
                                                  c.PropertyUUID == ThisProperty.UUID);

                    // A contact that cannot be found, or that already has a signature on this
                    // report, is refused.
                    if (contactSigned == null || (ThisReport.Signatures != null && ThisReport.Signatures.Any(ss => ss.Contact.UUID.Equals(contactSigned.UUID))))
                    {
                        await App.Dialogs.AlertAsync("Please choose a different contact.");
                        return;
                    }

                    StackLayout stackLayout = (StackLayout)SignatureView;
                    stackLayout.Children.Clear();
                    SignatureContactIndex = -1;
                    if (ThisReport.Signatures == null)
                    {
                        ThisReport.Signatures = new List<Signature>();
                    }

                    ThisReport.Signatures.Add(new Signature
                    {
                        SignatureImage = ThisReport.SignatureImage,
                        UUID = Guid.NewGuid(),
                        Contact = contactSigned,
                        ContactId = contactSigned.UUID.Value,
                        ReportId = ThisReport.UUID.Value
                    });
                    
                    // A fresh pad replaces the used one, and the picker gets focus for the next
                    // contact.
                    Pad = new CustomSignaturePad();
                    stackLayout.Children.Add(Pad);
                    
                    OnPropertyChanged(nameof(SignatureView));
                    OnPropertyChanged(nameof(SignatureContactIndex));
                    MessagingCenter.Send(this, Messages.FocusPicker, true);
                }
            }
        }

        public void GetCheckInProgressImages(bool loadingDraft = false)
        {
            // Recalculates room progress for check-in and inspection reports. Nothing happens when
            // no draft list exists.
            if (ThisReportInventoryStates != null)
            {
                AllReports = new ObservableCollection<PropertyReport>(RepRepo.List().ToList());
                AllInventory = new ObservableCollection<PropertyReportItemCondition>(RepInvRepo.List().ToList());

                // The latest-dated CheckIn or Inspection report for this property. For an
                // inspection it drives CheckLastInspectionImage: done when that report has as many
                // rows in the room as the room has inventory links, and partial otherwise.
                var lastReport = AllReports
                    .Where(r => {
                        if (r.ReportType == "CheckIn" || r.ReportType == "Inspection")
                        {
                            return r.PropertyUUID == ThisProperty.UUID;
                        }
                        else
                        {
                            return false;
                        }
                    })
                    .OrderBy(i => i.Date).LastOrDefault();

                foreach (var room in Rooms)
                {
                    room.CheckLastInspectionImage = ImageSource.FromFile("selected_not.png");

                    if (ThisReport.ReportType == "Inspection")
                    {
                        var itemsInRoom = AllInventory
                                            .Where(i => i.ReportId == lastReport?.UUID && i.RoomId == room.UUID);

                        

                        if (itemsInRoom != null && itemsInRoom.Count() > 0)
                        {
                            if(itemsInRoom.Count() != room.Inventory.Count)
                            {
                                room.CheckLastInspectionImage = ImageSource.FromFile("selected_partial.png");
                            }
                            else
                            {
                                room.CheckLastInspectionImage = ImageSource.FromFile("selected.png");
                            }
                        }
                    }

                    // For example, a room with 4 inventory links and 2 draft entries shows
                    // partial. It shows done instead if the room is already marked check-in
                    // complete or a draft is being loaded. The link count includes archived links.
                    room.CheckInImage = ImageSource.FromFile("selected_not.png");
                    if (ThisReportInventoryStates.Any(c => c.RoomId == room.UUID))
                    {
                        room.CheckInImage = ImageSource.FromFile("selected.png");

                        if (ThisReportInventoryStates.Where(c => c.RoomId == room.UUID).Count() != room.Inventory.Count)
                        {
                            if (!room.CheckInComplete && loadingDraft == false)
                            {
                                room.CheckInImage = ImageSource.FromFile("selected_partial.png");
                            }
                        }
                    }

                    // Any draft entry in the room also marks the room's check-out icon done.
                    if (ThisReportInventoryStates.Any(c => c.RoomId == room.UUID))
                    {
                        room.CheckOutImage = ImageSource.FromFile("selected.png");
                    }
                }

                OnPropertyChanged(nameof(Rooms));
            }
        }

        public void GetCheckoutProgressImages()
        {
            AllReports = new ObservableCollection<PropertyReport>(RepRepo.List().ToList());
            AllInventory = new ObservableCollection<PropertyReportItemCondition>(RepInvRepo.List().ToList());
            // Reports of the current type for this property and their condition rows. These lists
            // are only stored here.
            PreviousCheckOutReports = AllReports.Where(c => c.ReportType == ThisReport.ReportType &&
                                     c.PropertyUUID == ThisProperty.UUID).ToList();

            PreviousCheckOutReportItems = AllInventory.Where(item => PreviousCheckOutReports
                .Any(rep => rep.UUID.Equals(item.ReportId))).ToList();

            // The latest-dated CheckIn or Inspection report for this property, used to show how
            // fully each room was covered before the check-out.
            var lastReport = AllReports
            .OrderBy(i => i.Date)
            .Where(r => {
                if (r.ReportType == "CheckIn" || r.ReportType == "Inspection")
                {
                    return r.PropertyUUID == ThisProperty.UUID;
                }
                else
                {
                    return false;
                }
            }).LastOrDefault();

            foreach (var room in Rooms)
            {
                // CheckInImage shows the earlier report's coverage: done when the room's row count
                // equals its link count, partial when the counts differ, and not started when
                // there are no rows.
                var itemsInRoom = AllInventory
                                    .Where(i => i.ReportId == lastReport?.UUID && i.RoomId == room.UUID);

                room.CheckOutImage = SelectedNot;
                room.CheckInImage = SelectedNot;


                if (itemsInRoom != null && itemsInRoom.Count() > 0)
                {
                    if(room.Inventory != null && itemsInRoom != null && itemsInRoom.Count() != room.Inventory.Count())
                    {
                        room.CheckInImage = SelectedPartial;
                    }
                    else
                    {
                        room.CheckInImage = Selected;
                    }
                }


                if (ThisReportInventoryStates != null && ThisReportInventoryStates.Any(c => c.RoomId == room.UUID))
                {
                    room.CheckOutImage = Selected;

                    // CheckOutImage shows the draft's coverage: partial when the room's draft
                    // count differs from its link count, unless the room is marked check-out
                    // complete.
                    if (ThisReportInventoryStates.Where(c => c.RoomId == room.UUID).Count() != room.Inventory.Count)
                    {
                        if (!room.CheckOutComplete)
                        {
                            room.CheckOutImage = SelectedPartial;
                        }
                    }
                }
            }

            OnPropertyChanged(nameof(Rooms));
        }
    }
}

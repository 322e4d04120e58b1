/*
 * Builds and saves a wear-and-tear report for a property by comparing each inventory item's
 * condition in a check-in report with its condition in the property's latest report. A WearAndTear
 * message from ReportsViewModel supplies the property and an optional reference report, and
 * LoadReport turns the two reports' inventory conditions into rows in Inventory. A ChargeAdded
 * message recomputes the chargeable count and total from those rows plus the cleaning and
 * additional charges. Saving takes two presses of the save command: the first swaps the report for
 * the signature pad, and the second stores the report, its signatures, one wear-and-tear record
 * per row and a charges record. AddSignature lets several contacts sign in turn before that final
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreLio.Models;
using LorreLio.ViewModels.Property.Reports;
using Xamarin.Forms;

namespace LorreLio.ViewModels
{
    public class WearAndTearViewModel : BaseViewModel, Interfaces.IViewModel
    {
        /// <summary>
        /// Copied onto ThisReport.Signature when the report is saved; LoadReport resets it to an
        /// empty string.
        /// </summary>
        public String Signature { get; set; }
        /// <summary>
        /// Rows shown on the report, one per check-in inventory condition that changed by the
        /// latest report, or that belongs to a Key item; Save writes one wear-and-tear record per
        /// row.
        /// </summary>
        public List<WearAndTearConditionModel> Inventory { get; set; }
        /// <summary>
        /// Names of the property's contacts; SignatureContactIndex indexes this list, and a contact
        /// is found again by matching its name.
        /// </summary>
        public List<string> Contacts { get; set; }

        /// <summary>
        /// Each read of the property builds a new Command, and the same holds for the other command
        /// properties here.
        /// </summary>
        public System.Windows.Input.ICommand AddNewContactCommand
        {
            get
            {
                return new Command(AddContact);
            }
        }
        /// <summary>
        /// The AddContact message carries the current property's UUID and is sent only after the
        /// push is awaited.
        /// </summary>
        private async void AddContact(object obj)
        {
            await Navi.PushPage(PageFac.GetPage(Interfaces.Pages.AddContact));
            Xamarin.Forms.MessagingCenter.Send(this, Helpers.Messages.AddContact, ThisProperty.UUID);
        }

        /// <summary>
        /// Bound to the header's save button, whose text the constructor sets to CREATE; see Save
        /// for its two-step behaviour.
        /// </summary>
        public override System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(Save);
            }
        }

        /// <summary>
        /// Bound to the sub-header button, which Save labels ADD when the signature pad is shown.
        /// </summary>
        public System.Windows.Input.ICommand SubHeaderSaveCommand
        {
            get
            {
                return new Command(AddSignature);
            }
        }

        public PropertyReport ThisReport { get; set; }

        public Interfaces.IRoomRepository RoomSvc { get; set; }
        public Interfaces.IReportRepository RepSvc { get; set; }
        public Interfaces.IReportInventoryConditionRepository RepInvCondSvc { get; set; }
        public Interfaces.IReportInventoryConditionPhotoRepository RepInvContPhotoSvc { get; set; }
        public Interfaces.IReportWearAndTearRepository RepWearTearSvc { get; set; }
        public Interfaces.IContactRepository ContRepo { get; set; }

        public Interfaces.ISignatureRepositoryRepository SigRepo { get; set; }
        /// <summary>
        /// SignatureVisible and ReportVisible are switched together: LoadReport shows the report
        /// and hides the pad, and the first press of save does the opposite.
        /// </summary>
        public bool SignatureVisible { get; set; } = false;
        public View SignatureView { get; set; }

        public Views.Controls.CustomSignaturePad Pad { get; set; }


        public double CleaningCharge { get; set; }

        public double AdditionalCharge { get; set; }
        public string AdditionalComments { get; set; }
        /// <summary>
        /// Saved as HasCharge on the charges record that Save adds after the item rows.
        /// </summary>
        public bool isChargeOn { get; set; } = false;

        /// <summary>
        /// Set from the WearAndTear message just before LoadReport runs, because LoadReport uses it
        /// to pick the check-in report.
        /// </summary>
        public PropertyReport ReferenceReport { get; private set; }
        /// <summary>
        /// ChargeableQty and ChargeableAmount are display strings recomputed by the ChargeAdded
        /// handler, not parsed back into numbers.
        /// </summary>
        public string ChargeableQty { get; set; } = "0";
        public string ChargeableAmount { get; set; } = "£0.00";

        public bool ReportVisible { get; private set; } = true;

        /// <summary>
        /// Index into Contacts of the contact who is signing; -1 means none chosen, and
        /// CheckSignature refuses to go on while it is -1.
        /// </summary>
        public int SignatureContactIndex { get; set; } = -1;

        /// <summary>
        /// Stores the navigation, page factory and repository services, sets the header titles and
        /// button texts, raises change notices so bindings pick up the sub-header values, and
        /// subscribes to the messages that later load the report and update charges.
        /// </summary>
        public WearAndTearViewModel(Interfaces.IAppNavigation _app, Interfaces.IPageFactory _page,
                                Interfaces.IRoomRepository _room,
                                Interfaces.IReportRepository _rep,
                                Interfaces.IReportInventoryConditionRepository _repinvcond,
                                Interfaces.IReportInventoryConditionPhotoRepository _repinvcondphoto,
                                Interfaces.IReportWearAndTearRepository _repWearTearSvc,
                                Interfaces.IContactRepository _icont,
                                Interfaces.ISignatureRepositoryRepository _isig)
        {
            Navi = _app;
            PageFac = _page;
            RoomSvc = _room;
            RepSvc = _rep;
            RepInvCondSvc = _repinvcond;
            RepInvContPhotoSvc = _repinvcondphoto;
            RepWearTearSvc = _repWearTearSvc;
            ContRepo = _icont;
            SigRepo = _isig;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            PageTitle = "Wear And Tear";
            BackText = "CANCEL";
            SaveText = "CREATE";
            SubHeaderTitle = "Wear & Tear Report";
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("SubHeaderTitle");
            // Subscriptions are made once, here, so a report is loaded only when a WearAndTear
            // message later arrives for this instance.
            RegisterMessaging();
        }

        public System.Windows.Input.ICommand ViewPhotosCommand
        {
            get
            {
                return new Command(async (parameter) =>
                {

                    // A parameter that is not a WearAndTearConditionModel does nothing, and then
                    // no page is pushed.
                    var thisCondition = parameter as WearAndTearConditionModel;
                    if (thisCondition != null)
                    {
                        await Navi.PushPage(PageFac.GetPage(Interfaces.Pages.WearAndTearImages));
                        Xamarin.Forms.MessagingCenter.Send(this, Helpers.Messages.WearAndTearImages, thisCondition);
                    }


                });
            }
        }

        public void RegisterMessaging()
        {
            // A contact saved from the add-contact page is added to the property, and the name
            // list is rebuilt from all its contacts so the picker shows the new one.
            Xamarin.Forms.MessagingCenter.Subscribe<ViewModels.Property.Contacts.AddContactViewModel, Models.PropertyContact>(this, Helpers.Messages.ContactSaved, (sender, arg) =>
            {
                ThisProperty.Contacts.Add(arg);
                Contacts = (ThisProperty.Contacts.Select(c => c.Name)).ToList();
                OnPropertyChanged("Contacts");
            });

            // The message carries both the property to report on and an optional report to compare
            // against.
            Xamarin.Forms.MessagingCenter.Subscribe<ViewModels.Property.Reports.ReportsViewModel, WearAndTearArgs>(this, Helpers.Messages.WearAndTear, (sender, arg) =>
            {
                ReferenceReport = arg.ReportReference;
                LoadReport(arg.Property);
            });

            // Recomputes the summary whenever the page reports a charge change.
            Xamarin.Forms.MessagingCenter.Subscribe<Views.MenuPages.Property.Reports.Types.WearAndTear, bool>(this, Helpers.Messages.ChargeAdded, (sender, arg) =>
            {
                Double wearCharge = 0;
                if (Inventory != null)
                {
                    // Counts only rows with a charge above zero; ChargeableQty keeps its old value
                    // while Inventory is null.
                    ChargeableQty = Inventory.Where(i => i.Charge > 0).Count().ToString();
                    wearCharge = Inventory.Sum(i => i.Charge);
                }
                // Example: row charges 10, 0 and 5.5, cleaning 20 and additional 0 give a count of
                // "2" and a total of 35.5.
                wearCharge += CleaningCharge;

                wearCharge += AdditionalCharge;

                // The C2 format uses the current culture's currency symbol and two decimals, so
                // 35.5 shows as 35.50 with that symbol.
                ChargeableAmount = wearCharge.ToString("C2");
                OnPropertyChanged("ChargeableAmount");
                OnPropertyChanged("ChargeableQty");
            });
        }
        #region Report Methods
        /// <summary>
        /// Resets the signature pad, comments and charges, picks the check-in and latest reports,
        /// and builds one row per changed or Key item, all between showing and hiding the loading
        /// dialog.
        /// </summary>
        private void LoadReport(Models.Property arg)
        {
            App.Dialogs.ShowLoading();
            AdditionalComments = "";
            isChargeOn = false;
            // A new pad is made for each load, so a signature from an earlier report is not
            // carried over.
            Pad = new Views.Controls.CustomSignaturePad();
            SignatureView = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { Pad } };
            SignatureVisible = false;
            ReportVisible = true;
            ThisProperty = arg;
            // This UUID is where signatures added before saving point; Save later gives the report
            // a new UUID.
            ThisReport = new PropertyReport() { UUID = Guid.NewGuid() };
            ThisReport.ReportName = "Wear and Tear Report";
            ThisReport.ReportType = "WearTear";
            Signature = String.Empty;

            // With a reference report, its UUID is looked up among archived reports; otherwise the
            // property's check-in reports are sorted by date, and the last one, the most recent,
            // is taken, matching "checkin" in any letter case.
            PropertyReport checkInReport = ReferenceReport != null ? RepSvc.ListArchived().FirstOrDefault(x => x.UUID == ReferenceReport.UUID) :
               RepSvc.List().Where(c => c.ReportType.ToLower() == "checkin" && c.PropertyUUID == arg.UUID).OrderBy(c => c.Date).LastOrDefault();

            // The latest report of any type for the property, which is the state compared against
            // the check-in.
            var lastReport = RepSvc.List().Where(c => c.PropertyUUID == arg.UUID).OrderBy(c => c.Date).LastOrDefault();

            // Example: a CheckIn dated 3 Mar 2020 and a latest CheckOut dated 9 Jun 2020 give
            // "CheckIn (03 Mar 2020) - CheckOut (09 Jun 2020)".
            SubHeaderTitle = checkInReport.ReportType + " (" + checkInReport.Date.ToString("dd MMM yyyy") + ") - " + lastReport.ReportType + " (" + lastReport.Date.ToString("dd MMM yyyy") + ")";
            var rooms = RoomSvc.List();
            Inventory = new List<WearAndTearConditionModel>();

            var conditions = RepInvCondSvc.List();
            // Conditions are read once and split by report id, so each report's Inventory holds
            // only its own rows.
            checkInReport.Inventory = conditions.Where(c => c.ReportId == checkInReport.UUID).ToList();
            lastReport.Inventory = conditions.Where(c => c.ReportId == lastReport.UUID).ToList();

            // Rows come from the check-in side only, so an item that appears only in the latest
            // report gets no row.
            foreach (var inv in checkInReport.Inventory)
            {
                var rm = rooms.FirstOrDefault(c => c.UUID == inv.RoomId);
                // Items in rooms whose type is "Utility" are left out of the report.
                if (rm.Type != "Utility")
                {

                    var item = App.AllInventory.FirstOrDefault(c => c.UUID == inv.InventoryId);
                    var row = new WearAndTearConditionModel(inv);
                    row.RoomName = rm.Title;
                    row.InventoryName = item.Name;
                    row.Group = item.Group;
                    // The check-in condition is the "from" value; the switch lowercases it, so
                    // "Good", "good" and "GOOD" all pick the same icon, and null or any other text
                    // gets the default icon.
                    row.ChangeFrom = inv.Condition;
                    switch (inv.Condition?.ToLower())
                    {
                        case "good":
                            row.ConditionSourceFrom = ImageSource.FromFile("ConditionGood.png");
                            break;
                        case "bad":
                            row.ConditionSourceFrom = ImageSource.FromFile("ConditionBad.png");
                            break;
                        case "ok":
                            row.ConditionSourceFrom = ImageSource.FromFile("ConditionOk.png");
                            break;
                        default:
                            row.ConditionSourceFrom = ImageSource.FromFile("ConditionDefault.png");
                            break;
                    }
                    // The matching item in the latest report must share both inventory and room,
                    // so the same item in two rooms is compared per room.
                    var checkout = lastReport.Inventory.Where(c => c.InventoryId == inv.InventoryId && c.RoomId == inv.RoomId).FirstOrDefault();

                    // With no match, Key and Utility group items show "-" and all others show "No
                    // Check Out"; ChangeImage is left unset.
                    if (checkout == null)
                    {
                        row.ChangeTo = "No Check Out";
                        row.ConditionSourceTo = ImageSource.FromFile("ConditionDefault.png");

                        if (item.Group == "Key")
                        {
                            row.ChangeTo = "-";

                        }
                        if (item.Group == "Utility")
                        {
                            row.ChangeTo = "-";
                        }
                    }
                    else
                    {
                        // For Key items the notes replace the conditions on both sides, with "-"
                        // standing in for blank notes.
                        row.ChangeTo = checkout.Condition;
                        if (item.Group == "Key")
                        {
                            row.ChangeTo = string.IsNullOrWhiteSpace(checkout.Notes) ? "-" : checkout.Notes;
                            row.ChangeFrom = string.IsNullOrWhiteSpace(inv.Notes) ? "-" : inv.Notes;
                        }
                        switch (checkout.Condition?.ToLower())
                        {
                            case "good":
                                row.ConditionSourceTo = ImageSource.FromFile("ConditionGood.png");
                                break;
                            case "bad":
                                row.ConditionSourceTo = ImageSource.FromFile("ConditionBad.png");
                                break;
                            case "ok":
                                row.ConditionSourceTo = ImageSource.FromFile("ConditionOk.png");

                                break;
                            default:
                                row.ConditionSourceTo = ImageSource.FromFile("ConditionDefault.png");
                                break;
                        }
                        // A changed condition shows the new condition's icon and an unchanged one
                        // shows the good icon; this comparison is case-sensitive, so "Good"
                        // against "good" counts as changed.
                        if (checkout.Condition != inv.Condition)
                            row.ChangeImage = row.ConditionSourceTo;
                        else
                            row.ChangeImage = ImageSource.FromFile("ConditionGood.png");
                    }
                    row.ThisCondition = inv;
                    if (checkout != null)
                    {
                        // Unchanged non-Key items are dropped, while Key items are always kept so
                        // their notes appear; items with no match in the latest report are also
                        // kept.
                        if (inv.Condition == checkout?.Condition && !(item.Group == "Key"))
                            continue;
                    }
                    Inventory.Add(row);
                }
            }
            // Charges are zeroed here, so the ChargeAdded total starts from the item charges
            // alone.
            Contacts = (ThisProperty.Contacts.Select(c => c.Name)).ToList();
            CleaningCharge = 0.0;
            AdditionalCharge = 0.0;
            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("isChargeOn");
            OnPropertyChanged("CleaningCharge");
            OnPropertyChanged("Inventory");
            OnPropertyChanged("SignatureView");
            OnPropertyChanged("SignatureVisible");
            OnPropertyChanged("ReportVisible");
            OnPropertyChanged("Signature");
            OnPropertyChanged("Contacts");
            OnPropertyChanged("AdditionalComments");
            OnPropertyChanged("AdditionalCharge");
            App.Dialogs.HideLoading();
        }
        #endregion

        /// <summary>
        /// First press, with the pad hidden, shows the pad and hides the report; a later press,
        /// once a contact is picked and the pad signed, stores everything and leaves the page.
        /// </summary>
        async void Save()
        {
            //if signature is visible then save signature and save main report
            //else then onclick show signature

            if (SignatureVisible)
            {
                // CheckSignature reads the pad into ThisReport.SignatureImage, which the next
                // steps use.
                if (await CheckSignature())
                {
                    App.Dialogs.ShowLoading("Saving...");
                    ThisReport.Signature = Signature;
                    if (ThisReport.SignatureImage == null || ThisReport.SignatureImage.Length == 0 || SignatureContactIndex == -1)
                    {
                        App.Dialogs.HideLoading();
                        await App.Dialogs.AlertAsync("Please sign the report before submitting");
                        return;
                    }
                    if (ThisReport.Signatures == null)
                        ThisReport.Signatures = new List<Signature>();
                    // The contact is found by name among the property's contacts, so when two
                    // contacts share a name the first one found is used.
                    var contact = ContRepo.List().ToList().FirstOrDefault(c => c.Name == Contacts[SignatureContactIndex] && c.PropertyUUID == ThisProperty.UUID);
                    // The pad's current signature is added as the last signature, after any added
                    // earlier through AddSignature.
                    ThisReport.Signatures.Add(new Signature { SignatureImage = ThisReport.SignatureImage, UUID = Guid.NewGuid(), Contact = contact, ContactId = contact.UUID.Value });
                    ThisReport.PropertyUUID = ThisProperty.UUID;
                    ThisReport.Date = DateTime.UtcNow;
                    // The report gets a new UUID here, replacing the one given in LoadReport.
                    ThisReport.UUID = Guid.NewGuid();
                    ThisReport.Archived = false;
                    // The id returned by Insert is written onto every signature, including those
                    // added earlier, before each is stored.
                    var newReportId = RepSvc.Insert(ThisReport);
                    foreach (var signature in ThisReport.Signatures)
                    {
                        signature.ReportId = newReportId;
                        SigRepo.InsertOrReplace(signature);
                    }

                    // Wear-and-tear records are keyed by ThisReport.UUID, set just above.
                    ThisReport.WearAndTear = new List<PropertyReportWearAndTear>();
                    foreach (var inv in Inventory)
                    {
                        var cond = inv.ThisCondition;
                        var thisReportWearTear = new PropertyReportWearAndTear();
                        thisReportWearTear.ReportId = ThisReport.UUID.Value;
                        thisReportWearTear.InventoryId = cond.InventoryId;
                        thisReportWearTear.RoomId = cond.RoomId;
                        thisReportWearTear.ChangeFrom = inv.ChangeFrom;
                        thisReportWearTear.ChangeTo = inv.ChangeTo;
                        // HasCharge is true when the from and to text differ, for example "Good"
                        // to "Bad", whatever the entered charge.
                        thisReportWearTear.HasCharge = thisReportWearTear.ChangeFrom != thisReportWearTear.ChangeTo;
                        thisReportWearTear.Charge = inv.Charge;
                        thisReportWearTear.UUID = Guid.NewGuid();
                        ThisReport.WearAndTear.Add(thisReportWearTear);
                        RepWearTearSvc.Insert(thisReportWearTear);
                    }

                    // One extra record with empty inventory and room ids holds the cleaning
                    // charge, additional charge and comments for the whole report.
                    var chargesLine = new PropertyReportWearAndTear();
                    chargesLine.ReportId = ThisReport.UUID.Value;
                    chargesLine.InventoryId = Guid.Empty;
                    chargesLine.RoomId = Guid.Empty;
                    chargesLine.ChangeFrom = "Ok";
                    chargesLine.ChangeTo = "Ok";
                    chargesLine.HasCharge = isChargeOn;
                    chargesLine.Charge = CleaningCharge;
                    chargesLine.AdditionalCharge = AdditionalCharge;
                    chargesLine.AdditionalComments = AdditionalComments;
                    chargesLine.UUID = Guid.NewGuid();
                    ThisReport.WearAndTear.Add(chargesLine);
                    RepWearTearSvc.Insert(chargesLine);

                    App.Dialogs.HideLoading();
                    // The page is popped before the created message is sent, and a sync push is
                    // sent only when a connection is found; otherwise the user is warned to sync
                    // later.
                    await Navi.PopPageAsync();
                    Xamarin.Forms.MessagingCenter.Send(this, Helpers.Messages.WearAndTearCreated, ThisReport);
                    if (IsInternetConnection())
                    {
                        Xamarin.Forms.MessagingCenter.Send(this, Helpers.Messages.SyncPushToAPI, ThisReport);
                    }
                    else
                    {
                        App.Dialogs.Alert("You will need to sync your changes with the server when you have a valid internet connection.", "Warning", "Ok");
                    }
                }
            }
            else
            {
                // Showing the pad hides the report and asks the view, through FocusPicker, to
                // focus the contact picker.
                SaveSubHeaderButtonVisible = false;
                SubHeaderSaveText = "ADD";
                SignatureVisible = true;
                ReportVisible = false;
                OnPropertyChanged("ShowSubView");
                OnPropertyChanged("SaveSubHeaderButtonVisible");
                OnPropertyChanged("SubHeaderSaveText");
                OnPropertyChanged("SignatureVisible");
                OnPropertyChanged("ReportVisible");
                Xamarin.Forms.MessagingCenter.Send(this, Helpers.Messages.FocusPicker, true);
            }
        }

        /// <summary>
        /// Stores the pad's signature for the chosen contact and clears the pad for the next
        /// contact, unless that contact has already signed or every contact is covered.
        /// </summary>
        private async void AddSignature(object obj)
        {
            if (await CheckSignature())
            {
                var contacts = ContRepo.List().ToList();
                // Example: with 3 contacts and 2 stored signatures, the signature on the pad will
                // be the third at save time, so no more are taken; with none stored, the check
                // passes and the user is asked.
                if (!(ThisReport.Signatures?.Count > 0 && Contacts.Count == ThisReport.Signatures.Count + 1))
                {
                    bool thisAddSig;
                    if (contacts != null)
                        thisAddSig = await App.Dialogs.ConfirmAsync("Add another signature?");
                    else
                        thisAddSig = false;
                    if (thisAddSig)
                    {
                        // CheckSignature has already ensured a contact is chosen, so the index is
                        // valid for Contacts here.
                        var contactSigned = contacts.FirstOrDefault(c => c.Name == Contacts[SignatureContactIndex] && c.PropertyUUID == ThisProperty.UUID);
                        // A contact whose UUID already appears among the stored signatures is
                        // refused, so each contact signs at most once.
                        if (contactSigned != null && ThisReport.Signatures != null && ThisReport.Signatures.Any(ss => ss.Contact.UUID == contactSigned.UUID))
                        {
                            await App.Dialogs.AlertAsync("Please choose a different contact.");
                        }
                        else
                        {
                            (SignatureView as StackLayout).Children.Clear();
                            SignatureContactIndex = -1;
                            if (ThisReport.Signatures == null)
                                ThisReport.Signatures = new List<Signature>();
                            // The new signature is stored with ThisReport.UUID, given when the report
                            // is loaded; Save gives the report its final id and repoints the signatures.
                            // The pad is then replaced and the contact picker reset so the next
                            // contact starts with a blank pad.
                            ThisReport.Signatures.Add(new Signature
                            {
                                SignatureImage = ThisReport.SignatureImage,
                                UUID = Guid.NewGuid(),
                                Contact = contactSigned,
                                ContactId = contactSigned.UUID.Value,
                                ReportId = ThisReport.UUID.Value
                            });
                            Pad = new Views.Controls.CustomSignaturePad();
                            (SignatureView as StackLayout).Children.Add(Pad);
                            OnPropertyChanged("SignatureView");
                            OnPropertyChanged("SignatureContactIndex");
                        }
                    }
                }
                else
                {
                    await App.Dialogs.AlertAsync("You have already signed all contacts.");
                }
            }
        }

        /// <summary>
        /// Reads the pad as a PNG into ThisReport.SignatureImage on every call, then fails with an
        /// alert if no image came back, the image is empty or no contact is chosen.
        /// </summary>
        async Task<bool> CheckSignature()
        {
            ThisReport.SignatureImage = Helpers.ImageHelper.ReadFully(await Pad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true));

            if (ThisReport.SignatureImage == null || ThisReport.SignatureImage.Length == 0 || SignatureContactIndex == -1)
            {
                await App.Dialogs.AlertAsync("Please choose a contact and sign for this report before submitting");
                return false;
            }
            return true;
        }
    }
}

/*
 * Drives the check-out report screen, whose data arrives only through MessagingCenter messages
 * subscribed in the constructor. A Property message prepares a report for that property: it fills
 * the room and contact lists, splits the address into titles, shows step 1 and builds a fresh
 * signature pad. A PropertyReport message attaches the report itself and, for drafts, loads its
 * saved item conditions and photos from the repositories. When both kinds arrive, the later
 * handler decides SaveText: "Create" after a property, "DONE" after a draft report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.ViewModels.Property.Contacts;
using LorreLio.ViewModels.Property.Reports;
using LorreLio.Views.Controls;
using SignaturePad.Forms;
using Acr.UserDialogs;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;

namespace LorreLio.ViewModels
{
    public class CheckOutViewModel : BaseReportViewModel, IViewModel
    {
        /// <summary>
        /// The getter builds a new Command on every read, and that command runs AddSignature.
        /// </summary>
        public ICommand AddNewContactCommand => new Command(AddSignature);

        /// <summary>
        /// The injected services are stored on base-class properties that the message handlers
        /// later read. The speech recogniser comes from the plugin's shared instance, not from
        /// injection.
        /// </summary>
        public CheckOutViewModel(IAppNavigation _app, IPageFactory _page, IReportRepository _repSvc, IReportInventoryConditionRepository _repInvSvc, IReportInventoryConditionPhotoRepository _repInvPhotoSvc, IContactRepository _icont, ISignatureRepositoryRepository _isig, IPropertyRepository _propRepo, IRoomInventoryRepository roomRepo)
        {
            Navi = _app;
            PageFac = _page;
            RepRepo = _repSvc;
            RepInvRepo = _repInvSvc;
            RepInvPhotoRepo = _repInvPhotoSvc;
            ContRepo = _icont;
            SigRepo = _isig;
            Speech = Plugin.SpeechRecognition.CrossSpeechRecognition.Current;
            RoomInventoryRepo = roomRepo;
            PropRepo = _propRepo;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;

            PageTitle = "Check Out Report";
            BackText = "CANCEL";
            SaveText = "Create";
            ReportType = "CheckOut";

            // Until a message loads data, step 3 is the only visible step.
            Step1Visible = false;
            Step2Visible = false;
            Step3Visible = true;
            Step4Visible = false;

            // This runs after the button flags and texts above have been set.
            SetButtonColours();

            // Subscriptions are made once per instance, so every handler below reads and writes
            // this instance's state.
            RegisterMessaging();
            UpdateMicPermission();
        }

        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<AddContactViewModel, PropertyContact>(this, Messages.ContactSaved, (sender, arg) =>
            {
                // The contacts tab may share this property and have added the contact already.
                if (!ThisProperty.Contacts.Contains(arg))
                    ThisProperty.Contacts.Add(arg);
                // Contacts holds names in the same filtered order as the property's non-archived
                // contacts, so SignatureContactIndex is a position in this list.
                Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();
                OnPropertyChanged(nameof(Contacts));
                // Strokes already on the pad are wiped, so a signature is never carried over to
                // the newly selected contact.
                Pad.Clear();

                // The new contact is the last non-archived one.
                SignatureContactIndex = Contacts.Count - 1;
                OnPropertyChanged(nameof(SignatureContactIndex));
            });

            // This and the next subscription share Messages.CheckOut and the same sender type.
            // MessagingCenter chooses between them by argument type: Property or PropertyReport.
            MessagingCenter.Subscribe<ReportsViewModel, Models.Property>(this, Messages.CheckOut, async (sender, arg) =>
            {
                LoadPropertyForDraft(arg);
            });
            
            MessagingCenter.Subscribe<ReportsViewModel, Models.PropertyReport>(this, Messages.CheckOut, async (sender, arg) =>
            {
                LoadReportForDraft(arg);
            });

            // The draft flow uses its own message key but the same loaders as the ReportsViewModel
            // messages above.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.Property>(this, Messages.CheckOutFromDraft, async (sender, arg) =>
            {
                LoadPropertyForDraft(arg);
            });

            // Like the subscriptions above, this one runs synchronously on the sending thread, so
            // the repository reads in LoadReportForDraft block the sender until they finish.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.PropertyReport>(this, Messages.CheckOutFromDraft, (sender, arg) =>
            {
                LoadReportForDraft(arg);
            });

            // This path starts a brand-new report, unlike LoadPropertyForDraft, which keeps
            // whatever ThisReport already holds.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.Property>(this, Messages.CheckOut, async (sender, arg) =>
            {
                // The whole setup runs on the UI thread; the explicit OnPropertyChanged calls below
                // are what refresh bindings once everything is set.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    App.Dialogs.ShowLoading();
                    ThisProperty = arg;
                    PropertyImage = ThisProperty.Image;

                    // new report
                    ThisReport = new PropertyReport
                    {
                        UUID = Guid.NewGuid()
                    };
                    ThisReport.ReportName = "Check Out Report";
                    ThisReport.ReportType = "CheckOut";

                    // Only non-archived rooms are kept, ordered by SortOrder and then by Title.
                    // For example, (1,"Kitchen"), (1,"Bath"), (0,"Hall") become Hall, Bath,
                    // Kitchen.
                    Rooms = new ObservableList<PropertyRooms>(
                            (ThisProperty.Rooms
                            .Where(r => r.Archived == false)
                            .OrderBy(s => s.SortOrder)
                            .ThenBy(r => r.Title))
                            .ToList());

                    Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();

                    SubHeaderTitle = "Check Out Report";

                    // The address is split at its first comma. "12 High St, Town\nCounty" gives
                    // PageTitle "12 High St" and, off phones, SubHeading " TownCounty": the
                    // leading space stays and the newline is removed without adding a space.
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

                    Step1Visible = true;
                    Step2Visible = false;
                    Step2bVisible = false;

                    await Task.Delay(100);
                    Step3Visible = false;
                    Step4Visible = false;

                    
                    
                    // A new pad replaces any earlier one and is wrapped in the StackLayout bound
                    // as SignatureView.
                    Pad = new CustomSignaturePad();

                    SignatureView = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { Pad } };
                    OnPropertyChanged(nameof(SignatureView));
                    OnPropertyChanged(nameof(Signature));

                    Step3Visible = false;
                    Step4Visible = false;

                    IsDirty = false;

                    SummaryComment = string.Empty;


                    SaveButtonVisible = true;
                    SaveText = "Create";
                    BackText = "BACK";
                    SetButtonColours();

                    // A new report starts with no item conditions; the draft path loads them from
                    // the repository instead.
                    ThisReportInventoryStates = new List<PropertyReportItemCondition>();

                    GetCheckoutProgressImages();

                    // Navigating back is disabled while this report is being edited.
                    App.DisableBack = true;

                    OnPropertyChanged(nameof(PropertyImage));
                    OnPropertyChanged(nameof(SaveButtonVisible));
                    OnPropertyChanged(nameof(SaveText));
                    OnPropertyChanged(nameof(IsDirty));
                    OnPropertyChanged(nameof(BackText));
                    OnPropertyChanged(nameof(Step1Visible));
                    OnPropertyChanged(nameof(Step2Visible));
                    OnPropertyChanged(nameof(Step2bVisible));
                    OnPropertyChanged(nameof(Step3Visible));
                    OnPropertyChanged(nameof(Step4Visible));
                    OnPropertyChanged(nameof(Rooms));
                    OnPropertyChanged(nameof(ThisProperty));
                    OnPropertyChanged(nameof(ThisReport));
                    OnPropertyChanged(nameof(SubHeaderTitle));
                    OnPropertyChanged(nameof(PageTitle));
                    OnPropertyChanged(nameof(SubHeading));
                    OnPropertyChanged(nameof(ShowSubHeading));
                    OnPropertyChanged(nameof(Contacts));
                    OnPropertyChanged(nameof(ThisReportInventoryStates));

                    // This closes the loading dialog opened when this handler started.
                    App.Dialogs.HideLoading();
                });
            });
            
            // Only the report reference is swapped. Inventory states, SaveText and bindings are
            // left as they are, unlike LoadReportForDraft.
            MessagingCenter.Subscribe<CreateReportViewModel, Models.PropertyReport>(this, Messages.CheckOut, (sender, arg) =>
            {
                ThisReport = arg;
            });
        }

        /// <summary>
        /// Loads a draft report. It overwrites the report's name and type, then fetches the item
        /// conditions whose ReportId matches the report's UUID. For each condition it attaches the
        /// photos matching the same report, room and inventory item. The check-in and check-out
        /// progress images are rebuilt afterwards, and the save button is labelled "DONE".
        /// </summary>
        private void LoadReportForDraft(Models.PropertyReport arg)
        {
            ThisReport = arg;
            ThisReport.ReportName = "Check Out Report";
            ThisReport.ReportType = "CheckOut";

            // The filtered conditions are copied into a new list, so ThisReportInventoryStates no
            // longer depends on the repository query.
            ThisReportInventoryStates = new List<PropertyReportItemCondition>(
                RepInvRepo.List().Where(i => i.ReportId == ThisReport.UUID));

            foreach (var state in ThisReportInventoryStates)
            {
                // RepInvPhotoRepo.List() is called once per condition, so a draft with five
                // conditions lists the photo repository five times.
                var tmpPhotos = RepInvPhotoRepo.List().Where(i => (i.ReportId == ThisReport.UUID && i.RoomId == state.RoomId && i.InventoryId == state.InventoryId));
                state.PhotoUrls = tmpPhotos.ToList();
            }
            // The progress images are built only after PhotoUrls is set on every condition.
            GetCheckInProgressImages(true);
            GetCheckoutProgressImages();

            SaveText = "DONE";

            OnPropertyChanged(nameof(SaveButtonVisible));
            OnPropertyChanged(nameof(SaveText));
            OnPropertyChanged(nameof(ThisReport));
            OnPropertyChanged(nameof(ThisReportInventoryStates));
            SetButtonColours();
        }

        /// <summary>
        /// Works like the new-report handler but runs directly on the calling thread. It leaves
        /// ThisReport, ThisReportInventoryStates and the progress images untouched, so a draft
        /// report delivered separately keeps its loaded conditions.
        /// </summary>
        private void LoadPropertyForDraft(Models.Property arg)
        {
            App.Dialogs.ShowLoading();
            ThisProperty = arg;
            
            Rooms = new ObservableList<PropertyRooms>(
                    (ThisProperty.Rooms
                    .Where(r => r.Archived == false)
                    .OrderBy(s => s.SortOrder)
                    .ThenBy(r => r.Title))
                    .ToList());

            // Only the names of non-archived contacts are kept, the same list the ContactSaved
            // handler rebuilds.
            Contacts = ThisProperty.Contacts.Where(x => x.Archived == false).Select(c => c.Name).ToList();

            SubHeaderTitle = "Check Out Report";

            // The address is split the same way as in the new-report handler, with the same phone
            // rule for SubHeading.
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

            Step1Visible = true;
            Step2Visible = false;
            Step2bVisible = false;

            Task.Delay(100);
            Step3Visible = false;
            Step4Visible = false;

            // A fresh pad is built here too, so a reopened draft starts with an empty signature.
            Pad = new CustomSignaturePad();

            SignatureView = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { Pad } };
            OnPropertyChanged(nameof(SignatureView));
            OnPropertyChanged(nameof(Signature));

            Step3Visible = false;
            Step4Visible = false;

            IsDirty = false;

            SummaryComment = string.Empty;


            SaveButtonVisible = true;
            // SaveText is set to "Create", but no change notification is raised for it here. A
            // later LoadReportForDraft call sets "DONE" and notifies.
            SaveText = "Create";
            BackText = "BACK";
            SetButtonColours();

            // Navigating back is disabled here too, matching the new-report path.
            App.DisableBack = true;

            OnPropertyChanged(nameof(IsDirty));
            OnPropertyChanged(nameof(BackText));
            OnPropertyChanged(nameof(Step1Visible));
            OnPropertyChanged(nameof(Step2Visible));
            OnPropertyChanged(nameof(Step2bVisible));
            OnPropertyChanged(nameof(Step3Visible));
            OnPropertyChanged(nameof(Step4Visible));
            OnPropertyChanged(nameof(Rooms));
            OnPropertyChanged(nameof(ThisProperty));
            OnPropertyChanged(nameof(ThisReport));
            OnPropertyChanged(nameof(SubHeaderTitle));
            OnPropertyChanged(nameof(PageTitle));
            OnPropertyChanged(nameof(SubHeading));
            OnPropertyChanged(nameof(ShowSubHeading));
            OnPropertyChanged(nameof(Contacts));
            OnPropertyChanged(nameof(ThisReportInventoryStates));

            // This closes the loading dialog opened at the start of this method.
            App.Dialogs.HideLoading();
        }
    }
}

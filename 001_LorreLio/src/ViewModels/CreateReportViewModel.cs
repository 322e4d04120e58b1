/*
 * Starts check-in, check-out, inspection and wear-and-tear reports for the property held in
 * ThisProperty. Messages from other screens keep ThisProperty current and call the Load methods.
 * Each Load method first stops with an alert when the property has no contacts. It then treats an
 * unsigned archived report of the property as a draft, which the user can resume through LoadDraft
 * or have deleted, together with its item states, before a fresh report starts. Starting a report
 * pushes the matching page from the page factory, then sends it the property, and for drafts also
 * the report, over MessagingCenter.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;

using LorreLio.Models;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using System.Threading.Tasks;

namespace LorreLio.ViewModels
{
    public class CreateReportViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Stores the navigation, page factory and report repository, and sets the header to a
        /// CANCEL back button with no menu or save button. It subscribes to messages at once, so
        /// every instance listens from construction.
        /// </summary>
        public CreateReportViewModel(IAppNavigation _app, IPageFactory _page, IReportRepository _repRepo)
        {
            Navi = _app;
            PageFac = _page;
            RepRepo = _repRepo;

            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;
            PageTitle = "Create Report";

            BackText = "CANCEL";
            SaveText = "DONE";

            RegisterMessaging();
        }

        public ICommand CheckInCommand
        {
            // Each read builds a new Command. These commands start a blank report directly and
            // skip the contact and draft checks of the Load methods.
            get { return new Command(CheckIn); }
        }

        public ICommand CheckOutCommand
        {
            get { return new Command(CheckOut); }
        }

        public ICommand InspectionCommand
        {
            get { return new Command(Inspection); }
        }

        public IReportRepository RepRepo
        {
            get;
            set;
        }

        private async void LoadCheckin()
        {
            // A draft is an archived report for this property with no signatures. The same
            // predicate runs again below to fetch it, so both queries must stay in step.
            bool draftExists = RepRepo.ListArchived().Any(r => 
                                    r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);

            // The draft query runs before this check. Even so, a property with null or empty
            // Contacts stops here with an alert, whether or not a draft exists.
            if(ThisProperty.Contacts == null || ThisProperty.Contacts.Count == 0)
            {
                await App.Dialogs.AlertAsync("Please add a contact before creating a report.");
                return;
            }

            if(draftExists)
            {
                // First takes the earliest match in list order, so when there are several drafts
                // only that one is offered or deleted.
                PropertyReport report = RepRepo.ListArchived().First(r =>
                                            r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);
                string type;

                // Turns the stored type into the label shown in the dialog. Any other value,
                // including null, reads as Inspection.
                if(report.ReportType == "CheckIn")
                {
                    type = "Check In";
                }
                else if (report.ReportType == "CheckOut")
                {
                    type = "Check Out";
                }
                else
                {
                    type = "Inspection";
                }

                // A true result resumes the draft. The other choice deletes the draft and starts a
                // new Check In.
                if(await App.Dialogs.ConfirmAsync($"You currently have a draft {type} report. By continuing with a new Check In report, any saved data in the {type} report will be cleared.", null,
                                                    "Resume draft inspection", "Continue with new inspection"))
                {
                    LoadDraft(report);
                }
                else
                {
                    //delete old draft
                    DeleteDraft(report);
                    // Sent after the delete, so report lists listening for UpdateReports reload
                    // without the removed draft.
                    MessagingCenter.Send<CreateReportViewModel>(this, Messages.UpdateReports);
                    CheckIn();
                }
            }
            else
            {
                CheckIn();
            }
        }

        /// <summary>
        /// Follows the same flow as LoadCheckin but starts a Check Out. The result is true on every
        /// path, including the no-contact alert, so awaiting it only signals completion.
        /// </summary>
        private async Task<bool> LoadCheckout()
        {
            bool draftExists = RepRepo.ListArchived().Any(r =>
                                    r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);

            if (ThisProperty.Contacts == null || ThisProperty.Contacts.Count == 0)
            {
                await App.Dialogs.AlertAsync("Please add a contact before creating a report.");
                return true;
            }

            if (draftExists)
            {
                PropertyReport report = RepRepo.ListArchived().First(r =>
                                            r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);
                string type;

                if(report.ReportType == "CheckIn")
                {
                    type = "Check In";
                }
                else if (report.ReportType == "CheckOut")
                {
                    type = "Check Out";
                }
                else
                {
                    type = "Inspection";
                }

                if (await App.Dialogs.ConfirmAsync($"You currently have a draft {type} report. By continuing with a new Check Out report, any saved data in the {type} report will be cleared.", null,
                                                    "Resume draft inspection", "Continue with new inspection"))
                {
                    LoadDraft(report);
                }
                else
                {
                    //delete old draft
                    DeleteDraft(report);
                    MessagingCenter.Send<CreateReportViewModel>(this, Messages.UpdateReports);
                    CheckOut();
                } 
            }
            else
            {
                CheckOut();
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow for a new Inspection report and also returns true on every path.
        /// </summary>
        private async Task<bool> LoadInspection()
        {
            bool draftExists = RepRepo.ListArchived().Any(r =>
                                    r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);

            if (ThisProperty.Contacts == null || ThisProperty.Contacts.Count == 0)
            {
                await App.Dialogs.AlertAsync("Please add a contact before creating a report.");
                return true;
            }

            if (draftExists)
            {
                PropertyReport report = RepRepo.ListArchived().First(r =>
                                            r.PropertyUUID == ThisProperty.UUID && r.Archived && r.Signatures == null);
                string type;

                if (report.ReportType == "CheckIn")
                {
                    type = "Check In";
                }
                else if (report.ReportType == "CheckOut")
                {
                    type = "Check Out";
                }
                else
                {
                    type = "Inspection";
                }

                if (await App.Dialogs.ConfirmAsync($"You currently have a draft {type} report. By continuing with a new Inspection report, any saved data in the {type} report will be cleared.", null,
                                                    "Resume draft inspection", "Continue with new inspection"))
                {
                    LoadDraft(report);
                }
                else
                {
                    //delete old draft
                    DeleteDraft(report);
                    MessagingCenter.Send<CreateReportViewModel>(this, Messages.UpdateReports);
                    Inspection();
                }
            }
            else
            {
                Inspection();
            }
            return true;
        }

        public void RegisterMessaging()
        {
            // Three senders can supply the current property, and each replaces ThisProperty. The
            // Load and start methods read it without a null check, so one of these messages must
            // arrive before a tab click.
            MessagingCenter.Subscribe<AppointmentsViewModel, LorreLio.Models.Property>(this, Messages.PropertyUpdated, (sender, arg) =>
            {
                ThisProperty = arg;
            });

            MessagingCenter.Subscribe<ViewModels.Property.Reports.ReportsViewModel, LorreLio.Models.Property>(this, Messages.PropertyUpdated, (sender, arg) =>
            {
                ThisProperty = arg;
            });

            MessagingCenter.Subscribe<ViewModels.Property.ViewPropertyViewModel, LorreLio.Models.Property>(this, Messages.SubNavTabClicked, (sender, arg) =>
            {
                ThisProperty = arg;
            });

            // The tab-click subscriptions register ViewModelLocator instances as subscriber, not
            // this, so unsubscribing with this instance does not remove them. MessagingCenter keys
            // each entry by sender type, argument type and message, so every sender below needs
            // its own entry. The bool argument is ignored.
            MessagingCenter.Subscribe<Views.MenuPages.Property.ViewProperty, bool>(ViewModelLocator.ViewProperty, Messages.SubNavTabClickedCheckin, async (sender, arg) =>
            {
                // LoadCheckin returns void, so this handler does not wait for its dialogs. The
                // checkout and inspection handlers await their tasks.
                LoadCheckin();
            });

            MessagingCenter.Subscribe<AppointmentsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedCheckin, async (sender, arg) =>
            {
                LoadCheckin();
            });

            MessagingCenter.Subscribe<LorreLio.ViewModels.Property.Reports.ReportsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedCheckin, async (sender, arg) =>
            {
                LoadCheckin();
            });

            MessagingCenter.Subscribe<Views.MenuPages.Property.ViewProperty, bool>(ViewModelLocator.ViewProperty, Messages.SubNavTabClickedCheckout, async (sender, arg) =>
            {
                await LoadCheckout();
            });

            MessagingCenter.Subscribe<AppointmentsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedCheckout, async (sender, arg) =>
            {
                await LoadCheckout();
            });

            MessagingCenter.Subscribe<LorreLio.ViewModels.Property.Reports.ReportsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedCheckout, async (sender, arg) =>
            {
                await LoadCheckout();
            });

            MessagingCenter.Subscribe<Views.MenuPages.Property.ViewProperty, bool>(ViewModelLocator.ViewProperty, Messages.SubNavTabClickedInspection, async (sender, arg) =>
            {
                await LoadInspection();
            });

            MessagingCenter.Subscribe<AppointmentsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedInspection, async (sender, arg) =>
            {
                await LoadInspection();
            });

            MessagingCenter.Subscribe<LorreLio.ViewModels.Property.Reports.ReportsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedInspection, async (sender, arg) =>
            {
                await LoadInspection();
            });

            // Wear and tear has no contact or draft check and opens no page here. It only
            // broadcasts the property.
            MessagingCenter.Subscribe<Views.MenuPages.Property.ViewProperty, bool>(ViewModelLocator.ViewProperty, Messages.SubNavTabClickedWearAndTear, (sender, arg) =>
            {
                WearAndTear();
            });

            MessagingCenter.Subscribe<AppointmentsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedWearAndTear, (sender, arg) =>
            {
                WearAndTear();
            });

            MessagingCenter.Subscribe<LorreLio.ViewModels.Property.Reports.ReportsViewModel, bool>(ViewModelLocator.AppointmentsViewModel, Messages.SubNavTabClickedWearAndTear, (sender, arg) =>
            {
                WearAndTear();
            });
        }

        /// <summary>
        /// Chooses the page by report type, sending any type other than CheckIn and CheckOut to
        /// Inspection, which matches the labels in the Load methods. The property and the report go
        /// under the same message name with different argument types, so a page can subscribe to
        /// each separately. The property is sent first.
        /// </summary>
        private void LoadDraft(PropertyReport report)
        {
            if(report.ReportType == "CheckIn")
            {
                Navi.PushPage(PageFac.GetPage(Pages.CheckIn));
                MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.CheckInFromDraft, ThisProperty);
                MessagingCenter.Send<CreateReportViewModel, PropertyReport>(this, Messages.CheckInFromDraft, report);
            }
            else if(report.ReportType == "CheckOut")
            {
                Navi.PushPage(PageFac.GetPage(Pages.CheckOut));
                MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.CheckOutFromDraft, ThisProperty);
                MessagingCenter.Send<CreateReportViewModel, PropertyReport>(this, Messages.CheckOutFromDraft, report);
            }
            else
            {
                Navi.PushPage(PageFac.GetPage(Pages.Inspection));
                MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.InspectionFromDraft, ThisProperty);
                MessagingCenter.Send<CreateReportViewModel, PropertyReport>(this, Messages.InspectionFromDraft, report);
            }
        }

        /// <summary>
        /// Deletes a draft with the item states saved for it, so none of them is later listed as a
        /// previous inspection.
        /// </summary>
        private void DeleteDraft(PropertyReport report)
        {
            // Resolved from the locator rather than injected. ToList copies the matching states
            // before any delete, so the repository is not changed while its list is still being
            // enumerated. Value throws InvalidOperationException if a UUID is null.
            var conditionRepo = ViewModelLocator.Resolve<IReportInventoryConditionRepository>();
            foreach (var s in conditionRepo.List().Where(s => s.ReportId == report.UUID).ToList())
            {
                conditionRepo.Delete(s.UUID.Value);
            }
            RepRepo.Delete(report.UUID.Value);
        }

        private async void WearAndTear()
        {
            // Declared async but awaits nothing. It only sends the property under
            // Messages.WearAndTear.
            MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.WearAndTear, ThisProperty);
        }

        public async void CheckIn()
        {
            // Awaits the push, so the property is sent under Messages.CheckIn only after the
            // CheckIn page has been pushed. CheckOut and Inspection below follow the same order.
            await Navi.PushPage(PageFac.GetPage(Pages.CheckIn));
            MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.CheckIn, ThisProperty);
        }

        public async void CheckOut()
        {
            await Navi.PushPage(PageFac.GetPage(Pages.CheckOut));
            MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.CheckOut, ThisProperty);
        }

        public async void Inspection()
        {
            // Works like CheckIn with the Inspection page and message. It has no contact or draft
            // check, so callers that need those go through LoadInspection.
            await Navi.PushPage(PageFac.GetPage(Pages.Inspection));
            MessagingCenter.Send<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.Inspection, ThisProperty);
        }
    }
}

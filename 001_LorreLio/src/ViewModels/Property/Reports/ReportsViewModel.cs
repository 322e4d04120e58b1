/*
 * Drives a property's reports screen. It lists that property's reports and shows its next
 * appointment. Taps are routed to report editors, report viewing and emailing, or wear and tear
 * creation. Nearly all coordination goes through Xamarin.Forms MessagingCenter. Subscriptions made
 * in the constructor set ThisProperty and call GetData, and outgoing messages pass the property
 * and report to a page pushed just before them. GetData alone rebuilds Items, Appointments and the
 * appointment texts and raises their change notifications, so every handler that changes data
 * calls it again.
 */
using System;
using LorreLio.Models;
using System.Linq;
using Xamarin.Forms;
using LorreLio.Interfaces;
using System.Collections.Generic;
using Acr.UserDialogs;
using LorreLio.Interfaces.AppServices;
using System.Windows.Input;
using LorreLio.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PanCardView;
using Plugin.Settings;
using System.Net;
using LorreLio.Emails.Models;
using LorreLio.Emails.Templates;
using Plugin.Messaging;
using SQLite;


namespace LorreLio.ViewModels.Property.Reports
{
    /// <summary>
    /// <para>
    /// Reports ViewModel
    /// </para>
    /// </summary>
    public class ReportsViewModel : BaseViewModel
    {

        /// <summary>
        /// Rebuilt by GetData. It holds archived unsigned reports for ThisProperty first, then that
        /// property's live reports, newest first.
        /// </summary>
        public List<PropertyReport> Items { get; set; }

        /// <summary>
        /// Set only in GetData, from the first entry of Items and the item count.
        /// </summary>
        public bool ShowWearReportButton { get; set; }

        /// <summary>
        /// True for both a null list and an empty one, so the placeholder shows before the first
        /// load.
        /// </summary>
        public bool NoReportsPlaceholder => Items == null || !Items.Any();

        /// <summary>
        /// Matches appointments to the current property by Id, while GetData and AppointmentCommand
        /// match by UUID.
        /// </summary>
        public bool NewAppointment => Appointments != null && Appointments.Any(x => x.PropertyId == ThisProperty.Id);

		IReportRepository RepRepo { get; set; }

		/// <summary>
		/// Each read builds a new Command. Running it opens the reference-date picker over the
		/// current Items.
		/// </summary>
		public ICommand GenerateWearAndTearCommand
		{
			get
			{
				return new Command(GenerateWearAndTear);
			}
		}


        /// <summary>
        /// Draft reports reopen in the editor for their type. Finished reports go to
        /// GenerateReport's option sheet. Parameters that are not a PropertyReport are ignored.
        /// </summary>
        public ICommand GeneratePDFCommand
        {
            get
            {
                return new Command((parameter) =>
                {
                    var report = parameter as PropertyReport;

                    if (report != null)
                    {
                        if (report.IsDraft)
                        {
                            if (report.ReportType == "CheckIn")
                            {
                                Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.CheckIn));

                                // The property is sent before the report, in the same order as the
                                // other two branches. A draft whose type is none of the three
                                // known values gets no response.
                                MessagingCenter.Send(this, Messages.CheckIn, ThisProperty);
                                MessagingCenter.Send(this, Messages.CheckIn, report);
                            }
                            else if (report.ReportType == "CheckOut")
                            {
                                Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.CheckOut));

                                MessagingCenter.Send(this, Messages.CheckOut, ThisProperty);
                                MessagingCenter.Send(this, Messages.CheckOut, report);
                            }
                            else if (report.ReportType == "Inspection")
                            {
                                Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.Inspection));

                                MessagingCenter.Send(this, Messages.Inspection, ThisProperty);
                                MessagingCenter.Send(this, Messages.Inspection, report);
                            }
                        }
                        else
                        {
                            // Only non-draft reports reach the view and email options.
                            GenerateReport(report);
                        }
                    }
                });
            }
        }


        public ICommand GoToReportDetailsCommand
        {
            get
            {
                return new Command((parameter) =>
                {
                    var report = parameter as PropertyReport;

                    if (report != null)
                    {
                        GoToItem(report);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the editor matching the report's type and passes it the property, then the report.
        /// Here the page push is awaited before the messages are sent.
        /// </summary>
        async void GoToItem(PropertyReport report)
        {
            switch (report.ReportType)
            {
                case "Inspection":

                    await Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.Inspection));

                    // The sender is the CreateReportViewModel instance, not this. MessagingCenter
                    // delivers by sender type, so only subscribers registered for that type
                    // receive these messages.
                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.Inspection, ThisProperty);
                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.Inspection, report);
                    break;

                // Wear and tear reports open no page from this list.
                case "WearTear":
                    break;

                case "CheckOut":
                    await Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.CheckOut));

                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.CheckOut, ThisProperty);
                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.CheckOut, report);
                    break;

                // Any type not matched above, including null, opens the check-in editor.
                default:
                    await Navi.PushPage(PageFac.GetPage(LorreLio.Interfaces.Pages.CheckIn));

                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.CheckIn, ThisProperty);
                    MessagingCenter.Send(ViewModelLocator.CreateReportViewModel, Messages.CheckIn, report);
                    break;
            }
        }

        IRestService Rest { get; set; }

        public ISyncService Sync { get; private set; }

        public ICommand AppointmentCommand
        {
            get
            {
                return new Command((parameter) =>
                {
					// This repeats the lookup GetData does, so the button starts the same
					// appointment its label shows. It assumes one exists; with none,
					// nextAppointment is null and the next lines throw.
					var nextAppointment = Appointments.OrderBy(x => x.From).FirstOrDefault(x => x.PropUUID == ThisProperty?.UUID);
					_ = ViewModelLocator.CreateReportViewModel;
                    var appointmentProperty = App.YourProperties.FirstOrDefault(x => x.UUID == nextAppointment.PropUUID);



                    // The property switch is announced before the tab message, so receivers update
                    // the property before changing tab.
                    MessagingCenter.Send(this, Messages.PropertyUpdated, appointmentProperty);


                    // Maps the appointment type to its sub-navigation tab message. An unknown type
                    // sends only the PropertyUpdated message above.
                    switch (nextAppointment.AppointmentType)
                    {
						case "CheckIn":            
							MessagingCenter.Send(this, Messages.SubNavTabClickedCheckin,true);
							break;
						case "Inspection":            
							MessagingCenter.Send(this, Messages.SubNavTabClickedInspection,true);
							break;
						case "CheckOut":
                            MessagingCenter.Send(this, Messages.SubNavTabClickedCheckout,true);
							break;
						case "WearTear":
                            MessagingCenter.Send(this, Messages.SubNavTabClickedWearAndTear,true);
							break;
						default:
							break;
					}                    
                });
            }
        }

        private IAppointmentService appointmentService { get; set; }
        public List<AppointmentSummaryViewModel> Appointments { get; set; }
        public string AppointmentButtonText { get; set; }
        public FormattedString AppointmentLabelText { get; set; }

        /// <summary>
        /// Stores the injected services, sets the sub-header title, and subscribes to messages.
        /// Nothing is loaded until a message supplies the property.
        /// </summary>
        public ReportsViewModel(IAppointmentService _appointmentService, IAppNavigation _app, IPageFactory _page, IReportRepository _repSvc, IRestService _rest, ISyncService _isync)
        {
            Navi = _app;
            PageFac = _page;
            RepRepo = _repSvc;
            Rest = _rest;
            Sync = _isync;

            appointmentService = _appointmentService;

            SubHeaderTitle = "Reports";

            OnPropertyChanged("SubHeaderTitle");
            OnPropertyChanged("ShowSubView");

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            // Opening the reports tab is the usual way ThisProperty gets set. It must be assigned
            // before GetData, which filters by it.
            MessagingCenter.Subscribe<ViewPropertyViewModel, LorreLio.Models.Property>(this, Messages.SubNavTabClicked, (sender, arg) =>
            {
                ThisProperty = arg;
                GetData();
            });

            MessagingCenter.Subscribe<BaseReportViewModel, PropertyReport>(this, Messages.CheckInCreated, (sender, arg) =>
            {
                GetData();
            });

            // Reloading comes first, so the wear and tear picker offered next already lists the
            // new check-out.
            MessagingCenter.Subscribe<BaseReportViewModel, PropertyReport>(this, Messages.CheckOutCreated, async (sender, arg) =>
            {
                GetData();

                var answer = await App.Dialogs.ConfirmAsync("Would you like to create a wear and tear report?");

                if (answer)
                {
                    GenerateWearAndTear();
                }
            });

            MessagingCenter.Subscribe<WearAndTearViewModel, PropertyReport>(this, Messages.WearAndTearCreated, (sender, arg) =>
            {
                GetData();
            });

            // The handler below repeats this one for a second sender type. MessagingCenter matches
            // subscriptions by sender type, so each type needs its own subscription. The amber
            // toast lasts 30 seconds and is replaced by the 5-second result toast.
            MessagingCenter.Subscribe<BaseReportViewModel, PropertyReport>(this, Messages.SyncPushToAPI, async (sender, arg) =>
            {
                App.Dialogs.Toast(new ToastConfig("Publishing Report (This may take a moment)")
                {
                    MessageTextColor = System.Drawing.Color.White,
                    Duration = TimeSpan.FromSeconds(30),
                    BackgroundColor =  System.Drawing.Color.FromArgb(0xFF, 0xc0, 00)
                });
                // Sync is per property, not per report. Publishing pushes everything pending for
                // the report's own property. A failed push shows its error in place of the
                // success toast.
                var response = await Sync.SyncToAPI(arg.PropertyUUID.Value);
                App.Dialogs.Toast(new ToastConfig(response.Success ? "Report Published Successfully" : response.Errors){
                    MessageTextColor = System.Drawing.Color.White,
                    Duration = TimeSpan.FromSeconds(5),
                    BackgroundColor =  response.Success ? System.Drawing.Color.FromArgb(0x70, 0xAD, 0x47) : System.Drawing.Color.Red
                });
            });

            // Same publish flow as the BaseReportViewModel handler, for reports saved from the
            // wear and tear editor.
            MessagingCenter.Subscribe<WearAndTearViewModel, PropertyReport>(this, Messages.SyncPushToAPI, async (sender, arg) =>
            {
                App.Dialogs.Toast(new ToastConfig("Publishing Report (This may take a moment)")
                {
                    MessageTextColor = System.Drawing.Color.White,
                    Duration = TimeSpan.FromSeconds(30),
                    BackgroundColor =  System.Drawing.Color.FromArgb(0xFF, 0xc0, 00)
                });
                var response = await Sync.SyncToAPI(arg.PropertyUUID.Value);
                App.Dialogs.Toast(new ToastConfig(response.Success ? "Report Published Successfully" : response.Errors){
                    MessageTextColor = System.Drawing.Color.White,
                    Duration = TimeSpan.FromSeconds(5),
                    BackgroundColor =  response.Success ? System.Drawing.Color.FromArgb(0x70, 0xAD, 0x47) : System.Drawing.Color.Red
                });
            });

            MessagingCenter.Subscribe<CreateReportViewModel, LorreLio.Models.Property>(this, Messages.WearAndTear, (sender, arg) =>
            {
                // An appointment's START may name a property other than the one last opened here.
                ThisProperty = arg;
                GetData();
                // GetData runs first, so the picker is built from the new property's reports, not
                // the previous one's.
                GenerateWearAndTear();
            });

			MessagingCenter.Subscribe<BaseReportViewModel>(this, Messages.UpdateReports, (sender) =>
			{
				GetData();
			});
        }

        /// <summary>
        /// Rebuilds the list and appointment data for ThisProperty under a loading dialog, then
        /// raises change notifications for every bound value. When ThisProperty is null, the UUID
        /// filters compare against null.
        /// </summary>
        void GetData()
        {
            App.Dialogs.ShowLoading(null);

            var items = RepRepo.List();
            var archived = RepRepo.ListArchived();
            var archivedList = new List<PropertyReport>();

            if (archived != null)
            {
                // Only archived reports without signatures are kept, and they go ahead of live
                // reports in Items.
                Items = archived.Where(c => c.PropertyUUID == ThisProperty?.UUID && c.Archived && c.Signatures == null).ToList();
            }

            if (items != null)
            {
                // Live reports are sorted newest first before being appended after the archived
                // ones.
                var listItems = items.Where(c => c.PropertyUUID == ThisProperty?.UUID && c.Archived == false).OrderByDescending(d => d.Date).ToList();

                if (Items == null)
                {
                    Items = new List<PropertyReport>();
                }

                Items.AddRange(listItems);

                // Needs the first item to be a check-out or inspection and at least two items. For
                // example, [CheckOut, CheckIn] gives true, while a lone CheckOut gives false
                // because nothing is left to compare against.
                ShowWearReportButton = Items.FirstOrDefault()?.ReportType == "CheckOut" || Items.FirstOrDefault()?.ReportType == "Inspection" ? Items.Count > 1 : false;
            }

            Appointments = appointmentService.GetLocalAppointmentsWithPropertyData();

            if (Appointments != null && Appointments.Any())
            {
                // The earliest appointment by From time for this property is chosen.
                // AppointmentCommand repeats this exact lookup so the button starts the
                // appointment shown.
                var nextAppointment = Appointments.OrderBy(x => x.From).FirstOrDefault(x => x.PropUUID == ThisProperty?.UUID);

                if (nextAppointment != null)
                {
                    // For a CheckIn appointment the button reads "START", a line break, then
                    // "Check In".
                    AppointmentButtonText = string.Concat("START\n", ReportType(nextAppointment.AppointmentType));

                    AppointmentLabelText = new FormattedString();
                    AppointmentLabelText.Spans.Add(new Span() { FontAttributes = FontAttributes.Bold, Text = string.Concat(ReportType(nextAppointment.AppointmentType), " ", Environment.NewLine) });
                    AppointmentLabelText.Spans.Add(new Span() { Text = nextAppointment.From.ToString("dddd, dd MMMM yyyy HH:mm") ?? "" });
                }
            }

            // Notifications are raised together after all values are set, so bindings never see a
            // half-built state.
            OnPropertyChanged(nameof(Appointments));
            OnPropertyChanged(nameof(NoReportsPlaceholder));
            OnPropertyChanged(nameof(NewAppointment));
            OnPropertyChanged(nameof(AppointmentButtonText));
            OnPropertyChanged(nameof(AppointmentLabelText));
            OnPropertyChanged(nameof(Items));
            OnPropertyChanged("ArchivedItems");
            OnPropertyChanged(nameof(ShowWearReportButton));

            App.Dialogs.HideLoading();
        }

        /// <summary>
        /// Converts stored type codes into display text. Types it does not know pass through
        /// unchanged, so "Inspection" stays "Inspection".
        /// </summary>
        string ReportType(string type)
        {
            switch (type)
            {
                case "CheckIn":
                    return "Check In";
                case "CheckOut":
                    return "Check Out";
                case "WearTear":
                    return "Wear & Tear";
                default:
                    return type;
            }
        }

        /// <summary>
        /// Asks the user to pick an earlier report as the reference for a wear and tear report. It
        /// then opens the wear and tear page with the property and the chosen report.
        /// </summary>
        async void GenerateWearAndTear()
		{
            var last = Items.OrderBy(d => d.Date).LastOrDefault();

            // The latest report and all wear and tear reports are left out. Each remaining report
            // becomes a label of the form type, space, then the date in parentheses.
            var data = Items.OrderByDescending(r => r.Date).Where(b => b.UUID != last.UUID && b.ReportType != "WearTear").Select(x => $"{x.ReportType} ({x.Date.ToString("dd MMM yyyy HH:mm:ss")})").ToArray();

            var result = await App.Dialogs.ActionSheetAsync("Select reference date", "Cancel", null, null, data);

            if (result != "Cancel")
            {
                // The text "dd MMM yyyy HH:mm:ss" is exactly 20 characters long. Taking 20
                // characters after "(" therefore yields just the date and stops before ")".
                var referenceDate = DateTime.Parse(result.Substring(result.IndexOf("(") + 1, 20));

                // Report dates are cut to whole seconds before comparing, because the label
                // dropped any fraction. If two reports share the same second, the first in Items
                // wins.
                var report = Items.FirstOrDefault(x => (new DateTime(x.Date.Year, x.Date.Month, x.Date.Day, x.Date.Hour, x.Date.Minute, x.Date.Second) - referenceDate).TotalSeconds == 0);

                await Navi.PushPage(PageFac.GetPage(Pages.WearAndTear));

                // The page is pushed and awaited before the arguments are sent.
                MessagingCenter.Send(this, Messages.WearAndTear, new WearAndTearArgs() { Property = ThisProperty, ReportReference = report });
            }
		}

        /// <summary>
        /// Offers viewing or emailing a finished report. Cancel or a dismissed sheet falls to
        /// default and does nothing.
        /// </summary>
        async void GenerateReport(PropertyReport report)
        {
            var action = await App.Dialogs.ActionSheetAsync("Select Option", "Cancel", null, null, "View Report", "Email Landlords", "Email Tenants", "Email Agents");

            switch (action)
            {
                case "View Report":
                    // Viewing requires a connection. Without one, only a toast is shown.
                    if (IsInternetConnection())
                    {
                        await Navi.PushPage(PageFac.GetPage(Pages.ReportPage));

                        MessagingCenter.Send(this, Messages.GeneratePDF, ThisProperty);
                        MessagingCenter.Send(this, Messages.GeneratePDF, report);
                    }
                    else
                    {
                        App.Dialogs.Toast("You need internet to run a report");
                    }
                    
                    break;

                case "Download PDF":
                    if (IsInternetConnection())
                    {
                        _ = ViewModelLocator.ReportPageViewModel;

                        MessagingCenter.Send(this, Messages.DownloadPDF, report);
                    }
                    else
                    {
                        App.Dialogs.Toast("You need internet to run a report");
                    }
                    break;
                  
                case "Email Landlords":

                    // Emailing opens only when the property has at least one contact of the chosen
                    // role. Otherwise an alert explains why nothing happened.
                    var landlordCount = ThisProperty.Contacts.Count(c => c.ContactType == PropertyContact.ContactTypes.Landlord);

                    if (landlordCount > 0)
                    {
                        await Navi.PushPage(PageFac.GetPage(Pages.EmailReportPage));

						MessagingCenter.Send(this, Messages.LandlordEmailReport, report);
						MessagingCenter.Send(this, Messages.LandlordEmailReport, ThisProperty);
                    }
                    else if (landlordCount == 0)
                    {
                        await App.Dialogs.AlertAsync("There are no landlords associated with this property.");
                    }
                    break;

                case "Email Tenants":

                    var tenantCount = ThisProperty.Contacts.Count(c => c.ContactType == PropertyContact.ContactTypes.Tenant);

                    if (tenantCount > 0)
                    {
                        await Navi.PushPage(PageFac.GetPage(Pages.EmailReportPage));

                        MessagingCenter.Send(this, Messages.LandlordEmailReport, report);
						MessagingCenter.Send(this, Messages.TenantEmailReport, ThisProperty);
                    }
                    else if (tenantCount == 0)
                    {
                        await App.Dialogs.AlertAsync("There are no tenants associated with this property.");
                    }
                    break;


                case "Email Agents":

                    var agentCount = ThisProperty.Contacts.Count(c => c.ContactType == PropertyContact.ContactTypes.Agent);

                    if (agentCount > 0)
                    {
                        await Navi.PushPage(PageFac.GetPage(Pages.EmailReportPage));

                        MessagingCenter.Send(this, Messages.LandlordEmailReport, report);
                        MessagingCenter.Send(this, Messages.AgentsEmailReport, ThisProperty);
                    }
                    else if (agentCount == 0)
                    {
                        await App.Dialogs.AlertAsync("There are no agents associated with this property.");
                    }

                    break;
                default:
                    break;

            }
        }

       
        /// <summary>
        /// Builds an HTML email from the ReportEmail template and hands it to the device mail app.
        /// The recipients are the contacts of one type.
        /// </summary>
        void SendEmail(string PropertyAddress, List<PropertyContact> contacts, string ReportType, DateTime dateOfReport, PropertyContact.ContactTypes contactType, Guid? reportId)
        {
            var emailService = CrossMessaging.Current.EmailMessenger;

            // On platforms that cannot send HTML bodies, nothing happens and no message is shown.
            if (emailService.CanSendEmailBodyAsHtml)
            {
                var contactList = contacts.Where(x => x.ContactType == contactType).ToList();

                if (contactList.Any())
                {
                    // Newlines in the address become spaces. The subject text is then URL-encoded
                    // so it can be carried as a query value in the report link.
                    var encodedSubject = System.Net.WebUtility.UrlEncode($"{PropertyAddress.Replace("\n", " ")} - {ReportType} - {dateOfReport:ddMMyyyy}");

                    var recipients = string.Join(";", contactList.Select(x => x.EmailAddress));

                    var model = new ReportEmailModel { PropertyAddress = PropertyAddress, ContactNames = string.Join(";", contactList.Select(x => x.Name)), ReportType = ReportType, dateOfReport = dateOfReport, ReportUrl = $"http://portal.inventory-reports.example/report/exportpdf?name={encodedSubject}&url=http://portal.inventory-reports.example/report/getpdf?id={reportId}", Sender = App.User.FullName };
                    var email = new ReportEmail { Model = model };

                    var html = email.GenerateString();

                    var message = new EmailMessageBuilder()
                          .Subject($"{PropertyAddress} {ReportType} Inventory Report")
                          .BodyAsHtml(html)
                          .Build();

                    // Recipients are added after Build, one address per matching contact.
                    message.Recipients.AddRange(contactList.Select(x => x.EmailAddress));

                    emailService.SendEmail(message);
                }
            }
        }
    }
}

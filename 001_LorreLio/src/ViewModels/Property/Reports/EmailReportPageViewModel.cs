/*
 * Fills in and sends a report-notification email for a property. The constructor subscribes to
 * ReportsViewModel messages. One message carries the PropertyReport and stores Report. Three carry
 * the Property on the landlord, tenant and agent keys, and build Subject, Body, footer, company
 * fields and the To and CC lists from that Report and the property's contacts. Save, bound to the
 * SEND button, passes the report UUID, the comma-joined recipient emails, Subject, Body and
 * IncludeLogo to the property service, then pops the page on success. The tap commands let the
 * user drop single recipients before sending.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace LorreLio.ViewModels.Property.Reports
{
    public class EmailReportPageViewModel : BaseViewModel
    {
        public override ICommand SaveCommand
        {
            get { return new Command(Save); }
        }

        /// <summary>
        /// Service that performs the actual send in Save.
        /// </summary>
        IPropertyService Prop { get; set; }

        public string EmailContent { get; set; }

        public string Subject { get; set; }
        public string Body { get; set; }

        public string AdditionalCompany { get; set; }

        /// <summary>
        /// Each property message replaces these with new collections instead of clearing them, so a
        /// raised PropertyChanged is what makes bindings pick up the new instance; the tap commands
        /// then remove items in place.
        /// </summary>
        public ObservableCollection<PropertyContact> ToContacts { get; private set; }
        public ObservableCollection<PropertyContact> CCContacts { get; private set; }
        public string UserCompany { get; set; }
        public string BodyFooter { get; set; }

        public IRestService Rest { get; }

        /// <summary>
        /// Assigned only by the PropertyReport message on the LandlordEmailReport key; all three
        /// property handlers and Save read it, so that message has to arrive before any of them.
        /// </summary>
        public PropertyReport Report { get; set; }

        /// <summary>
        /// Passed straight through to SendReport; nothing in this class sets it, so its value comes
        /// from binding.
        /// </summary>
        public bool IncludeLogo { get; set; }

        /// <summary>
        /// Subscriptions are made here, so this view model has to exist before ReportsViewModel
        /// sends its messages or they are not received.
        /// </summary>
        public EmailReportPageViewModel(IAppNavigation _app, IPageFactory _page, IPropertyService _prop)
        {
            Navi = _app;
            PageFac = _page;
            Prop = _prop;

            BackButtonVisible = true;
            BackText = "CANCEL";

            SaveButtonVisible = true;
            SaveText = "SEND";

            PageTitle = "Email Report";

            RegisterMessaging();
        }

        private void RegisterMessaging()
        {
            // MessagingCenter keys subscriptions by sender type, argument type and message name,
            // so this PropertyReport subscription and the Property subscription below share the
            // LandlordEmailReport name without clashing.
            MessagingCenter.Subscribe<ReportsViewModel, PropertyReport>(this, Messages.LandlordEmailReport, (sender, arg) =>
            {
                Report = arg;
            });

            MessagingCenter.Subscribe<ReportsViewModel, LorreLio.Models.Property>(this, Messages.LandlordEmailReport, (sender, arg) =>
            {
				// Line breaks are stripped so the subject stays on one line; an address "A,\nB"
				// with report type "X" gives "A,B; X is ready for your review".
				Subject = arg.Address.Replace("\n", "").Replace("\r", "") + "; " + Report.ReportType + " is ready for your review";
				// Unlike the subject, the body keeps the raw address with its line breaks; "D"
				// writes the report date in the current culture's long date pattern, and the body
				// ends with two new lines.
				Body = "Dear Landlord, " + Environment.NewLine + Environment.NewLine +
                        "The " + Report.ReportType + " Report (carried out on " + Report.Date.ToString("D") + ") for " + arg.Address + " is now accessible online." + Environment.NewLine + Environment.NewLine;
                BodyFooter = "Kind Regards " + Environment.NewLine + Environment.NewLine + App.User.FullName;

                UserCompany = App.User.AgencyName;
                AdditionalCompany = App.User.AgencyName;

                // Archived contacts are skipped; landlords go in To and agents in CC, and a
                // property with no matching contacts yields an empty list.
                ToContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Landlord));
                CCContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Agent));

                // These are plain auto-properties with no change notification of their own, so
                // each one is announced by hand after the handler sets it.
                OnPropertyChanged("ToContacts");
                OnPropertyChanged("CCContacts");
                OnPropertyChanged("Subject");
                OnPropertyChanged("Body");
                OnPropertyChanged("BodyFooter");
                OnPropertyChanged("UserCompany");
                OnPropertyChanged("AdditionalCompany");
            });

            MessagingCenter.Subscribe<ReportsViewModel, LorreLio.Models.Property>(this, Messages.TenantEmailReport, (sender, arg) =>
            {
				Subject = arg.Address.Replace("\n", "").Replace("\r", "") + "; " + Report.ReportType + " is ready for your review";
				Body = "Dear Tenant, " + Environment.NewLine + Environment.NewLine +
                        "The " + Report.ReportType + " Report (carried out on " + Report.Date.ToString("D") + ") for " + arg.Address + " is now accessible online." + Environment.NewLine + Environment.NewLine;
                BodyFooter = "Kind Regards " + Environment.NewLine + Environment.NewLine + App.User.FullName;

                UserCompany = App.User.AgencyName;
                AdditionalCompany = App.User.AgencyName;

                // Tenant flow: tenants go in To and landlords in CC, with archived contacts again
                // skipped.
                ToContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Tenant));
                CCContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Landlord));

                OnPropertyChanged("ToContacts");
                OnPropertyChanged("CCContacts");
                OnPropertyChanged("Subject");
                OnPropertyChanged("Body");
                OnPropertyChanged("BodyFooter");
                OnPropertyChanged("UserCompany");
                OnPropertyChanged("AdditionalCompany");
            });

            MessagingCenter.Subscribe<ReportsViewModel, LorreLio.Models.Property>(this, Messages.AgentsEmailReport, (sender, arg) =>
            {
				Subject = arg.Address.Replace("\n", "").Replace("\r", "") + "; " + Report.ReportType + " is ready for your review";
				Body = "Dear Agent, " + Environment.NewLine + Environment.NewLine +
                        "The " + Report.ReportType + " Report (carried out on " + Report.Date.ToString("D") + ") for " + arg.Address + " is now accessible online." + Environment.NewLine + Environment.NewLine;
                BodyFooter = "Kind Regards " + Environment.NewLine + Environment.NewLine + App.User.FullName;

                UserCompany = App.User.AgencyName;
                AdditionalCompany = App.User.AgencyName;

                // Agent flow: agents go in To and landlords in CC.
                ToContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Agent));
                CCContacts = new ObservableCollection<PropertyContact>(arg.Contacts.Where(x => !x.Archived && x.ContactType == PropertyContact.ContactTypes.Landlord));

                OnPropertyChanged("ToContacts");
                OnPropertyChanged("CCContacts");
                OnPropertyChanged("Subject");
                OnPropertyChanged("Body");
                OnPropertyChanged("BodyFooter");
                OnPropertyChanged("UserCompany");
                OnPropertyChanged("AdditionalCompany");
            });
        }



        private async void Save(object obj)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Sending Email...");
				// Recipients go as one comma-separated string with no spaces; contacts with emails
				// A and B become "A,B", and an empty collection becomes "".
				PropertyResponse result = await Prop.SendReport(Report.UUID.ToString(), string.Join(",", ToContacts.Select(x => x.EmailAddress)),
															   	string.Join(",", CCContacts.Select(x => x.EmailAddress)), Subject, Body, IncludeLogo);
                // The loading overlay is hidden before the result is checked, so the toast or
                // error alert is not drawn beneath it.
                UserDialogs.Instance.HideLoading();
                if (result.Success)
                {
                    // The toast is raised only after the pop has completed.
                    await Navi.PopPageAsync();
                    App.Dialogs.Toast("Email Sent!");
                }
                else
                {
                    // result.Errors is joined by string concatenation, so its string form is what
                    // the user reads.
                    App.Dialogs.Alert("Error Sending Email. " + result.Errors, "Error", "OK");
                }
                
            }
            catch (Exception ex)
            {
                
            }
        }

        public Command ToContactTappedCommand
        {
            get
            {
                // The command parameter is the tapped contact; ActionSheetAsync returns the text
                // of the chosen button, so only "Remove" changes the list and "Cancel" leaves it
                // as is.
                return new Command(async contact => 
                {
					string result = await UserDialogs.Instance.ActionSheetAsync("Edit Contact", "Cancel", "Remove");
                    if (result == "Remove")
                    {
                        PropertyContact item = contact as PropertyContact;
                        // Removal happens in place, so the next Save leaves this contact out of
                        // the To string.
                        ToContacts.Remove(item);
                        OnPropertyChanged("ToContacts");
                    }
                });
            }
        }

        public Command CCContactTappedCommand
        {
            get
            {
                return new Command(async contact => 
                {
					string result = await UserDialogs.Instance.ActionSheetAsync("Edit Contact", "Cancel", "Remove");
                    if (result == "Remove")
                    {
                        PropertyContact item = contact as PropertyContact;
                        // Removing here drops the contact from the CC string that Save builds.
                        CCContacts.Remove(item);
                        OnPropertyChanged("CCContacts");
                    }
                });
            }
        }
    }
}

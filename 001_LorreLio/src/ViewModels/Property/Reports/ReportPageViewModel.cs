/*
 * Shows a property report in a web view and opens its PDF export in the device browser. The
 * constructor stores the repositories, sets up the header buttons and subscribes to messages from
 * ReportsViewModel. A Property message sets the title, a GeneratePDF report message points the web
 * view at the server's report page, and DownloadPDF records the report id and exports at once.
 * Export reads RepId, so a report message must arrive before Save or ExportPdf is used.
 */
using System;
using System.Linq;
using Autofac;
using LorreLio.Interfaces;
using LorreLio.Helpers;
using System.Windows.Input;
using Xamarin.Forms;
using System.Reactive.Linq;
using LorreLio.Models;
using System.Net;
using LorreLio.Views;
using System.Collections.Specialized;
using Microsoft.AppCenter.Crashes;

namespace LorreLio.ViewModels.Property.Reports
{
    public class ReportPageViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Save and ExportPdf both run Export, and a new Command is built on each read.
        /// </summary>
        public override ICommand SaveCommand => new Command(Export);

        public override ICommand BackCommand => new Command(Back);

        public ICommand ExportPdfCommand => new Command(Export);

        private IRestService Rest { get; set; }

        public UrlWebViewSource WebViewSource { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public ReportPageViewModel(IAppNavigation _app, IPageFactory _page, IRestService _rest,
                                 IReportRepository _repSvc, IPropertyRepository _iprop, IReportInventoryConditionRepository _repInvSvc, IReportInventoryConditionPhotoRepository _repInvPhotoSvc)
        {
            Navi = _app;
            PageFac = _page;
            Rest = _rest;
            Rep = _repSvc;
            Prop = _iprop;
            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = true;
            BackText = "BACK";
            SaveText = "PDF";
            // Subscriptions are made in the constructor with this instance as subscriber.
            RegisterMessaging();
        }

        public Guid RepId { get; set; }

        public IReportRepository Rep { get; private set; }

        public IPropertyRepository Prop { get; private set; }

        public void RegisterMessaging()
        {
            // MessagingCenter matches on sender type and argument type, so this handler and the
            // next one both use GeneratePDF without clashing: one takes a Property, the other a
            // PropertyReport.
            MessagingCenter.Subscribe<ReportsViewModel, LorreLio.Models.Property>(this, Messages.GeneratePDF, (sender, arg) =>
            {
                ThisProperty = arg;

                // Text before the first comma becomes the title and the rest the subheading. For
                // "1 High St, Leeds\nLS1" that gives "1 High St" and " LeedsLS1". With no comma
                // the subheading is cleared.
                if (arg.Address.Contains(","))
                {
                    PageTitle = arg.Address.Substring(0, arg.Address.IndexOf(","));
                    SubHeading = arg.Address.Substring(arg.Address.IndexOf(",") + 1).Replace("\n", "");
                }
                else
                {
                    PageTitle = arg.Address;
                    SubHeading = "";
                }
                // The properties are set directly, so the header bindings are notified by name
                // here.
                OnPropertyChanged("PageTitle");
                OnPropertyChanged("SubHeading");
                OnPropertyChanged("ShowSubHeading");
            });

            MessagingCenter.Subscribe<ReportsViewModel, PropertyReport>(this, Messages.GeneratePDF, (sender, arg) =>
            {
                App.Dialogs.ShowLoading("Generating Report");

                Height = 600;
                Width = 300;

                // .Value throws if the report has no UUID.
                RepId = arg.UUID.Value;

                // Gives, for example, "<baseUrl>report/viewreport?platform=Android&id=<guid>", so
                // the server can adapt the page to the platform.
                WebViewSource = new UrlWebViewSource
                {
                    Url = $"{Rest.baseUrl()}report/viewreport?platform={Xamarin.Forms.Device.RuntimePlatform}&id={arg.UUID.ToString()}"
                };

                // The reply's sender is this view model, so the handlers above, which expect a
                // ReportsViewModel sender, do not receive it.
                MessagingCenter.Send(this, Messages.GeneratePDF, true);
                App.Dialogs.HideLoading();

                // Height and Width raise no change events themselves, so bindings only see 600 and
                // 300 after these calls.
                OnPropertyChanged("Height");
                OnPropertyChanged("Width");
                OnPropertyChanged("WebViewSource");
        });

            MessagingCenter.Subscribe<ReportsViewModel, PropertyReport>(this, Messages.DownloadPDF, (sender, arg) =>
            {
                RepId = arg.UUID.Value;

                Export();
            });
        }

        private void Export()
        {
            try
            {
                // The id is encoded because it ends up inside the query string of another URL.
                string guidString = WebUtility.UrlEncode(RepId.ToString());
                PropertyReport report = Rep.GetById(RepId);
                // The cast throws if the report has no property id, and the catch below handles
                // it.
                Models.Property property = Prop.GetById((Guid)report.PropertyUUID);
                // The name joins the address with line breaks turned into spaces, the report type
                // and the date as ddMMyyyy, separated by " - ", and is URL-encoded.
                string pdfname = WebUtility.UrlEncode($"{property.Address.Replace("\n", " ")} - {report.ReportType} - {report.Date:ddMMyyyy}");
                // The base URL fills both {0} slots, so the export endpoint receives a getpdf URL
                // for the same server.
                Device.OpenUri(new Uri(string.Format("{0}report/exportpdf?name={1}&url={0}report/getpdf?id={2}",
                                   Rest.baseUrl(), pdfname, guidString).Replace("\n\r", "")));
            }
            catch (Exception e)
            {
                // Failures go to the dialog service and to App Center Crashes instead of leaving
                // the command.
                App.Dialogs.ShowError(e.Message, 2000);
                Crashes.TrackError(e);
            }
        }

        private void DownloadManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.OpenUri(new Uri($"http://pdf.reportservice.example/Pdf/Export?url={Rest.baseUrl()}report/getpdf?pageWidth=1024&pdfpageorientation=portrait&id=" + RepId.ToString()));
        }
    }
}

/*
 * Backs the Help screen: two commands open fixed web pages in the device browser, and a third
 * posts the user's typed message as an issue report. Send builds an IssueReport from Message, the
 * signed-in user in App.User and, when IncludeDatabase is set, the local database file. It
 * serialises the report to JSON with Newtonsoft and posts it through the injected IRestService.
 * The loading dialog stays up for the whole call and is hidden on success and on failure, followed
 * by a toast saying which one happened.
 */
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorreLio.ViewModels.Help
{
    public class HelpViewModel : BaseViewModel, IViewModel
    {
        public bool IncludeDatabase { get; set; }

        /// <summary>
        /// Each read of a command property builds a new Command bound to the private handler below
        /// it.
        /// </summary>
        public ICommand PrivacyCommand
        {
            get
            {
                return new Command(PrivacyCommandClick);
            }
        }

        private void PrivacyCommandClick(object obj)
        {
            Device.OpenUri(new Uri("https://www.checkinapp.example/privacy"));
        }

        public ICommand HelpArticlesCommand
        {
            get
            {
                return new Command(HelpArticlesCommandClick);
            }
        }

        private void HelpArticlesCommandClick(object obj)
        {
            Device.OpenUri(new Uri("https://www.checkinapp.example/help"));
        }

        public ICommand SendMessageCommand
        {
            get
            {
                return new Command(SendMessageCommandClick);
            }
        }

        private void SendMessageCommandClick(object obj)
        {
            Send();
        }

        public string Version { get; set; }

        public string Message { get; set; }

        public IRestService Rest { get; private set; }

        public HelpViewModel
        (IAppNavigation _app, IPageFactory _page, IRestService _rest)
        {
            Navi = _app;
            PageFac = _page;
            Rest = _rest;

            BackButtonVisible = false;
            MenuButtonVisible = true;
            SaveButtonVisible = false;
            PageTitle = "Help";

            Version = "1.0.0.1";

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {

        }

        /// <summary>
        /// This is async void, so SendMessageCommandClick cannot await it. Every exception inside
        /// the try, including one from a null Message or a failed post, ends in the catch and the
        /// error toast and does not escape.
        /// </summary>
        public async void Send()
        {
            App.Dialogs.ShowLoading();
            await Task.Delay(500);
            try
            {
                var newIssue = new IssueReport();
                newIssue.FirstName = App.User.FirstName;
                newIssue.LastName = App.User.LastName;
                // The subject is the first 20 characters of the message followed by "...".
                // PadRight fills a short message with dots so that Substring(0, 20) cannot run
                // past the end: "Broken tap" (10 characters) becomes "Broken tap.........." and
                // then gets "..." added.
                newIssue.Subject = $"{Message.PadRight(20, '.').Substring(0,20)}...";
                newIssue.Complaint = false;
                newIssue.Message = Message;
                if(IncludeDatabase)
                {

                    // The database file's bytes are put into the byte-array field and serialised
                    // as base64 in the JSON body.
                    newIssue.FileAttachment = App.DBService.GetDatabaseFile();
                }
                newIssue.UserName = App.User.Email;
                var json = JsonConvert.SerializeObject(newIssue);
                var result = await Rest.PostClient<string>("api/messaging/reportissue", json);

                // A reply that contains "fail" in any letter case is turned into an exception, so
                // it reaches the same error toast as a transport failure.
                if (result.ToLower().Contains("fail"))
                {
                    throw new Exception("500 error on the api");
                }
                App.Dialogs.HideLoading();
                App.Dialogs.Toast("Thank you, your message has been received. We will be in touch soon");
            }
            catch (Exception ex)
            {
                App.Dialogs.HideLoading();
                App.Dialogs.Toast("There was an error sending your message. Please try again");
            }
        }
    }

    /// <summary>
    /// Holds the JSON body for the report-issue endpoint. Send sets only some properties; Id,
    /// FileLocation, Attachment and HasBeenRead are serialised with their default values.
    /// </summary>
    public class IssueReport
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Subject { get; set; }
        public bool Complaint { get; set; }
        public string Message { get; set; }
        public string FileLocation { get; set; }
        public string UserName { get; set; }
        public string Attachment { get; set; }
        public bool HasBeenRead { get; set; }
        public byte[] FileAttachment { get; set; }
    }
}

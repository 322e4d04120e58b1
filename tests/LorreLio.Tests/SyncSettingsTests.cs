/*
 * End-to-end journeys that drive the app through a scripted Phone against a Backend test server,
 * then read the server's state back through its API. Do runs several phone actions and joins their
 * output, SignedIn returns a phone past sign-in, Api takes a fresh token for each call, Seed
 * registers the user and adds one property, and Appointment posts a slot through an admin route.
 * Each test builds its own server and seeds it before any phone signs in. Work the app does in the
 * background is checked with Phone.Until, which polls until a server-side condition holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorreLio.Tests
{
    // J28-J33: appointments, a report started from one, sync now, shortcuts, help, a message to support.
    public class SyncSettingsTests
    {
        const string Ann = "ann@example.com";

        /// <summary>
        /// Runs each action in order and concatenates what each returns, so one assertion can
        /// search the output of a whole sequence, a final show included.
        /// </summary>
        static string Do(Phone phone, params string[] actions) => string.Concat(actions.Select(phone.Do));

        static Phone SignedIn(Backend server) { var phone = new Phone(server); phone.SignIn(Ann); return phone; }

        static JToken Api(Backend server, string path, object body = null)
        {
            // Signs in afresh on every call with a password grant and pulls access_token out of
            // the JSON reply; the blocking Result calls make Api synchronous.
            var login = new HttpClient().PostAsync(server.Url + "Token", new StringContent($"grant_type=password&username={Ann}&password=Secret123")).Result;
            // A null body means GET; any body, even a list of ids, goes as POST.
            return server.Call(body == null ? HttpMethod.Get : HttpMethod.Post, path, body, (string)JObject.Parse(login.Content.ReadAsStringAsync().Result)["access_token"]);
        }

        // Ann's 1 High Street (Id 1) on the server: the tenant Tom, a bedroom with walls, the given reports.
        static void Seed(Backend server, params object[] reports)
        {
            server.Register(Ann);
            // Finds the UUID of the Walls item in the user's inventory so the seeded bedroom can
            // reference it through PropertyInventoryId.
            var walls = Api(server, "api/user/getv2")["Inventory"].First(i => (string)i["Name"] == "Walls")["UUID"];
            // Every call makes a new PropUUID, and the reports passed in go straight into the
            // property record.
            Api(server, "api/property/addv2", new[] { new { PropUUID = Guid.NewGuid(), Address = "1 High Street, Oxford", Reports = reports,
                Contacts = new[] { new { UUID = Guid.NewGuid(), Name = "Tom", ContactType = 2 } },
                Rooms = new[] { new { UUID = Guid.NewGuid(), Title = "Bedroom", Type = "Bedroom", Inventory = new[] { new { UUID = Guid.NewGuid(), PropertyInventoryId = walls } } } } } });
        }

        /// <summary>
        /// Posts to the admin route without a token; the slot lasts one hour and both ends use the
        /// sortable s format, so the server gets times with no offset.
        /// </summary>
        static void Appointment(Backend server, string type, DateTime from) => server.Call(HttpMethod.Post, "admin/appointments",
            new { UserEmail = Ann, PropertyId = 1, From = from.ToString("s"), To = from.AddHours(1).ToString("s"), AppointmentType = type, BranchName = "Oxford" });

        // The Sunday that starts this week, as the app's ranges count.
        static DateTime Sunday => DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);

        [Fact]
        public void J28_SeeMyAppointments()
        {
            using var server = new Backend();
            Seed(server);
            // If today is a Wednesday, Sunday is three days back, so week falls on the coming
            // Sunday at 10:00 and later on the Friday after it at 15:00; This week must include
            // the first, and only Next 2 weeks the second.
            DateTime week = Sunday.AddDays(7).AddHours(10), later = Sunday.AddDays(12).AddHours(15);
            Appointment(server, "Inspection", week);
            Appointment(server, "CheckOut", later);
            using var phone = SignedIn(server);
            // Before any range is picked, neither appointment is listed.
            Assert.Contains("There are no appointments for this period", Do(phone, "menu My Appointments", "show"));
            var shown = Do(phone, "pick Today This week", "show");
            // Times show in 12-hour form with a lower-case suffix, followed by branch, type,
            // address and a START button.
            Assert.Matches($@"{week:dd MMMM yyyy} - 10:00am\s+: Oxford\s+Inspection\s+1 High Street, Oxford\s+\(START\)", shown);
            Assert.DoesNotContain("CheckOut", shown);
            // The range picked stays when the page shows again.
            Assert.Matches($@"Inspection[\s\S]+{later:dd MMMM yyyy} - 3:00pm\s+: Oxford\s+CheckOut",
                Do(phone, "pick Today Next 2 weeks", "menu My Properties", "menu My Appointments", "show"));
        }

        [Fact]
        public void J29_StartAReportFromAnAppointment()
        {
            using var server = new Backend();
            var checkIn = DateTime.Today.AddDays(-30).AddHours(9);
            Seed(server, new { UUID = Guid.NewGuid(), ReportType = "CheckIn", Date = checkIn }, new { UUID = Guid.NewGuid(), ReportType = "CheckOut", Date = checkIn.AddDays(20) });
            Appointment(server, "WearTear", Sunday.AddDays(12).AddHours(10));
            Appointment(server, "Inspection", Sunday.AddDays(12).AddHours(11));
            using var phone = SignedIn(server);
            // The property is fetched first; the inspection, once complete, is published at once, though no property was opened.
            var said = Do(phone, "menu My Appointments", "pick Today Next 2 weeks", "tap START#2", "wait Inspection Report", "show");
            Assert.Contains("Syncing property - please wait", said);
            Assert.Matches(@"== Inspection ==\s+\(BACK\)\s+1 High Street[\s\S]+Bedroom", said);
            // Rates the bedroom walls, finishes, chooses the tenant contact to sign, draws one
            // signature stroke and confirms.
            Do(phone, "tap Bedroom", "tap Walls", "tap GOOD", "tap DONE", "tap DONE", "tap FINISH", "pick SignContact Tom", "draw 10,10 50,40", "tap FINISH", "Yes");
            // Publishing runs in the background, so the test polls until the server's copy of the
            // property holds an Inspection report.
            Phone.Until(() => Api(server, "api/property/getv2", Api(server, "api/property/getsummariesv2").Select(s => s["PropUUID"]))[0]["Reports"].Any(r => (string)r["ReportType"] == "Inspection"));
            // A wear-and-tear appointment opens the chooser of the reference report (all but the latest, the inspection); the same
            // from the banner of the property's reports.
            var chooser = $"[actions] Select reference date: CheckOut ({checkIn.AddDays(20):dd MMM yyyy HH:mm:ss}) | CheckIn ({checkIn:dd MMM yyyy HH:mm:ss}) | Cancel";
            // Await taps and returns once the action sheet marker appears; the chooser lists the
            // older reports newest first, dated as day, short month, year and 24-hour time.
            Assert.Contains(chooser, phone.Await("tap START", "[actions]"));
            Do(phone, "Cancel", "menu My Properties", "tap 1 High Street", "wait Create Reports", "tap Reports");
            // The START on the property's reports page offers the same chooser, so both entry
            // points follow one rule.
            Assert.Contains(chooser, phone.Do("tap START"));
        }

        [Fact]
        public void J30_SyncNow()
        {
            using var server = new Backend();
            server.Register(Ann);
            using var a = SignedIn(server);
            // The file sits in the phone's own data folder, and its path is then given to the Take
            // Photo step.
            var photo = Path.Combine(a.DataFolder, "tom.png");
            // Nine bytes are written; the second phone later shows the contact photo as 9 bytes,
            // so its length survives the round trip through the server.
            File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 7 });
            Do(a, "tap ADD", "type txtPostCode Baker", "wait 221B Baker Street", "tap 221B Baker Street", "type txtBeds 3", "type txtBaths 1", "tap DONE",
                "tap 221B Baker Street", "wait Rooms & Spaces", "tap ADD", "type Room Name Attic Den", "tap Ceiling", "tap DONE", "tap Contacts", "tap ADD",
                "pick Contact Type Tenant", "type Name Tom Tenant", "type Email Address tom@example.com", "type Phone Number 07700900123", "tap imgPhoto", "Take Photo", photo,
                "tap SAVE", "back", "menu SYNCHRONISE NOW", "back");
            // Reads the contacts of the first property returned when all summary ids are fetched.
            JToken Contacts() => Api(server, "api/property/getv2", Api(server, "api/property/getsummariesv2").Select(s => s["PropUUID"]))[0]?["Contacts"];
            // Polls until some contact's PhotoUrl starts with the backend's blob URL, meaning the
            // photo was uploaded and the link stored.
            Phone.Until(() => Contacts()?.Any(c => ((string)c["PhotoUrl"])?.StartsWith(server.Options.BlobUrl) == true) == true);

            // A second phone signed in as the same user must see the room and contact made on the
            // first, which can only reach it through the server.
            using var b = SignedIn(server);
            Assert.Contains("Attic Den", Do(b, "tap 221B Baker Street", "wait Rooms & Spaces", "show"));
            Assert.Matches(@"\[photo\] 9 bytes\s+Tenant\s+Tom Tenant", Do(b, "tap Contacts", "show", "back"));
            // Offline the archive waits on the phone; the next sync sends it, and the other phone's refresh drops the property.
            Do(a, "tap Edit", "tap ARCHIVE", "OK", "network off");
            // Offline, sync only raises a toast, and the server still lists exactly one active
            // property.
            Assert.Contains("[toast] You are currently offline.", Do(a, "menu SYNCHRONISE NOW", "back"));
            Assert.Single(Api(server, "api/property/getsummariesv2"));
            Do(a, "network on", "menu SYNCHRONISE NOW", "back");
            Phone.Until(() => Api(server, "api/property/getarchivedsummariesv2").Count() == 1);
            // pull makes the second phone refresh; the property leaves its screen once the server
            // has it as archived.
            b.Do("pull");
            Phone.Until(() => !b.Show().Contains("Baker Street"));
        }

        [Fact]
        public void J31_Shortcuts()
        {
            using var server = new Backend();
            Seed(server);
            using var phone = SignedIn(server);
            // Adds two codes and removes the second, so only gc should remain in the list.
            Assert.Matches(@"ShortcutsListView\]\s+-\s+gc\s+=\s+good condition\s+Remove\s+menu", Do(phone, "menu Settings", "tap UseShortCuts",
                "type codeEntry gc", "type shortcut definition good condition", "tap Add", "type codeEntry nd", "type shortcut definition no damage", "tap Add", "tap Remove#2", "show"));
            // The server already holds exactly the remaining shortcut, with no manual sync step in
            // between.
            Assert.Equal("gc=good condition", string.Join(",", Api(server, "api/settings/GetShortcuts")["Shortcuts"].Select(s => $"{s["Tag"]}={s["Text"]}")));
            // After the back arrow the switch reads on, and the server's user summary carries
            // ShortcutsEnabled as true.
            Assert.Contains("[switch UseShortCuts] on", Do(phone, "tap ic_arrow_back_white_tiny.png", "show"));
            Assert.True((bool)Api(server, "api/user/getsummaryv2")["ShortcutsEnabled"]);

            string[] notes = { "menu My Properties", "tap 1 High Street", "wait Create Reports", "tap Create Reports", "Check In", "tap Bedroom", "tap Walls" };
            Do(phone, notes);
            // A code followed by spaces expands in place, and the text ends with one space: walls
            // gc plus two spaces becomes walls good condition and a single space.
            Assert.Contains("'Notes'] walls good condition \n", Do(phone, "type NotesEntry walls gc  ", "show"));
            // A code ended by a full stop expands too, and the stop is dropped.
            Assert.Contains("'Notes'] good condition \n", Do(phone, "type NotesEntry gc. ", "show"));
            // The removed code nd stays as typed, with both spaces kept.
            Assert.Contains("'Notes'] nd  \n", Do(phone, "type NotesEntry nd  ", "show"));
            // One added offline still expands after a sync has fetched the server's.
            Do(phone, "menu Settings", "tap Create your own shortcuts", "network off", "type codeEntry ms", "type shortcut definition mostly sound", "tap Add", "network on", "menu SYNCHRONISE NOW", "back");
            Do(phone, notes);
            Assert.Contains("'Notes'] mostly sound \n", Do(phone, "type NotesEntry ms. ", "show"));
            // Switched off, codes stay as typed.
            Do(phone, "menu Settings", "tap UseShortCuts");
            Do(phone, notes);
            Assert.Contains("'Notes'] gc  \n", Do(phone, "type NotesEntry gc  ", "show"));
        }

        [Fact]
        public void J32_ReadHelp()
        {
            using var server = new Backend();
            server.Register(Ann);
            using var phone = SignedIn(server);
            Assert.Contains("Version: 1.0.0.1", Do(phone, "menu Help", "show"));
            // Each help link is reported as [open] with its address, not shown as an in-app
            // screen.
            Assert.Contains("[open] https://www.checkinapp.example/privacy", phone.Do("tap Privacy Policy and Terms and Conditions"));
            Assert.Contains("[open] https://www.checkinapp.example/help", phone.Do("tap Help Articles"));
        }

        [Fact]
        public void J33_MessageToSupport()
        {
            using var server = new Backend();
            server.Register(Ann);
            using var phone = SignedIn(server);
            // Nothing typed: the app's error, and nothing is sent.
            phone.Do("menu Help");
            // Await returns once a toast appears, so the assertion sees the reply to the empty
            // submit.
            Assert.Contains("[toast] There was an error", phone.Await("tap Submit", "[toast]"));
            Assert.Contains("[toast] Thank you, your message has been received.", Do(phone, "type txtMessage Sync is slow", "tap checkbox") + phone.Await("tap Submit", "[toast]"));
            // Tapping the checkbox again unticks it, so this message goes without an attachment.
            Do(phone, "type txtMessage No copy this time", "tap checkbox");
            phone.Await("tap Submit", "[toast]");
            var sent = server.Outbox();
            // Each subject is the message padded with dots to one width: 12 characters plus 11
            // dots and 17 plus 6 both come to 23.
            Assert.Equal(new[] { "Sync is slow...........|Sync is slow", "No copy this time......|No copy this time" }, sent.Select(m => $"{m["Subject"]}|{m["Body"]}"));
            // The first message's attachment starts with the SQLite header text, so a ticked box
            // sends the app's local database.
            Assert.StartsWith("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes((string)sent[0]["Attachment"]), 0, 15));
            // The unticked message carries zero attachment bytes.
            Assert.Equal(0, (int)sent[1]["AttachmentBytes"]);
        }
    }
}

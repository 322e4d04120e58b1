/*
 * Checks creating check-in, check-out and inspection reports on the phone, saving, resuming and
 * discarding drafts, and the message shown when publishing cannot reach the server. Start seeds an
 * account with shortcuts turned on and one shortcut defined. It adds a flat with a bedroom and a
 * summary-comments room, an optional tenant and an optional check-in with a photo, then books an
 * appointment and leaves the signed-in phone on the flat. Tests drive the phone with action
 * strings and call Finish to sign and publish. They read the result back through Report and Notes,
 * which reduce a published report to a sorted string of condition, cleanliness, notes and photo
 * count.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorreLio.Tests
{
    // J20-J23: check-in, check-out and inspection reports; drafts saved, resumed and discarded.
    public class ReportTests
    {
        /// <summary>
        /// Runs each action in turn and joins everything the phone printed, so assertions see the
        /// whole transcript.
        /// </summary>
        static string Do(Phone phone, params string[] actions) => string.Concat(actions.Select(phone.Do));

        /// <summary>Bea's flat on the server: a bedroom (walls, bed) and the summary-comments room, the tenant Tom unless
        /// !contact, with checkedIn a check-in where the walls were Bad, "Scuffed", with a photo; shortcut "sc" is on.
        /// With lostSummary the summary room links an item the account's inventory lacks. The phone signs in and opens the flat.</summary>
        static (Backend, Phone, string) Start(bool contact = true, bool checkedIn = false, bool lostSummary = false)
        {
            var server = new Backend();
            server.Register("bea@example.com");
            var token = server.Token("bea@example.com");
            // With shortcuts enabled and the tag sc synced, typing "sc." in notes expands:
            // CheckInReport types "sc. by door" and expects "slightly scuffed by door".
            server.Call(HttpMethod.Put, "api/user/updatesettings", new { UseShortCuts = true }, token);
            server.Call(HttpMethod.Post, "api/settings/SyncShortcuts", new[] { new { Tag = "sc", Text = "slightly scuffed" } }, token);
            var items = server.Call(HttpMethod.Get, "api/user/getv2", null, token)["Inventory"].ToDictionary(i => (string)i["Name"], i => i["UUID"]);
            // Replacing the summary item's id with a fresh GUID makes the Summary Comments room
            // link an item missing from the account's inventory. InspectionReport still expects
            // the summary comment to be published.
            if (lostSummary) items["Summary Comment"] = Guid.NewGuid();
            var photo = new CloudBlobContainer(new Uri((string)server.Call(HttpMethod.Get, "api/user/GetUploadSAS", null, token))).GetBlockBlobReference("walls.png");
            photo.UploadFromByteArrayAsync(new byte[7], 0, 7).Wait();
            Guid bedroom = Guid.NewGuid();
            // Each room link gets its own UUID but points at a catalogue item through
            // PropertyInventoryId; a name missing from items throws.
            object Room(Guid id, string title, params string[] names) =>
                new { UUID = id, Title = title, Type = title, Inventory = names.Select(n => new { UUID = Guid.NewGuid(), PropertyInventoryId = items[n] }) };
            server.Call(HttpMethod.Post, "api/property/addv2", new[] { new
            {
                PropUUID = Guid.NewGuid(), Address = "3 Oak Lane, York", Furnishings = "Furnished", PropertyType = "Flat",
                Contacts = contact ? new[] { new { UUID = Guid.NewGuid(), Name = "Tom", EmailAddress = "tom@example.com", ContactType = 2 } } : null,
                Rooms = new[] { Room(bedroom, "Bedroom", "Walls", "Bed"), Room(Guid.NewGuid(), "Summary Comments", "Summary Comment") },
                Reports = checkedIn ? new[] { new { UUID = Guid.NewGuid(), ReportName = "Check In Report", ReportType = "CheckIn", Date = "2024-01-05T10:00:00",
                    Inventory = new[] { new { UUID = Guid.NewGuid(), InventoryId = items["Walls"], RoomId = bedroom, Condition = "BAD", Cleanliness = "OK", Notes = "Scuffed",
                        PhotoUrls = new[] { new { UUID = Guid.NewGuid(), PhotoUrl = photo.Uri } } } } } } : null,
            } }, token);
            var flat = server.Call(HttpMethod.Get, "api/property/getsummariesv2", null, token)[0]["PropUUID"]; // an appointment makes sign-in download it
            server.Call(HttpMethod.Post, "admin/appointments", new { UserEmail = "bea@example.com", PropUUID = flat, From = DateTime.Now.AddHours(2).ToString("s"), To = DateTime.Now.AddHours(3).ToString("s") });
            var phone = new Phone(server);
            phone.SignIn("bea@example.com");
            // Waiting for Create Reports means the property page is open before any test acts.
            Do(phone, "wait 3 Oak Lane", "tap 3 Oak Lane", "wait Create Reports");
            return (server, phone, token);
        }

        /// <summary>
        /// Fetches every property id, then the full properties, and returns the first property's
        /// only report of the given type. It returns null when none has been published, and throws
        /// if there are two.
        /// </summary>
        static JToken Report(Backend server, string token, string type) =>
            server.Call(HttpMethod.Post, "api/property/getv2", server.Call(HttpMethod.Get, "api/property/getsummariesv2", null, token).Select(s => s["PropUUID"]), token)[0]["Reports"]
                .SingleOrDefault(r => (string)r["ReportType"] == type);

        /// <summary>
        /// A BAD, DIRTY line with one photo prints as "BAD/DIRTY/slightly scuffed by door/1".
        /// Ordinal sorting puts lines with an empty condition (starting "/") first, so the summary
        /// comment leads.
        /// </summary>
        static string Notes(JToken report) => string.Join(" | ", report["Inventory"].Select(i => $"{i["Condition"]}/{i["Cleanliness"]}/{i["Notes"]}/{i["PhotoUrls"].Count()}").OrderBy(x => x, StringComparer.Ordinal));

        /// <summary>Signs for Tom, finishes and confirms; returns what the phone said until the report was published.</summary>
        static string Finish(Phone phone)
        {
            // FINISH and then Yes confirm publishing after the contact is picked and a signature
            // is drawn.
            var said = Do(phone, "pick SignContact Tom", "draw 10,10 50,40 90,10", "tap FINISH", "Yes");
            // Polls every half second, up to 60 times, and returns early once the publish toast is
            // seen. The caller asserts on what was said.
            for (int i = 0; i < 60 && !said.Contains("Report Published Successfully"); i++) { System.Threading.Thread.Sleep(500); said += phone.Do(""); }
            return said;
        }

        /// <summary>
        /// The temp file holds eleven zero bytes; its path answers the camera prompt as the picture
        /// taken.
        /// </summary>
        static string Camera() { var file = Path.GetTempFileName(); File.WriteAllBytes(file, new byte[11]); return file; }

        [Fact]
        public void CheckInReport()
        {
            var (server, phone, token) = Start(contact: false);
            using (server) using (phone)
            {
                // A report cannot be started until the property has a contact.
                Assert.Contains("[alert] Please add a contact before creating a report.", Do(phone, "tap Create Reports", "Check In"));
                Do(phone, "tap Contacts", "tap ADD", "pick Contact Type Tenant", "type txtBeds Tom", "type Email Address tom@example.com", "type Phone Number 07700900123", "tap SAVE");
                Assert.Matches(@"== Checkin ==[\s\S]+\(Create\)[\s\S]+Bedroom\s+-\s+Summary Comments", Do(phone, "tap Create Reports", "Check In", "show"));
                // A room added during the check-in goes after Summary Comments.
                Assert.Matches(@"Summary Comments\s+-\s+Box Room", Do(phone, "tap ADD", "type RoomTitleEntry Box Room", "pick Type of Room Study", "tap DONE", "wait Check In Report", "show"));
                // "Wal" finds the walls; Shaver Socket is added, rated GOOD and CLEAN, and listed
                // after Bed.
                Assert.Matches(@"- Walls[\s\S]+Bed\s+-\s+Shaver Socket", Do(phone, "tap Bedroom", "tap ADD", "type Search Wal", "show", "type Search Shaver Socket", "tap GOOD", "tap CLEAN", "tap DONE", "show"));
                // The "sc." shortcut expands in the notes, and the camera file becomes the item's
                // image.
                Assert.Matches(@"mppImage.jpg\)[\s\S]+'Notes'\] slightly scuffed by door", Do(phone, "tap Walls", "tap BAD", "tap DIRTY", "type NotesEntry sc. by door", "tap plus.png", Camera(), "show"));
                Do(phone, "tap DONE", "tap DONE", "tap Box Room", "tap Walls", "tap GOOD", "tap DONE", "tap DONE", "tap Summary Comments", "type SUMMARY COMMENT All in order", "tap Done", "tap FINISH", "tap ADD");
                Do(phone, "pick Contact Type Landlord", "type txtBeds Lucy", "type Email Address lucy@example.com", "type Phone Number 07700900124", "tap SAVE");
                Assert.Matches(@"Acceptance[\s\S]+SignContact 'Name'\] Lucy \{Tom\|Lucy\}", phone.Show());
                // Finishing without a signature is refused.
                Assert.Contains("[alert] Please choose a contact and sign", Do(phone, "tap FINISH", "Yes"));
                // Offline, the signed report stays on the phone with a warning to sync, so the
                // server still has no check-in.
                Assert.Contains("[alert] Warning: You will need to sync your changes", Do(phone, "network off", "draw 10,10 50,40", "tap FINISH", "Yes"));
                Assert.Null(Report(server, token, "CheckIn"));
                // Turning the network on and synchronising uploads the report.
                Assert.Contains("Check In Report", Do(phone, "tap Reports", "show", "network on", "menu SYNCHRONISE NOW", "back"));
                var report = Report(server, token, "CheckIn");
                // Four lines are expected: the summary comment, the BAD walls with one photo, the
                // Box Room walls rated only GOOD, and the Shaver Socket. The bed was never rated
                // and does not appear.
                Assert.Equal("//All in order/0 | BAD/DIRTY/slightly scuffed by door/1 | GOOD///0 | GOOD/CLEAN//0", Notes(report));
                Assert.True(report["Signature"].Type == JTokenType.String && report["Signatures"].Count() == 1);
            }
        }

        [Fact]
        public void CheckOutReport()
        {
            var (server, phone, token) = Start(checkedIn: true);
            using (server) using (phone)
            {
                var item = Do(phone, "tap Create Reports", "Check Out", "show", "tap Bedroom", "tap Walls", "show");
                // The check-out item shows the check-in's notes and its seven-byte photo.
                Assert.Matches(@"== Checkout ==[\s\S]+\(Create\)[\s\S]+Check Out Walls[\s\S]+Check In \(5 Jan 2024\)[\s\S]+Scuffed\s+\[photo\] 7 bytes", item);
                var said = Do(phone, "tap OK", "tap CLEAN", "type NotesEntry Repainted", "tap DONE", "tap DONE", "tap FINISH") + Finish(phone);
                Assert.Contains("[confirm] Would you like to create a wear and tear report?", said);
                // After publishing, the app offers a wear-and-tear report, and Cancel declines it.
                // The toast may arrive during Finish or while waiting afterwards, so both
                // transcripts are searched.
                Assert.Contains("[toast] Report Published Successfully", said + Do(phone, "Cancel", "wait Check Out Report"));
                // Only the walls were rated in the check-out.
                Assert.Equal("OK/CLEAN/Repainted/0", Notes(Report(server, token, "CheckOut")));
            }
        }

        [Fact]
        public void InspectionReport()
        {
            var (server, phone, token) = Start(checkedIn: true, lostSummary: true);
            using (server) using (phone)
            {
                var item = Do(phone, "tap Create Reports", "Inspection", "show", "tap Bedroom", "tap Walls", "show");
                // The inspection shows how many earlier reports there are, counting the check-in.
                Assert.Matches(@"== Inspection ==[\s\S]+\(Create\)[\s\S]+Inspect Walls[\s\S]+1 previous inspections\s+Check In \(5 Jan 2024\)[\s\S]+Scuffed\s+\[photo\] 7 bytes", item);
                Do(phone, "tap GOOD", "tap OK#2", "tap plus.png", Camera(), "tap DONE", "tap DONE", "tap Summary Comments", "type SUMMARY COMMENT Fine", "tap Done");
                // Before signing, the contact picker has no selection and the signature is blank.
                Assert.Matches(@"Acceptance[\s\S]+SignContact 'Name'\]  \{Tom\}\s+\[signature \] blank", Do(phone, "tap FINISH", "show"));
                Assert.Contains("[toast] Report Published Successfully", Finish(phone));
                // The summary comment is published even though its room links an item missing from
                // the inventory.
                Assert.Equal("//Fine/0 | GOOD/OK//1", Notes(Report(server, token, "Inspection")));
            }
        }

        [Fact]
        public void SaveResumeAndDiscardDrafts()
        {
            var (server, phone, token) = Start(checkedIn: true);
            using (server) using (phone)
            {
                Do(phone, "tap Create Reports", "Check Out", "tap Bedroom", "tap Walls", "type NotesEntry Half done", "tap DONE", "tap DONE");
                // Leaving an unfinished report asks whether to save it or discard it.
                Assert.Contains("Do you wish to save and resume this report later? (Discard/Save)", phone.Do("tap BACK"));
                // The saved draft is listed above the check-in.
                Assert.Matches(@"Check Out Report[\s\S]+Check In Report", Do(phone, "Save", "tap Reports", "show"));
                Assert.Matches(@"== Checkout ==[\s\S]+'Notes'\] Half done", Do(phone, "tap Check Out Report", "tap Bedroom", "tap Walls", "show"));
                // Starting an inspection while a check-out draft exists raises a warning.
                Assert.Contains("[confirm] You currently have a draft Check Out report.", Do(phone, "tap DONE", "tap DONE", "tap BACK", "Save", "tap Create Reports", "Inspection"));
                // Resuming opens the check-out draft, not a new inspection.
                Assert.Contains("== Checkout ==", Do(phone, "Resume draft inspection", "show"));
                // Starting anew removes the draft with its items: the inspection draft's walls are no previous inspection.
                Do(phone, "tap BACK", "Save", "tap Create Reports", "Inspection", "Continue with new inspection", "tap Bedroom", "tap Walls", "type NotesEntry Inspected", "tap DONE", "tap DONE", "tap BACK", "Save");
                Assert.Contains("[confirm] You currently have a draft Inspection report.", Do(phone, "tap Create Reports", "Inspection"));
                // The empty notes followed directly by a count of one show that only the check-in
                // remains as a previous inspection.
                Assert.Matches(@"Inspect Walls[\s\S]+'Notes'\] \s+1 previous inspections\s+Check In", Do(phone, "Continue with new inspection", "tap Bedroom", "tap Walls", "show"));
                Do(phone, "tap DONE", "tap DONE", "tap BACK", "Discard", "Discard");
                // After discarding, neither draft is listed.
                Assert.DoesNotMatch("Check Out Report|Inspection Report", Do(phone, "tap Reports", "show"));
            }
        }

        [Fact]
        public void PublishingWithTheServerDownSaysSo()
        {
            var (server, phone, _) = Start(checkedIn: true);
            using (server) using (phone)
            {
                Do(phone, "tap Create Reports", "Inspection", "tap Bedroom", "tap Walls", "tap GOOD", "tap DONE", "tap DONE", "tap FINISH");
                // Disposing the server before signing makes publishing fail. The loop stops on
                // either outcome, so an unexpected success is caught by the assertion.
                server.Dispose();
                var said = Do(phone, "pick SignContact Tom", "draw 10,10 50,40 90,10", "tap FINISH", "Yes");
                for (int i = 0; i < 60 && !said.Contains("Can't Sync") && !said.Contains("Published"); i++) { System.Threading.Thread.Sleep(500); said += phone.Do(""); }
                Assert.Contains("[toast] Can't Sync - Offline", said);
            }
        }
    }
}

/*
 * Drives a simulated phone against an in-process backend to check the wear-and-tear report, the
 * history of earlier reports on an item, viewing and exporting a report, and e-mailing one. Start
 * seeds the server through its API: it looks up catalogue item ids, uploads a seven-byte photo
 * through the upload SAS URL, posts a property with a check-in and a check-out report (plus an
 * archived inspection when asked), and books an appointment so that signing in downloads the
 * property. It then leaves the phone on the Reports tab. Each test feeds action strings to the
 * phone and matches the text it prints, and some read the published report back through
 * getsummariesv2 and getv2. Every test disposes the server and the phone when it ends.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorreLio.Tests
{
    // J24-J27: wear-and-tear report, previous inspections, viewing and e-mailing reports.
    public class ReportOutputTests
    {
        /// <summary>
        /// Runs each action in turn and joins everything the phone printed, so assertions search
        /// the whole transcript rather than only the last screen.
        /// </summary>
        static string Do(Phone phone, params string[] actions) => string.Concat(actions.Select(phone.Do));

        /// <summary>Ann's property as another device published it (addv2): from check-in to check-out the walls went Good to
        /// Bad (a photo at check-in), the door Good to Ok; the ceiling and the keys (compared by notes) stayed; the utility
        /// room's meter moved. A landlord and two tenants. With draft, also an inspection in March kept as a draft (archived, as
        /// the app keeps drafts). An appointment today makes sign-in download it.</summary>
        static (Backend, Phone, string Token, Guid CheckIn) Start(bool draft = false)
        {
            var server = new Backend();
            server.Register("ann@example.com");
            var token = server.Token("ann@example.com");
            // Maps catalogue item names to their server UUIDs; a name the account's inventory
            // lacks makes the later dictionary lookups throw KeyNotFoundException.
            var items = server.Call(HttpMethod.Get, "api/user/getv2", null, token)["Inventory"].ToDictionary(i => (string)i["Name"], i => i["UUID"]);
            // The SAS URL names a blob container; the seven zero bytes written here are what the
            // phone later shows as a seven-byte photo.
            var photo = new CloudBlobContainer(new Uri((string)server.Call(HttpMethod.Get, "api/user/GetUploadSAS", null, token))).GetBlockBlobReference("walls.png");
            photo.UploadFromByteArrayAsync(new byte[7], 0, 7).Wait();
            // Room ids are created here so that the report lines and the Rooms list refer to the
            // same GUIDs.
            var rooms = new[] { "Living Room", "Keys", "Utility" }.ToDictionary(r => r, r => Guid.NewGuid());
            var lines = new[] { ("Living Room", "Walls"), ("Living Room", "Door"), ("Living Room", "Ceiling"), ("Keys", "Front door key"), ("Utility", "Gas") };
            Guid checkIn = Guid.NewGuid();
            // Builds one report whose Inventory has one line per entry in lines, taking Condition
            // and Notes from states by position, so every call must pass at least five states.
            // Only the first line (the walls) of the check-in report carries the photo, and only
            // an Inspection is marked Archived.
            object Report(Guid id, string type, string date, params string[] states) => new
            {
                UUID = id, ReportName = type, ReportType = type, Date = date, Archived = type == "Inspection",
                Inventory = lines.Select((x, i) => new
                {
                    UUID = Guid.NewGuid(), InventoryId = items[x.Item2], RoomId = rooms[x.Item1], Condition = states[i], Cleanliness = "Clean", Notes = states[i], ExpiryDate = date,
                    PhotoUrls = i == 0 && id == checkIn ? new[] { new { UUID = Guid.NewGuid(), PhotoUrl = photo.Uri } } : null,
                }),
            };
            // Contact types split the landlord (1) from the two tenants (2); EmailReport expects
            // the type-2 contacts under TO and the type-1 contact under CC.
            var property = new
            {
                PropUUID = Guid.NewGuid(), Address = "12 Elm Road, Leeds, LS1 4AB",
                Contacts = new[] { ("Lara", 1), ("Tom", 2), ("Tina", 2) }.Select(c => new { UUID = Guid.NewGuid(), Name = c.Item1, EmailAddress = c.Item1 + "@example.com", ContactType = c.Item2 }),
                Rooms = rooms.Select(r => new { UUID = r.Value, Title = r.Key, Type = r.Key }),
                Reports = new[] { Report(checkIn, "CheckIn", "2024-01-05T10:00:00", "Good", "Good", "Good", "2", "1000"), Report(Guid.NewGuid(), "CheckOut", "2024-06-05T10:00:00", "Bad", "Ok", "Good", "2", "1200") }
                    .Concat(draft ? new[] { Report(Guid.NewGuid(), "Inspection", "2024-03-05T10:00:00", "Good", "Ok", "Good", "2", "1100") } : new object[0]),
            };
            server.Call(HttpMethod.Post, "api/property/addv2", new[] { property }, token);
            // The appointment window runs from two to three hours from now, written in the
            // sortable "s" format.
            server.Call(HttpMethod.Post, "admin/appointments", new { UserEmail = "ann@example.com", property.PropUUID, From = DateTime.Now.AddHours(2).ToString("s"), To = DateTime.Now.AddHours(3).ToString("s") });
            var phone = new Phone(server);
            phone.SignIn("ann@example.com");
            // Every test starts from the property's Reports tab.
            Do(phone, "wait 12 Elm Road", "tap 12 Elm Road", "wait Rooms & Spaces", "tap Reports");
            return (server, phone, token, checkIn);
        }

        [Fact]
        public void WearAndTearReport()
        {
            var (server, phone, token, _) = Start();
            using (server) using (phone)
            {
                // Choosing Wear & Tear must prompt exactly once for a reference date.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Do(phone, "tap Create Reports", "Wear & Tear"), "Select reference date"));
                var page = Do(phone, "CheckIn (05 Jan 2024 10:00:00)", "show");
                // The chosen check-in is paired with the check-out. The page lists walls, door and
                // front door key in that order and ends with Additional Cleaning, while the
                // unchanged ceiling and the gas meter are left out.
                Assert.Matches(@"CheckIn \(05 Jan 2024\) - CheckOut \(05 Jun 2024\)[\s\S]+Walls[\s\S]+Door[\s\S]+Front door key[\s\S]+Additional Cleaning", page);
                Assert.DoesNotMatch("Ceiling|Gas", page);
                // The expected total traces as 10 + 20 + 2.50 = 32.50.
                Do(phone, "type CHARGE 10", "type CHARGE#4 20", "type ADDITIONAL COMMENTS Deep clean", "type CHARGE#5 2.50");
                Assert.Matches(@"Chargeable Items\s+1\s+Total Charges\s+\D?32.50", phone.Show());
                var said = Do(phone, "tap CREATE", "pick SignContact Tom", "draw 10,10 50,40 90,10", "tap CREATE");
                // Publishing finishes in the background, so the test polls the phone every half
                // second, up to 60 times (about 30 seconds), adding its output until the success
                // toast appears.
                for (int i = 0; i < 60 && !said.Contains("[toast] Report Published Successfully"); i++) { System.Threading.Thread.Sleep(500); said += phone.Do(""); }
                Assert.Contains("[toast] Report Published Successfully", said);
                var list = Do(phone, "tap Reports", "show");
                Assert.Contains("Wear and Tear Report", list);
                // Once the report is published, the list no longer offers to create it.
                Assert.DoesNotContain("Create Wear and Tear Report", list);
                var ids = server.Call(HttpMethod.Get, "api/property/getsummariesv2", null, token).Select(s => s["PropUUID"]);
                var report = server.Call(HttpMethod.Post, "api/property/getv2", ids, token)[0]["Reports"].Single(r => (string)r["ReportType"] == "WearTear");
                // Each wear-and-tear row is printed as "from>to charge additional comments" and
                // sorted ordinally, so the check does not depend on the order the server returns.
                Assert.Equal(new[] { "2>2 0 0 ", "Good>Bad 10 0 ", "Good>Ok 0 0 ", "Ok>Ok 20 2.5 Deep clean" }, report["WearAndTear"]
                    .Select(w => $"{w["ChangeFrom"]}>{w["ChangeTo"]} {w["Charge"]} {w["AdditionalCharge"]} {w["AdditionalComments"]}").OrderBy(x => x, StringComparer.Ordinal));
                Assert.Single(report["Signatures"]);
            }
        }

        [Fact]
        public void WearAndTearReportFromADraft()
        {
            // The archived inspection is offered as a reference date and becomes the start of the
            // compared range.
            var (server, phone, _, _) = Start(draft: true);
            using (server) using (phone)
                Assert.Contains("Inspection (05 Mar 2024) - CheckOut (05 Jun 2024)", Do(phone, "tap Create Reports", "Wear & Tear", "Inspection (05 Mar 2024 10:00:00)", "show"));
        }

        [Fact]
        public void PreviousInspections()
        {
            var (server, phone, _, _) = Start();
            using (server) using (phone)
            {
                // Opening the walls from the wear-and-tear page shows the room and item, and its
                // history starts with the check-out.
                var latest = Do(phone, "tap Create Wear and Tear Report", "CheckIn (05 Jan 2024 10:00:00)", "tap Walls", "show");
                Assert.Matches(@"Living Room, Walls[\s\S]+CheckOut \(5 Jun 2024\)", latest);
                // The play icon moves to the check-in entry, which carries the seven-byte photo
                // uploaded in Start.
                Assert.Matches(@"CheckIn \(5 Jan 2024\)[\s\S]+\[photo\] 7 bytes", Do(phone, "tap ic_play_circle_outline_grey", "show"));
            }
        }

        [Fact]
        public void ViewReportAndPdf()
        {
            var (server, phone, _, checkIn) = Start();
            using (server) using (phone)
            {
                var page = Do(phone, "tap CheckIn", "View Report", "show");
                // View Report opens a web view on the server's viewreport page for the check-in id
                // with platform Android, and the page shows the walls line as Good and Clean.
                Assert.Matches($@"\[web\] {server.Url}report/viewreport\?platform=Android&id={checkIn} \| CheckIn .* Living Room .* Walls Good Clean", page);
                // The PDF URL's name is the URL-encoded address, report type and date as ddMMyyyy,
                // and it wraps the getpdf URL for the same id.
                Assert.Contains($"[open] {server.Url}report/exportpdf?name=12+Elm+Road%2C+Leeds%2C+LS1+4AB+-+CheckIn+-+05012024&url={server.Url}report/getpdf?id={checkIn}", phone.Do("tap PDF"));
                // With the network off, the report is not opened and the phone asks for internet
                // instead.
                Assert.Contains("[toast] You need internet to run a report", Do(phone, "tap BACK", "network off", "tap CheckIn", "View Report"));
            }
        }

        [Fact]
        public void EmailReport()
        {
            var (server, phone, _, _) = Start();
            using (server) using (phone)
            {
                var page = Do(phone, "tap CheckOut", "Email Tenants", "show");
                // The subject joins the address parts with bare commas and adds the report type.
                Assert.Matches(@"TO:\s+Tom\s+Tina\s+CC:\s+Lara\s+SUBJECT:\s+\[entry  '12 Elm Road,Leeds,LS1 4AB; CheckOut is ready for your review'\]", page);
                // Removing one tenant leaves a single TO recipient, and Include Logo sets
                // IncludeCompanyLogo on the mail that is sent.
                Do(phone, "tap Tina", "Remove", "type Enter Text Dear Tom, the report is ready.", "tap Include Logo");
                Assert.Contains("[toast] Email Sent!", phone.Do("tap SEND"));
                // Single requires that the server sent exactly one mail.
                var mail = server.Outbox().Single();
                Assert.Equal("Tom@example.com Lara@example.com True", $"{mail["To"].Single()} {mail["Cc"].Single()} {mail["IncludeCompanyLogo"]}");
                Assert.StartsWith("Dear Tom, the report is ready.", (string)mail["Body"]);
                // The property has no agent contacts, so Email Agents only raises an alert.
                Assert.Contains("[alert] There are no agents associated with this property.", Do(phone, "tap CheckOut", "Email Agents"));
            }
        }
    }
}

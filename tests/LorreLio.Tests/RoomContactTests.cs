/*
 * Exercises room and contact editing on the phone against an in-process backend: adding, editing
 * and archiving rooms and their inventory, and adding, editing and archiving contacts. Open
 * creates a furnished house through the app on first use and opens it. Sync presses synchronise,
 * then polls the server's copy of the property until a condition from the caller holds, because
 * the upload continues after the screen settles. Room and Items read the server's JSON back and
 * turn inventory links into names through the account's catalogue. Expected item lists come from
 * InventoryFilters for the room's type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using LorreLio.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorreLio.Tests
{
    // J14-J19: rooms and their inventory, contacts.
    public class RoomContactTests
    {
        /// <summary>The actions in turn; what the last printed.</summary>
        static string Do(Phone phone, params string[] actions) => actions.Select(phone.Do).ToList().Last();

        /// <summary>Signs Ann in, (first) adds a furnished house through the app (J07), and opens it.</summary>
        static Phone Open(Backend server, bool first = true)
        {
            // With first false, the account and house already exist, so a second phone only signs
            // in and opens the house.
            if (first) server.Register("ann@example.com");
            var phone = new Phone(server);
            phone.SignIn("ann@example.com");
            if (first) Do(phone, "tap ADD", "type txtPostCode 1 High St, Leeds", "type txtBeds 2", "type txtBaths 1", "pick Furnished / Unfirnished Furnished", "tap DONE", "wait == Dashboard ==");
            Do(phone, "wait High St", "tap 1 High St,", "wait Rooms & Spaces");
            return phone;
        }

        static JToken Api(Backend server, string path, object body = null)
        {
            // A body selects POST and no body selects GET; a token is fetched for every call.
            return server.Call(body == null ? HttpMethod.Get : HttpMethod.Post, path, body, server.Token("ann@example.com"));
        }

        /// <summary>SYNCHRONISE NOW; the property as the server holds it once <paramref name="done"/> (the upload runs on after the screen is quiet).</summary>
        static JObject Sync(Backend server, Phone phone, Func<JObject, bool> done)
        {
            Do(phone, "menu SYNCHRONISE NOW", "back");
            JObject p = null;
            // Polls up to 120 times with Thread.Sleep in the increment, so each unsatisfied fetch
            // waits half a second (about a minute in all). The null-conditional keeps an empty
            // response from throwing, and the assertion fails if time runs out.
            for (int i = 0; i < 120 && !(p != null && done(p)); i++, Thread.Sleep(500))
                p = Api(server, "api/property/getv2", Api(server, "api/property/getsummariesv2").Select(s => s["PropUUID"]))?.FirstOrDefault() as JObject;
            Assert.True(done(p));
            return p;
        }

        /// <summary>
        /// Returns null when no room has the title, and throws if two do.
        /// </summary>
        static JObject Room(JObject p, string title) => p["Rooms"].OfType<JObject>().SingleOrDefault(r => (string)r["Title"] == title);

        /// <summary>The names of a room's items on the server: its live links, or its archived ones.</summary>
        static string[] Items(Backend server, JObject room, bool archived)
        {
            var names = Api(server, "api/user/getv2")["Inventory"].ToDictionary(i => (string)i["UUID"], i => (string)i["Name"]);
            // Archived chooses between unticked (archived) links and live links. Names are sorted
            // to match ordered expectations, and an id missing from the catalogue throws.
            return room["Inventory"].Where(l => (bool)l["Archived"] == archived).Select(l => names[(string)l["PropertyInventoryId"]]).OrderBy(n => n).ToArray();
        }

        static void TakePhoto(Phone phone)
        {
            // A unique temp .png receives a fixed image, and its path answers the Take Photo
            // prompt.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            Do(phone, "tap imgPhoto", "Take Photo", file);
        }

        [Fact]
        public void AddARoom()
        {
            using var server = new Backend();
            using var phone = Open(server);
            Do(phone, "tap Bedroom 1", "type Search or add item Rad", "tap CANCEL"); // a search in another room hides nothing here
            var added = Do(phone, "tap ADD", "show");
            // A new room defaults to Basic Room, and the type picker lists Summary Comments first.
            Assert.Contains("[picker  'Type of Room'] Basic Room {Summary Comments|Basic Room|Keys|", added);
            Assert.Contains("Coat Stand", added);
            // A search that matches a catalogue item offers no icon for adding a new one.
            Assert.DoesNotContain("(MenuIcon2)", Do(phone, "type Room Name Loft", "pick Type of Room Study", "type Search or add item radi", "show"));
            // A name not in the catalogue shows MenuIcon2 to add it, and the search hides
            // Radiator.
            var screen = Do(phone, "type Search or add item Rocking chair", "show");
            Assert.Contains("(MenuIcon2)", screen);
            Assert.DoesNotContain("Radiator", screen);
            // MenuIcon2 adds Rocking chair, and tapping Smoke Alarm unticks it.
            Assert.Contains("[toast] Room saved", Do(phone, "tap MenuIcon2", "tap Smoke Alarm", "tap DONE"));
            Assert.Contains("Loft", phone.Show());
            var room = Room(Sync(server, phone, p => Room(p, "Loft") != null), "Loft");
            Assert.Equal("Study", (string)room["Type"]);
            // The live links are the Study defaults minus Smoke Alarm plus Rocking chair, sorted.
            Assert.Equal(InventoryFilters.GetFilter("Study").Where(n => n != "Smoke Alarm").Append("Rocking chair").OrderBy(n => n), Items(server, room, false));
        }

        [Fact]
        public void EditARoomsInventory()
        {
            using var server = new Backend();
            using var phone = Open(server);
            Assert.Contains("[entry RoomTitleEntry ''] Bedroom 1", Do(phone, "tap Bedroom 1", "show"));
            // Tapping Radiator unticks it while the room is renamed.
            Assert.Contains("[toast] Room saved", Do(phone, "type RoomTitleEntry Main Bedroom", "tap Radiator", "tap DONE"));
            var rows = Do(phone, "wait Main Bedroom", "tap Main Bedroom", "show").Split('\n').Select(l => l.Trim()).Where(l => l != "" && l != "-" && !l.StartsWith("menu:"));
            Assert.Equal("Radiator", rows.Last()); // unticked: after the ticked items
            phone.Do("tap CANCEL");
            var room = Room(Sync(server, phone, p => Room(p, "Main Bedroom") != null), "Main Bedroom");
            Assert.Equal("Bedroom", (string)room["Type"]);
            // The unticked item is kept as an archived link, not deleted.
            Assert.Equal(new[] { "Radiator" }, Items(server, room, true));
            Assert.Equal(InventoryFilters.GetFilter("Bedroom").Where(n => n != "Radiator").OrderBy(n => n), Items(server, room, false));
            // A new furnished house links the catalogue's Duvet and an own one of that name: its bedroom lists both.
            Do(phone, "tap ADD", "type Room Name Den", "pick Type of Room Study", "type Search or add item Duvet", "tap MenuIcon2", "tap DONE", "back");
            Do(phone, "tap ADD", "type txtPostCode 2 Low St, Leeds", "type txtBeds 2", "type txtBaths 1", "pick Furnished / Unfirnished Furnished", "tap DONE", "wait Low St", "tap 2 Low St,", "wait Rooms & Spaces");
            // The bedroom lists two Duvet rows: the catalogue's Duvet and the one created in the
            // Den.
            Assert.Equal(2, Do(phone, "tap Bedroom 1", "show").Split('\n').Count(l => l.Trim() == "Duvet"));
        }

        [Fact]
        public void ArchiveARoom()
        {
            using var server = new Backend();
            using var phone = Open(server);
            Assert.Contains("[confirm] Are you sure you want to archive this room?", Do(phone, "tap Store Room", "tap ARCHIVE"));
            // Cancel leaves the phone on the room's edit screen.
            Assert.Contains("== EditRoom ==", Do(phone, "Cancel", "show"));
            Assert.DoesNotContain("Store Room", Do(phone, "tap ARCHIVE", "OK", "show"));
            // The server keeps the room and marks it Archived.
            Sync(server, phone, p => (bool)Room(p, "Store Room")["Archived"]);
        }

        [Fact]
        public void AddAContact()
        {
            using var server = new Backend();
            using var phone = Open(server);
            // A new contact defaults to Landlord.
            Assert.Contains("[picker  'Contact Type'] Landlord", Do(phone, "tap Contacts", "tap ADD", "show"));
            TakePhoto(phone);
            // Each SAVE reports one failing field, in this order: email, then phone number, then
            // name.
            Assert.Contains("[toast] Please enter a valid email address", Do(phone, "pick Contact Type Tenant", "type Email Address bob@example", "tap SAVE"));
            Assert.Contains("[toast] Please enter a valid phone number", Do(phone, "type Email Address bob@example.com", "type Phone Number 12345", "tap SAVE"));
            Assert.Contains("[toast] Please enter a name", Do(phone, "type Phone Number 07700 900123", "tap SAVE"));
            // The text before the contact's name must hold the photo marker.
            Assert.Contains("[photo]", Do(phone, "type Name Bob Tenant", "tap SAVE", "show").Split("Bob Tenant")[0]);
            // Waiting for a non-empty PhotoUrl means the photo upload has finished, not only the
            // contact record.
            var bob = Sync(server, phone, p => ((string)p["Contacts"].Last["PhotoUrl"])?.Length > 0)["Contacts"].Last;
            // Picking Tenant is stored as ContactType 2.
            Assert.Equal((2, "Bob Tenant", "bob@example.com", "07700 900123"), ((int)bob["ContactType"], (string)bob["Name"], (string)bob["EmailAddress"], (string)bob["PhoneNumber"]));
        }

        [Fact]
        public void EditAContact()
        {
            using var server = new Backend();
            string url;
            using (var phone = Open(server))
            {
                Do(phone, "tap Contacts", "tap ann@example.com");
                TakePhoto(phone);
                // The account's own contact has no valid phone number yet, so SAVE is refused.
                Assert.Contains("[toast] Please enter a valid phone number", Do(phone, "tap SAVE"));
                Assert.Contains("07700 900123", Do(phone, "type Phone Number 07700 900123", "tap SAVE", "show"));
                Do(phone, "tap ann@example.com", "pick Contact Type Additional Agent", "type Address 2 Mill Rd", "tap SAVE");
                Assert.Contains("'Address'] 2 Mill Rd", Do(phone, "tap ann@example.com", "show"));
                phone.Do("tap SAVE");
                // The first phone is disposed once the photo URL is on the server, before another
                // phone opens the house.
                url = (string)Sync(server, phone, p => ((string)p["Contacts"][0]["PhotoUrl"])?.Length > 0)["Contacts"][0]["PhotoUrl"];
            }
            using var other = Open(server, first: false); // another phone: the contact comes from the server, its photo as a URL
            Assert.Contains("Ann Landlord", Do(other, "tap Contacts", "tap ann@example.com", "type Name Ann Landlord", "tap SAVE", "show"));
            var ann = Sync(server, other, p => (string)p["Contacts"][0]["Name"] == "Ann Landlord")["Contacts"][0];
            // The second phone's rename keeps the phone number set on the first phone and leaves
            // the photo URL unchanged.
            Assert.Equal(("07700 900123", url), ((string)ann["PhoneNumber"], (string)ann["PhotoUrl"]));
        }

        [Fact]
        public void ArchiveAContact()
        {
            using var server = new Backend();
            using var phone = Open(server);
            Assert.Contains("[confirm] Are you sure you want to archive this contact?", Do(phone, "tap Contacts", "tap ann@example.com", "tap ARCHIVE"));
            Assert.DoesNotContain("ann@example.com", Do(phone, "OK", "show"));
            // The server keeps the contact and marks it Archived.
            Sync(server, phone, p => (bool)p["Contacts"][0]["Archived"]);
        }
    }
}

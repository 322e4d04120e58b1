/*
 * Exercises the property screens end to end: each test starts a Backend, registers one account,
 * signs a Phone in, and drives the list, add, clone, edit, archive, download and photo actions.
 * Results are checked in three places: the phone's screen text, its own SQLite file in the data
 * folder, and the server's summaries and full property graphs fetched with the account's token.
 * Sync only starts the upload, so server-side checks poll with Phone.Until until the data arrives.
 * Some tests cut the free-tier limit to one property, and others switch the phone's network off or
 * dispose the server to check offline behaviour.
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
    // J06-J13: the property list and search, adding, cloning, editing, archiving, keeping on the device, opening, photo.
    public class PropertyTests
    {
        const string Ann = "ann@example.com";

        /// <summary>
        /// The optional admin object is applied to the account before the phone signs in, so the
        /// phone sees those settings from its first screen.
        /// </summary>
        static Phone Start(Backend server, object admin = null)
        {
            server.Register(Ann);
            if (admin != null) server.Call(HttpMethod.Put, "admin/users/" + Ann, admin);
            var phone = new Phone(server);
            phone.SignIn(Ann);
            return phone;
        }

        /// <summary>"+ ADD": an address picked from the lookup, a flat of two bathrooms; DONE.</summary>
        static string Add(Phone phone, string typed = "Baker", string pick = "221B Baker Street", string beds = "2", string landlord = "")
        {
            // The lookup text goes into txtPostCode, and the test waits for the suggestion before
            // tapping it, since the lookup answers after the keystroke.
            foreach (var a in new[] { "tap ADD", "type txtPostCode " + typed, "wait " + pick, "tap " + pick, "type txtBeds " + beds, "type txtBaths 2", "pick Property Type Flat" })
                phone.Do(a);
            // An empty landlord leaves the field untouched, which J09 relies on to check a
            // property with no landlord.
            if (landlord != "") phone.Do("type txtLanlordName " + landlord);
            return phone.Do("tap DONE");
        }

        /// <summary>
        /// Runs the menu sync and then leaves the page it opens, returning both outputs so callers
        /// can look for limit or offline messages.
        /// </summary>
        static string Sync(Phone phone) => phone.Do("menu SYNCHRONISE NOW") + phone.Do("back");

        /// <summary>A route of Ann's on the server.</summary>
        static JToken Api(Backend server, string path, object body = null)
        {
            // A body switches the call from GET to POST, and each call fetches a fresh token for
            // the account.
            return server.Call(body == null ? HttpMethod.Get : HttpMethod.Post, path, body, server.Token(Ann));
        }

        /// <summary>
        /// An empty kind gives getsummariesv2; "archived" gives getarchivedsummariesv2.
        /// </summary>
        static JArray Summaries(Backend server, string kind = "") => (JArray)Api(server, $"api/property/get{kind}summariesv2");

        /// <summary>
        /// getv2 takes an array of property ids and returns an array of graphs; only the first one
        /// is used.
        /// </summary>
        static JToken Graph(Backend server, JToken summary) => Api(server, "api/property/getv2", new[] { summary["PropUUID"] })[0];

        static int Rows(Phone phone, string table)
        {
            // Opens the phone's database file directly, so counts show what the app has written to
            // disk, not what it shows.
            using var db = new SQLite.SQLiteConnection(Path.Combine(phone.DataFolder, "syncDb.db3"));
            return db.ExecuteScalar<int>("select count(*) from " + table);
        }

        [Fact]
        public void J06_SeeAndSearchMyProperties()
        {
            using var server = new Backend();
            server.Register(Ann);
            // Both properties exist only on the server, so the phone learns of them when it signs
            // in.
            foreach (var address in new[] { "1 High Street, Oxford", "7 Park Road, Manchester" })
                Api(server, "api/property/addv2", new[] { new { PropUUID = Guid.NewGuid(), Address = address, Beds = 2, Bathrooms = 1, PropertyType = "Flat" } });
            using var phone = new Phone(server);
            Assert.Contains("1 High Street", phone.SignIn(Ann));
            phone.Do("menu My Properties");
            phone.Do("type Search PARK");
            Assert.DoesNotContain("High Street", phone.Show());
            phone.Do("type Search ");
            Assert.Contains("High Street", phone.Show());
            phone.Do("type Search PARK");
            phone.Do("tap 7 Park Road");
            phone.Do("wait Rooms & Spaces");
            phone.Do("back");
            // Park Road was opened above and is held on the phone; once offline, the synced list
            // keeps it, drops High Street and shows the offline notice.
            phone.Do("network off");
            var offline = Sync(phone) + phone.Show();
            Assert.Contains("Connect to a network to see more properties", offline);
            Assert.Contains("7 Park Road", offline);
            Assert.DoesNotContain("High Street", offline);
            // My Properties, picked again from deeper in, goes back to the list.
            phone.Do("tap 7 Park Road");
            phone.Do("wait Rooms & Spaces");
            Assert.Contains("== Dashboard ==", phone.Do("menu My Properties") + phone.Show());
        }

        [Fact]
        public void J07_AddAProperty()
        {
            using var server = new Backend();
            using var phone = Start(server);
            Assert.Contains("[toast] Property Added", Add(phone));
            Assert.Contains("221B Baker Street", phone.Show());
            Sync(phone);
            // The upload ends after the screen settles, so this waits until the server lists the
            // property.
            Phone.Until(() => Summaries(server).Count == 1);
            // Maps each room title to its inventory count: a new flat must come with 13 rooms, and
            // Kitchen must hold as many items as the distinct entries of the app's Kitchen filter.
            var rooms = Graph(server, Summaries(server)[0])["Rooms"].ToDictionary(r => (string)r["Title"], r => r["Inventory"].Count());
            Assert.Equal(13, rooms.Count);
            Assert.Contains("Communal Entrance", rooms.Keys);
            Assert.Equal(Helpers.InventoryFilters.GetFilter("Kitchen", true).Distinct().Count(), rooms["Kitchen"]);
        }

        [Fact]
        public void J08_CloneAProperty()
        {
            using var server = new Backend();
            using var phone = Start(server);
            Add(phone);
            // Clone opens the add form already filled from the first property.
            Assert.Contains("221B Baker Street", phone.Do("tap Clone") + phone.Show());
            // A new address lets the clone be told apart from the original on the server.
            phone.Do("type txtPostCode Annexe, 221B Baker Street");
            Assert.Contains("[toast] Property Added", phone.Do("tap DONE"));
            // The rooms the clone copied stay the first property's own: archiving one there leaves the clone's.
            foreach (var a in new[] { "tap London NW1", "wait Rooms & Spaces", "tap Store Room", "tap ARCHIVE", "OK", "back" })
                phone.Do(a);
            Sync(phone);
            // Waits for both properties and for the archived room to reach the server.
            Phone.Until(() => Summaries(server).Count == 2 && Summaries(server).Any(s => Graph(server, s)["Rooms"].Any(r => (bool)r["Archived"])));
            // Collects, per property, every room and inventory UUID; equal counts with no shared
            // id show the clone copied the layout under new ids.
            var ids = Summaries(server).Select(s => Graph(server, s)["Rooms"].SelectMany(r => r["Inventory"].Select(i => (string)i["UUID"]).Append((string)r["UUID"])).ToList()).ToList();
            Assert.Equal(ids[0].Count, ids[1].Count);
            Assert.Empty(ids[0].Intersect(ids[1]));
            // Only the original, whose address begins 221B Baker Street, holds the archived room;
            // the clone's address begins with Annexe.
            Assert.Equal(new[] { "221B Baker Street" }, Summaries(server).Where(s => Graph(server, s)["Rooms"].Any(r => (bool)r["Archived"])).Select(s => ((string)s["Address"]).Split(',')[0]));
            // Offline, a property not held on the phone is not cloned.
            Api(server, "api/property/addv2", new[] { new { PropUUID = Guid.NewGuid(), Address = "9 Mill Lane, Leeds", Beds = 2, Bathrooms = 1, PropertyType = "Flat" } });
            // The new server property is only listed after the pull, not opened, so the phone does
            // not hold it.
            phone.Do("pull");
            phone.Do("wait Mill Lane");
            phone.Do("network off");
            // Offline, the third Clone on the screen must leave the dashboard showing and log no
            // NullReferenceException.
            Assert.Contains("== Dashboard ==", phone.Do("tap Clone#3") + phone.Show());
            Assert.DoesNotContain("NullReferenceException", phone.Errors.ToString());
        }

        [Fact]
        public void J09_EditAPropertyAndItsOwnLandlord()
        {
            using var server = new Backend();
            using var phone = Start(server, new { IsAgent = true });
            Add(phone, landlord: "Lara Land");
            Add(phone, "Church", "14 Church Lane", landlord: "Bob Stone");
            // The second Edit must show that property's own landlord, not the first one's.
            Assert.Contains("Bob Stone", phone.Do("tap Edit#2") + phone.Show());
            phone.Do("type txtBeds 4");
            phone.Do("type txtLanlordName Rob Stone");
            Assert.Contains("[toast] Property Updated", phone.Do("tap DONE"));
            Sync(phone);
            Phone.Until(() => Summaries(server).Any(s => (int)s["Beds"] == 4));
            // Each graph must hold exactly one contact of type 1; Single throws if there are none
            // or several.
            var landlords = Summaries(server).Select(s => (string)Graph(server, s)["Contacts"].Single(c => (int)c["ContactType"] == 1)["Name"]);
            // Sorted, because the server's summaries come in no fixed order.
            Assert.Equal(new[] { "Lara Land", "Rob Stone" }, landlords.OrderBy(n => n));
            // A property with no landlord shows none, not the one edited before.
            Add(phone, "Victoria", "22 Victoria Road");
            // Opening and cancelling the first edit loads a landlord into the form, so the third
            // property's form must then show the empty Name placeholder, not that leftover value.
            phone.Do("tap Edit#1");
            phone.Do("wait Lara Land");
            phone.Do("tap CANCEL");
            Assert.Matches(@"22 Victoria Road[^=]+txtLanlordName 'Name'\] \n", phone.Do("tap Edit#3") + phone.Show());
        }

        [Fact]
        public void J10_ArchiveAProperty()
        {
            // With a limit of one, adding a second property only succeeds if the archive of the
            // first is taken into account.
            using var server = new Backend(o => o.FreeTierMaxProperties = 1);
            using var phone = Start(server);
            Add(phone);
            Sync(phone);
            Phone.Until(() => Summaries(server).Count == 1);
            phone.Do("tap 221B Baker Street");
            phone.Do("wait Rooms & Spaces");
            phone.Do("tap 221B Baker Street");
            Assert.Contains("Are you sure you want to archive this property?", phone.Do("tap ARCHIVE"));
            phone.Do("OK");
            Assert.DoesNotContain("Baker", phone.Show());
            // The archive makes room for another property: the sync that uploads it also archives, and goes through at once.
            Add(phone, "Church", "14 Church Lane");
            Assert.DoesNotContain("Property limit", Sync(phone));
            // Polls until the server has one archived and one live summary, proving both changes
            // went up together.
            Phone.Until(() => Summaries(server, "archived").Count == 1 && Summaries(server).Count == 1);
        }

        [Fact]
        public void J11_KeepAPropertyOnTheDeviceOrReleaseIt()
        {
            using var server = new Backend();
            using var phone = Start(server);
            Add(phone);
            // Download toggles keeping the property on the phone: the first tap releases its 13
            // local rooms while the server keeps it, and the second brings them back.
            phone.Do("tap Download");
            Phone.Until(() => Rows(phone, "PropertyRooms") == 0);
            Assert.Single(Summaries(server));
            phone.Do("tap Download");
            Phone.Until(() => Rows(phone, "PropertyRooms") == 13);
            // A property the server never took stays on the phone when released while the server is down.
            Add(phone, "Church", "14 Church Lane");
            // Stopping the server makes the upload fail before the second property can be
            // released.
            server.Dispose();
            // Download#2 targets the second property, which was never uploaded; the extra empty
            // actions give background work time to print.
            var said = phone.Await("tap Download#2", "Syncing property");
            for (int i = 0; i < 10; i++) said += phone.Do("");
            Assert.DoesNotContain("Clearing local property data", said);
            // 26 is 13 rooms for each of the two properties, so neither was cleared.
            Assert.Equal(26, Rows(phone, "PropertyRooms"));
        }

        [Fact]
        public void J12_OpenAPropertyAndARestrictedOne()
        {
            using var server = new Backend();
            using var phone = Start(server);
            Add(phone);
            phone.Do("tap 221B Baker Street");
            Assert.Contains("Communal Entrance", phone.Do("wait Rooms & Spaces") + phone.Show());
            Assert.Contains(Ann, phone.Do("tap Contacts") + phone.Show());
            Assert.Contains("[list", phone.Do("tap Reports") + phone.Show());
            Assert.Contains("[actions] Create Report: Check In | Inspection | Check Out", phone.Do("tap Create Reports"));
            phone.Do("Cancel");
            phone.Do("back");
            Sync(phone);
            Phone.Until(() => Summaries(server).Count == 1);
            // Marks the property restricted on the server; after the next sync the phone stores
            // one restriction row.
            server.Call(HttpMethod.Put, "admin/users/" + Ann, new { RestrictedProperties = new[] { Summaries(server)[0]["PropUUID"] } });
            Sync(phone);
            Phone.Until(() => Rows(phone, "RestrictedAccessFlag") == 1);
            phone.Do("tap 221B Baker Street");
            // A restricted property opens on Reports only, without the rooms or contacts tabs.
            var restricted = phone.Do("wait Reports") + phone.Show();
            Assert.DoesNotContain("Rooms & Spaces", restricted);
            Assert.DoesNotContain("Contacts", restricted);
            phone.Do("back");
            Add(phone, "Church", "14 Church Lane");
            phone.Do("tap 221B Baker Street");
            phone.Do("wait Reports");
            phone.Do("back");
            // After the restricted property has been opened, an unrestricted one must still open
            // its rooms without a timeout, and the phone must log no crash.
            Assert.DoesNotContain("[timeout]", phone.Do("tap 14 Church Lane") + phone.Do("wait Rooms & Spaces"));
            Assert.DoesNotContain("[crashes]", phone.Errors.ToString());
        }

        [Fact]
        public void J13_ChangeAPropertyPhoto()
        {
            using var server = new Backend();
            using var phone = Start(server);
            Add(phone);
            phone.Do("tap 221B Baker Street");
            var photo = Path.Combine(phone.DataFolder, "house.png");
            // Writes a small file into the phone's data folder for the picker to return.
            File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Assert.Contains("Choose from Library", phone.Do("wait Rooms & Spaces") + phone.Do("tap ic_insert_photo_white_36pt"));
            phone.Do("Choose from Library");
            phone.Do(photo);
            phone.Do("back");
            Sync(phone);
            // Polls until the first summary's ImageUrl points into the blob store; the null checks
            // cover an empty list or a missing URL.
            Phone.Until(() => ((string)Summaries(server).FirstOrDefault()?["ImageUrl"])?.StartsWith(server.Options.BlobUrl) == true);
        }

        [Fact]
        public void AddingStopsOnBadBedsAndAtTheLimitAlsoForAClone()
        {
            using var server = new Backend(o => o.FreeTierMaxProperties = 1);
            using var phone = Start(server);
            // Beds set to "two" is not a number, so saving fails with a toast and the form stays
            // open; the next DONE with a valid value adds the property.
            Assert.Contains("[toast] Oops! Something went wrong", Add(phone, beds: "two"));
            phone.Do("type txtBeds 2");
            Assert.Contains("[toast] Property Added", phone.Do("tap DONE"));
            // At the limit of one property, both ADD and Clone are refused with the upgrade toast,
            // and the phone's Property table keeps its one row.
            Assert.Contains("[toast] Please upgrade your account to add more properties.", phone.Do("tap ADD"));
            Assert.Contains("[toast] Please upgrade your account", phone.Do("tap Clone"));
            Assert.Equal(1, Rows(phone, "Property"));
        }
    }
}

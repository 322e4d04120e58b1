/*
 * Drives the app end to end through a Phone process against an in-process Backend, covering
 * sign-in, registration, the forgotten-password link, sign-out, profile edits and refused
 * sign-ins. Each test sets up accounts or data on the server through Backend.Register and
 * Backend.Call, steps the phone with one text action at a time, and then checks the screen text or
 * reads the account back from the server. Several tests close one Phone and start another on the
 * same DataFolder, so whatever the second one shows must come from files the first process left
 * there. Actions whose result arrives after the screen settles go through Await, which keeps
 * reading until the expected message appears.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace LorreLio.Tests
{
    // J01-J05: sign in, register, forgotten password, sign out, profile.
    public class AccountTests
    {
        [Fact]
        public void SignIn()
        {
            using var server = new Backend();
            server.Register("ann@example.com");
            AddProperty(server, "1 High Street, Oxford OX1 4AA");
            string data;
            using (var phone = new Phone(server))
            {
                data = phone.DataFolder;
                // The email is typed incomplete on purpose, so the Sign In button must still be
                // disabled; SignIn below then retypes the full address.
                phone.Do("type Enter Email ann@example");
                phone.Do("type Enter Password Secret123");
                Assert.Contains("(Sign In, disabled)", phone.Show());
                Assert.Matches("== Dashboard ==[^=]*1 High Street", phone.SignIn("ann@example.com"));
            }
            // Read after the first process has exited: the saved settings must not hold the
            // password, although the restarted phone below still gets in without typing it.
            Assert.DoesNotContain("Secret123", File.ReadAllText(Path.Combine(data, "settings.json")));
            // This property is added only after the first session ends, so it can appear only if
            // the restarted phone resumes the saved session and fetches from the server again; the
            // wait gives that fetch time to arrive.
            AddProperty(server, "7 Park Road, Manchester M14 5RB");
            using var again = new Phone(server, data);
            again.Do("wait 7 Park Road");
            Assert.Matches("== Dashboard ==[^=]*7 Park Road", again.Show());
        }

        [Fact]
        public void Register()
        {
            using var server = new Backend();
            using var phone = new Phone(server);
            // Confirm Password differs by one character, so the first Register is refused with an
            // alert before the corrected value is typed.
            foreach (var step in new[] { "tap SIGN UP", "tap Clerk", "type Agency Name Acme Lets", "type Full Name Cleo Clark", "type Email cleo@example.com",
                "type Password Secret123", "type Confirm Password Secret124" })
                phone.Do(step);
            Assert.Contains("[alert] Passwords do not match", phone.Do("tap Register"));
            phone.Do("type Confirm Password Secret123");
            phone.Do("tap Register");
            phone.Do("wait Details");
            var screen = phone.Show();
            Assert.True(screen.Contains("== Profile ==") && screen.Contains("Agent Details") && screen.Contains("] cleo@example.com"), screen);
            // A PUT with an empty body to the admin route reads back the stored user record.
            var user = server.Call(HttpMethod.Put, "admin/users/cleo@example.com", new { });
            // Choosing Clerk must give UserType 2 with IsAgent set, and the Agency Name and Full
            // Name fields land in FirstName and LastName.
            Assert.Equal((2, true, "Acme Lets", "Cleo Clark"), ((int)user["UserType"], (bool)user["IsAgent"], (string)user["FirstName"], (string)user["LastName"]));
        }

        [Fact]
        public void ForgottenPassword()
        {
            // No Backend is started at this address; the test expects the link to open without any
            // server behind it.
            using var phone = new Phone("http://127.0.0.1:9/");
            Assert.Contains("[open] https://portal.inspections.example/Account/ForgotPassword", phone.Do("tap Forgot Password?"));
        }

        [Fact]
        public void SignOut()
        {
            using var server = new Backend();
            server.Register("ann@example.com");
            string data;
            using (var phone = new Phone(server))
            {
                data = phone.DataFolder;
                phone.SignIn("ann@example.com");
                phone.Do("menu LOG OUT");
                Assert.Contains("== Login ==", phone.Show());
            }
            // A restarted phone on the same data folder must show Login, so logging out cleared
            // the saved session, and the account still signs in normally afterwards.
            using var again = new Phone(server, data);
            Assert.Contains("== Login ==", again.Show());
            Assert.Contains("== Dashboard ==", again.SignIn("ann@example.com"));
        }

        [Fact]
        public void EditMyProfile()
        {
            using var server = new Backend();
            server.Register("ann@example.com");
            server.Call(HttpMethod.Put, "admin/users/ann@example.com", new { IsAgent = true });
            string photo = Png("P4z8AAAAMBAQDJ/pLv"), logo = Png("NgYPgPAAEDAQAIicLs"); // 1x1 red, blue
            string data;
            using (var phone = new Phone(server))
            {
                data = phone.DataFolder;
                phone.SignIn("ann@example.com");
                phone.Do("menu My Profile");
                // After Update Photo and Insert your Logo, the next action picks the picker's
                // source and the one after it is the file path the picker returns.
                foreach (var step in new[] { "type Agency Name Acme Lets", "type Full Name Ann Archer", "type Enter your phone number 07700 900123",
                    "tap Update Photo", "Choose from Library", photo, "tap ic_keyboard_arrow_down_black_24dp.png", "tap ic_keyboard_arrow_down_black_24dp.png",
                    "type Report Header 1 High Street, Leeds", "type Disclaimer Our own terms", "tap Insert your Logo", "Take Photo", logo })
                    phone.Do(step);
                // Saving uploads in the background, so Await keeps polling until a toast has been
                // printed.
                Assert.Contains("[toast] Profile saved", phone.Await("tap ic_check_circle_white_tiny.png", "[toast]"));
            }
            // As on registration, the agency lands in FirstName and the full name in LastName;
            // both image URLs must point into the blob store and serve back exactly the bytes of
            // the files picked.
            var user = server.Call(HttpMethod.Put, "admin/users/ann@example.com", new { });
            Assert.Equal(("Acme Lets", "Ann Archer", "07700 900123", "1 High Street, Leeds", "Our own terms"),
                ((string)user["FirstName"], (string)user["LastName"], (string)user["MobileNumber"], (string)user["HeaderText"], (string)user["Disclaimer"]));
            Assert.StartsWith(server.Options.BlobUrl, (string)user["PhotoUrl"]);
            using var http = new HttpClient();
            Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync((string)user["PhotoUrl"]).Result);
            Assert.Equal(File.ReadAllBytes(logo), http.GetByteArrayAsync((string)user["HeaderUrl"]).Result);

            // The server changes a field the phone does not edit; the profile saved again below
            // must keep the agency in FirstName.
            server.Call(HttpMethod.Put, "admin/users/ann@example.com", new { GroupName = "North Group" });
            using var again = new Phone(server, data);
            foreach (var step in new[] { "menu My Profile", "tap ic_keyboard_arrow_down_black_24dp.png", "tap ic_keyboard_arrow_down_black_24dp.png", "wait Our own terms" })
                again.Do(step);
            // The restarted phone must rebuild the whole profile, both images included, with its
            // fields in this order down the screen.
            Assert.Matches("69 bytes\n.*Update Photo\n.*Acme Lets\n.*Ann Archer\n.*07700 900123\n(.|\n)*Insert your Logo\n.*69 bytes\n(.|\n)*Leeds\n(.|\n)*Our own terms", again.Show());
            Assert.Contains("[toast] Profile saved", again.Await("tap ic_check_circle_white_tiny.png", "[toast]"));
            Assert.Equal("Acme Lets", (string)server.Call(HttpMethod.Put, "admin/users/ann@example.com", new { })["FirstName"]);
        }

        [Fact]
        public void SignInIsRefusedForAWrongPasswordOfflineAndAfterTheTokenExpires()
        {
            // Tokens last four seconds here, so the sleep below outlives the session the phone
            // saved.
            using var server = new Backend(o => o.TokenLifetime = TimeSpan.FromSeconds(4));
            server.Register("ann@example.com");
            string data;
            using (var phone = new Phone(server))
            {
                data = phone.DataFolder;
                phone.Do("type Enter Email ann@example.com");
                phone.Do("type Enter Password wrong1A");
                Assert.Contains("[alert] Error: Incorrect Username or Password", phone.Await("tap Sign In", "[alert]"));
                phone.Do("network off");
                // With the network off, Sign In must give the connection alert at once instead of
                // calling the server.
                Assert.Contains("[alert] Please check your internet connection", phone.Do("tap Sign In"));
                phone.Do("network on");
                Assert.Contains("== Dashboard ==", phone.SignIn("ann@example.com"));
            }
            // Waits out the four-second token lifetime; the restarted phone must then fall back to
            // Login instead of showing the dashboard.
            Thread.Sleep(4000);
            using var again = new Phone(server, data);
            Assert.Contains("== Login ==", again.Show());
        }

        [Fact]
        public void RegisterRefusesATakenEmail()
        {
            using var server = new Backend();
            server.Register("ann@example.com");
            using var phone = new Phone(server);
            foreach (var step in new[] { "tap SIGN UP", "tap Landlord" })
                phone.Do(step);
            Assert.DoesNotContain("RegFirst", phone.Show());
            foreach (var step in new[] { "type Full Name Ann Other", "type Email ann@example.com", "type Password Other123", "type Confirm Password Other123" })
                phone.Do(step);
            // The server refuses the taken email; the alert arrives after the tap returns, and the
            // phone is left on Login.
            Assert.Contains("[alert] Oops!: An account with this email already exists", phone.Await("tap Register", "[alert]"));
            Assert.Contains("== Login ==", phone.Show());
        }

        /// <summary>A property of Ann's published on the server (as another device would).</summary>
        static void AddProperty(Backend server, string address)
        {
            // Sends a one-element array with a fresh PropUUID, authorised by the account's bearer
            // token, so the property is the account's own and reaches the phone only through the
            // server.
            server.Call(HttpMethod.Post, "api/property/addv2", new[] { new { PropUUID = Guid.NewGuid(), Address = address, PropertyType = "Flat" } },
                server.Token("ann@example.com"));
        }

        static string Png(string pixel)
        {
            // Each call writes a new, uniquely named temporary file; the argument is spliced into
            // a fixed base64 PNG, so each caller gets a different image whose bytes can be
            // compared with what the server stores.
            var path = Path.Combine(Path.GetTempPath(), $"lorrelio-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(path, Convert.FromBase64String($"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nG{pixel}AAAAAElFTkSuQmCC"));
            return path;
        }
    }
}

using Xunit;

namespace LorreLio.Tests
{
    // J01-J05: sign in, register, forgotten password, sign out, profile.
    public class AccountTests
    {
        [Fact]
        public void SignInShowsTheDashboardAndAWrongPasswordIsRefused()
        {
            using var server = new Backend();
            server.Register("ann@example.com");
            using var phone = new Phone(server);
            phone.Do("type Enter Email ann@example.com");
            phone.Do("type Enter Password wrong1A");
            Assert.Contains("[alert] Error: Incorrect Username or Password", phone.Do("tap Sign In"));
            phone.Do("OK");
            Assert.Contains("== Dashboard ==", phone.SignIn("ann@example.com"));
        }
    }
}

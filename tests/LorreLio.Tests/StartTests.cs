/*
 * Starts the app with a local address and no backend, and checks the first screen is sign-in, with
 * Sign In disabled before anything is typed.
 */
using Xunit;

namespace LorreLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheSignInPage()
        {
            using var phone = new Phone("http://127.0.0.1:9/");
            var screen = phone.Show();
            Assert.Contains("== Login ==", screen);
            Assert.Contains("[entry txtUsername 'Enter Email']", screen);
            Assert.Contains("(Sign In, disabled)", screen);
        }
    }
}

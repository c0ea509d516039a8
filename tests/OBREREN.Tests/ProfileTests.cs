/*
 * Drives the app's Profile, Log Out and About screens as text through TextScreen, after a sign-in
 * by Phone that restarts the app with its saved login wiped; the assertions match names from the
 * seeded server.
 */
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void TheProfileShowsTheUserAndHisBusinessUnitsAndASpecialUserSeesThemAll()
        {
            Phone.SignIn();
            TextScreen.Tab("Profile");
            var screen = TextScreen.Render();
            Assert.Contains("Mia Manager", screen);
            Assert.Contains("Demo Farms", screen);
            Assert.Contains("- North Farm", screen);
            Assert.Contains("- South Farm", screen);
            Assert.DoesNotContain("Packhouse", screen);

            // Phone.SignIn restarts the app, so this second user's profile replaces the first, and
            // a special user is expected to see the unit the manager could not.
            Phone.SignIn("admin", "admin123");
            TextScreen.Tab("Profile");
            screen = TextScreen.Render();
            Assert.Contains("Special User\nTrue", screen);
            Assert.Contains("- Packhouse", screen);
        }

        [Fact]
        public void LogOutForgetsTheSavedSignIn()
        {
            Phone.SignIn();
            TextScreen.Tab("Profile");
            TextScreen.Tap("Log Out");
            Assert.Contains("[Login]", TextScreen.Render());

            // Restarting while keeping the storage file shows whether Log Out cleared the saved
            // sign-in: no tab bar means it did, and the manual sign-in below must then still work.
            Phone.Start(keepSavedLogin: true);
            Assert.DoesNotContain("Tabs:", TextScreen.Render());

            TextScreen.Enter("usernameEntry", Server.Manager);
            TextScreen.Enter("passwordEntry", Server.ManagerPassword);
            TextScreen.Tap("Login");
            Assert.Contains("Tabs:", TextScreen.Render());
        }

        [Fact]
        public void AboutShowsTheAppVersionAndBuild()
        {
            Phone.SignIn();
            TextScreen.Tab("About");
            var version = typeof(OBREREN.Mobile.App).Assembly.GetName().Version;
            Assert.Contains($"{version.Major}.{version.Minor}.{version.Build} ({version.Revision})", TextScreen.Render());
        }
    }
}

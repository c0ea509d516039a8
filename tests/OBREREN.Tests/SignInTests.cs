/*
 * Checks sign-in through the app screen end to end: the landing tabs, the push client and history
 * row the sign-in writes for the user, a saved login surviving a restart, and the messages for
 * empty fields, wrong passwords and disabled profiles. These tests share TextScreen, UserAccess
 * and the storage file, and the assembly setting in Server runs them one at a time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    public class SignInTests
    {
        private const string Tabs = "Tabs: <View Data> | Alerts (6) | Profile | About";

        [Fact]
        public async Task SignInLandsOnTheFourTabsWritesPushClientAndHistoryAndIsRememberedOnTheNextStart()
        {
            // History rows created up to five seconds before this point also count as written by
            // this sign-in.
            var started = DateTime.UtcNow.AddSeconds(-5);
            Assert.Contains(Tabs, Phone.SignIn());
            Assert.Contains("Employee Attendance Dashboard", TextScreen.Render());

            var service = new UserDetailsDataService();
            var details = await service.GetUserDetailsForID(ParseUser.CurrentUser.ObjectId);
            // the push stand-in has no subscription, so the sign-in writes a OneSignal client without a device id
            Assert.Contains(details.PushClients, p => p.Provider == "OneSignal" && p.DeviceId == null);
            // the history row is saved without waiting for it
            bool written = false;
            // Checks up to 50 times with a 100 ms wait after each, about five seconds in all, and
            // stops once a row appears.
            for (int i = 0; i < 50 && !written; i++, await Task.Delay(100))
                written = (await service.GetLoginHistoryForUser(details)).Any(h => h.CreatedAt >= started);
            Assert.True(written);

            Phone.Start(keepSavedLogin: true);
            Assert.Contains(Tabs, TextScreen.Render());
        }

        [Fact]
        public void EmptyFieldsAreRefused()
        {
            Phone.Start();
            TextScreen.Enter("usernameEntry", Server.Manager);
            TextScreen.Tap("Login");
            var screen = TextScreen.Render();
            Assert.Contains("Login Failed", screen);
            Assert.Contains("Please make sure all fields are filled in correctly", screen);
        }

        [Fact]
        public void WrongPasswordsAndDisabledProfilesAreRefused()
        {
            var screen = Phone.SignIn(Server.Manager, "wrong");
            Assert.Contains("Please recheck your credentials", screen);

            screen = Phone.SignIn(Server.Disabled, Server.DisabledPassword);
            // The disabled profile stays on the Sign-In page with the account-problem message and
            // never reaches the tabs.
            Assert.Contains("Sign-In", screen);
            Assert.Contains("There was a problem with your Account Profile!", screen);
            Assert.DoesNotContain("Tabs:", screen);
        }
    }
}

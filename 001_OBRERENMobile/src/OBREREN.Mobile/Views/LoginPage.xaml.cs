/*
 * Handles sign-in for the mobile app. When the page appears, it reuses an existing Parse session
 * or replays credentials saved in SecureStorage. The login button authenticates typed credentials
 * and saves them for later replay. Every successful path goes through CheckUserStatus, which
 * validates the account with UserAccess, links the OneSignal push identity, records a login
 * history entry, and then replaces the application's root page with the tabbed main page.
 */
using Acr.UserDialogs;
using welleDex.Shared.Common;
using Parse;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Produces a label such as " OBREREN Mobile 1.4 (27)" from the installed version and
            // build strings.
            VersionText.Text = " OBREREN Mobile " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
        }

        /// <summary>
        /// Attempts a login only when both saved values are non-empty. Any failure, including
        /// rejected credentials, just hides the loader and leaves the user on this page to sign in
        /// manually.
        /// </summary>
        private async Task LoginWithSavedDetails()
        {
            UserDialogs.Instance.ShowLoading("Checking for login");

            try
            {
                string userLogin = await SecureStorage.GetAsync("details_one");
                string userPassword = await SecureStorage.GetAsync("details_two");

                if (!string.IsNullOrEmpty(userLogin) &&
                    !string.IsNullOrEmpty(userPassword))
                {
                    // The login replayed from storage is lowercased, but the manual button passes
                    // the username exactly as typed.
                    UserDialogs.Instance.ShowLoading("Signing-In");

                    // Try to authenticate user
                    await ParseUser.LogInAsync(userLogin.ToLower(), userPassword);

                    await CheckUserStatus();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// This is async void so the Appearing handler can fire it without awaiting. The catch is
        /// the only guard for exceptions escaping either branch.
        /// </summary>
        private async void CheckLogin()
        {
            try
            {
                // An existing cached session skips the credential replay and goes straight to the
                // account check.
                if (ParseUser.CurrentUser != null)
                {
                    await CheckUserStatus();
                }
                else
                {
                    await LoginWithSavedDetails();
                }
            }
            catch
            {
                await DisplayAlert("User Check", "Problem!!", "Ok");
            }
        }

        private async Task CheckUserStatus()
        {
            UserDialogs.Instance.ShowLoading("Checking Account");
            try
            {
                if(await UserAccess.Instance.CheckUserValid(ParseUser.CurrentUser.ObjectId))
                {
                    // Binds the push subscription to the UserAccess record's ObjectId, then reads
                    // back the subscription's user id and push token so they can be saved against
                    // the account.
                    await OneSignalSDK.Xamarin.OneSignal.Default.SetExternalUserId(UserAccess.Instance.UserDetails.ObjectId);
                    string userid = OneSignalSDK.Xamarin.OneSignal.Default.PushSubscriptionState.userId;
                    string pushtoken = OneSignalSDK.Xamarin.OneSignal.Default.PushSubscriptionState.pushToken;

                    UserAccess.Instance.SaveOneSignalId(userid, pushtoken);

                    string version = AppInfo.VersionString;
                    string build = AppInfo.BuildString;
                    string versionnumber = version + " (" + build + ")";

                    var device = DeviceInfo.Name;
                    var osversion = DeviceInfo.VersionString;
                    var platform = DeviceInfo.Platform;
                    // Combines platform and OS version, for example "Android (13)".
                    var pmodel = string.Format("{0} ({1})", platform, osversion);

                    UserAccess.Instance.LoginAddHistory(device, pmodel, versionnumber);

                    await ChangeToMainPage();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();

                    await DisplayAlert("Sign-In", "There was a problem with your Account Profile!", "Ok");
                }
            }
            catch(Exception)
            {
                // Any exception in the steps above shows the same message as an invalid profile.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Sign-In", "There was a problem with your Account Profile!", "Ok");
            }
        }

        private async Task ChangeToMainPage()
        {
            UserDialogs.Instance.ShowLoading("Loading...");

            // Replacing MainPage removes this login page from the app.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                RootTabbedPage tabbedpage = new RootTabbedPage();
                Application.Current.MainPage = tabbedpage;
            });            
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Appearing can fire more than once, so each return to this page re-runs the whole
            // check.
            CheckLogin();
        }

        private async void loginButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(usernameEntry.Text) &&
                !string.IsNullOrEmpty(passwordEntry.Text))
            {
                bool userAuthenticated = false;

                // Disposing the dialog at the end of this block closes it before CheckUserStatus
                // opens its own loader.
                using (UserDialogs.Instance.Loading("Checking Credentials"))
                {
                    try
                    {
                        // Try to authenticate user
                        await ParseUser.LogInAsync(usernameEntry.Text, passwordEntry.Text);
                        userAuthenticated = true;

                        // A storage failure is swallowed so a successful sign-in still proceeds.
                        // The next launch simply finds no saved details.
                        try
                        {
                            await SecureStorage.SetAsync("details_one", usernameEntry.Text);
                            await SecureStorage.SetAsync("details_two", passwordEntry.Text);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (Exception)
                    {
                        userAuthenticated = false;
                    }
                }

                // Only an accepted Parse login continues to the account check. A thrown login
                // clears the flag and shows the credentials alert.
                if (userAuthenticated)
                {
                    await CheckUserStatus();
                }
                else
                {
                    await DisplayAlert("Login Failed", "Please recheck your credentials", "Ok");
                }
            }
            else
            {
                await DisplayAlert("Login Failed", "Please make sure all fields are filled in correctly", "Ok");
            }
        }
    }
}

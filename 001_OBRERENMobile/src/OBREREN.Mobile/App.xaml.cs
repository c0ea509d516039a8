using System;
using OBREREN.Mobile.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using OneSignalSDK.Xamarin;
using OneSignalSDK.Xamarin.Core;
using Parse;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static NavigationPage NavigationPage { get; private set; }

        public App()
        {
            // Loads the XAML-declared resources first, so the pages created below can resolve
            // them.
            InitializeComponent();

            // The backend this app talks to: PARSE_APP_ID and PARSE_SERVER_URL, or the server on this machine
            ParseClient.Initialize(Environment.GetEnvironmentVariable("PARSE_APP_ID") ?? "OBREREN",
                Environment.GetEnvironmentVariable("PARSE_SERVER_URL") ?? "http://localhost:61337/parse");

            MainPage = new LoginPage();

            OneSignal.Default.Initialize("<ONESIGNAL_APP_ID>");
            // Comes after Initialize, so the push permission prompt runs against a configured SDK.
            OneSignal.Default.PromptForPushNotificationsWithUserResponse();

            Connectivity.ConnectivityChanged += (s, e) => { };
        }
        protected override void OnStart()
        {
            // One App Center secret per platform; Analytics and Crashes only collect data once
            // started here.
            AppCenter.Start($"android=<APPCENTER_ANDROID_SECRET>;ios=<APPCENTER_IOS_SECRET>", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}

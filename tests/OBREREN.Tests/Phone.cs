using System;
using System.IO;
using Parse;
using welleDex.Shared.Common;
using Xamarin.Forms;

namespace OBREREN.Tests
{
    // the app on the text screen, started as the phone starts it
    public static class Phone
    {
        /// <summary>
        /// The file name carries the process id, so separate test runs never share a saved sign-in.
        /// </summary>
        private static readonly string Storage = Path.Combine(Path.GetTempPath(), $"obreren-tests-securestorage-{Environment.ProcessId}.json");

        static Phone()
        {
            Server.Use();
            // This is set before the app starts, so its secure storage goes to this file.
            Environment.SetEnvironmentVariable("OBREREN_SECURE_STORAGE", Storage);
            Forms.Init();
        }

        // a new start of the app; without keepSavedLogin nobody is signed in and nothing is saved
        public static void Start(bool keepSavedLogin = false)
        {
            // Deleting the file drops the saved sign-in. The logout below clears the in-memory
            // session in either case.
            if (!keepSavedLogin)
                File.Delete(Storage);
            UserAccess.Instance.Logout();
            TextScreen.Start(() => new OBREREN.Mobile.App());
        }

        public static string SignIn(string user = Server.Manager, string password = Server.ManagerPassword)
        {
            Start();
            TextScreen.Enter("usernameEntry", user);
            TextScreen.Enter("passwordEntry", password);
            TextScreen.Tap("Login");
            return TextScreen.Render();
        }
    }
}

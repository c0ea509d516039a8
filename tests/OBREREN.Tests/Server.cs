using System;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBREREN.Tests
{
    // the seeded server that server/start.sh runs (see README)
    public static class Server
    {
        public const string Manager = "manager", ManagerPassword = "manager123";
        public const string Disabled = "disabled", DisabledPassword = "disabled123";

        /// <summary>
        /// This runs once per process, on first use of Server.
        /// </summary>
        static Server() => Connect();

        static void Connect()
            => ParseClient.Initialize(Environment.GetEnvironmentVariable("PARSE_APP_ID") ?? "OBREREN",
                Environment.GetEnvironmentVariable("PARSE_SERVER_URL") ?? "http://localhost:61337/parse");

        /// <summary>
        /// Left empty on purpose: calling it only forces the static constructor to run.
        /// </summary>
        public static void Use() { }

        // the action runs without a network, as a phone without signal: every request to the server fails
        public static void Offline(Action action)
        {
            // Nothing listens on port 1 of the loopback address, so every request fails.
            ParseClient.Initialize("OBREREN", "http://127.0.0.1:1/parse");
            // The finally block restores the real connection even if the action throws.
            try { action(); }
            finally { Connect(); }
        }

        // signs in through UserAccess as the library's callers do
        public static async Task<bool> SignIn(string user, string password)
        {
            // Logging out first stops a user left by an earlier test from counting.
            UserAccess.Instance.Logout();
            // CheckUserValid runs only after a successful login, so CurrentUser is set by then.
            // Both calls must pass.
            return await UserAccess.Instance.PerformLoginAsync(user, password)
                && await UserAccess.Instance.CheckUserValid(ParseUser.CurrentUser.ObjectId);
        }
    }
}

// Stand-in replacement for the Parse .NET SDK 1.x: ParseUser (class "_User") — log in, the current user and its
// session token (kept in memory only, not across process runs), log out.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        static ParseUser _current;

        internal string SessionToken { get; private set; }

        /// <summary>
        /// Read-only in this stub, unlike Parse, where Username also has a setter for signing up.
        /// </summary>
        [ParseFieldName("username")]
        public string Username => GetProperty<string>();

        /// <summary>The logged-in user, or null. Dropped when the server reports its session token invalid (209).</summary>
        public static ParseUser CurrentUser => Volatile.Read(ref _current);

        internal static string CurrentSessionToken => CurrentUser?.SessionToken;

        public static async Task<ParseUser> LogInAsync(string username, string password)
        {
            var json = await ParseClient.RequestAsync(HttpMethod.Post, "/login",
                new JObject { ["username"] = username, ["password"] = password }, withSession: false).ConfigureAwait(false);
            var user = (ParseUser)Create("_User");
            user.MergeFromServer(json, true);
            user.SessionToken = (string)json["sessionToken"];
            Volatile.Write(ref _current, user);
            return user;
        }

        /// <summary>Forgets the current user at once; the server session is revoked in the background (best effort).</summary>
        public static void LogOut()
        {
            var user = Interlocked.Exchange(ref _current, null);
            var token = user?.SessionToken;
            if (token == null) return;
            Task.Run(async () =>
            {
                try { await ParseClient.RequestAsync(HttpMethod.Post, "/logout", new JObject(), withSession: false, sessionToken: token).ConfigureAwait(false); }
                catch { /* the session is gone locally either way */ }
            });
        }

        /// <summary>Called on error 209: the token is no longer valid, so the user it belongs to is no longer logged in.</summary>
        internal static void DropSession(string token)
        {
            var user = CurrentUser;
            if (user != null && user.SessionToken == token) Interlocked.CompareExchange(ref _current, null, user);
        }
    }
}

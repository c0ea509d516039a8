// Stand-in replacement for the Parse .NET SDK 1.x: ParseClient (initialisation), the REST transport
// over HttpClient, and the JSON encoding/decoding of Parse values (pointers, dates, files, geo points).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public static class ParseClient
    {
        static readonly HttpClient Http = new HttpClient();
        static string _appId, _serverUrl;

        /// <summary>Sets the application id and the server URL (e.g. http://127.0.0.1:61337/parse; a trailing slash is fine).</summary>
        public static void Initialize(string applicationId, string serverUrl)
        {
            // The second argument is used as the server address. In Parse SDK 1.x the two-string
            // Initialize takes the app's .NET key instead, and this stub never sends a client key
            // header.
            if (string.IsNullOrEmpty(applicationId)) throw new ArgumentNullException(nameof(applicationId));
            if (string.IsNullOrEmpty(serverUrl)) throw new ArgumentNullException(nameof(serverUrl));
            _appId = applicationId;
            _serverUrl = serverUrl.TrimEnd('/');
        }

        // ---- transport ----

        /// <summary>Sends one REST request; the current session token goes along unless told otherwise.
        /// Error answers throw ParseException; a 209 (invalid session token) drops the session and retries once without it.</summary>
        internal static async Task<JObject> RequestAsync(HttpMethod method, string path, JObject body,
            bool withSession = true, string sessionToken = null)
        {
            if (_serverUrl == null) throw new InvalidOperationException("ParseClient.Initialize(applicationId, serverUrl) has not been called.");
            string token = sessionToken ?? (withSession ? ParseUser.CurrentSessionToken : null);
            while (true)
            {
                using (var req = new HttpRequestMessage(method, _serverUrl + path))
                {
                    req.Headers.TryAddWithoutValidation("X-Parse-Application-Id", _appId);
                    if (token != null) req.Headers.TryAddWithoutValidation("X-Parse-Session-Token", token);
                    if (body != null) req.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                    using (var resp = await Http.SendAsync(req).ConfigureAwait(false))
                    {
                        string text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        JObject json = null;
                        try { json = Parse(text) as JObject; } catch (JsonException) { }
                        if (resp.IsSuccessStatusCode && json != null) return json;
                        int code = (int?)json?["code"] ?? -(int)resp.StatusCode;
                        string message = (string)json?["error"] ?? $"HTTP {(int)resp.StatusCode} {resp.ReasonPhrase}: {Truncate(text)}";
                        if (code == ParseException.InvalidSessionToken && token != null)
                        {
                            ParseUser.DropSession(token);
                            token = null;
                            continue;
                        }
                        throw new ParseException(code, message);
                    }
                }
            }
        }

        static string Truncate(string s) => s == null ? "" : s.Length > 300 ? s.Substring(0, 300) + "…" : s;

        static JToken Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        // ---- dates ----

        internal static string EncodeDateString(DateTime dt)
        {
            if (dt.Kind != DateTimeKind.Utc) dt = dt.ToUniversalTime();
            return dt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture);
        }

        internal static DateTime? DecodeDateString(JToken token)
        {
            if (token is JObject o && (string)o["__type"] == "Date") token = o["iso"];
            if (token == null || token.Type != JTokenType.String) return null;
            if (DateTime.TryParse((string)token, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                return DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            return null;
        }

        // ---- C# value -> JSON ----

        internal static JToken Encode(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case JToken j: return j;
                case ParseObject po:
                    if (po.ObjectId == null)
                        throw new InvalidOperationException($"A new {po.ClassName} object cannot be referenced before it is saved.");
                    return new JObject { ["__type"] = "Pointer", ["className"] = po.ClassName, ["objectId"] = po.ObjectId };
                case DateTime dt: return new JObject { ["__type"] = "Date", ["iso"] = EncodeDateString(dt) };
                case DateTimeOffset dto: return new JObject { ["__type"] = "Date", ["iso"] = EncodeDateString(dto.UtcDateTime) };
                case ParseFile f: return new JObject { ["__type"] = "File", ["name"] = f.Name, ["url"] = f.Url?.ToString() };
                case ParseGeoPoint g: return new JObject { ["__type"] = "GeoPoint", ["latitude"] = g.Latitude, ["longitude"] = g.Longitude };
                case string s: return new JValue(s);
                case bool b: return new JValue(b);
                case Enum e: return new JValue(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case float f: return new JValue(f);
                case double d: return new JValue(d);
                case decimal m: return new JValue(m);
                case byte[] bytes: return new JObject { ["__type"] = "Bytes", ["base64"] = Convert.ToBase64String(bytes) };
                case IDictionary dict:
                    var obj = new JObject();
                    foreach (DictionaryEntry e in dict) obj[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Encode(e.Value);
                    return obj;
                case IEnumerable list:
                    var arr = new JArray();
                    foreach (var item in list) arr.Add(Encode(item));
                    return arr;
                case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64:
                    return new JValue(Convert.ToInt64(c, CultureInfo.InvariantCulture));
                default: return JToken.FromObject(value);
            }
        }

        // ---- JSON -> C# value ----

        /// <summary>Decodes a JSON value: pointers and included objects become instances of the registered subclass,
        /// arrays List&lt;object&gt;, Dates DateTime (Utc), integers long, other numbers double.
        /// <paramref name="reuse"/> may supply an existing instance for a bare pointer (used when refreshing in place).</summary>
        internal static object Decode(JToken token, Func<string, string, ParseObject> reuse = null)
        {
            switch (token?.Type)
            {
                case null: case JTokenType.Null: case JTokenType.Undefined: return null;
                case JTokenType.String: return (string)token;
                case JTokenType.Integer: return ((JValue)token).Value is long l ? l : (object)(double)token; // beyond long: double
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token) list.Add(Decode(item, reuse));
                    return list;
                case JTokenType.Object:
                    var o = (JObject)token;
                    switch ((string)o["__type"])
                    {
                        case "Pointer":
                            var cls = (string)o["className"]; var id = (string)o["objectId"];
                            return reuse?.Invoke(cls, id) ?? ParseObject.CreateWithoutData(cls, id);
                        case "Object":
                            var po = ParseObject.CreateWithoutData((string)o["className"], (string)o["objectId"]);
                            po.MergeFromServer(o, false);
                            return po;
                        case "Date": return DecodeDateString(o);
                        case "File":
                            var url = (string)o["url"];
                            return new ParseFile((string)o["name"], url == null ? null : new Uri(url));
                        case "GeoPoint": return new ParseGeoPoint((double)o["latitude"], (double)o["longitude"]);
                        case "Bytes": return Convert.FromBase64String((string)o["base64"]);
                        // Other __type values, Relation among them, become plain dictionaries
                        // here, whereas the Parse SDK decodes a Relation into a ParseRelation.
                        default:
                            var dict = new Dictionary<string, object>();
                            foreach (var p in o.Properties()) dict[p.Name] = Decode(p.Value, reuse);
                            return dict;
                    }
                default: return token.ToString();
            }
        }
    }
}

// Stand-in replacement for the Parse .NET SDK 1.x: ParseQuery<T> (an immutable query builder sent as Parse REST
// POST /classes/X {"_method":"GET",...}) and ParseExtensions (Or, FetchAsync, FetchAllAsync).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>What one query contributes when nested in another ($or branch, $inQuery, $select).</summary>
    internal interface IParseQueryParts
    {
        string ClassName { get; }
        JObject WhereJson();
        bool HasConstraints { get; }
        bool MatchesNothing { get; }
    }

    public class ParseQuery<T> : IParseQueryParts where T : ParseObject
    {
        /// <summary>A constraint dictionary for one key ({"$gte":…,"$lte":…}); never changed after it is placed in a query.</summary>
        sealed class Constraint : Dictionary<string, object>
        {
            public Constraint() { }
            public Constraint(Constraint other) : base(other) { }
        }
        sealed class SelectSpec { public string Key; public IParseQueryParts Query; }
        sealed class OrBranches { public List<IParseQueryParts> Branches; }

        readonly string _className;
        Dictionary<string, object> _where = new Dictionary<string, object>();
        // keys whose constraint can match nothing (an empty $in / $all, or a sub-query that matches nothing):
        // the query returns no results without asking the server (PostgreSQL reads "$in":[] as "field missing")
        HashSet<string> _nothingKeys = new HashSet<string>();
        List<string> _includes = new List<string>();
        string _order;
        int? _limit;

        public ParseQuery()
        {
            ParseObject.Register(typeof(T));
            _className = ParseObject.ClassNameOf(typeof(T))
                ?? throw new InvalidOperationException(typeof(T).FullName + " has no [ParseClassName] attribute.");
        }

        ParseQuery(ParseQuery<T> source)
        {
            _className = source._className;
            _where = new Dictionary<string, object>(source._where);
            _nothingKeys = new HashSet<string>(source._nothingKeys);
            _includes = new List<string>(source._includes);
            _order = source._order;
            _limit = source._limit;
        }

        string IParseQueryParts.ClassName => _className;
        bool IParseQueryParts.HasConstraints => _where.Count > 0;
        bool IParseQueryParts.MatchesNothing => _nothingKeys.Count > 0;
        JObject IParseQueryParts.WhereJson() => WhereJson();

        // ---- constraints ----

        /// <summary>Equality; a ParseObject value is sent as a pointer (against an array field: "contains").
        /// It replaces any earlier constraint on the key (and vice versa: the last call on a key wins).</summary>
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var q = new ParseQuery<T>(this);
            q._where[key] = value;
            q._nothingKeys.Remove(key);
            return q;
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value) => With(key, "$ne", value);
        public ParseQuery<T> WhereGreaterThan(string key, object value) => With(key, "$gt", value);
        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) => With(key, "$gte", value);
        public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value) => With(key, "$lte", value);
        public ParseQuery<T> WhereExists(string key) => With(key, "$exists", true);

        /// <summary>$in; an empty (or null) list matches nothing.</summary>
        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values?.Cast<object>().ToList() ?? new List<object>();
            return list.Count == 0 ? Nothing(key) : With(key, "$in", list);
        }

        /// <summary>$nin; an empty list excludes nothing, so it adds no constraint.</summary>
        public ParseQuery<T> WhereNotContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values?.Cast<object>().ToList() ?? new List<object>();
            return list.Count == 0 ? new ParseQuery<T>(this) : With(key, "$nin", list);
        }

        /// <summary>$all; an empty list matches nothing (as "$all":[] did on the original Mongo-backed Parse).</summary>
        public ParseQuery<T> WhereContainsAll<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values?.Cast<object>().ToList() ?? new List<object>();
            return list.Count == 0 ? Nothing(key) : With(key, "$all", list);
        }

        /// <summary>$regex with $options (e.g. "i"); the pattern goes to the server as it is.</summary>
        public ParseQuery<T> WhereMatches(string key, string regex, string modifiers)
        {
            var q = With(key, "$regex", regex);
            return string.IsNullOrEmpty(modifiers) ? q : q.With(key, "$options", modifiers);
        }

        /// <summary>Substring match: $regex of the literal text quoted as \Q…\E.</summary>
        public ParseQuery<T> WhereContains(string key, string substring)
            => With(key, "$regex", "\\Q" + (substring ?? "").Replace("\\E", "\\E\\\\E\\Q") + "\\E");

        /// <summary>$inQuery: the pointer field <paramref name="key"/> points at an object the sub-query matches.</summary>
        public ParseQuery<T> WhereMatchesQuery<TOther>(string key, ParseQuery<TOther> query) where TOther : ParseObject
            => ((IParseQueryParts)query).MatchesNothing ? Nothing(key) : With(key, "$inQuery", query);

        /// <summary>$select: the value of <paramref name="key"/> is the <paramref name="keyInQuery"/> of some object the sub-query matches.</summary>
        public ParseQuery<T> WhereMatchesKeyInQuery<TOther>(string key, string keyInQuery, ParseQuery<TOther> query) where TOther : ParseObject
            => ((IParseQueryParts)query).MatchesNothing ? Nothing(key)
                : With(key, "$select", new SelectSpec { Key = keyInQuery, Query = query });

        ParseQuery<T> With(string key, string op, object value)
        {
            var q = new ParseQuery<T>(this);
            var c = q._where.TryGetValue(key, out var existing) && existing is Constraint old ? new Constraint(old) : new Constraint();
            c[op] = value;
            q._where[key] = c;
            return q;
        }

        ParseQuery<T> Nothing(string key)
        {
            var q = new ParseQuery<T>(this);
            q._nothingKeys.Add(key);
            return q;
        }

        // ---- include / order / limit ----

        public ParseQuery<T> Include(string key)
        {
            var q = new ParseQuery<T>(this);
            if (!string.IsNullOrEmpty(key) && !q._includes.Contains(key)) q._includes.Add(key);
            return q;
        }

        /// <summary>Ascending order by <paramref name="key"/>, replacing any earlier order; an empty key means no order.</summary>
        public ParseQuery<T> OrderBy(string key) => new ParseQuery<T>(this) { _order = string.IsNullOrEmpty(key) ? null : key };

        public ParseQuery<T> OrderByDescending(string key) => new ParseQuery<T>(this) { _order = string.IsNullOrEmpty(key) ? null : "-" + key };

        public ParseQuery<T> Limit(int count) => new ParseQuery<T>(this) { _limit = count };

        // ---- Or ----

        internal static ParseQuery<T> Or(ParseQuery<T> source, IEnumerable<ParseQuery<T>> others)
        {
            var all = new[] { source }.Concat(others ?? Enumerable.Empty<ParseQuery<T>>()).Where(x => x != null).ToList();
            var q = new ParseQuery<T>(source) { _where = new Dictionary<string, object>(), _nothingKeys = new HashSet<string>() };
            var branches = all.Cast<IParseQueryParts>().Where(b => !b.MatchesNothing).ToList();
            if (branches.Count == 0) q._nothingKeys.Add("$or");
            else if (branches.All(b => b.HasConstraints)) q._where["$or"] = new OrBranches { Branches = branches };
            // else: a branch without constraints matches everything, and so does the whole $or
            return q;
        }

        // ---- running ----

        public async Task<IEnumerable<T>> FindAsync()
        {
            if (_nothingKeys.Count > 0) return new List<T>();
            var json = await RunAsync(WhereJson(), _limit, false).ConfigureAwait(false);
            return Results(json);
        }

        public async Task<int> CountAsync()
        {
            if (_nothingKeys.Count > 0) return 0;
            var json = await RunAsync(WhereJson(), 0, true).ConfigureAwait(false);
            return (int?)json["count"] ?? 0;
        }

        /// <summary>The first match; throws ParseException (101) when nothing matches.</summary>
        public async Task<T> FirstAsync()
            => await FirstOrDefaultAsync().ConfigureAwait(false)
               ?? throw new ParseException(ParseException.ObjectNotFound, "No results matched the query.");

        public async Task<T> FirstOrDefaultAsync()
        {
            if (_nothingKeys.Count > 0) return null;
            var json = await RunAsync(WhereJson(), 1, false).ConfigureAwait(false);
            return Results(json).FirstOrDefault();
        }

        /// <summary>The object with this id; only the query's includes are kept (its constraints, order and limit are not).
        /// Throws ParseException (101) when there is none.</summary>
        public async Task<T> GetAsync(string objectId)
        {
            var json = await RunAsync(new JObject { ["objectId"] = objectId }, 1, false).ConfigureAwait(false);
            return Results(json).FirstOrDefault() ?? throw new ParseException(ParseException.ObjectNotFound, "Object not found.");
        }

        Task<JObject> RunAsync(JObject where, int? limit, bool count)
        {
            var body = new JObject { ["_method"] = "GET", ["where"] = where };
            if (_includes.Count > 0) body["include"] = string.Join(",", _includes);
            if (_order != null) body["order"] = _order;
            if (limit != null) body["limit"] = limit.Value;
            if (count) body["count"] = 1;
            return ParseClient.RequestAsync(HttpMethod.Post, "/classes/" + Uri.EscapeDataString(_className), body);
        }

        List<T> Results(JObject json)
        {
            var list = new List<T>();
            foreach (var r in (json["results"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var po = ParseObject.Create(_className) as T ?? (T)Activator.CreateInstance(typeof(T), true);
                po.MergeFromServer(r, true);
                list.Add(po);
            }
            return list;
        }

        JObject WhereJson()
        {
            var o = new JObject();
            foreach (var kv in _where) o[kv.Key] = EncodeWhereValue(kv.Value);
            return o;
        }

        static JToken EncodeWhereValue(object value)
        {
            switch (value)
            {
                case Constraint c:
                    var o = new JObject();
                    foreach (var kv in c) o[kv.Key] = EncodeWhereValue(kv.Value);
                    return o;
                case OrBranches ob: return new JArray(ob.Branches.Select(b => b.WhereJson()));
                case SelectSpec s:
                    return new JObject { ["key"] = s.Key, ["query"] = new JObject { ["className"] = s.Query.ClassName, ["where"] = s.Query.WhereJson() } };
                case IParseQueryParts sub:
                    return new JObject { ["className"] = sub.ClassName, ["where"] = sub.WhereJson() };
                default: return ParseClient.Encode(value);
            }
        }
    }

    public static class ParseExtensions
    {
        /// <summary>A query matching what <paramref name="source"/> or any of <paramref name="queries"/> matches ($or);
        /// the result keeps the source's include/order/limit.</summary>
        public static ParseQuery<T> Or<T>(this ParseQuery<T> source, params ParseQuery<T>[] queries) where T : ParseObject
            => ParseQuery<T>.Or(source, queries);

        public static ParseQuery<T> Or<T>(this ParseQuery<T> source, IEnumerable<ParseQuery<T>> queries) where T : ParseObject
            => ParseQuery<T>.Or(source, queries);

        /// <summary>Re-reads the object from the server into the same instance, and returns it.</summary>
        public static async Task<T> FetchAsync<T>(this T obj) where T : ParseObject
        {
            await obj.FetchSelfAsync();
            return obj;
        }

        /// <summary>Re-reads all the objects (one query per class) into the same instances, and returns them.</summary>
        public static async Task<IEnumerable<T>> FetchAllAsync<T>(this IEnumerable<T> objects) where T : ParseObject
        {
            var list = objects?.ToList() ?? new List<T>();
            // Objects with no id are skipped here, whereas the Parse SDK throws
            // InvalidOperationException when asked to fetch unsaved objects.
            foreach (var group in list.Where(o => o?.ObjectId != null).GroupBy(o => o.ClassName))
            {
                var ids = group.Select(o => o.ObjectId).Distinct().ToList();
                var body = new JObject
                {
                    ["_method"] = "GET",
                    ["where"] = new JObject { ["objectId"] = new JObject { ["$in"] = new JArray(ids) } },
                    ["limit"] = ids.Count,
                };
                var json = await ParseClient.RequestAsync(HttpMethod.Post, "/classes/" + Uri.EscapeDataString(group.Key), body);
                var byId = (json["results"] as JArray ?? new JArray()).OfType<JObject>().ToDictionary(r => (string)r["objectId"]);
                foreach (var o in group)
                    if (byId.TryGetValue(o.ObjectId, out var r)) { o.MergeFromServer(r, true); o.NotifyAllChanged(); }
            }
            return list;
        }
    }
}

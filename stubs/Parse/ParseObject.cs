// Stand-in replacement for the Parse .NET SDK 1.x: ParseObject — the base of the app's [ParseClassName] models
// (property storage mapped through [ParseFieldName], dirty tracking and revert, deep save of new children, in-place fetch)
// and the reflection-based lookup of subclasses by Parse class name (nothing registers them).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public class ParseObject : INotifyPropertyChanged
    {
        /// <summary>A dirty field: Adds == null means "send the whole current value", else an {"__op":"Add"} of these objects.
        /// Every change puts a new instance, so a save only clears the ops it actually sent.</summary>
        sealed class FieldOp { public List<object> Adds; }

        readonly object _sync = new object();
        Dictionary<string, object> _data = new Dictionary<string, object>();
        readonly Dictionary<string, FieldOp> _ops = new Dictionary<string, FieldOp>();
        readonly Dictionary<string, object> _saved = new Dictionary<string, object>(); // a dirty field's server value, for Revert
        static readonly object Unset = new object();

        protected ParseObject() { ClassName = ClassNameOf(GetType()) ?? GetType().Name; }
        /// <summary>
        /// Internal here, so code outside this assembly cannot build a plain object from a class
        /// name, unlike the Parse SDK, where new ParseObject(className) is public; outside code has
        /// to go through CreateWithoutData or a model subclass.
        /// </summary>
        internal ParseObject(string className) { ClassName = className; }

        internal string ClassName { get; }
        public string ObjectId { get; internal set; }
        public DateTime? CreatedAt { get; internal set; }
        public DateTime? UpdatedAt { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>An object of the registered subclass for <paramref name="className"/> that only carries its id (a pointer).</summary>
        public static ParseObject CreateWithoutData(string className, string objectId)
        {
            var po = Create(className);
            po.ObjectId = objectId;
            return po;
        }

        // ---- properties ----

        /// <summary>Reads the field behind the C# property <paramref name="propertyName"/>; missing or unconvertible gives default(T).</summary>
        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            var key = FieldNameFor(propertyName);
            lock (_sync)
            {
                if (!_data.TryGetValue(key, out var value) || value == null) return default(T);
                if (value is T typed) return typed;
                if (!TryConvert(value, typeof(T), out var converted)) return default(T);
                if (converted is IList || converted is ParseObject) _data[key] = converted; // keep list / instance identity on later reads
                return (T)converted;
            }
        }

        /// <summary>Writes the field behind the C# property <paramref name="propertyName"/> and marks it dirty.</summary>
        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            var key = FieldNameFor(propertyName);
            lock (_sync)
            {
                KeepSaved(key);
                _data[key] = value;
                _ops[key] = new FieldOp();
            }
            OnPropertyChanged(propertyName);
        }

        /// <summary>Appends to the array field <paramref name="key"/> (a Parse field name); saved as {"__op":"Add"}.</summary>
        public void AddToList(string key, object value)
        {
            lock (_sync)
            {
                KeepSaved(key);
                var list = _data.TryGetValue(key, out var cur) && cur is IEnumerable e && !(cur is string)
                    ? e.Cast<object>().ToList() : new List<object>();
                list.Add(value);
                _data[key] = list;
                _ops.TryGetValue(key, out var op);
                _ops[key] = op != null && op.Adds == null
                    ? new FieldOp()                                  // a pending whole-value set stays one, with the new element
                    : new FieldOp { Adds = new List<object>(op?.Adds ?? new List<object>()) { value } };
            }
        }

        void KeepSaved(string key)
        {
            if (!_ops.ContainsKey(key)) _saved[key] = _data.TryGetValue(key, out var old) ? old : Unset;
        }

        /// <summary>Drops the unsaved changes: each dirty field gets back its value from the server.</summary>
        public void Revert()
        {
            lock (_sync)
            {
                foreach (var key in _ops.Keys)
                    if (_saved.TryGetValue(key, out var old) && old != Unset) _data[key] = old; else _data.Remove(key);
                _ops.Clear();
                _saved.Clear();
            }
            NotifyAllChanged();
        }

        // ---- save ----

        /// <summary>Saves new ParseObjects reachable through the dirty fields first, then this object's dirty fields.</summary>
        public async Task SaveAsync()
        {
            var order = new List<ParseObject>();
            CollectNewChildren(this, order, new HashSet<ParseObject>());
            // New children are saved one request at a time, each awaited before the next, whereas
            // the Parse SDK groups such saves into batch requests.
            foreach (var child in order)
                await child.SaveSelfAsync().ConfigureAwait(false);
            await SaveSelfAsync().ConfigureAwait(false);
        }

        static void CollectNewChildren(ParseObject obj, List<ParseObject> order, HashSet<ParseObject> visited)
        {
            visited.Add(obj);
            List<object> values;
            lock (obj._sync)
                values = obj._ops.Select(kv => kv.Value.Adds ?? (obj._data.TryGetValue(kv.Key, out var v) ? v : null)).ToList();
            foreach (var v in values) Walk(v);

            void Walk(object v)
            {
                switch (v)
                {
                    case ParseObject po:
                        // Only children that have never been saved are collected; an existing
                        // child with unsaved changes is left unsaved here, whereas the Parse SDK's
                        // deep save also saves dirty existing children.
                        if (po.ObjectId == null && !visited.Contains(po))
                        {
                            CollectNewChildren(po, order, visited);
                            order.Add(po);
                        }
                        break;
                    case string _: break;
                    case IDictionary d: foreach (var x in d.Values) Walk(x); break;
                    case IEnumerable list: foreach (var x in list) Walk(x); break;
                }
            }
        }

        async Task SaveSelfAsync()
        {
            Dictionary<string, FieldOp> sent;
            var body = new JObject();
            bool isNew;
            lock (_sync)
            {
                isNew = ObjectId == null;
                sent = new Dictionary<string, FieldOp>(_ops);
                foreach (var kv in sent)
                    body[kv.Key] = kv.Value.Adds == null
                        ? ParseClient.Encode(_data.TryGetValue(kv.Key, out var v) ? v : null)
                        : new JObject { ["__op"] = "Add", ["objects"] = ParseClient.Encode(kv.Value.Adds) };
            }
            if (!isNew && sent.Count == 0) return;

            var json = isNew
                ? await ParseClient.RequestAsync(HttpMethod.Post, EndpointPath, body).ConfigureAwait(false)
                : await ParseClient.RequestAsync(HttpMethod.Put, EndpointPath + "/" + Uri.EscapeDataString(ObjectId), body).ConfigureAwait(false);

            lock (_sync)
            {
                if (isNew)
                {
                    ObjectId = (string)json["objectId"];
                    CreatedAt = ParseClient.DecodeDateString(json["createdAt"]);
                    UpdatedAt = ParseClient.DecodeDateString(json["updatedAt"]) ?? CreatedAt;
                }
                else UpdatedAt = ParseClient.DecodeDateString(json["updatedAt"]) ?? UpdatedAt;
                foreach (var kv in sent)
                    if (_ops.TryGetValue(kv.Key, out var cur) && cur == kv.Value) { _ops.Remove(kv.Key); _saved.Remove(kv.Key); }
            }
        }

        internal string EndpointPath => ClassName == "_User" ? "/users" : "/classes/" + Uri.EscapeDataString(ClassName);

        // ---- fetch / server data ----

        /// <summary>Re-reads this object from the server into this same instance (FetchAsync).</summary>
        internal async Task FetchSelfAsync()
        {
            if (ObjectId == null) throw new InvalidOperationException("Cannot fetch an object that has not been saved.");
            var json = await ParseClient.RequestAsync(HttpMethod.Get,
                "/classes/" + Uri.EscapeDataString(ClassName) + "/" + Uri.EscapeDataString(ObjectId), null);
            MergeFromServer(json, true);
            NotifyAllChanged();
        }

        internal void NotifyAllChanged() => OnPropertyChanged(string.Empty);

        /// <summary>Takes the server's fields into this instance. Dirty fields keep their local value.
        /// <paramref name="complete"/>: the JSON is the whole object, so fields it lacks (nulls are omitted) are removed.
        /// Bare pointers to objects this instance already holds keep those instances (a refresh does not lose included data).</summary>
        internal void MergeFromServer(JObject json, bool complete)
        {
            Dictionary<(string, string), ParseObject> known;
            lock (_sync) known = KnownObjects(_data.Values);
            Func<string, string, ParseObject> reuse = (c, id) => known.TryGetValue((c, id), out var po) ? po : null;

            var incoming = new Dictionary<string, object>();
            string objectId = null; DateTime? createdAt = null, updatedAt = null;
            foreach (var p in json.Properties())
            {
                switch (p.Name)
                {
                    case "objectId": objectId = (string)p.Value; break;
                    case "createdAt": createdAt = ParseClient.DecodeDateString(p.Value); break;
                    case "updatedAt": updatedAt = ParseClient.DecodeDateString(p.Value); break;
                    // An ACL sent by the server is skipped and never reaches the instance, whereas
                    // the Parse SDK reads it into the object's ACL.
                    case "ACL": case "__type": case "className": case "sessionToken": break;
                    default: incoming[p.Name] = ParseClient.Decode(p.Value, reuse); break;
                }
            }
            lock (_sync)
            {
                if (objectId != null) ObjectId = objectId;
                if (createdAt != null) CreatedAt = createdAt;
                if (updatedAt != null) UpdatedAt = updatedAt;
                if (complete)
                    foreach (var key in _data.Keys.Where(k => !incoming.ContainsKey(k) && !_ops.ContainsKey(k)).ToList())
                        _data.Remove(key);
                foreach (var kv in incoming)
                    if (!_ops.ContainsKey(kv.Key)) _data[kv.Key] = kv.Value; else _saved[kv.Key] = kv.Value;
            }
        }

        static Dictionary<(string, string), ParseObject> KnownObjects(IEnumerable<object> values)
        {
            var map = new Dictionary<(string, string), ParseObject>();
            foreach (var v in values)
            {
                if (v is ParseObject po) Add(po);
                else if (v is IEnumerable e && !(v is string))
                    foreach (var x in e) if (x is ParseObject p2) Add(p2);
            }
            return map;
            void Add(ParseObject p) { if (p.ObjectId != null) map[(p.ClassName, p.ObjectId)] = p; }
        }

        void CopyFrom(ParseObject src)
        {
            lock (src._sync)
            {
                ObjectId = src.ObjectId; CreatedAt = src.CreatedAt; UpdatedAt = src.UpdatedAt;
                _data = new Dictionary<string, object>(src._data);
                foreach (var kv in src._ops) _ops[kv.Key] = kv.Value;
                foreach (var kv in src._saved) _saved[kv.Key] = kv.Value;
            }
        }

        // ---- conversion of stored values to the property's type ----

        internal static bool TryConvert(object value, Type target, out object result)
        {
            result = null;
            if (value == null) return false;
            if (target.IsInstanceOfType(value)) { result = value; return true; }
            var underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null) return TryConvert(value, underlying, out result);
            try
            {
                if (typeof(ParseObject).IsAssignableFrom(target))
                {
                    if (!(value is ParseObject src) || target.IsAbstract) return false;
                    var po = (ParseObject)Activator.CreateInstance(target, true);
                    po.CopyFrom(src);
                    result = po;
                    return true;
                }
                if (target.IsGenericType && value is IEnumerable items && !(value is string))
                {
                    var def = target.GetGenericTypeDefinition();
                    if (def != typeof(IList<>) && def != typeof(List<>) && def != typeof(IEnumerable<>) && def != typeof(ICollection<>)
                        && def != typeof(IReadOnlyList<>) && def != typeof(IReadOnlyCollection<>)) return false;
                    var elementType = target.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    bool nullable = !elementType.IsValueType || Nullable.GetUnderlyingType(elementType) != null;
                    foreach (var item in items)
                    {
                        if (TryConvert(item, elementType, out var c)) list.Add(c);
                        else if (nullable) list.Add(null);
                        else return false;
                    }
                    result = list;
                    return true;
                }
                if (target.IsEnum) { result = Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture)); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        // ---- C# property name -> Parse field name ----

        static readonly ConcurrentDictionary<(Type, string), string> FieldNames = new ConcurrentDictionary<(Type, string), string>();

        string FieldNameFor(string propertyName)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            return FieldNames.GetOrAdd((GetType(), propertyName), k =>
            {
                for (var t = k.Item1; t != null; t = t.BaseType)
                {
                    try
                    {
                        var p = t.GetProperty(k.Item2, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (p != null) return p.GetCustomAttribute<ParseFieldNameAttribute>()?.FieldName ?? k.Item2;
                    }
                    catch (AmbiguousMatchException) { }
                }
                return k.Item2;
            });
        }

        // ---- subclass lookup by reflection ----

        static readonly object RegistryLock = new object();
        static readonly Dictionary<string, Type> Subclasses = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> ScannedAssemblies = new HashSet<Assembly>();

        internal static string ClassNameOf(Type type)
        {
            for (var t = type; t != null && t != typeof(ParseObject); t = t.BaseType)
            {
                var a = t.GetCustomAttribute<ParseClassNameAttribute>(false);
                if (a != null) return a.ClassName;
            }
            return null;
        }

        /// <summary>A new instance of the registered subclass for the class name (a plain ParseObject if none), not dirty.</summary>
        internal static ParseObject Create(string className)
        {
            var type = SubclassFor(className);
            var po = type == null ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type, true);
            lock (po._sync) { po._ops.Clear(); po._saved.Clear(); } // whatever a model's constructor set is not a change
            return po;
        }

        /// <summary>
        /// Subclasses are found on a miss by scanning the loaded assemblies that reference this one
        /// for [ParseClassName] types, while the Parse SDK knows only types passed to
        /// ParseObject.RegisterSubclass; because every miss scans again, an assembly loaded after a
        /// name's first failed lookup is still picked up by a later one.
        /// </summary>
        internal static Type SubclassFor(string className)
        {
            lock (RegistryLock)
            {
                if (!Subclasses.TryGetValue(className, out var type))
                {
                    ScanLoadedAssemblies();
                    Subclasses.TryGetValue(className, out type);
                }
                return type;
            }
        }

        internal static void Register(Type type)
        {
            var name = ClassNameOf(type);
            if (name == null || type.IsAbstract) return;
            lock (RegistryLock)
            {
                if (name == "_User" && !typeof(ParseUser).IsAssignableFrom(type)) return;
                // first one wins, except that a more derived type replaces its base (e.g. an app's subclass of ParseUser)
                if (!Subclasses.TryGetValue(name, out var existing) || type.IsSubclassOf(existing)) Subclasses[name] = type;
            }
        }

        static void ScanLoadedAssemblies()
        {
            var parseAssembly = typeof(ParseObject).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!ScannedAssemblies.Add(asm)) continue;
                if (asm != parseAssembly && !asm.GetReferencedAssemblies().Any(r => r.Name == parseAssembly.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                foreach (var t in types)
                    if (t.IsClass && typeof(ParseObject).IsAssignableFrom(t) && t.GetCustomAttribute<ParseClassNameAttribute>(false) != null)
                        Register(t);
            }
        }
    }
}

// Stand-in replacement for Xamarin.Forms.Xaml: the run-time XAML loader behind InitializeComponent (LoadFromXaml).
// Finds a class's XAML among its assembly's manifest resources by x:Class, then builds the object tree: elements by
// xmlns, attributes with conversion, events, x:Name/x:Key/x:Arguments/x:TypeArguments, property elements, content
// properties, attached properties, markup extensions, resources and deferred DataTemplates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }
    }

    public class XamlParseException : Exception
    {
        /// <summary>
        /// This stub carries the file and line only inside the message, unlike Xamarin.Forms, whose
        /// XamlParseException also exposes the position as an IXmlLineInfo through its XmlInfo
        /// property.
        /// </summary>
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    sealed class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string McNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        static readonly Dictionary<Assembly, Dictionary<string, (string Text, string Resource)>> xamlByClass = new Dictionary<Assembly, Dictionary<string, (string, string)>>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        readonly object root;
        readonly Type rootType;
        readonly string file;

        XamlLoader(object root, Type rootType, string file) { this.root = root; this.rootType = rootType; this.file = file; }

        sealed class Ctx
        {
            public List<object> Stack;                 // objects being built, innermost last
            public Dictionary<string, object> Names;    // current name scope
        }

        public static void Load(object view, Type callingType)
        {
            var (text, resource) = FindXaml(callingType);
            var file = callingType.GetCustomAttribute<XamlFilePathAttribute>()?.Path ?? resource;
            XDocument doc;
            try { doc = XDocument.Parse(text, LoadOptions.SetLineInfo); }
            catch (XmlException ex) { throw new XamlParseException($"XAML error in {file} line {ex.LineNumber}: {ex.Message}", ex); }
            var loader = new XamlLoader(view, callingType, file);
            var ctx = new Ctx { Stack = new List<object>(), Names = new Dictionary<string, object>() };
            if (view is Element el) el.NameScope = ctx.Names;
            loader.Apply(view, doc.Root, ctx);
        }

        static (string, string) FindXaml(Type type)
        {
            var asm = type.Assembly;
            Dictionary<string, (string, string)> map;
            lock (xamlByClass)
            {
                if (!xamlByClass.TryGetValue(asm, out map))
                {
                    map = new Dictionary<string, (string, string)>();
                    foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        string text;
                        using (var s = asm.GetManifestResourceStream(name))
                        using (var r = new StreamReader(s)) text = r.ReadToEnd();
                        var cls = ClassOf(text);
                        if (cls != null && !map.ContainsKey(cls)) map[cls] = (text, name);
                    }
                    xamlByClass[asm] = map;
                }
            }
            if (map.TryGetValue(type.FullName, out var found)) return found;
            throw new XamlParseException($"No XAML with x:Class=\"{type.FullName}\" among the embedded resources of {asm.GetName().Name}.");
        }

        static string ClassOf(string text)
        {
            try
            {
                using (var r = XmlReader.Create(new StringReader(text)))
                    while (r.Read())
                        if (r.NodeType == XmlNodeType.Element) return r.GetAttribute("Class", XNs);
            }
            catch (XmlException) { }
            return null;
        }

        Exception Error(XObject at, string message, Exception inner = null)
        {
            var line = at is IXmlLineInfo li && li.HasLineInfo() ? li.LineNumber : 0;
            return new XamlParseException($"XAML error in {file} line {line}: {message}", inner);
        }

        static string Describe(Exception ex) => ex is TargetInvocationException t && t.InnerException != null ? Describe(t.InnerException) : ex.Message;
        static Exception Unwrap(Exception ex) => ex is TargetInvocationException t && t.InnerException != null ? Unwrap(t.InnerException) : ex;

        // ---- objects -------------------------------------------------------------------------------------------

        object Create(XElement e, Ctx ctx)
        {
            try
            {
                if (e.Name == XName.Get("DataTemplate", FormsNs)) return Template(e, ctx);
                var type = ResolveType(e.Name, e);
                var targs = (string)e.Attribute(XName.Get("TypeArguments", XNs));
                if (targs != null)
                {
                    var args = targs.Split(',').Select(a => ResolveTypeName(a.Trim(), e)).ToArray();
                    if (!type.IsGenericTypeDefinition) throw Error(e, $"{type.Name} takes no x:TypeArguments.");
                    type = type.MakeGenericType(args);
                }
                object obj;
                var argsElement = e.Element(XName.Get("Arguments", XNs));
                if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && ContentPropertyOf(type) == null)
                    obj = Conv.FromString(e.Value, type);
                else if (argsElement != null)
                {
                    var args = argsElement.Elements().Select(a => Create(a, ctx)).ToArray();
                    var ctor = type.GetConstructors().FirstOrDefault(c =>
                    {
                        var ps = c.GetParameters();
                        return ps.Length == args.Length && ps.Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(x => x);
                    }) ?? throw Error(argsElement, $"{type.Name} has no constructor for these x:Arguments.");
                    obj = ctor.Invoke(args);
                }
                else
                {
                    if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                        throw Error(e, $"{type.FullName} cannot be created from XAML (no public parameterless constructor).");
                    obj = Activator.CreateInstance(type);
                }
                Apply(obj, e, ctx);
                return obj;
            }
            catch (XamlParseException) { throw; }
            catch (Exception ex) { throw Error(e, $"<{e.Name.LocalName}>: {Describe(ex)}", Unwrap(ex)); }
        }

        DataTemplate Template(XElement e, Ctx ctx)
        {
            var content = e.Elements().FirstOrDefault();
            var snapshot = ctx.Stack.ToList();
            var template = content == null ? new DataTemplate(() => null) : new DataTemplate(() =>
            {
                var inner = new Ctx { Stack = snapshot.ToList(), Names = new Dictionary<string, object>() };
                var o = Create(content, inner);
                if (o is Element el) el.NameScope = inner.Names;
                return o;
            });
            var name = (string)e.Attribute(XName.Get("Name", XNs));
            if (name != null) ctx.Names[name] = template;
            return template;
        }

        void Apply(object obj, XElement e, Ctx ctx)
        {
            ctx.Stack.Add(obj);
            try
            {
                var name = (string)e.Attribute(XName.Get("Name", XNs));
                if (name != null)
                {
                    if (ctx.Names.ContainsKey(name)) throw Error(e, $"x:Name '{name}' is used twice.");
                    ctx.Names[name] = obj;
                    if (obj is Element el) { el.XName = name; }
                }
                var ignorable = new HashSet<string>(((string)e.Attribute(XName.Get("Ignorable", McNs)) ?? "")
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => e.GetNamespaceOfPrefix(p)?.NamespaceName).Where(n => n != null));
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration) continue;
                    var ns = a.Name.NamespaceName;
                    // Every x: attribute is skipped here, so x:FactoryMethod has no effect in this
                    // stub, unlike Xamarin.Forms, which builds the object by calling that static
                    // method.
                    if (ns == XNs || ns == McNs || ignorable.Contains(ns) || IsIgnorableAncestorNs(e, ns)) continue;
                    try { SetAttribute(obj, e, a, ctx); }
                    catch (XamlParseException) { throw; }
                    catch (Exception ex) { throw Error(a, $"{a.Name.LocalName}=\"{a.Value}\": {Describe(ex)}", Unwrap(ex)); }
                }
                foreach (var c in e.Elements())
                {
                    if (c.Name.NamespaceName == XNs && c.Name.LocalName == "Arguments") continue;
                    if (c.Name.LocalName.Contains('.')) PropertyElement(obj, c, ctx);
                    else
                    {
                        var child = Create(c, ctx);
                        try { AddContent(obj, child, c); }
                        catch (XamlParseException) { throw; }
                        catch (Exception ex) { throw Error(c, $"<{c.Name.LocalName}> cannot go into {obj.GetType().Name}: {Describe(ex)}", Unwrap(ex)); }
                    }
                }
                if (obj is Setter setter && setter.Value is string sv && setter.Property != null)
                    setter.Value = Conv.FromString(sv, setter.Property.ReturnType);
            }
            finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
        }

        static bool IsIgnorableAncestorNs(XElement e, string ns)
        {
            if (ns.Length == 0) return false;
            for (var p = e; p != null; p = p.Parent)
            {
                var ign = (string)p.Attribute(XName.Get("Ignorable", McNs));
                if (ign != null && ign.Split(' ').Any(pre => p.GetNamespaceOfPrefix(pre)?.NamespaceName == ns)) return true;
            }
            return ns == "http://xamarin.com/schemas/2014/forms/design";
        }

        void PropertyElement(object obj, XElement c, Ctx ctx)
        {
            var local = c.Name.LocalName;
            int dot = local.LastIndexOf('.');
            var owner = ResolveType(XName.Get(local.Substring(0, dot), c.Name.NamespaceName), c);
            var prop = local.Substring(dot + 1);
            try
            {
                if (!c.HasElements)
                {
                    SetValue(obj, owner, prop, c.Value, c, ctx);
                    return;
                }
                var children = c.Elements().ToList();
                var objType = obj.GetType();
                if (!owner.IsAssignableFrom(objType))
                {   // attached property given as an element
                    var bp = Reflect.Bindable(owner, prop) ?? throw Error(c, $"No attached property {owner.Name}.{prop}.");
                    ((BindableObject)obj).SetValue(bp, Create(children[0], ctx));
                    return;
                }
                var clr = Reflect.Property(objType, prop) ?? throw Error(c, $"{objType.Name} has no property '{prop}'.");
                var values = children.Select(ch => (Element: ch, Value: Create(ch, ctx))).ToList();
                var current = clr.CanRead ? clr.GetValue(obj) : null;
                bool settable = clr.CanWrite && clr.GetSetMethod() != null;
                bool asCollection = current != null && IsCollection(current)
                    && (!settable || values.Count > 1 || !clr.PropertyType.IsInstanceOfType(values[0].Value));
                if (asCollection)
                {
                    foreach (var v in values) AddTo(current, v.Value, v.Element);
                    return;
                }
                if (values.Count != 1) throw Error(c, $"{prop} takes one value.");
                SetObject(obj, prop, values[0].Value);
            }
            catch (XamlParseException) { throw; }
            catch (Exception ex) { throw Error(c, $"<{local}>: {Describe(ex)}", Unwrap(ex)); }
        }

        static bool IsCollection(object o) => o is IList || o is IDictionary<string, object> || CollectionAdd(o.GetType()) != null;

        static MethodInfo CollectionAdd(Type t)
            => t.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))
                .Select(i => i.GetMethod("Add")).FirstOrDefault();

        void AddTo(object collection, object value, XElement at)
        {
            if (collection is IDictionary<string, object> dict)
            {
                var key = (string)at.Attribute(XName.Get("Key", XNs))
                          ?? (value is Style st && st.TargetType != null ? st.TargetType.FullName : null)
                          ?? throw Error(at, "A resource needs an x:Key.");
                dict[key] = value;
            }
            else if (collection is IList list) list.Add(value);
            else CollectionAdd(collection.GetType()).Invoke(collection, new[] { value });
        }

        static string ContentPropertyOf(Type t) => t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        void AddContent(object obj, object child, XElement at)
        {
            if (obj is IDictionary<string, object>) { AddTo(obj, child, at); return; }
            var cp = ContentPropertyOf(obj.GetType());
            if (cp != null)
            {
                var clr = Reflect.Property(obj.GetType(), cp);
                var current = clr?.CanRead == true ? clr.GetValue(obj) : null;
                if (current != null && IsCollection(current) && !clr.PropertyType.IsInstanceOfType(child)) AddTo(current, child, at);
                else SetObject(obj, cp, child);
                return;
            }
            if (IsCollection(obj)) { AddTo(obj, child, at); return; }
            throw Error(at, $"{obj.GetType().Name} takes no content.");
        }

        // ---- members -------------------------------------------------------------------------------------------

        void SetAttribute(object obj, XElement e, XAttribute a, Ctx ctx)
        {
            var local = a.Name.LocalName;
            if (local.Contains('.'))
            {
                int dot = local.LastIndexOf('.');
                var ns = a.Name.NamespaceName.Length == 0 ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName;
                var owner = ResolveType(XName.Get(local.Substring(0, dot), ns), e);
                SetValue(obj, owner, local.Substring(dot + 1), a.Value, a, ctx);
                return;
            }
            var ev = obj.GetType().GetEvent(local);
            if (ev != null)
            {
                var method = FindMethod(rootType, a.Value) ?? throw Error(a, $"No method '{a.Value}' on {rootType.Name} for event {local}.");
                Delegate d;
                try { d = Delegate.CreateDelegate(ev.EventHandlerType, root, method); }
                catch (ArgumentException) { throw Error(a, $"'{a.Value}' does not match the signature of event {local}."); }
                ev.AddEventHandler(obj, d);
                return;
            }
            SetValue(obj, obj.GetType(), local, a.Value, a, ctx);
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (var cur = t; cur != null; cur = cur.BaseType)
            {
                var m = cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                if (m != null) return m;
            }
            return null;
        }

        // Sets property `name` (declared on `owner`, or attached from it) from a XAML string: literal or markup.
        void SetValue(object obj, Type owner, string name, string raw, XObject at, Ctx ctx)
        {
            var bp = Reflect.Bindable(owner, name);
            var attached = !owner.IsInstanceOfType(obj);
            var clr = attached ? null : Reflect.Property(obj.GetType(), name);
            if (bp == null && clr == null)
                throw Error(at, $"No property, bindable property, or event named '{name}' on {owner.Name}.");
            var type = clr?.PropertyType ?? bp.ReturnType;
            var value = Provide(raw, type, at, ctx);
            if (value is Binding binding && !typeof(BindingBase).IsAssignableFrom(type))
            {
                if (bp == null || !(obj is BindableObject bo)) throw Error(at, $"{name} is not a bindable property.");
                bo.SetBinding(bp, binding);
                return;
            }
            if (bp != null && obj is BindableObject target) target.SetValue(bp, Conv.To(value, bp.ReturnType));
            else SetClr(obj, clr, value, at);
        }

        void SetObject(object obj, string name, object value)
        {
            var bp = Reflect.Bindable(obj.GetType(), name);
            if (bp != null && obj is BindableObject target) { target.SetValue(bp, Conv.To(value, bp.ReturnType)); return; }
            var clr = Reflect.Property(obj.GetType(), name) ?? throw new InvalidOperationException($"{obj.GetType().Name} has no property '{name}'.");
            SetClr(obj, clr, value, null);
        }

        void SetClr(object obj, PropertyInfo clr, object value, XObject at)
        {
            if (!clr.CanWrite || clr.GetSetMethod() == null) throw new InvalidOperationException($"{clr.Name} cannot be set.");
            clr.SetValue(obj, Conv.To(value, clr.PropertyType));
        }

        object Provide(string raw, Type type, XObject at, Ctx ctx)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            if (raw.TrimStart().StartsWith("{"))
            {
                int i = 0;
                var m = Markup.Parse(raw.Trim(), ref i);
                return Evaluate(m, type, at, ctx);
            }
            var e = at as XElement ?? at.Parent;
            if (type == typeof(Type)) return ResolveTypeName(raw.Trim(), e);
            if (type == typeof(BindableProperty)) return PropertyByName(raw.Trim(), ctx, at);
            return Conv.FromString(raw, type);
        }

        /// <summary>
        /// This stub resolves only a bare property name, against the nearest Style or trigger
        /// TargetType, unlike Xamarin.Forms, whose converter also accepts a Type.Property name.
        /// </summary>
        BindableProperty PropertyByName(string name, Ctx ctx, XObject at)
        {
            for (int i = ctx.Stack.Count - 1; i >= 0; i--)
            {
                var t = (ctx.Stack[i] as Style)?.TargetType ?? (ctx.Stack[i] as TriggerBase)?.TargetType;
                if (t != null) return Reflect.Bindable(t, name) ?? throw Error(at, $"{t.Name} has no bindable property '{name}'.");
            }
            throw Error(at, $"Property '{name}' needs a TargetType.");
        }

        object Evaluate(Markup m, Type type, XObject at, Ctx ctx)
        {
            var e = at as XElement ?? at.Parent;
            string Str(object v) => v is Markup mm ? throw Error(at, $"Unexpected {{{mm.Name}}}.") : (string)v;
            object Arg(object v, Type t) => v is Markup mm ? Evaluate(mm, t, at, ctx) : Conv.FromString((string)v, t);
            var name = m.Name.Contains(':') ? m.Name.Substring(m.Name.IndexOf(':') + 1) : m.Name;
            // Only these markup extensions are known in this stub, unlike Xamarin.Forms, which
            // also has DynamicResource, x:Reference, TemplateBinding, OnIdiom, x:Array and custom
            // IMarkupExtension types.
            switch (name)
            {
                case "Binding":
                    var b = new Binding();
                    if (m.Positional.Count > 0) b.Path = Str(m.Positional[0]);
                    foreach (var kv in m.Named)
                        switch (kv.Key)
                        {
                            case "Path": b.Path = Str(kv.Value); break;
                            case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), Str(kv.Value), true); break;
                            case "Converter": b.Converter = (IValueConverter)Arg(kv.Value, typeof(IValueConverter)); break;
                            case "Source": b.Source = Arg(kv.Value, typeof(object)); break;
                            // This stub's Binding accepts only Path, Mode, Converter and Source,
                            // unlike Xamarin.Forms, where ConverterParameter, StringFormat,
                            // FallbackValue and TargetNullValue are also valid.
                            default: throw Error(at, $"Binding has no '{kv.Key}'.");
                        }
                    return b;
                case "StaticResource":
                    var key = Str(m.Positional.FirstOrDefault() ?? (m.Named.TryGetValue("Key", out var k) ? k : null));
                    return Resource(key, ctx) ?? throw Error(at, $"StaticResource not found for key '{key}'.");
                case "Static":
                    var member = Str(m.Positional.FirstOrDefault() ?? m.Named["Member"]);
                    int dot = member.LastIndexOf('.');
                    var owner = ResolveTypeName(member.Substring(0, dot), e);
                    var mname = member.Substring(dot + 1);
                    var f = owner.GetField(mname, BindingFlags.Public | BindingFlags.Static);
                    if (f != null) return f.GetValue(null);
                    var p = owner.GetProperty(mname, BindingFlags.Public | BindingFlags.Static);
                    if (p != null) return p.GetValue(null);
                    throw Error(at, $"{owner.Name} has no static member '{mname}'.");
                case "Type":
                    return ResolveTypeName(Str(m.Positional.FirstOrDefault() ?? m.Named["TypeName"]), e);
                case "Null":
                    return null;
                case "OnPlatform":
                    object v = m.Named.TryGetValue(Device.RuntimePlatform, out var pv) ? pv : m.Named.TryGetValue("Default", out var dv) ? dv : null;
                    return v == null ? null : Arg(v, type);
                default:
                    throw Error(at, $"Unknown markup extension {{{m.Name}}}.");
            }
        }

        static object Resource(string key, Ctx ctx)
        {
            for (int i = ctx.Stack.Count - 1; i >= 0; i--)
            {
                var dict = ctx.Stack[i] as ResourceDictionary ?? (ctx.Stack[i] as VisualElement)?.ResourcesIfAny ?? (ctx.Stack[i] as Application)?.ResourcesIfAny;
                if (dict != null && dict.TryGetValue(key, out var v)) return v;
            }
            var app = Application.Current?.ResourcesIfAny;
            return app != null && app.TryGetValue(key, out var av) ? av : null;
        }

        // ---- types ---------------------------------------------------------------------------------------------

        Type ResolveTypeName(string qualified, XElement context)
        {
            int colon = qualified.IndexOf(':');
            var prefix = colon > 0 ? qualified.Substring(0, colon) : null;
            var local = qualified.Substring(colon + 1);
            var ns = prefix == null ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw Error(context, $"Unknown xmlns prefix '{prefix}'.");
            return ResolveType(XName.Get(local, ns.NamespaceName), context);
        }

        Type ResolveType(XName name, XObject at)
        {
            var ns = name.NamespaceName;
            var local = name.LocalName;
            // Only these five x: types exist in this stub, unlike Xamarin.Forms, which also knows
            // x:Int64, x:Single, x:Char, x:TimeSpan, x:Array and others.
            if (ns == XNs)
            {
                switch (local)
                {
                    case "String": return typeof(string);
                    case "Double": return typeof(double);
                    case "Int32": return typeof(int);
                    case "Boolean": return typeof(bool);
                    case "Object": return typeof(object);
                    default: throw Error(at, $"Unknown XAML type x:{local}.");
                }
            }
            string clrNs, asmName = null;
            // This stub maps the Forms xmlns only to the Xamarin.Forms CLR namespace and rejects
            // any other xmlns that is not clr-namespace, unlike Xamarin.Forms, which also resolves
            // xmlns URIs declared through XmlnsDefinitionAttribute.
            if (ns == FormsNs) clrNs = "Xamarin.Forms";
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                clrNs = parts[0].Trim();
                foreach (var p in parts.Skip(1))
                    if (p.Trim().StartsWith("assembly=")) asmName = p.Trim().Substring("assembly=".Length);
            }
            else throw Error(at, $"Unknown XML namespace '{ns}'.");
            var full = clrNs + "." + local;
            return FindType(full, asmName, ns == FormsNs)
                   ?? throw Error(at, $"Type {local} not found in {(ns == FormsNs ? "the Forms namespace" : ns)}.");
        }

        // NS.Name or the generic NS.Name`1, looked up once (misses are remembered too).
        Type FindType(string fullName, string asmName, bool formsOnly)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out var cached)) return cached;
                Type Look(Assembly a) => SafeGetType(a, fullName) ?? SafeGetType(a, fullName + "`1");
                var t = Look(typeof(Element).Assembly) ?? (formsOnly ? null : Look(rootType.Assembly));
                if (t == null && !formsOnly)
                    foreach (var asm in Candidates(asmName))
                        if ((t = Look(asm)) != null) break;
                return typeCache[fullName] = t;
            }
        }

        static Type SafeGetType(Assembly a, string name) { try { return a.GetType(name); } catch { return null; } }

        // Loaded assemblies, then the app's references, then the named assembly, then every DLL beside the app.
        IEnumerable<Assembly> Candidates(string asmName)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) yield return a;
            foreach (var r in rootType.Assembly.GetReferencedAssemblies())
            {
                var a = TryLoad(() => Assembly.Load(r));
                if (a != null) yield return a;
            }
            if (asmName != null)
            {
                var a = TryLoad(() => Assembly.Load(new AssemblyName(asmName)));
                if (a != null) yield return a;
            }
            var dir = AppContext.BaseDirectory;
            if (Directory.Exists(dir))
                foreach (var dll in Directory.GetFiles(dir, "*.dll"))
                {
                    var a = TryLoad(() => Assembly.LoadFrom(dll));
                    if (a != null) yield return a;
                }
        }

        static Assembly TryLoad(Func<Assembly> load) { try { return load(); } catch { return null; } }
    }

    // A parsed markup extension: {Name positional, Key=Value, ...}; values are strings or nested Markup.
    sealed class Markup
    {
        public string Name;
        public readonly List<object> Positional = new List<object>();
        public readonly Dictionary<string, object> Named = new Dictionary<string, object>();

        public static Markup Parse(string s, ref int i)
        {
            if (s[i] != '{') throw new FormatException("Markup extension must start with '{'.");
            i++;
            var m = new Markup();
            SkipWs(s, ref i);
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            m.Name = s.Substring(start, i - start);
            SkipWs(s, ref i);
            while (i < s.Length && s[i] != '}')
            {
                object value = ReadValue(s, ref i, out bool wasMarkup);
                SkipWs(s, ref i);
                if (!wasMarkup && i < s.Length && s[i] == '=')
                {
                    i++;
                    SkipWs(s, ref i);
                    var key = ((string)value).Trim();
                    m.Named[key] = ReadValue(s, ref i, out _);
                    SkipWs(s, ref i);
                }
                else m.Positional.Add(value);
                if (i < s.Length && s[i] == ',') { i++; SkipWs(s, ref i); }
            }
            if (i >= s.Length) throw new FormatException("Markup extension is missing '}'.");
            i++;
            return m;
        }

        static object ReadValue(string s, ref int i, out bool wasMarkup)
        {
            wasMarkup = false;
            if (i < s.Length && s[i] == '{') { wasMarkup = true; return Parse(s, ref i); }
            if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
            {
                char q = s[i++];
                var sb = new System.Text.StringBuilder();
                while (i < s.Length && s[i] != q) { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                i++;
                return sb.ToString();
            }
            var raw = new System.Text.StringBuilder();
            int depth = 0;
            while (i < s.Length && (depth > 0 || (s[i] != ',' && s[i] != '}' && s[i] != '=')))
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; raw.Append(s[i++]); continue; }
                if (s[i] == '{') depth++;
                if (s[i] == '}') depth--;
                raw.Append(s[i++]);
            }
            return raw.ToString().Trim();
        }

        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
    }
}

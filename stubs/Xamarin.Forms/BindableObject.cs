// Stand-in replacement for Xamarin.Forms: BindableProperty, BindableObject (property bag, PropertyChanged, SetBinding,
// inherited BindingContext) and the binding engine (Binding, BindingMode, IValueConverter).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public sealed class BindableProperty
    {
        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate Changed { get; }

        BindableProperty(string name, Type type, Type declaring, object def, BindingMode mode, BindingPropertyChangedDelegate changed)
        {
            PropertyName = name; ReturnType = type; DeclaringType = declaring;
            DefaultValue = def ?? (type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode; Changed = changed;
        }

        /// <summary>
        /// Here the sixth parameter is the changed callback, but Xamarin.Forms puts a validateValue
        /// delegate in that place and takes propertyChanged later, so positional calls bind
        /// differently there. This stub also has no validate, coerce, changing or default-creator
        /// hooks.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null, BindingMode.OneWay,
                (b, o, n) => b.OnBindingContextChangedCore());

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool contextSetExplicitly;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
            => values.TryGetValue(property, out var v) ? v : property.DefaultValue;

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false);

        internal bool IsSet(BindableProperty property) => values.ContainsKey(property);
        internal IEnumerable<KeyValuePair<BindableProperty, object>> SetValues => values;

        /// <summary>
        /// This is internal here, whereas Xamarin.Forms exposes ClearValue publicly. Removing the
        /// entry makes GetValue fall back to the property's default, and change handling runs only
        /// if that default differs from the old value.
        /// </summary>
        internal void ClearValue(BindableProperty property)
        {
            var old = GetValue(property);
            values.Remove(property);
            Changed(property, old, property.DefaultValue, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property == BindingContextProperty && !fromBinding) contextSetExplicitly = true;
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
                value = Conv.To(value, property.ReturnType);
            if (value == null && property.ReturnType.IsValueType && Nullable.GetUnderlyingType(property.ReturnType) == null)
                value = property.DefaultValue;
            var old = GetValue(property);
            values[property] = value;
            Changed(property, old, value, fromBinding);
        }

        void Changed(BindableProperty property, object old, object value, bool fromBinding)
        {
            if (Equals(old, value)) return;
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (!fromBinding && bindings.TryGetValue(property, out var expr)) expr.TargetChanged();
        }

        protected virtual void OnPropertyChanged(string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (bindings.TryGetValue(targetProperty, out var old)) old.Detach();
            // Any BindingBase that is not a Binding fails this cast with an InvalidCastException,
            // while Xamarin.Forms accepts other binding kinds as well.
            var expr = new BindingExpression(this, targetProperty, (Binding)binding);
            bindings[targetProperty] = expr;
            expr.Apply(targetProperty == BindingContextProperty ? inheritedContext : BindingContext);
        }

        object inheritedContext;

        internal static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.inheritedContext = value;
            if (bindable.contextSetExplicitly || bindable.bindings.ContainsKey(BindingContextProperty))
            {
                if (bindable.bindings.TryGetValue(BindingContextProperty, out var e)) e.Apply(value);
                return;
            }
            bindable.SetValueCore(BindingContextProperty, value, true);
        }

        void OnBindingContextChangedCore()
        {
            var ctx = BindingContext;
            foreach (var kv in bindings.ToList())
                if (kv.Key != BindingContextProperty) kv.Value.Apply(ctx);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        /// <summary>
        /// The fourth parameter is the source here, but in Xamarin.Forms it is converterParameter,
        /// with stringFormat and source after it. This Binding has no ConverterParameter,
        /// StringFormat, FallbackValue or TargetNullValue, and its converters always receive a null
        /// parameter.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object source = null)
        { Path = path; Mode = mode; Converter = converter; Source = source; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }

        // Evaluates the path once against an object (used for ItemDisplayBinding, DataTrigger probes, tests).
        internal object Evaluate(object context)
        {
            var v = Binder.Walk(Source ?? context, Path, null);
            if (Converter != null) v = Converter.Convert(v, typeof(object), null, CultureInfo.CurrentCulture);
            return v;
        }
    }

    static class Binder
    {
        public static readonly object Fail = new object();

        static string[] Parts(string path)
            => string.IsNullOrWhiteSpace(path) || path.Trim() == "." ? new string[0] : path.Trim().Split('.').Select(p => p.Trim()).ToArray();

        // Walks a dotted path; onEach(obj, name) is told about every object read from (for change subscriptions).
        public static object Walk(object root, string path, Action<object, string> onEach)
        {
            object o = root;
            foreach (var part in Parts(path))
            {
                if (o == null) return Fail;
                onEach?.Invoke(o, part);
                var p = Reflect.Property(o.GetType(), part);
                // Indexer steps such as Items[0] are not parsed, and an indexed property ends the
                // walk with Fail. Xamarin.Forms binding paths support indexers.
                if (p == null || p.GetIndexParameters().Length > 0 || !p.CanRead) return Fail;
                o = p.GetValue(o);
            }
            return o;
        }

        public static (object Owner, System.Reflection.PropertyInfo Prop) Last(object root, string path)
        {
            var parts = Parts(path);
            if (parts.Length == 0) return (null, null);
            var owner = Walk(root, string.Join(".", parts.Take(parts.Length - 1)), null);
            if (owner == null || owner == Fail) return (null, null);
            return (owner, Reflect.Property(owner.GetType(), parts[parts.Length - 1]));
        }
    }

    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<(INotifyPropertyChanged Obj, PropertyChangedEventHandler Handler)> subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object context;
        bool applying, attached = true;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        { this.target = target; this.property = property; this.binding = binding; }

        BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        public void Detach() { attached = false; Unsubscribe(); }

        void Unsubscribe()
        {
            foreach (var s in subs) s.Obj.PropertyChanged -= s.Handler;
            subs.Clear();
        }

        public void Apply(object ctx)
        {
            if (!attached) return;
            context = ctx;
            Unsubscribe();
            var root = binding.Source ?? ctx;
            if (root == null) return;
            var mode = Mode;
            if (mode == BindingMode.OneWayToSource) { WriteToSource(); return; }
            var value = Binder.Walk(root, binding.Path, mode == BindingMode.OneTime ? null : (Action<object, string>)Subscribe);
            if (value == Binder.Fail) return;
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.ReturnType, null, CultureInfo.CurrentCulture);
            if (!Conv.TryTo(value, property.ReturnType, out value)) return;
            applying = true;
            try { target.SetValueCore(property, value, true); }
            finally { applying = false; }
        }

        void Subscribe(object o, string name)
        {
            if (!(o is INotifyPropertyChanged npc)) return;
            PropertyChangedEventHandler h = (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name) return;
                if (MainThread.IsInvokeRequired) MainThread.Post(() => Apply(context));
                else Apply(context);
            };
            // Handlers are attached with strong references and stay until the next Apply or
            // Detach, whereas Xamarin.Forms holds source subscriptions through weak proxies.
            npc.PropertyChanged += h;
            subs.Add((npc, h));
        }

        public void TargetChanged()
        {
            if (applying || !attached) return;
            var mode = Mode;
            if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource) WriteToSource();
        }

        void WriteToSource()
        {
            var root = binding.Source ?? context;
            if (root == null) return;
            var (owner, prop) = Binder.Last(root, binding.Path);
            if (owner == null || prop == null || !prop.CanWrite || prop.GetSetMethod() == null) return;
            var value = target.GetValue(property);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, prop.PropertyType, null, CultureInfo.CurrentCulture);
            if (!Conv.TryTo(value, prop.PropertyType, out value)) return;
            if (Equals(prop.GetValue(owner), value)) return;
            prop.SetValue(owner, value);
        }
    }

    static class Reflect
    {
        static readonly Dictionary<(Type, string), System.Reflection.PropertyInfo> cache = new Dictionary<(Type, string), System.Reflection.PropertyInfo>();

        public static System.Reflection.PropertyInfo Property(Type t, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((t, name), out var p)) return p;
                for (var cur = t; cur != null && p == null; cur = cur.BaseType)
                    p = cur.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                           .FirstOrDefault(x => x.Name == name);
                if (p == null && t.IsInterface)
                    p = t.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(x => x != null);
                return cache[(t, name)] = p;
            }
        }

        public static BindableProperty Bindable(Type t, string name)
        {
            for (var cur = t; cur != null; cur = cur.BaseType)
            {
                var f = cur.GetField(name + "Property", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(BindableProperty)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }
    }
}

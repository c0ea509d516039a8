// Stand-in replacement for Xamarin.Forms: resources and styling objects (ResourceDictionary, Style, Setter, Trigger,
// DataTrigger, OnPlatform/On) and DataTemplate, kept as a factory of its content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// This is a plain string-keyed dictionary, so a lookup sees only its own entries. A
    /// Xamarin.Forms ResourceDictionary also searches its MergedDictionaries and can load from a
    /// Source.
    /// </summary>
    public class ResourceDictionary : Dictionary<string, object> { }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal object Apply(BindableObject target)
        {
            var old = target.IsSet(Property) ? target.GetValue(Property) : Unset;
            target.SetValue(Property, Xaml.Conv.To(Value, Property.ReturnType));
            return old;
        }

        internal static readonly object Unset = new object();
    }

    [ContentProperty(nameof(Setters))]
    public abstract class TriggerBase
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal abstract void Attach(VisualElement element);

        readonly Dictionary<VisualElement, object[]> active = new Dictionary<VisualElement, object[]>();

        protected void Evaluate(VisualElement element, object current, object wanted)
        {
            bool match = current != null && Xaml.Conv.TryTo(wanted, current.GetType(), out var w) ? Equals(current, w) : Equals(current, wanted);
            if (match && !active.ContainsKey(element))
                active[element] = Setters.Select(s => s.Apply(element)).ToArray();
            else if (!match && active.TryGetValue(element, out var olds))
            {
                active.Remove(element);
                for (int i = 0; i < Setters.Count; i++)
                    if (olds[i] == Setter.Unset) element.ClearValue(Setters[i].Property);
                    else element.SetValue(Setters[i].Property, olds[i]);
            }
        }
    }

    public sealed class Trigger : TriggerBase
    {
        public Trigger() { }
        public Trigger(Type targetType) { TargetType = targetType; }
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal override void Attach(VisualElement element)
        {
            element.PropertyChanged += (s, e) => { if (e.PropertyName == Property.PropertyName) Evaluate(element, element.GetValue(Property), Value); };
            Evaluate(element, element.GetValue(Property), Value);
        }
    }

    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger() { }
        public DataTrigger(Type targetType) { TargetType = targetType; }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void Attach(VisualElement element)
        {
            // A private property on the element carries the binding, so the element's own context drives it.
            var probe = BindableProperty.Create("DataTrigger" + GetHashCode(), typeof(object), typeof(DataTrigger), null, BindingMode.OneWay,
                (b, o, n) => Evaluate((VisualElement)b, n, Value));
            element.SetBinding(probe, Binding);
        }
    }

    public sealed class On
    {
        public string Platform { get; set; }
        public object Value { get; set; }
    }

    internal interface IOnPlatform { object ValueFor(Type type); }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T> : IOnPlatform
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }

        object IOnPlatform.ValueFor(Type type) => Xaml.Conv.To(Value, type);

        T Value
        {
            get
            {
                var on = Platforms.FirstOrDefault(p => (p.Platform ?? "").Split(',').Any(x => x.Trim() == Device.RuntimePlatform));
                return on == null ? Default : (T)Xaml.Conv.To(on.Value, typeof(T));
            }
        }

        public static implicit operator T(OnPlatform<T> onPlatform) => onPlatform.Value;
    }

    public class DataTemplate
    {
        readonly Func<object> load;
        public DataTemplate(Func<object> loadTemplate) { load = loadTemplate; }
        public DataTemplate(Type type) { load = () => Activator.CreateInstance(type); }
        public object CreateContent() => load();
    }
}

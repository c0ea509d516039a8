// Stand-in replacement for Xamarin.Forms: the element tree (Element, VisualElement, View, layouts), name scopes and
// FindByName. Looks (colours, sizes, options) are kept as values; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element parent;
        internal readonly List<Element> LogicalChildren = new List<Element>();
        internal string XName;                       // x:Name given in XAML (the text screen can address it)
        internal Dictionary<string, object> NameScope; // set on XAML roots and template roots

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent?.LogicalChildren.Remove(this);
                parent = value;
                parent?.LogicalChildren.Add(this);
                SetInheritedBindingContext(this, parent?.BindingContext);
                OnParentSet();
            }
        }

        protected virtual void OnParentSet() { }

        protected override void OnBindingContextChanged()
        {
            foreach (var c in LogicalChildren.ToArray()) SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }

        // propertyChanged callback for single-child properties (Content, View, Root): keeps Parent in step.
        internal static void Adopt(BindableObject owner, object oldValue, object newValue)
        {
            if (oldValue is Element o && o.Parent == owner) o.Parent = null;
            if (newValue is Element n) n.Parent = (Element)owner;
        }
    }

    public static class NameScopeExtensions
    {
        /// <summary>
        /// This stub returns default both when no ancestor carries a name scope and when the name
        /// is missing or holds a value of another type. Xamarin.Forms instead throws
        /// InvalidOperationException when the element is in no name scope, and casts the found
        /// object to T, so a type mismatch throws InvalidCastException.
        /// </summary>
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var o) && o is T t ? t : default;
            return default;
        }
    }

    // Children collection that keeps Parent set on its items.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); if (item != null) item.Parent = owner; }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); if (old != null) old.Parent = null; if (item != null) item.Parent = owner; }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); if (old != null) old.Parent = null; }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) if (o != null) o.Parent = null; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }

        ResourceDictionary resources;
        public ResourceDictionary Resources { get => resources ?? (resources = new ResourceDictionary()); set => resources = value; }
        internal ResourceDictionary ResourcesIfAny => resources;

        IList<TriggerBase> triggers;
        public IList<TriggerBase> Triggers => triggers ?? (triggers = new TriggerCollection(this));

        sealed class TriggerCollection : Collection<TriggerBase>
        {
            readonly VisualElement owner;
            public TriggerCollection(VisualElement owner) { this.owner = owner; }
            protected override void InsertItem(int index, TriggerBase item) { base.InsertItem(index, item); item.Attach(owner); }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        IList<GestureRecognizer> gestures;
        public IList<GestureRecognizer> GestureRecognizers => gestures ?? (gestures = new ElementCollection<GestureRecognizer>(this));
        internal IList<GestureRecognizer> GesturesIfAny => gestures;
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        internal abstract IEnumerable<View> ContentChildren { get; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> children;
        protected Layout() { children = new ElementCollection<T>(this); }
        public IList<T> Children => children;
        internal override IEnumerable<View> ContentChildren => children;
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
    public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }
    public sealed class RowDefinitionCollection : List<RowDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
    }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(FlexDirection), typeof(FlexLayout), FlexDirection.Row);
        public static readonly BindableProperty GrowProperty = BindableProperty.CreateAttached("Grow", typeof(float), typeof(FlexLayout), 0f);
        public FlexDirection Direction { get => (FlexDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public static float GetGrow(BindableObject b) => (float)b.GetValue(GrowProperty);
        public static void SetGrow(BindableObject b, float value) => b.SetValue(GrowProperty, value);
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null, BindingMode.OneWay, Adopt);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<View> ContentChildren { get { if (Content != null) yield return Content; } }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null, BindingMode.OneWay, Adopt);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<View> ContentChildren { get { if (Content != null) yield return Content; } }
    }
}

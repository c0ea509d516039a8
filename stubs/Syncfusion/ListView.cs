// Stand-in replacement for Syncfusion.ListView.XForms (Syncfusion.SfListView.XForms): SfListView on the Xamarin.Forms
// stand-in. Rows come from ItemTemplate (SelectedItemTemplate for selected rows) through its DataSource, grouped under
// GroupHeaderTemplate; a tap selects per SelectionMode (None never, Single sets SelectedItem, Multiple toggles the
// item in SelectedItems).
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum TouchGesture { Tap, DoubleTap, Hold }
    public enum AutoFitMode { None, Height, DynamicHeight }

    public class SfListView : View, IScreenView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, BindingMode.OneWay,
            (b, o, n) => ((SfListView)b).SourceChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfListView), null, BindingMode.TwoWay);

        global::Syncfusion.DataSource.DataSource dataSource = new global::Syncfusion.DataSource.DataSource();
        readonly RowCache rows, headers;
        readonly System.Collections.Generic.HashSet<object> collapsed = new System.Collections.Generic.HashSet<object>();

        public SfListView()
        {
            rows = new RowCache(this);
            headers = new RowCache(this);
            SelectedItems = new ObservableCollection<object>();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get => (ObservableCollection<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        /// <summary>
        /// SelectionGesture is only stored, so a tap selects a row here, where SfListView selects
        /// only on the chosen gesture. AutoFitMode and ItemSpacing are likewise never read.
        /// </summary>
        public TouchGesture SelectionGesture { get; set; }
        public AutoFitMode AutoFitMode { get; set; }
        public Thickness ItemSpacing { get; set; }
        public bool AllowGroupExpandCollapse { get; set; }

        public global::Syncfusion.DataSource.DataSource DataSource
        {
            get => dataSource;
            set { dataSource = value ?? new global::Syncfusion.DataSource.DataSource(); dataSource.Source = ItemsSource; }
        }

        void SourceChanged()
        {
            dataSource.Source = ItemsSource;
            rows.Clear();
        }

        bool IsSelected(object item)
            => SelectionMode == SelectionMode.Multiple ? SelectedItems?.Contains(item) == true : SelectionMode != SelectionMode.None && Equals(SelectedItem, item) && item != null;

        void Select(object item)
        {
            switch (SelectionMode)
            {
                case SelectionMode.None: return;
                case SelectionMode.Multiple:
                    if (SelectedItems == null) SelectedItems = new ObservableCollection<object>();
                    if (!SelectedItems.Remove(item)) SelectedItems.Add(item);
                    return;
                default:
                    if (SelectionMode == SelectionMode.SingleDeselect && Equals(SelectedItem, item)) { SelectedItem = null; return; }
                    SelectedItem = item;
                    return;
            }
        }

        void IScreenView.Describe(ScreenWriter w)
        {
            var list = w.Add(this, null);
            list.Pick = text =>
            {
                var item = dataSource.DisplayItems.FirstOrDefault(i => RowMatches(i, text))
                           ?? throw new System.InvalidOperationException($"The list has no row '{text}'; it has: {string.Join(", ", dataSource.DisplayItems.Select(RowText))}.");
                Select(item);
            };
            if (ItemTemplate == null) return;
            var groups = dataSource.Groups();
            if (groups.Count == 0)
                foreach (var item in dataSource.DisplayItems) Row(w, item);
            else
                foreach (var g in groups)
                {
                    var group = g;
                    System.Action toggle = () => { if (AllowGroupExpandCollapse && !collapsed.Remove(group.Key ?? "")) collapsed.Add(group.Key ?? ""); };
                    if (GroupHeaderTemplate != null) w.AddRow(this, headers.Get(group, GroupHeaderTemplate), "# ", toggle);
                    else w.Add(this, "# " + group.Key, group.Key?.ToString()).Tap = toggle;
                    if (collapsed.Contains(group.Key ?? "")) continue;
                    foreach (var item in group.Items) Row(w, item);
                }
            rows.Sweep();
            headers.Sweep();
        }

        void Row(ScreenWriter w, object item)
        {
            var selected = IsSelected(item);
            var template = selected && SelectedItemTemplate != null ? SelectedItemTemplate : ItemTemplate;
            w.AddRow(this, rows.Get(item, template), selected ? "* " : "- ", () => Select(item));
        }

        ScreenLine RowLine(object item)
            => new ScreenWriter().AddRow(this, rows.Get(item, IsSelected(item) && SelectedItemTemplate != null ? SelectedItemTemplate : ItemTemplate), "", null);

        string RowText(object item) => RowLine(item).Text;

        bool RowMatches(object item, string text) => RowLine(item).Keys.Any(k => k.Trim() == text.Trim());
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    static class NamespaceMarker { }
}

namespace Syncfusion.SfListView.XForms
{
    // The app imports this namespace (it is not a real Syncfusion one); it only has to exist.
    static class NamespaceMarker { }
}

// Stand-in replacement for Xamarin.Forms internals: the plumbing of the text screen that stands in for the renderer —
// the dialog log (alerts, loading texts), the walk that turns the element tree into addressable lines, and a cache of
// realised template rows. Other stand-ins (Syncfusion, UserDialogs) plug into it from here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Internals
{
    // What dialogs have shown since the last screen action.
    public static class ScreenLog
    {
        static readonly object gate = new object();
        static readonly List<string> entries = new List<string>();
        static string loading;

        public static void Alert(string title, string message)
        {
            lock (gate) entries.Add(string.IsNullOrEmpty(title) ? $"Alert: {message}" : $"Alert: {title}: {message}");
        }

        public static void ShowLoading(string title)
        {
            lock (gate) { loading = title ?? ""; entries.Add($"Loading: {title}"); }
        }

        public static void HideLoading() { lock (gate) loading = null; }

        internal static void Clear() { lock (gate) entries.Clear(); }

        internal static List<string> Lines()
        {
            lock (gate)
            {
                var list = entries.ToList();
                if (loading != null) list.Add($"Loading: {loading} (still shown)");
                return list;
            }
        }
    }

    // A visual element as the text screen offers it: drawn text (null = addressable only) and what can be done to it.
    public sealed class ScreenLine
    {
        public string Text { get; set; }
        public Element Element { get; set; }
        public Element Container { get; set; }
        public List<string> Keys { get; } = new List<string>();
        public bool Enabled { get; set; } = true;
        public Action Tap { get; set; }
        public Action Toggle { get; set; }
        public Action<string> Enter { get; set; }
        public Action<string> Pick { get; set; }
        public Action<DateTime> SetDate { get; set; }
        public Action<TimeSpan> SetTime { get; set; }
    }

    // Implemented by controls from other stand-ins (Syncfusion) to describe themselves to the text screen.
    public interface IScreenView
    {
        void Describe(ScreenWriter writer);
    }

    public sealed class ScreenWriter
    {
        internal readonly List<ScreenLine> Lines = new List<ScreenLine>();
        bool enabled = true;
        Action tap;

        public bool Enabled => enabled;

        // Adds a line for `element`; it can be addressed by its x:Name and by the given keys.
        public ScreenLine Add(Element element, string text, params string[] keys)
        {
            var line = new ScreenLine { Text = text, Element = element, Container = element?.Parent, Enabled = enabled, Tap = tap };
            if (element?.XName != null) line.Keys.Add(element.XName);
            foreach (var k in keys) if (!string.IsNullOrEmpty(k)) line.Keys.Add(k);
            Lines.Add(line);
            return line;
        }

        // Describes a child element in place (visibility, enabled state and tap targets follow the tree).
        public void Visit(Element element)
        {
            if (element == null) return;
            if (element is VisualElement ve && !ve.IsVisible) return;
            var (saveEnabled, saveTap) = (enabled, tap);
            if (element is VisualElement v) enabled &= v.IsEnabled;
            if (element is Cell c) enabled &= c.IsEnabled;
            if (element is View view && view.GesturesIfAny != null)
                foreach (var g in view.GesturesIfAny.OfType<TapGestureRecognizer>()) { var gr = g; tap = () => gr.SendTapped(view); break; }
            try { Describe(element); }
            finally { (enabled, tap) = (saveEnabled, saveTap); }
        }

        // One text for a whole row (a list item made from a template): the texts of its parts joined.
        public ScreenLine AddRow(Element owner, Element content, string prefix, Action tapRow)
        {
            var sub = new ScreenWriter { enabled = enabled };
            sub.Visit(content is ViewCell vc ? vc.View : content);
            var texts = sub.Lines.Where(l => !string.IsNullOrWhiteSpace(l.Text)).Select(l => l.Text.Trim()).ToList();
            bool rowEnabled = sub.Lines.Count == 0 || sub.Lines.Any(l => l.Enabled);
            var line = Add(owner, prefix + string.Join(" | ", texts) + (rowEnabled ? "" : " [disabled]"), texts.ToArray());
            line.Keys.Add(string.Join(" | ", texts));
            line.Element = content;
            line.Tap = tapRow;
            return line;
        }

        internal void AddLine(ScreenLine line) => Lines.Add(line);

        static string Mask(string s) => new string('*', (s ?? "").Length);

        /// <summary>
        /// Xamarin.Forms passes elements to platform renderers that draw them, but this stub turns
        /// each element into text lines instead. An element of a type not matched below, such as an
        /// Image or a Switch outside a cell, adds no line, and neither do its children.
        /// </summary>
        void Describe(Element e)
        {
            switch (e)
            {
                case IScreenView custom: custom.Describe(this); break;
                case ContentPage page: Visit(page.Content); break;
                case Label l:
                    if (!string.IsNullOrEmpty(l.Text)) Add(l, l.Text, l.Text);
                    break;
                case Button b:
                    if (!b.CanRun) enabled = false;
                    Add(b, $"[{b.Text}]", b.Text).Tap = b.SendClicked;
                    break;
                case InputView input:
                    var kind = input is Entry ? "Entry" : input is Editor ? "Editor" : input is SearchBar ? "Search" : "Input";
                    var shown = input is Entry en && en.IsPassword ? Mask(input.Text) : input.Text;
                    var label = input.Placeholder ?? input.XName;
                    Add(input, $"{kind}({label}): {shown}", input.Placeholder).Enter = t => input.Text = t;
                    break;
                case Picker p:
                    var display = p.Display(p.SelectedItem);
                    Add(p, $"Picker({p.Title}): {display ?? "-"}", p.Title).Pick = text =>
                    {
                        var items = (p.ItemsSource ?? new object[0]).Cast<object>().ToList();
                        var item = items.FirstOrDefault(i => p.Display(i) == text) ?? items.FirstOrDefault(i => p.Display(i)?.Trim() == text.Trim())
                                   ?? throw new InvalidOperationException($"Picker '{p.Title}' has no item '{text}'; it has: {string.Join(", ", items.Select(p.Display))}.");
                        p.SelectedItem = item;
                    };
                    break;
                case DatePicker d:
                    Add(d, $"Date: {d.Date.ToString(d.Format, CultureInfo.CurrentCulture)}").SetDate = dt => d.Date = dt;
                    break;
                case TimePicker t:
                    Add(t, $"Time: {DateTime.Today.Add(t.Time).ToString(t.Format, CultureInfo.CurrentCulture)}").SetTime = ts => t.Time = ts;
                    break;
                case Layout layout:
                    foreach (var child in layout.ContentChildren.ToList()) Visit(child);
                    break;
                case TableView tv:
                    if (tv.Root != null)
                        foreach (var section in tv.Root.Sections.ToList())
                        {
                            Add(section, $"-- {section.Title} --", section.Title);
                            foreach (var cell in section.Cells.ToList()) Visit(cell);
                        }
                    break;
                case ViewCell vc:
                    if (vc.HasTapped) tap = vc.SendTapped;
                    Visit(vc.View);
                    break;
                case SwitchCell sc:
                    Add(sc, $"[{(sc.On ? "x" : " ")}] {sc.Text}", sc.Text).Toggle = () => sc.On = !sc.On;
                    break;
                case ListView lv:
                    if (lv.ItemsSource != null && lv.ItemTemplate != null)
                    {
                        foreach (var item in lv.ItemsSource.Cast<object>().ToList())
                        {
                            var row = lv.Rows.Get(item, lv.ItemTemplate);
                            var it = item;
                            var cellEnabled = !(row is Cell cell) || cell.IsEnabled;
                            var line = AddRow(lv, row, "- ", () => lv.SelectedItem = it);
                            line.Enabled = enabled && cellEnabled;
                        }
                        lv.Rows.Sweep();
                    }
                    break;
            }
        }
    }

    // Rows realised from a template, one per item, kept while the item is shown so their bindings stay live.
    public sealed class RowCache
    {
        sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b) || (a != null && a.GetType().IsValueType && a.Equals(b));
            public int GetHashCode(object o) => o == null ? 0 : o.GetType().IsValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
        }

        readonly Element owner;
        readonly Dictionary<object, (DataTemplate Template, Element Row)> rows = new Dictionary<object, (DataTemplate, Element)>(new ByReference());
        readonly HashSet<object> touched = new HashSet<object>(new ByReference());

        public RowCache(Element owner) { this.owner = owner; }

        /// <summary>
        /// In Xamarin.Forms the ListView renderer builds cells from the ItemTemplate itself. Here a
        /// row is made once per item and kept until Sweep finds the item no longer listed or the
        /// template changes. Items are matched by reference, and value types by Equals. A replaced
        /// row is detached by setting its Parent to null.
        /// </summary>
        public Element Get(object item, DataTemplate template)
        {
            touched.Add(item);
            if (rows.TryGetValue(item, out var r) && r.Template == template) return r.Row;
            if (r.Row != null) r.Row.Parent = null;
            var row = template.CreateContent() as Element
                      ?? throw new InvalidOperationException("An item template must make an element.");
            row.BindingContext = item;
            row.Parent = owner;
            rows[item] = (template, row);
            return row;
        }

        // Drops the rows of items not asked for since the last sweep.
        public void Sweep()
        {
            foreach (var key in rows.Keys.Where(k => !touched.Contains(k)).ToList())
            {
                rows[key].Row.Parent = null;
                rows.Remove(key);
            }
            touched.Clear();
        }

        public void Clear()
        {
            foreach (var r in rows.Values) r.Row.Parent = null;
            rows.Clear();
            touched.Clear();
        }
    }
}

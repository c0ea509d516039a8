// Stand-in replacement for the other Syncfusion Xamarin controls the app uses — SfChart with DoughnutSeries
// (Syncfusion.SfChart.XForms), SfTabView/SfTabItem (Syncfusion.SfTabView.XForms), SfComboBox (Syncfusion.SfComboBox.XForms),
// SfCheckBox (Syncfusion.Buttons.XForms), SfLinearProgressBar (Syncfusion.SfProgressBar.XForms) — each describing
// itself to the text screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartLegendOverflowMode { Wrap, Scroll }
    public enum ChartColorPalette { Custom, TomotoSpectrum }
    public enum CircularSeriesDataMarkerPosition { Inside }

    public class ChartColorCollection : List<Color> { }
    public class ChartDataMarker : Element { }
    public class ChartLegend : Element { public ChartLegendOverflowMode OverflowMode { get; set; } }

    public class ChartColorModel : Element
    {
        public ChartColorPalette Palette { get; set; }
        public ChartColorCollection CustomBrushes { get; set; }
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartColorModel ColorModel { get; set; }
        public ChartDataMarker DataMarker { get; set; }

        internal static object Read(object item, string path)
            => item == null || string.IsNullOrEmpty(path) ? item : item.GetType().GetProperty(path)?.GetValue(item);
    }

    public class DoughnutSeries : ChartSeries
    {
        /// <summary>
        /// DoughnutCoefficient, CircularCoefficient, EnableSmartLabels and DataMarkerPosition, like
        /// the series' ColorModel and DataMarker, are only stored and never read here. SfChart uses
        /// them to draw the doughnut and its labels.
        /// </summary>
        public double DoughnutCoefficient { get; set; } = 0.8;
        public double CircularCoefficient { get; set; } = 0.8;
        public bool EnableSmartLabels { get; set; }
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
    }

    public class ChartSeriesCollection : ElementCollection<ChartSeries>
    {
        public ChartSeriesCollection(Element owner) : base(owner) { }
    }

    [ContentProperty(nameof(Series))]
    public class SfChart : View, IScreenView
    {
        public SfChart() { Series = new ChartSeriesCollection(this); }
        public ChartSeriesCollection Series { get; }
        /// <summary>
        /// Legend and ChartPadding are only stored and never read in this stub, while the real
        /// chart uses them when it lays itself out.
        /// </summary>
        public ChartLegend Legend { get; set; }
        public Thickness ChartPadding { get; set; }

        void IScreenView.Describe(ScreenWriter w)
        {
            foreach (var s in Series)
                foreach (var item in (s.ItemsSource ?? new object[0]).Cast<object>().ToList())
                {
                    var x = ChartSeries.Read(item, s.XBindingPath);
                    var y = ChartSeries.Read(item, s.YBindingPath);
                    w.Add(this, $"Chart {x}: {y}", x?.ToString());
                }
        }
    }
}

namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode { Default, NoHeader }

    [ContentProperty(nameof(Content))]
    public class SfTabItem : Element
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null, BindingMode.OneWay,
            (b, o, n) => { if (o is Element oe) oe.Parent = null; if (n is Element ne) ne.Parent = (Element)b; });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public string Title { get; set; }
    }

    public class TabItemCollection : ElementCollection<SfTabItem>
    {
        public TabItemCollection(Element owner) : base(owner) { }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : View, IScreenView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay);
        public SfTabView() { Items = new TabItemCollection(this); }
        public TabItemCollection Items { get; }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>
        /// EnableSwiping and EnableRippleAnimation are only stored. Tabs change here only through a
        /// tap or a SelectedIndex set, with no swipe or animation as in SfTabView.
        /// </summary>
        public bool EnableSwiping { get; set; } = true;
        public TabDisplayMode DisplayMode { get; set; }
        public bool EnableRippleAnimation { get; set; } = true;

        void IScreenView.Describe(ScreenWriter w)
        {
            var items = Items.ToList();
            if (DisplayMode != TabDisplayMode.NoHeader)
            {
                w.Add(this, "Tabs: " + string.Join(" | ", items.Select((t, i) => i == SelectedIndex ? $"<{t.Title}>" : t.Title)));
                for (int i = 0; i < items.Count; i++) { var index = i; w.Add(this, null, items[i].Title).Tap = () => SelectedIndex = index; }
            }
            if (SelectedIndex >= 0 && SelectedIndex < items.Count) w.Visit(items[SelectedIndex].Content);
        }
    }
}

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View, IScreenView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay);
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string DisplayMemberPath { get; set; }
        /// <summary>
        /// IsEditableMode is only stored. Pick accepts only text that matches an item's display
        /// text, whereas an editable SfComboBox lets the user type into the box.
        /// </summary>
        public bool IsEditableMode { get; set; }
        public string Watermark { get; set; }
        public Color WatermarkColor { get; set; }

        // The DisplayMemberPath property of the item, or the item itself when it has no such property (e.g. strings).
        string Display(object item)
        {
            var prop = item == null || string.IsNullOrEmpty(DisplayMemberPath) ? null : item.GetType().GetProperty(DisplayMemberPath);
            return (prop == null ? item : prop.GetValue(item))?.ToString();
        }

        void IScreenView.Describe(ScreenWriter w)
        {
            var shown = Display(SelectedItem);
            w.Add(this, $"ComboBox({Watermark}): {shown ?? "-"}", Watermark).Pick = text =>
            {
                var items = (DataSource ?? new object[0]).Cast<object>().ToList();
                SelectedItem = items.FirstOrDefault(i => Display(i) == text) ?? items.FirstOrDefault(i => Display(i)?.Trim() == text.Trim())
                               ?? throw new InvalidOperationException($"Combo box '{Watermark}' has no item '{text}'; it has: {string.Join(", ", items.Select(Display))}.");
            };
        }
    }
}

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : View, IScreenView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox));
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        void IScreenView.Describe(ScreenWriter w)
            => w.Add(this, $"[{(IsChecked == true ? "x" : " ")}] {Text ?? "check box"}", Text).Toggle = () => IsChecked = IsChecked != true;
    }
}

namespace Syncfusion.XForms.ProgressBar
{
    public class SfLinearProgressBar : View, IScreenView
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfLinearProgressBar), 0d);
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        /// <summary>
        /// SegmentCount, AnimationDuration, TrackHeight and Padding are only stored and change
        /// nothing here. Describe reports the percentage alone.
        /// </summary>
        public int SegmentCount { get; set; }
        public double AnimationDuration { get; set; }
        public double TrackHeight { get; set; }
        public Thickness Padding { get; set; }

        void IScreenView.Describe(ScreenWriter w)
        {
            var span = Maximum - Minimum;
            var pct = span <= 0 ? 0 : (Progress - Minimum) / span * 100;
            w.Add(this, $"Progress {pct:0}%");
        }
    }
}

// Stand-in replacement for Xamarin.Forms: value types and enums the XAML and C# use (Color, Thickness, GridLength,
// LayoutOptions, Keyboard, ImageSource, text/layout enums) and the attributes (ContentProperty, ExportRenderer).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        readonly string name;

        /// <summary>
        /// Channel values are stored as given in this stub, unlike Xamarin.Forms, whose public
        /// constructor clamps each channel to the range 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; name = null; }
        Color(double r, double g, double b, double a, string name) { R = r; G = g; B = b; A = a; this.name = name; }

        static Color Rgb(int r, int g, int b, string n) => new Color(r / 255.0, g / 255.0, b / 255.0, 1, n);

        public static readonly Color Default = new Color(-1, -1, -1, -1, "Default");
        /// <summary>
        /// Only these named colours exist in this stub, unlike Xamarin.Forms, which defines the
        /// full set of web colour names.
        /// </summary>
        public static Color Accent { get; } = Rgb(0x33, 0x99, 0xFF, "Accent");
        public static readonly Color Transparent = new Color(1, 1, 1, 0, "Transparent");
        public static readonly Color White = Rgb(255, 255, 255, "White");
        public static readonly Color Gray = Rgb(128, 128, 128, "Gray");
        public static readonly Color LightGray = Rgb(211, 211, 211, "LightGray");
        public static readonly Color Red = Rgb(255, 0, 0, "Red");
        public static readonly Color Olive = Rgb(128, 128, 0, "Olive");
        public static readonly Color Purple = Rgb(128, 0, 128, "Purple");
        public static readonly Color LightCoral = Rgb(240, 128, 128, "LightCoral");
        public static readonly Color CornflowerBlue = Rgb(100, 149, 237, "CornflowerBlue");
        public static readonly Color DarkSeaGreen = Rgb(143, 188, 143, "DarkSeaGreen");
        public static readonly Color DarkKhaki = Rgb(189, 183, 107, "DarkKhaki");
        public static readonly Color LightSkyBlue = Rgb(135, 206, 250, "LightSkyBlue");
        public static readonly Color LightSeaGreen = Rgb(32, 178, 170, "LightSeaGreen");

        public static Color FromHex(string hex)
        {
            var h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) { var x = ""; foreach (var c in h) x += new string(c, 2); h = x; }
            if (h.Length == 6) h = "FF" + h;
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return Default;
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }

        public bool Equals(Color o) => R == o.R && G == o.G && B == o.B && A == o.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        /// <summary>
        /// This stub prints the colour's name or #AARRGGBB hex, unlike Xamarin.Forms, which prints
        /// a bracketed list of the A, R, G, B, Hue, Saturation and Luminosity values.
        /// </summary>
        public override string ToString()
        {
            if (name != null) return name;
            int C(double d) => (int)Math.Round(d * 255);
            return $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        /// <summary>
        /// The value is not checked in this stub, unlike Xamarin.Forms, which throws
        /// ArgumentException for a negative or NaN value.
        /// </summary>
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum StackOrientation { Vertical, Horizontal }
    public enum SeparatorVisibility { Default, None }
    public enum TableIntent { Menu, Settings, Form, Data }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }

    /// <summary>
    /// Only Default and Plain exist in this stub, unlike Xamarin.Forms, which also offers Chat,
    /// Email, Numeric, Telephone, Text and Url.
    /// </summary>
    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public override string ToString() => name;
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        /// <summary>
        /// Every non-null string becomes a file source in this stub, unlike Xamarin.Forms, where an
        /// absolute URI whose scheme is not file becomes a URI source.
        /// </summary>
        public static implicit operator ImageSource(string file) => file == null ? null : FromFile(file);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public override string ToString() => File;
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Xaml
{
    [Flags] public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    // Put on each x:Class by the generator: where its XAML lives, for error messages.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    // Attached platform properties of the Android TabbedPage (XAML: android:TabbedPage.ToolbarPlacement).
    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached(
            "ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
    }
}

/*
 * Turns a bound string into a Xamarin.Forms color for bindings. An empty string gives the default
 * color, "Accent" gives the platform accent color, and any other text is parsed as hex.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace OBREREN.Mobile.Utility
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value.ToString())
            {
                case "":
                    return Color.Default;
                case "Accent":
                    return Color.Accent;
                default:
                    // For example, "#FF0000" yields red.
                    return Color.FromHex(value.ToString());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

/*
 * Passes a bound boolean through as a binding converter. Convert casts, so the bound value must be
 * a boolean, and ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace OBREREN.Mobile.Utility
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Boolean)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

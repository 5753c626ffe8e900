/*
 * Binding converter that inverts a boolean in both directions; anything that is not a bool true,
 * including null or a string, counts as false and so becomes true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// Negates a boolean, both ways.
    /// </summary>
    public class ToggleBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}

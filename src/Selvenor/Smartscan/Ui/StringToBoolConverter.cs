using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// An answer kept as "True" or "False" text, shown as an on/off state.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return bool.TryParse(value as string, out var result) && result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool b && b).ToString();
        }
    }
}

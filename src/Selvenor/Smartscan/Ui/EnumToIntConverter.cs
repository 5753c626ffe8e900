using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// Turns an enum value into its number and a number back into the enum the binding wants.
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? 0 : System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return targetType.IsEnum ? Enum.ToObject(targetType, value) : value;
        }
    }
}

/*
 * Converts between date strings and DateTime for bindings, with 1 January 1900 standing for a
 * missing or unparseable date.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    public class StringToDateTimeConverter : IValueConverter
    {
        private readonly DateTime minDate = new DateTime(1900, 01, 01);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime val = minDate;
            // Appending string.Empty turns null into an empty string, which fails to parse and so
            // yields the sentinel.
            if (!DateTime.TryParse(value + string.Empty, CultureInfo.InvariantCulture, DateTimeStyles.None, out val))
            {
                val = minDate;
            }

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the current culture and keeps only the date part, formatted as
            // yyyy-MM-dd.
            string val = DateTime.Parse(value.ToString()).ToString("yyyy-MM-dd");
            if (val.Equals(minDate.ToString("yyyy-MM-dd")))
            {
                return null;
            }

            return val;
        }
    }
}

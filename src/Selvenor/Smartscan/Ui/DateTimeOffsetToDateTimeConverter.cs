/*
 * Bridges DateTimeOffset values and DateTime binding targets in both directions, returning the
 * type's MinValue instead of throwing when a value is null or of the wrong type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    public class DateTimeOffsetToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var d = (DateTimeOffset) value;
                // Keeps the clock time and drops the offset, so 10:00 +02:00 becomes 10:00.
                return d.DateTime;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return new DateTimeOffset((DateTime) value);
            }
            catch (Exception)
            {
                return DateTimeOffset.MinValue;
            }
        }
    }
}

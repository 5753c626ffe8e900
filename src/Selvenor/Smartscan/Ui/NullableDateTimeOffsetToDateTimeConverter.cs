/*
 * Bridges nullable DateTimeOffset values and DateTime binding targets, using midnight on 1 January
 * 1900 as a sentinel that stands for null in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    public class NullableDateTimeOffsetToDateTimeConverter : IValueConverter
    {
        private readonly DateTime minDateTime = new DateTime(1900, 01, 01);
        private readonly DateTimeOffset minDateTimeOffset = new DateTimeOffset(new DateTime(1900, 01, 01));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null maps to the sentinel rather than DateTime.MinValue, so ConvertBack can
                // recognise it and restore null.
                if (value == null) return minDateTime;
                var d = (DateTimeOffset) value;
                return d.DateTime;
            }
            catch (Exception)
            {
                return minDateTime;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var d = (DateTime) value;
                // Only an exact match with midnight on 1 January 1900 turns back into null; any
                // other date becomes a DateTimeOffset.
                if (d == minDateTime) return null;
                return new DateTimeOffset(d);
            }
            catch (Exception)
            {
                return minDateTimeOffset;
            }
        }
    }
}

using System;
using System.Globalization;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// Lists the serial numbers at the top of the queue in one line.
    /// </summary>
    public class TopQueueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var serials = value as System.Collections.Generic.IEnumerable<string>;
            return serials == null ? string.Empty : string.Join(", ", serials);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Shows a date and time as text, in the format given as parameter if any.
	/// </summary>
	public class DatetimeConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var format = parameter as string ?? "g";
			if (value is DateTimeOffset offset) return offset.LocalDateTime.ToString(format, culture);
			return value is DateTime date ? date.ToString(format, culture) : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Turns a bound count into a bool for the view: any number above zero gives true.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// True when the bound count is above zero.
	/// </summary>
	public class CountToBoolConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Null counts as 0, giving false, and a numeric string such as "3" converts and gives
			// true.
			return System.Convert.ToInt32(value ?? 0) > 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

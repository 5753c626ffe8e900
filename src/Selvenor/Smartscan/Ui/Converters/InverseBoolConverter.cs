/*
 * Returns true for anything that is not boolean true, so null or a non-bool value also gives true;
 * ConvertBack throws NotImplementedException.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Negates a boolean.
	/// </summary>
	public class InverseBoolConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return !(value is bool b && b);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

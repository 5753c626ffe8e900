/*
 * Upper-cases using the binding's culture rules; a non-string or null value yields null, and
 * ConvertBack throws NotImplementedException, so bindings must be one-way.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Upper-cases a text.
	/// </summary>
	public class ToUpperConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return (value as string)?.ToUpper(culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

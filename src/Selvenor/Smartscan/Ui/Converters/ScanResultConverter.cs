/*
 * One-way converter that reduces a ZXing scan result to its decoded text.
 */
using System;

using Xamarin.Forms;
using ZXing;

namespace Selvenor.Smartscan.Ui.Converters {
	public class ScanResultConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var args = value as Result;

			// Null or any non-Result value throws ArgumentException; the text is returned as it
			// is, even when it is null.
			if (!(value is Result)) {
				throw new ArgumentException("Expected ZXing.Result as value", nameof(value));
			}
			return args.Text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

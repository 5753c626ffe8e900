/*
 * One-way converter that unwraps the Rb.Forms barcode scanner's event arguments to the barcode
 * they carry.
 */
using System;

using Rb.Forms.Barcode.Pcl;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	public class RbBarcodeEventArgsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var args = value as BarcodeEventArgs;

			// Null or any other type throws ArgumentException rather than converting.
			if (!(value is BarcodeEventArgs)) {
				throw new ArgumentException("Expected BarcodeEventArgs as value", nameof(value));
			}
			return args.Barcode;
		}

		/// <summary>
		/// Conversion is one-way; binding back to the source throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Turns a byte array into an image source that opens a new MemoryStream over the same array each
 * time a stream is requested; any other value, including null, gives null.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Makes an image source of stored picture bytes.
	/// </summary>
	public class ImageConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var bytes = value as byte[];
			return bytes == null ? null : ImageSource.FromStream(() => new System.IO.MemoryStream(bytes));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Defines an event argument that carries scanned text, plus a one-way converter that pulls that
 * text out for binding.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Immutable: the text can be set only through the constructor.
	/// </summary>
	public class TextScannedEventArgs : EventArgs {
		public TextScannedEventArgs(string text) {
			Text = text;
		}

		public string Text { get; }
	}

	public class TextScannedEventArgsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var args = value as TextScannedEventArgs;

			// Null or other types throw ArgumentException.
			if (!(value is TextScannedEventArgs)) {
				throw new ArgumentException("Expected TextScannedEventArgs as value", nameof(value));
			}
			return args.Text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * One-way converter that unwraps a list view's selection-change event arguments to the newly
 * selected item.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	public class SelectedItemChangedEventArgsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var args = value as SelectedItemChangedEventArgs;

			// Null or other types throw ArgumentException; a null SelectedItem is returned
			// unchanged rather than rejected.
			if (!(value is SelectedItemChangedEventArgs)) {
				throw new ArgumentException("Expected SelectedItemChangedEventArgs as value", nameof(value));
			}
			return args.SelectedItem;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * One-way converter that unwraps a list view's tap event arguments to the tapped item.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	public class ItemTappedEventArgsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var args = value as ItemTappedEventArgs;

			// Null or any other type throws ArgumentException instead of converting, so a wrong
			// binding fails loudly.
			if (!(value is ItemTappedEventArgs)) {
				throw new ArgumentException("Expected TappedEventArgs as value", nameof(value));
			}
			return args.Item;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

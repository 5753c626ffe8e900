/*
 * One-way binding converter that reduces a collection of validation error strings to its first
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	public class FirstValidationErrorConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var errors = value as ICollection<string>;

			// Null input, anything that is not an ICollection<string>, or an empty collection
			// yields null, so a bound label shows nothing.
			if (errors == null || errors.Count <= 0) {
				return null;
			}
			return errors.ElementAt(0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

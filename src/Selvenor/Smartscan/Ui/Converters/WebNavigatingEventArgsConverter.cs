/*
 * Pulls the Url out of a WebNavigatingEventArgs, and any other value gives null. When this is
 * EventToCommandBehavior's EventArgsConverter, a null result makes that behavior pass the raw
 * event args instead.
 */
using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Gives the address of a web navigation event.
	/// </summary>
	public class WebNavigatingEventArgsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return (value as WebNavigatingEventArgs)?.Url;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

using System;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Converters {
	/// <summary>
	/// Height of a list of the bound count of rows; the row height is the parameter (40 if none).
	/// </summary>
	public class ItemsToHeightConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var rowHeight = parameter == null ? 40 : System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
			return System.Convert.ToInt32(value ?? 0) * rowHeight;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Shows a location-entry page: the constructor builds the XAML, adds a Cancel toolbar item only on
 * UWP desktop, then binds the given view model; each appearance focuses the name field.
 */
using Xamarin.Forms;
using Selvenor.Smartscan.Ui.Controls;

namespace Selvenor.Smartscan.Ui.Views {
	public partial class LocationAddPage : ContentPage {
		public LocationAddPage(object viewModel) {
			InitializeComponent();

			if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop) {
				// add cancel button
				var cancelItem = new ToolbarItem {
					Text = "Cancel",
					Icon = App.OnPlatform<FileImageSource>("cancel.png","cancel.png","Assets/cancel.png"),
					Order = ToolbarItemOrder.Primary
				};
				// Resolves "CancelCommand" on the view model assigned below, so that object must
				// expose a command by that name.
				cancelItem.SetBinding(MenuItem.CommandProperty, "CancelCommand");
				ToolbarItems.Add(cancelItem);
			}
			BindingContext = viewModel;
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			nameEntry.Focus();
		}
	}
}

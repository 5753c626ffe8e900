/*
 * Builds a page around the supplied view model. On UWP desktop only, it adds a Cancel toolbar item
 * whose command binds to CancelCommand, and it focuses nameEntry each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class GroupAddPage : ContentPage
	{
		public GroupAddPage (object viewModel)
		{
			InitializeComponent ();

			if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop) {
				var cancelItem = new ToolbarItem () {
					Text = "Cancel",					
					Icon = App.OnPlatform<FileImageSource> (
						"cancel.png",
						"cancel.png",
						"Assets/cancel.png"),
					Order = ToolbarItemOrder.Primary
				};
				// The path resolves against the BindingContext assigned at the end of the
				// constructor.
				cancelItem.SetBinding (MenuItem.CommandProperty, "CancelCommand");

				ToolbarItems.Add (cancelItem);
			}

			BindingContext = viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			nameEntry.Focus ();
		}
	}
}

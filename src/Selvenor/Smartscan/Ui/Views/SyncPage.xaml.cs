/*
 * Page that can take its view model as binding context.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views {
	public partial class SyncPage : ContentPage {
		public SyncPage() {
			InitializeComponent();
		}

		public SyncPage(object viewModel) : this() {
			BindingContext = viewModel;
		}

		/// <summary>
		/// Returning true cancels back navigation, so back presses are ignored while IsBusy is set.
		/// </summary>
		protected override bool OnBackButtonPressed() {
			return IsBusy;
		}
	}
}

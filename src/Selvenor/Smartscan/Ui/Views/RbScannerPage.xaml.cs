/*
 * Loads the page's XAML; the one-argument constructor then sets the given view model as binding
 * context.
 */
namespace Selvenor.Smartscan.Ui.Views {
    using Xamarin.Forms;


    public partial class RbScannerPage : ContentPage {

        public RbScannerPage() {
            this.InitializeComponent();
        }

        public RbScannerPage(object viewModel) : this() {
            this.BindingContext = viewModel;
        }
    }
}

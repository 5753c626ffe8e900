/*
 * Xamarin.Forms page loaded from its markup, optionally bound to a view model passed in.
 */
namespace Selvenor.Smartscan.Ui.Views {
    using Xamarin.Forms;
    
    
    public partial class ScanPage : ContentPage {
        
        public ScanPage() {
            this.InitializeComponent();
        }
        
        public ScanPage(object viewModel) : this() {
            this.BindingContext = viewModel;
        }
    }
}

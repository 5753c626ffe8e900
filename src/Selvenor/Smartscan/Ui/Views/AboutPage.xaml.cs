/*
 * Loads the About page's XAML, then binds the passed view model as context.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage(object viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}

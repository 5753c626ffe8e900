/*
 * Xamarin.Forms page built from its XAML, optionally bound to a caller-supplied view model.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ServiceSettingsPage : ContentPage
    {
        public ServiceSettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML before BindingContext is set.
        /// </summary>
        public ServiceSettingsPage(object viewModel) : this()
        {
            BindingContext = viewModel;
        }
    }
}

/*
 * Xamarin.Forms settings page built from its XAML markup, optionally bound to a supplied view
 * model.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        public SettingsPage(object viewModel)
            : this()
        {
            // Runs after the chained constructor has built the XAML controls, so their bindings
            // resolve against this object.
            BindingContext = viewModel;
        }
    }
}

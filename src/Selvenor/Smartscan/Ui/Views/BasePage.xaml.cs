/*
 * Code-behind for a XAML content page that only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        public BasePage ()
        {
            InitializeComponent ();
        }
    }
}

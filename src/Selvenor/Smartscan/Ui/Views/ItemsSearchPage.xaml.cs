/*
 * Code-behind that only loads the item search page's XAML layout.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ItemsSearchPage : ContentPage
    {
        public ItemsSearchPage()
        {
            InitializeComponent();
        }
    }
}

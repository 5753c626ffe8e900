/*
 * Page that loads its XAML layout and can bind a supplied view model.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class DocumentsPage : ContentPage
    {



        public DocumentsPage()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Calling this() first builds the layout before the BindingContext is assigned.
        /// </summary>
        public DocumentsPage(object viewModel) : this()
        {
            BindingContext = viewModel;
        }
    }
}

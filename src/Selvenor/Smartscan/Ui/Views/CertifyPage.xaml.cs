/*
 * Tabbed XAML page that loads compiled markup and can bind a supplied view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Selvenor.Smartscan.Services.Models;

namespace Selvenor.Smartscan.Ui.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CertifyPage : TabbedPage 
	{
	    public CertifyPage()
	    {
	        InitializeComponent();
	    }

		public CertifyPage(object viewModel)
		{
		    InitializeComponent();

			// Child tabs inherit this context unless they set their own.
			BindingContext = viewModel;
		}
	}
}

/*
 * Builds a compiled-XAML Xamarin.Forms page bound to a caller-supplied view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentEditPage : ContentPage
	{
		public DocumentEditPage (object viewModel)
		{
			InitializeComponent ();
		    // Set after InitializeComponent so the XAML bindings resolve against the supplied
		    // object.
		    BindingContext = viewModel;
		}
	}
}

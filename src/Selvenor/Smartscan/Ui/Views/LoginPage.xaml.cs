/*
 * Login page whose constructor with a view model shows the app version from a platform service and
 * binds to that object, while finishing the password entry triggers the login button's command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
        
        public LoginPage(object viewModel)
        {
            InitializeComponent();

            // IPlatformInfo must be registered per platform; an unregistered service makes platformInfo null
            // here.
            var platformInfo = Xamarin.Forms.DependencyService.Get<IPlatformInfo>(DependencyFetchTarget.GlobalInstance);
            versionLabel.Text = "V. " + platformInfo.AppVersion;

            // Set after InitializeComponent, so the XAML bindings resolve against the supplied
            // view model.
            BindingContext = viewModel;
        }

        private void OnPasswordEntryCompleted(object sender, EventArgs e)
        {
            // Pressing return in the password field acts like tapping login, passing the page as
            // the command parameter.
            LoginButton.Command.Execute(this);
        }
    }
}

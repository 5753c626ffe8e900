/*
 * Shows a form bound to the view model passed in, which supplies its data and commands. On UWP
 * desktop only, the page adds a Cancel toolbar item, and it focuses the name entry whenever it
 * appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ManufacturerAddPage : ContentPage
    {
        #region Constructors
        public ManufacturerAddPage(object viewModel)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                // This is  workaround so that the Command is the proper data type
                var menuItem = new ToolbarItem
                {
                    Text = "Cancel",
                    Icon = App.OnPlatform<FileImageSource>("cancel.png", "cancel.png", "Assets/cancel.png"),
                    Order = ToolbarItemOrder.Primary,
                };

                // The path is resolved against the BindingContext assigned below, so the view
                // model must expose CancelCommand.
                menuItem.SetBinding(MenuItem.CommandProperty, "CancelCommand");

                ToolbarItems.Add(menuItem);
            }

            BindingContext = viewModel;
        }
        #endregion


        #region Event Handlers
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only the first.
            nameEntry.Focus();
        }
        #endregion
    }
}

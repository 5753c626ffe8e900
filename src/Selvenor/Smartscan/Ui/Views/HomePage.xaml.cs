/*
 * Code-behind for a Xamarin.Forms page that stops the back button from leaving the page unless
 * canExitSwitch is on. When the switch is off, the page sends a BackButtonPressed message instead.
 * It also sizes a grid row from the customer label's visibility.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        public HomePage(object viewModel) : this()
        {
            BindingContext = viewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            if (canExitSwitch.IsToggled)
            {
                return base.OnBackButtonPressed();
            }

            MessagingCenter.Send(this, Messages.BackButtonPressed);
            // Returning true marks the press as handled, so the page stays open and message
            // subscribers decide what follows.
            return true;
        }

        private void OnCustomerLabelBindingContextChanged(object sender, EventArgs e)
        {
            var label = (Label) sender;
            // Row 1 fills the remaining space while the label is visible and shrinks to its
            // content otherwise. This runs only when the label's binding context changes.
            this.mainGrid.RowDefinitions[1].Height = label.IsVisible
                ? new GridLength(1, GridUnitType.Star)
                : GridLength.Auto;
        }
    }
}

/*
 * Builds an assignee-add page bound to whichever view model the caller supplies, adding a Cancel
 * toolbar button only on UWP desktop and focusing the name entry each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class AssigneeAddPage : ContentPage
    {
        public AssigneeAddPage(object viewModel)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                var cancelBtn = new ToolbarItem()
                {
                    Text = "Cancel",
                    Icon = App.OnPlatform(
                        iOS: "cancel.png",
                        Android: "cancel.png",
                        WinPhone: "Assets/cancel.png"),
                    Order = ToolbarItemOrder.Primary
                };
                // The path resolves against the BindingContext assigned below, so the view model
                // needs a CancelCommand for the button to act.
                cancelBtn.SetBinding(ToolbarItem.CommandProperty, "CancelCommand");

                ToolbarItems.Add(cancelBtn);
            }

            BindingContext = viewModel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Focus is requested on every appearance, not just the first.
            nameEntry.Focus();
        }
    }
}

/*
 * Code-behind whose tapped label starts the items list's refresh from code, as a pull gesture
 * would.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class AwaitingSyncItemsPage : ContentPage
    {
        public AwaitingSyncItemsPage()
        {
            InitializeComponent();
        }

        void OnRefreshItemsLabelTapped(object sender, EventArgs e)
        {
            // A tap during a running refresh is ignored.
            if (itemsList.IsRefreshing)
                return;

            itemsList.BeginRefresh();
        }
    }
}

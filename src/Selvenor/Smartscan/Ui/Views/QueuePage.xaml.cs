/*
 * Code-behind for a page that binds to the passed view model and lets a tapped label start the
 * items list's refresh.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class QueuePage : ContentPage
    {
        public QueuePage(object viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
        }

    	void OnRefreshLabelTapped(object sender, EventArgs e)
    	{
    		// Taps during an active refresh are ignored, so only one refresh is begun at a time.
    		if (itemsList.IsRefreshing)
    		{
    			return;
    		}
    
    		itemsList.BeginRefresh();
    	}
    }
}

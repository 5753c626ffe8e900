/*
 * Page that binds a queue list to a given view model and lets callers react to selections in that
 * list.
 */
using System;
using Selvenor.Smartscan.Services.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertifyQueuePage : ContentPage
    {
        public CertifyQueuePage(object viewModel)
        {
            InitializeComponent();

            this.BindingContext = viewModel;
        }

        public void AddMenuListViewItemSelectedEventHandler(EventHandler<SelectedItemChangedEventArgs> handler)
        {
            // Each call adds another subscription, so a handler passed twice runs twice per
            // selection.
            queueList.ItemSelected += handler;
        }
	}
}

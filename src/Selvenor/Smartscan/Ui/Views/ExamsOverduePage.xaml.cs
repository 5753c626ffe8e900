/*
 * Code-behind for a page whose tap handler starts a refresh of overdueList unless one is already
 * running.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ExamsOverduePage : ContentPage
    {
        public ExamsOverduePage()
        {
            InitializeComponent();
        }

        void OnRefreshOverdueLabelTapped(object sender, EventArgs e)
        {
            // A tap during a refresh in progress is ignored instead of starting another.
            if (overdueList.IsRefreshing)
                return;

            overdueList.BeginRefresh();
        }
    }
}

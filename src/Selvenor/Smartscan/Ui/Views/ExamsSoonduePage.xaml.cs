/*
 * Code-behind for a Xamarin.Forms page where tapping a label starts refreshing soondueList.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class ExamsSoonduePage : ContentPage
    {
        public ExamsSoonduePage ()
        {
            InitializeComponent ();
        }

        private void OnRefreshSoondueLabelTapped (object sender, EventArgs e) {
            // Repeated taps during a refresh are ignored, so only one refresh starts.
            if (soondueList.IsRefreshing)
            {
                return;
            }
            soondueList.BeginRefresh ();
        }
    }
}

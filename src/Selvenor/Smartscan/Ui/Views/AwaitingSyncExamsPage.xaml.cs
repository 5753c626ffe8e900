using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AwaitingSyncExamsPage : ContentPage
    {
		public AwaitingSyncExamsPage()
        {
            InitializeComponent();
        }

        private void OnRefreshExamsLabelTapped(object sender, EventArgs e)
        {
            // The footer's "Load more..." tap calls this; skipping while a refresh runs avoids
            // starting a second refresh on top of it.
            if (examsList.IsRefreshing)
            {
                return;
            }

            // BeginRefresh runs the bound ExamRefreshCommand, so loading more goes through the
            // same command as pull-to-refresh.
            examsList.BeginRefresh();
        }
    }
}

using System;
using Xamarin.Forms;


namespace Selvenor.Smartscan.Ui.Views
{
    /// <summary>
    /// Page that shows the exams due today.
    /// </summary>
    public partial class ExamsTodayduePage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExamsTodayduePage"/> class.
        /// </summary>
        public ExamsTodayduePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the "Load more..." label is tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void OnRefreshTodaydueLabelTapped(object sender, EventArgs e)
        {
            // A tap during an ongoing refresh is ignored so the refresh command is not started a
            // second time.
            if (todaydueList.IsRefreshing)
                return;

            // BeginRefresh sets IsRefreshing, which is bound to the view model and runs its
            // refresh command, the same path as pull to refresh.
            todaydueList.BeginRefresh();
        }
    }
}

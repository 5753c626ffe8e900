/*
 * Code-behind for a tabbed page that broadcasts the selected tab through MessagingCenter so
 * listeners can react to each tab.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    public partial class AwaitingSyncPage : TabbedPage
    {
        public AwaitingSyncPage()
        {
            InitializeComponent();

            CurrentPageChanged += OnCurrentPageChanged;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the tab handler is attached before the view
        /// model is bound.
        /// </summary>
        public AwaitingSyncPage(object viewModel) : this()
        {
            BindingContext = viewModel;
        }

        void OnCurrentPageChanged(object sender, System.EventArgs e)
        {
            // Tab changes are ignored while no view model is bound.
            if (BindingContext == null)
                return;

            if (CurrentPage == ExamsTabPage)
            {
                MessagingCenter.Send(this, Messages.ExamsTabPageSelected);
            }
            else if (CurrentPage == ItemsTabPage)
            {
                MessagingCenter.Send(this, Messages.ItemsTabPageSelected);
            }
        }
    }
}

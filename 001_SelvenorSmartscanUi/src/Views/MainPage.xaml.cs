using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class MainPage : MasterDetailPage
	{
	    public MainPage()
	    {
	        InitializeComponent();
	        menuPage.ListView.ItemSelected += OnItemSelected;
	    }

        /// <summary>
        /// On phones the menu closes after a choice; the selection is cleared so tapping the same
        /// item again still raises this event.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                IsPresented = false;
            }
            listView.SelectedItem = null;
        }
    }
}

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
	public partial class MainPage : MasterDetailPage
	{
	    public MainPage()
	    {
	        InitializeComponent();
	        menuPage.ListView.ItemSelected += OnItemSelected;
	        // The certify screens swap the menu for their queue list; leaving them puts it back.
	        detailNavigation.Popped += (s, e) => { if (e.Page is CertifyPage) Master = menuPage; };
	        detailNavigation.PoppedToRoot += (s, e) => Master = menuPage;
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

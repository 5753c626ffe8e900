/*
 * Holds the scan and menu view models for the main page and creates one of each on construction.
 */
namespace Selvenor.Smartscan.ViewModels
{
    class MainViewModel : BaseViewModel
    {
        public ScanViewModel ScanVM { get; set; }
        public MenuViewModel MenuVM { get; set; }

        public MainViewModel()
        {
            ScanVM = new ScanViewModel();
            MenuVM = new MenuViewModel();
        }
    }
}

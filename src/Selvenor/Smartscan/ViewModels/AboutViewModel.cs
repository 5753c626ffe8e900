using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// The About screen: the app's name and version.
    /// </summary>
    class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            AppVersion = DependencyService.Get<IPlatformInfo>().AppVersion;
        }

        public string AppName => "Smartscan";

        public string AppVersion { get; }
    }
}

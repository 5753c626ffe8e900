using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    /// <summary>
    /// Shows the web page at the given address.
    /// </summary>
    class WebsiteView : ContentPage
    {
        public WebsiteView(string site, string title)
        {
            Title = title;
            var browser = new WebView();
            // site is loaded as given, without any check.
            var urlSource = new UrlWebViewSource
            {
                Url = site
            };

            browser.Source = urlSource;
            Content = browser;
        }
    }
}

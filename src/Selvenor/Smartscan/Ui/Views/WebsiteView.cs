using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
    /// <summary>
    /// Internal, because no access modifier is given.
    /// </summary>
    class WebsiteView : ContentPage
    {
        public WebsiteView(string site, string title)
        {
            Title = title;
            var browser = new WebView();
            // site is loaded as given, without any check.
            var htmlSource = new UrlWebViewSource
            {
                Url = site
            };

            browser.Source = htmlSource;
            Content = browser;
        }
    }
}

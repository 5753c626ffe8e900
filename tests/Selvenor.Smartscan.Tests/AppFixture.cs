using System;
using System.IO;
using Selvenor.Smartscan.Device;
using Xamarin.Forms;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// One phone for the whole run: the app keeps process-wide state (the Forms application, the
    /// registered services, the session), as it does on a device.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            Phone = new Phone(Path.Combine(Path.GetTempPath(), "smartscan-tests-" + Guid.NewGuid().ToString("N")));
            StartScreen = Phone.Start();
            StartContext = Phone.OnMain(() => ((NavigationPage)Application.Current.MainPage).RootPage.BindingContext);
        }

        public object StartContext { get; }

        public Phone Phone { get; }

        public string StartScreen { get; }

        public string Personal => Path.Combine(Phone.DataFolder, "Documents");

        public void Dispose() => Phone.Dispose();
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}

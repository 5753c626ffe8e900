/*
 * Runs the Xamarin.Forms application: it loads the XAML component, starts navigation through an
 * INavigationService from DependencyService, and broadcasts each lifecycle event over
 * MessagingCenter with the App as sender. Navigation starts in the constructor on every platform
 * except UWP, where it waits for OnStart. OnPlatform picks a value by runtime platform.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// Main application class
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Subscribers listen for these strings, sent with the App instance as sender.
        /// </summary>
        public const string MessageOnStart = "OnStart";
        public const string MessageOnSleep = "OnSleep";
        public const string MessageOnResume = "OnResume";


        public App()
        {
            InitializeComponent();
            // On UWP navigation is started in OnStart instead.
            if (Xamarin.Forms.Device.RuntimePlatform != Device.UWP)
            {
                // The returned task is not awaited here, so navigation may still be running when
                // the constructor returns.
                this.InitNavigation();
            }
        }        

        /// <summary>
        /// Chaining to this() means components and navigation are set up before the binding context
        /// is assigned.
        /// </summary>
        public App(Object viewModel) : this()
        {
            this.BindingContext = viewModel;
        }
        

        System.Threading.Tasks.Task InitNavigation()
        {
            var navService = Xamarin.Forms.DependencyService.Get<INavigationService>();
            
            return navService.InitializeAsync();
        }

        protected async override void OnStart()
        {
            base.OnStart();
            MessagingCenter.Send(this, MessageOnStart);
            if (Xamarin.Forms.Device.RuntimePlatform == Device.UWP)
            {
                // The other platforms started navigation in the constructor.
                await this.InitNavigation();
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            MessagingCenter.Send(this, MessageOnSleep);
        }

        protected override void OnResume()
        {
            base.OnResume();
            MessagingCenter.Send(this, MessageOnResume);
        }

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
        {
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                    case Device.iOS: return iOS;
                    case Device.Android: return Android;
                    case Device.UWP: return WinPhone;
                    // Any platform not listed falls back to the iOS value.
                    default: return iOS;
            }

        }
    }
}

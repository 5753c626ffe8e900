// A stand-in for the platform services of Xamarin.Forms.Platform.Android, for running the app on
// Linux: the main thread is the SynchronizationContext captured by Forms.Init, named sizes are
// Android's usual text sizes, files live under the device's Personal folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        readonly SynchronizationContext mainContext;
        readonly Thread mainThread;
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public AndroidPlatformServices(SynchronizationContext mainContext, Thread mainThread)
        {
            this.mainContext = mainContext;
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is fixed at Light in this stub, while Xamarin.Forms on Android follows the
        /// device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            mainContext.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new MainThreadTicker(mainContext);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }

                return text.ToString();
            }
        }

        /// <summary>Text sizes in scaled pixels (sp), as Android's theme sizes them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return useOldSizes ? 9 : 10;
                case NamedSize.Small:
                    return useOldSizes ? 11 : 14;
                case NamedSize.Medium:
                    return useOldSizes ? 14 : 17;
                case NamedSize.Large:
                    return useOldSizes ? 18 : 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
        }

        /// <summary>Another app would open the address; the device notes it on its output.</summary>
        public void OpenUriAction(Uri uri)
        {
            // Xamarin.Forms on Android starts an activity to view the address; this stub only
            // prints it.
            Console.WriteLine($"(open {uri})");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => mainContext.Post(__ =>
            {
                var again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    if (again)
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        lock (timers)
                        {
                            timers.Remove(timer);
                        }

                        timer.Dispose();
                    }
                }
            }, null));
            lock (timers)
            {
                timers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>The app leaves the screen: the activity in front pauses and is gone.</summary>
        public void QuitApplication()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            CrossCurrentActivity.Current.Activity = null;
            activity?.PerformPause();
        }

        /// <summary>
        /// No native views here: a view with text measures as its characters at its font size,
        /// any other view as a 48 dp square (Android's touch target).
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Xamarin.Forms asks the platform view to measure itself, while this stub estimates
            // from text length at 0.55 and 1.4 times the font size: a 14 sp label of 10 characters
            // asks for 77 wide and 19.6 high, so sizes are only rough.
            string text = null;
            double fontSize = 14;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    break;
            }

            if (text == null)
            {
                return new SizeRequest(new Size(Math.Min(48, widthConstraint), Math.Min(48, heightConstraint)));
            }

            var charWidth = fontSize * 0.55;
            var lineHeight = fontSize * 1.4;
            var width = text.Length * charWidth;
            var lines = 1.0;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }

            return new SizeRequest(new Size(width, Math.Min(lines * lineHeight, heightConstraint)));
        }
    }

    /// <summary>Animation frames, about 60 a second, run on the main thread.</summary>
    sealed class MainThreadTicker : Ticker
    {
        readonly SynchronizationContext mainContext;
        Timer timer;

        public MainThreadTicker(SynchronizationContext mainContext)
        {
            this.mainContext = mainContext;
        }

        protected override void EnableTimer()
        {
            // Frames come from a 16 ms thread pool timer posted to the main context, not from
            // Android's animation clock as in Xamarin.Forms.
            timer = new Timer(_ => mainContext.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A 1080 x 1920 phone screen at 3 pixels per dp.</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Xamarin.Forms reads these from the display; this stub reports the same 1080 by 1920
        /// screen whatever the host.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>The device styles (Device.Styles keys) for labels, in Android's text sizes.</summary>
    sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(14),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }

        static Style LabelStyle(double fontSize)
        {
            return new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } },
            };
        }
    }

    /// <summary>The application's private storage, a folder of the device.</summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
        }

        string Full(string path) => Path.Combine(root, path ?? string.Empty);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

// The stand-in Android phone (stubs/Device), for running the app on Linux. It owns the device data
// folder (the app's private Personal folder is its Documents), runs the Forms main thread,
// launches the app's MainLauncher activity and shows the screen as text. Tests use it directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Device
{
    public sealed class Phone : IDisposable
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        static readonly TimeSpan MaxSettle = TimeSpan.FromSeconds(15);
        static readonly TimeSpan MainTimeout = TimeSpan.FromSeconds(30);
        const string ScanMessage = "Device.Scan";

        readonly MainLoop loop;
        readonly Screen screen = new Screen();
        readonly Dialogs dialogs = new Dialogs();
        readonly List<string> errors = new List<string>();
        bool started;
        bool closed;
        bool disposed;

        /// <summary>
        /// Makes dataFolder (and its Documents) the home of this process, so that the app's
        /// Personal folder is dataFolder/Documents, and starts the main thread.
        /// </summary>
        public Phone(string dataFolder)
        {
            DataFolder = Path.GetFullPath(string.IsNullOrEmpty(dataFolder) ? "device-data" : dataFolder);
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", DataFolder);
            System.Environment.SetEnvironmentVariable("SMARTSCAN_DATA", DataFolder);
            loop = new MainLoop
            {
                AfterWork = screen.SyncPages,
                Error = ex => Report(ex),
            };
        }

        public string DataFolder { get; }

        /// <summary>Launches the app's MainLauncher activity, waits for it to settle and returns the screen.</summary>
        public string Start()
        {
            CheckUsable();
            if (started)
            {
                throw new InvalidOperationException("The phone is already started.");
            }

            started = true;
            var launcher = FindLauncher();
            try
            {
                OnMain(() =>
                {
                    dialogs.Subscribe();
                    var application = new Android.App.Application(launcher.Assembly.GetName().Name);
                    application.StartActivity(new Intent(application, launcher));
                    return true;
                });
            }
            catch (Exception ex) when (!(ex is TimeoutException))
            {
                // A failure while launching is listed above the next screen and the phone keeps
                // running, where an Android app would crash; only a TimeoutException reaches the
                // caller.
                Report(ex);
            }

            return Settle(null);
        }

        /// <summary>
        /// Runs one command (type N text, tap N, pick N item, row N i, toggle N, tab N, menu, back,
        /// scan text, ok, cancel, answer text, quit; an empty command only looks again) and returns
        /// the screen once the app is idle.
        /// </summary>
        public string Run(string command)
        {
            CheckUsable();
            if (!started)
            {
                throw new InvalidOperationException("Start the phone first.");
            }

            command = (command ?? string.Empty).Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();

            if (verb == "quit")
            {
                Close();
                return "(switched off)";
            }

            string message;
            try
            {
                message = OnMain(() => Execute(verb, rest));
            }
            catch (TimeoutException ex)
            {
                // A main thread blocked past MainTimeout (30 seconds) ends the command with this
                // message alone, with no screen and no listed errors, where Android would show its
                // app-not-responding dialog.
                return ex.Message;
            }
            catch (Exception ex)
            {
                // As at launch, an exception from the command is listed with the screen instead of
                // crashing the app.
                Report(ex);
                message = null;
            }

            return Settle(message);
        }

        /// <summary>Runs f on the app's main thread and returns its result.</summary>
        public T OnMain<T>(Func<T> f)
        {
            CheckUsable();
            return loop.Invoke(f, MainTimeout, true);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            Close();
            dialogs.Unsubscribe();
            loop.Dispose();
            disposed = true;
        }

        string Execute(string verb, string rest)
        {
            if (verb == "ok" || verb == "cancel" || verb == "answer")
            {
                return dialogs.Answer(verb, rest);
            }

            if (dialogs.AnyOpen && verb.Length > 0)
            {
                return "A dialog is open: answer it with ok, cancel or answer <text>.";
            }

            switch (verb)
            {
                case "":
                    return null;
                case "menu":
                    return Screen.ToggleMenu();
                case "back":
                    return Screen.Back();
                case "scan":
                    MessagingCenter.Send<object, string>(new object(), ScanMessage, rest);
                    return null;
                case "tap":
                case "toggle":
                case "tab":
                case "type":
                case "pick":
                case "row":
                    var space = rest.IndexOf(' ');
                    var number = space < 0 ? rest : rest.Substring(0, space);
                    var text = space < 0 ? string.Empty : rest.Substring(space + 1);
                    if (!int.TryParse(number, out var n))
                    {
                        return $"{verb} needs the number of an element on the screen.";
                    }

                    return screen.Act(verb, n, text);
                default:
                    return $"Unknown command \"{verb}\". Commands: type N text, tap N, pick N item, row N i, toggle N, tab N, menu, back, scan text, ok, cancel, answer text, quit.";
            }
        }

        /// <summary>Waits until the app is idle (and shows no work in progress, for a while), then draws the screen.</summary>
        string Settle(string message)
        {
            var deadline = System.Environment.TickCount64 + (long)MaxSettle.TotalMilliseconds;
            string drawn;
            while (true)
            {
                var left = TimeSpan.FromMilliseconds(Math.Max(0, deadline - System.Environment.TickCount64));
                loop.WaitIdle(Quiet, left);
                try
                {
                    drawn = loop.Invoke(() => screen.Render(), MainTimeout, false);
                }
                catch (TimeoutException ex)
                {
                    drawn = ex.Message;
                    break;
                }

                // Work shown in progress is waited for, unless it waits for the user.
                if (!screen.Busy || dialogs.AnyOpen || System.Environment.TickCount64 >= deadline)
                {
                    break;
                }

                Thread.Sleep(100);
            }

            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(message))
            {
                text.AppendLine("? " + message);
            }

            lock (errors)
            {
                foreach (var error in errors)
                {
                    text.AppendLine("! " + error);
                }

                errors.Clear();
            }

            text.AppendLine(drawn);
            dialogs.Render(text);
            return text.ToString().TrimEnd();
        }

        /// <summary>The user leaves the app: the activity in front pauses and is gone.</summary>
        void Close()
        {
            if (closed || !started)
            {
                closed = true;
                return;
            }

            closed = true;
            try
            {
                loop.Invoke(() =>
                {
                    var activity = CrossCurrentActivity.Current.Activity;
                    CrossCurrentActivity.Current.Activity = null;
                    // Leaving the app only pauses the activity here, while Android would also stop
                    // it once it is no longer visible.
                    activity?.PerformPause();
                    return true;
                }, MainTimeout, true);
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        void Report(Exception ex)
        {
            lock (errors)
            {
                errors.Add($"error: {ex.GetType().Name}: {ex.Message}");
            }
        }

        void CheckUsable()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(Phone));
            }

            if (closed)
            {
                throw new InvalidOperationException("The phone is switched off.");
            }
        }

        /// <summary>
        /// The activity marked MainLauncher = true in the app's assemblies: those beside this
        /// program that are built against Mono.Android.
        /// </summary>
        static Type FindLauncher()
        {
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").OrderBy(p => p, StringComparer.Ordinal))
            {
                if (ReferencesMonoAndroid(path))
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(path));
                }
            }

            var launcher = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"))
                .SelectMany(LoadableTypes)
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract)
                .Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
            return launcher ?? throw new InvalidOperationException("No activity marked MainLauncher = true is installed.");
        }

        static bool ReferencesMonoAndroid(string path)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                using (var pe = new PEReader(stream))
                {
                    if (!pe.HasMetadata)
                    {
                        return false;
                    }

                    var metadata = pe.GetMetadataReader();
                    return metadata.IsAssembly && metadata.AssemblyReferences
                        .Any(h => metadata.GetString(metadata.GetAssemblyReference(h).Name) == "Mono.Android");
                }
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Selvenor.Smartscan.Device;
using Selvenor.Smartscan.Ui.Views;
using Selvenor.Smartscan.ViewModels;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// Drives the phone as a user does: by what the screen shows.
    /// </summary>
    public class Screen
    {
        private readonly Phone phone;

        public Screen(Phone phone)
        {
            this.phone = phone;
            Text = phone.Run("");
        }

        public string Text { get; private set; }

        /// <summary>
        /// Runs "verb N rest" on the numbered element whose line holds the label.
        /// </summary>
        public string Act(string verb, string label, string rest = "")
        {
            var match = Regex.Match(Text, @"\[(\d+)\][^\n]*" + Regex.Escape(label));
            if (!match.Success)
                throw new InvalidOperationException($"No \"{label}\" on the screen:\n{Text}");
            return Run($"{verb} {match.Groups[1].Value} {rest}".Trim());
        }

        /// <summary>
        /// Runs "verb N rest" on the numbered element on the line under a caption.
        /// </summary>
        public string ActUnder(string verb, string caption, string rest = "")
        {
            var match = Regex.Match(Text, Regex.Escape(caption) + @"\n\[(\d+)\]");
            if (!match.Success)
                throw new InvalidOperationException($"Nothing under \"{caption}\" on the screen:\n{Text}");
            return Run($"{verb} {match.Groups[1].Value} {rest}".Trim());
        }

        public string Run(string command) => Text = phone.Run(command);

        private bool OnMainPage => phone.OnMain(() => Application.Current.MainPage is MainPage);

        private void HomeOfMainPage()
        {
            phone.OnMain(() => ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync());
            Run("");
        }

        /// <summary>
        /// Leaves the sign-in screen over an empty database: a database that was filled is reset
        /// through Settings, as a user does (signed in first).
        /// </summary>
        public void SignedOutWithAnEmptyDatabase(ServerFixture server)
        {
            var sync = DependencyService.Get<ISyncService>();
            if (!sync.HasInitialized)
                return;
            sync.Config(new Uri(server.Url));
            if (!OnMainPage)
                LogIn();
            HomeOfMainPage();
            Run("menu");
            Act("row", "List", "3");
            Act("tap", "Reset database");
            Run("ok");
        }

        /// <summary>
        /// Brings alice to the main page on a database that the server filled: the first time for
        /// a server, through a reset and the initial sync; after that, back to the main page.
        /// </summary>
        public void SignedIn(ServerFixture server)
        {
            var sync = DependencyService.Get<ISyncService>();
            if (OnMainPage && sync.ServiceUri == new Uri(server.Url + "/DefaultScope/"))
            {
                HomeOfMainPage();
                return;
            }
            SignedOutWithAnEmptyDatabase(server);
            sync.Config(new Uri(server.Url));
            LogIn();
            Run("ok");
            WaitFor("Sync completed");
            Run("back");
            Act("tap", "Log in");
        }

        private void LogIn()
        {
            Act("type", "Username", "alice");
            Act("type", "Password", "alice123");
            Act("tap", "Log in");
        }

        /// <summary>
        /// The view model of the page in front on the main page.
        /// </summary>
        public T ViewModel<T>() => phone.OnMain(() => (T)((MainPage)Application.Current.MainPage).Detail.Navigation.NavigationStack.Last().BindingContext);

        /// <summary>
        /// The names of the view model's property changes from now on, as a binding sees them: a
        /// change raised off the main thread is marked so.
        /// </summary>
        public List<string> Changes(INotifyPropertyChanged viewModel)
        {
            var changes = new List<string>();
            phone.OnMain(() =>
            {
                var main = Thread.CurrentThread;
                viewModel.PropertyChanged += (s, e) =>
                {
                    lock (changes)
                        changes.Add(e.PropertyName + (Thread.CurrentThread == main ? "" : " (off the main thread)"));
                };
                return true;
            });
            return changes;
        }

        /// <summary>
        /// Looks again until the screen holds the text (at most 30 s).
        /// </summary>
        public string WaitFor(string text)
        {
            for (var i = 0; i < 60 && !Text.Contains(text); i++)
            {
                Thread.Sleep(500);
                Run("");
            }
            return Text;
        }
    }
}

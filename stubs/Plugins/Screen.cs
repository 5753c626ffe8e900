// Part of the Plugins stand-in (not a package of its own): finds the page the device shows and
// runs a Forms page dialog on it, on the Forms main thread. Used by Acr.UserDialogs and Plugin.Media;
// the ZXing.Net.Mobile.Forms stand-in compiles it too, for its scanner page.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugins
{
    internal static class Screen
    {
        /// <summary>
        /// The page in front: the top modal page if any, else the application's MainPage, then down
        /// through NavigationPage.CurrentPage, FlyoutPage/MasterDetailPage.Detail and
        /// TabbedPage.CurrentPage. Null when no application is running.
        /// </summary>
        public static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
            {
                return null;
            }

            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }

            while (true)
            {
                Page inner = page switch
                {
                    NavigationPage navigation => navigation.CurrentPage,
                    FlyoutPage flyout => flyout.Detail,
                    MultiPage<Page> tabs => tabs.CurrentPage,
                    _ => null
                };
                if (inner == null || inner == page)
                {
                    return page;
                }
                page = inner;
            }
        }

        /// <summary>
        /// Runs <paramref name="show"/> on the main thread against the current page and completes
        /// with its answer. With no application (nothing on screen) it prints <paramref name="line"/>
        /// and answers <paramref name="noScreen"/>.
        /// </summary>
        public static Task<T> Ask<T>(Func<Page, Task<T>> show, string line, T noScreen)
        {
            if (Application.Current == null)
            {
                Console.Out.WriteLine(line);
                return Task.FromResult(noScreen);
            }

            var answer = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var page = CurrentPage();
                    if (page == null)
                    {
                        Console.Out.WriteLine(line);
                        answer.SetResult(noScreen);
                        return;
                    }
                    answer.SetResult(await show(page));
                }
                catch (Exception e)
                {
                    answer.SetException(e);
                }
            });
            return answer.Task;
        }
    }
}

/*
 * Builds the side menu's entries and turns a chosen entry into navigation. Each MenuPageItem
 * carries a title, a platform-specific icon path and the view model type it stands for.
 * ExecuteMenuItemSelectedCommand compares that type against a fixed set of branches and asks
 * NavigationService for the matching view model. The Sync entry differs: it asks for confirmation,
 * opens the sync page and then runs a sync for the signed-in user. Any exception on that path is
 * logged and reported through the shared error message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Selvenor.Smartscan.Ui.Views;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class MenuViewModel : BaseViewModel
    {
        public static readonly string MenuItemsPropertyName = nameof(MenuItems);
        public static readonly string SelectedMenuItemPropertyName = nameof(SelectedMenuItem);

        private List<MenuPageItem> menuItems;
        private MenuPageItem selectedMenuItem;

        #region Commands

        /// <summary>
        /// A new Command is created on each read of this property, so two reads return different
        /// instances.
        /// </summary>
        public ICommand MenuItemSelectedCommand =>
            new Command(async (item) => await ExecuteMenuItemSelectedCommand(item));

        #endregion

        #region ctor

        public MenuViewModel()
        {
            // Android and iOS get the bare file name, and any other platform gets an Assets/
            // prefix; for example the Scanner icon is scan.png on Android and iOS and
            // Assets/scan.png elsewhere. Some entries share an icon file, such as exams.png for
            // Exams and Exams due.
            menuItems = new List<MenuPageItem>
            {
                new MenuPageItem
                    {Title = "Scanner", IconSource = Device.RuntimePlatform == Device.Android ? "scan.png" : Device.RuntimePlatform == Device.iOS ? "scan.png" : "Assets/scan.png", TargetType = typeof(RbScannerViewModel)},
                new MenuPageItem
                    {Title = "Exams", IconSource = Device.RuntimePlatform == Device.Android ? "exams.png" : Device.RuntimePlatform == Device.iOS ? "exams.png" : "Assets/exams.png", TargetType = typeof(AwaitingSyncExamsViewModel)},
                new MenuPageItem
                    {Title = "Sync", IconSource = Device.RuntimePlatform == Device.Android ? "sync.png" : Device.RuntimePlatform == Device.iOS ? "sync.png" : "Assets/sync.png", TargetType = typeof(SyncViewModel)},
                new MenuPageItem
                    {Title = "Settings", IconSource = Device.RuntimePlatform == Device.Android ? "settings.png" : Device.RuntimePlatform == Device.iOS ? "settings.png" : "Assets/settings.png", TargetType = typeof(SettingsViewModel)},
                new MenuPageItem
                    {Title = "About", IconSource = Device.RuntimePlatform == Device.Android ? "info.png" : Device.RuntimePlatform == Device.iOS ? "info.png" : "Assets/info.png", TargetType = typeof(AboutViewModel)},
                new MenuPageItem
                    {Title = "Home", IconSource = Device.RuntimePlatform == Device.Android ? "home.png" : Device.RuntimePlatform == Device.iOS ? "home.png" : "Assets/home.png", TargetType = typeof(HomeViewModel)},
                new MenuPageItem
                    {Title = "Exams due", IconSource = Device.RuntimePlatform == Device.Android ? "exams.png" : Device.RuntimePlatform == Device.iOS ? "exams.png" : "Assets/exams.png", TargetType = typeof(ExamsDueViewModel)},
                new MenuPageItem
                    {Title = "Awaiting sync", IconSource = Device.RuntimePlatform == Device.Android ? "sync.png" : Device.RuntimePlatform == Device.iOS ? "sync.png" : "Assets/sync.png", TargetType = typeof(AwaitingSyncViewModel)}
            };
        }

        #endregion

        #region Bindable Properties

        public List<MenuPageItem> MenuItems
        {
            get => menuItems;
            set => SetProperty(ref menuItems, value, MenuItemsPropertyName);
        }

        public MenuPageItem SelectedMenuItem
        {
            get => selectedMenuItem;
            set => SetProperty(ref selectedMenuItem, value, SelectedMenuItemPropertyName);
        }

        #endregion

        private async Task ExecuteMenuItemSelectedCommand(object menuItem)
        {
            // A null or non-MenuPageItem parameter is ignored, and a TargetType that no branch
            // below matches does nothing.
            if (!(menuItem is MenuPageItem selectedItem)) return;
            try
            {
                if (selectedItem.TargetType == typeof(RbScannerViewModel))
                {
                    await NavigationService.NavigateToAsync<RbScannerViewModel>();
                }
                else if (selectedItem.TargetType == typeof(HomeViewModel))
                {
                    await NavigationService.NavigateToAsync<HomeViewModel>();
                }
                else if (selectedItem.TargetType == typeof(ExamsDueViewModel))
                {
                    await NavigationService.NavigateToAsync<ExamsDueViewModel>();
                }
                else if (selectedItem.TargetType == typeof(AwaitingSyncViewModel))
                {
                    await NavigationService.NavigateToAsync<AwaitingSyncViewModel>();
                }
                else if (selectedItem.TargetType == typeof(AwaitingSyncExamsViewModel))
                {
                    await NavigationService.NavigateToAsync<AwaitingSyncExamsViewModel>();
                }
                else if (selectedItem.TargetType == typeof(SyncViewModel))
                {
                    // Answering No returns before any navigation or sync.
                    var response = await Dialog.ConfirmAsync("Do you really want to sync now?", "Confirmation", "Yes", "No");
                    if (!response)
                        return;
                    // The sync page is shown first and the sync is awaited afterwards with the
                    // user name and password stored in the session, so the command finishes only
                    // when SyncAsync does.
                    await NavigationService.NavigateToAsync<SyncViewModel>();
                    await SessionViewModel.Instance.SyncAsync(SessionViewModel.User.UserName, SessionViewModel.User.Password);
                }
                else if (selectedItem.TargetType == typeof(SettingsViewModel))
                {
                    await NavigationService.NavigateToAsync<SettingsViewModel>();
                }
                else if (selectedItem.TargetType == typeof(AboutViewModel))
                {
                    await NavigationService.NavigateToAsync<AboutViewModel>();
                }
            }
            catch (Exception exc)
            {
                // Logged with a null message, so the exception alone describes the failure.
                Log.Error(null, exc);
                ShowErrorMessage();
            }
        }
    }
}

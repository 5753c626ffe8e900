/*
 * Shows the signed-in user's queued items for the current customer and lets the user clear the
 * queue, remove one item, refresh, or move on to certification. LoadItems fetches a page from the
 * data manager by PageOffset and PageSize and either replaces ItemsList or, while IsRefreshing is
 * set, appends to it on the main thread. Removal and clearing change the stored queue first and
 * the visible list second, so a failing data call leaves the list as it was. The list also drops
 * items named in ItemDequeued messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Ui.Views;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class QueueViewModel : BaseViewModel
    {
        public static readonly string CanLoadMorePropertyName = nameof(CanLoadMore);
        public static readonly string IsRefreshingPropertyName = nameof(IsRefreshing);
        public static readonly string ItemsListPropertyName = nameof(ItemsList);
        public static readonly string SelectedItemPropertyName = nameof(SelectedItem);
        private bool canLoadMore;
        private Command clearCommand;
        private readonly IDataManager dataManager;
        private bool isRefreshing;
        private IList<ItemSummaryDto> itemsList;
        private Command nextCommand;
        private Command refreshCommand;
        private Command removeCommand;
        private ItemSummaryDto selectedItem;
        private readonly SessionViewModel sessionViewModel;
        private const int PageSize = 0;
        private int PageOffset { get; set; }

        #region Constructors

        /// <summary>
        /// Loads the first page synchronously with PageOffset 0, so CanLoadMore starts false,
        /// because Count cannot be both above 0 and equal to 0.
        /// </summary>
        public QueueViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();
            ItemsList = new ObservableCollection<ItemSummaryDto>();

            PageOffset = 0;
            LoadItems();
            PageOffset = PageOffset + PageSize;
            IsRefreshing = false;

            MessagingCenter.Unsubscribe<BaseViewModel, Guid>(this, Messages.ItemDequeued);
            // Unsubscribing first keeps this instance to a single ItemDequeued handler.
            MessagingCenter.Subscribe<BaseViewModel, Guid>(this, Messages.ItemDequeued, (mv, itemId) => OnDeQueueItem(itemId));
        }

        #endregion

        #region Bindable Properties

        public bool CanLoadMore
        {
            get => canLoadMore;
            set => SetProperty(ref canLoadMore, value, CanLoadMorePropertyName);
        }

        /// <summary>
        /// Gets the Clear Command.
        /// </summary>
        public Command ClearCommand => clearCommand ?? (clearCommand = new Command(async () => await ExecuteClearCommand()));

        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetProperty(ref isRefreshing, value, IsRefreshingPropertyName);
        }

        public IList<ItemSummaryDto> ItemsList
        {
            get => itemsList;
            set => SetProperty(ref itemsList, value, ItemsListPropertyName);
        }

        /// <summary>
        /// Gets the Next Command.
        /// </summary>
        public Command NextCommand => nextCommand ?? (nextCommand = new Command(async () => await ExecuteNextCommand()));

        /// <summary>
        /// Gets the Refresh Command.
        /// </summary>
        public Command RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () =>
                                             await ExecuteRefreshCommand(), () => !IsRefreshing));

        /// <summary>
        /// Gets the Remove Command.
        /// </summary>
        public Command RemoveCommand => removeCommand ?? (removeCommand = new Command(async () => await ExecuteRemoveCommand()));

        public ItemSummaryDto SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value, SelectedItemPropertyName);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Executes the clear command.
        /// </summary>
        private Task ExecuteClearCommand()
        {
            try
            {
                // The store is cleared for this user and customer before the list, selection and
                // offset are reset; if this call throws, the reset is skipped.
                dataManager.ClearQueue(SessionViewModel.User.ID, sessionViewModel.CustomerId);
                itemsList.Clear();
                selectedItem = null;
                PageOffset = 0;
            }
            catch (Exception exc)
            {
                Log.Error(null, exc);
                ShowErrorMessage();
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Executes the next command.
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            try
            {
                // An empty list stops here with an alert and no navigation.
                if (!ItemsList.Any())
                {
                    await Dialog.AlertAsync("Please add some items in the queue.", "Empty queue");
                    return;
                }
                // One CertifyViewModel backs both the certify page and the queue page that becomes
                // the flyout menu, so the two pages share its state.
                var certifyViewModel = new CertifyViewModel();
                var certifyPage = new CertifyPage(certifyViewModel);
                var queuePage = new CertifyQueuePage(certifyViewModel);
                var mainPage = Application.Current.MainPage as MainPage;
                if (mainPage != null)
                {
                    mainPage.Master = queuePage;
                    // On phones, picking an entry in the queue menu closes the flyout; other
                    // idioms keep it open.
                    queuePage.AddMenuListViewItemSelectedEventHandler((s, e) =>
                    {
                        if (Device.Idiom == TargetIdiom.Phone)
                        {
                            mainPage.IsPresented = false;
                        }
                    });
                }
                await NavigationService.NavigateToAsync(certifyPage);
                // Selects the first queued entry after navigation; First() throws on an empty
                // Queue, and the exception ends in the catch below.
                certifyViewModel.SelectedItem = certifyViewModel.Queue.First();
            }
            catch (Exception exc)
            {
                Log.Error(null, exc);
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// Executes the refresh command.
        /// </summary>
        private Task ExecuteRefreshCommand()
        {
            // Runs off the UI thread. If IsRefreshing is true when LoadItems runs, the new rows
            // are appended through the main thread instead of replacing the list, and the flag is
            // cleared afterwards.
            return Task.Run(() =>
            {
                LoadItems();
                PageOffset = PageOffset + PageSize;
                IsRefreshing = false;
            });
        }

        /// <summary>
        /// Executes the remove command.
        /// </summary>
        private Task ExecuteRemoveCommand()
        {
            try
            {
                if (selectedItem != null)
                {
                    // IndexOf gives -1 when the selection is no longer listed, for example after
                    // an ItemDequeued message removed it; then nothing is dequeued.
                    var index = ItemsList.IndexOf(selectedItem);
                    if (index > -1)
                    {
                        // The store is updated before the list, so if DequeueItem throws the row
                        // stays visible.
                        dataManager.DequeueItem(selectedItem.ID, SessionViewModel.User.ID);
                        ItemsList.RemoveAt(index);
                        selectedItem = null;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(null, exc);
                ShowErrorMessage();
            }

            return Task.FromResult<object>(null);
        }

        #endregion

        private void LoadItems()
        {
            var newItemsList = dataManager.GetQueuedItems(SessionViewModel.User.ID, sessionViewModel.CustomerId, PageOffset, PageSize);
            if (IsRefreshing)
            {
                // Changes to the bound ObservableCollection are marshalled to the main thread,
                // because this path runs from the background refresh task.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in newItemsList)
                        ItemsList.Add(item);
                });
            }
            else
            {
                ItemsList = new ObservableCollection<ItemSummaryDto>(newItemsList);
            }

            // True only when the list is non-empty and its count equals PageOffset; for example,
            // 20 rows with PageOffset 20 give true, and 0 rows always give false.
            CanLoadMore = ItemsList.Count > 0 && ItemsList.Count == PageOffset;
        }

        private void OnDeQueueItem(Guid itemId)
        {
            // IDs that are not in the list are ignored.
            var removedItem = ItemsList.FirstOrDefault(i => i.ID == itemId);
            if (removedItem != null)
            {
                ItemsList.Remove(removedItem);
            }
        }
    }
}

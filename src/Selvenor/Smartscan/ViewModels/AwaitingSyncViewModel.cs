/*
 * Drives a two-tab view of data awaiting sync: items filtered by the session's division and
 * customer, and exams. Both are limited by the sync service's last sync date and read in pages of
 * PageSize rows. Tab selection messages from AwaitingSyncPage set CurrentPage, whose change
 * handler loads a tab's first page only while that tab's list is still null. Each tab's refresh
 * command then reads the page at that tab's offset, appending when its refreshing flag is set and
 * replacing the list otherwise. Each tab keeps its own offset, list, selection and can-load-more
 * flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Selvenor.Smartscan.Ui.Views;

namespace Selvenor.Smartscan.ViewModels
{
    class AwaitingSyncViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows per query and the step by which each tab's offset advances.
        /// </summary>
        private const int PageSize = 15;

        private readonly IDataManager dataManager;
        private readonly ISyncService syncService;

        private ObservableCollection<ItemSummaryDto> itemsList;
        private ItemSummaryDto itemSelectedItem;
        private Command itemRefreshCommand;
        private bool itemCanLoadMore;
        private bool itemIsRefreshing;
        
        private ObservableCollection<InspectionSummaryDto> examsList;
        private InspectionSummaryDto examSelectedItem;
        private Command examRefreshCommand;
        private bool examCanLoadMore;
        private bool examIsRefreshing;

        private string currentPage;

        private readonly SessionViewModel sessionViewModel;

        public AwaitingSyncViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;

            dataManager = DependencyService.Get<IDataManager>();
            syncService = DependencyService.Get<ISyncService>();

            // Removes any handlers this instance already holds for the two tab messages before
            // adding one for each.
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this,Messages.ItemsTabPageSelected);
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this,Messages.ExamsTabPageSelected);
            // The handlers only set CurrentPage; loading happens in its change handler.
            MessagingCenter.Subscribe<AwaitingSyncPage>(this, Messages.ItemsTabPageSelected,
                (awPage) =>
                {
                    CurrentPage = "Items";
                });
            MessagingCenter.Subscribe<AwaitingSyncPage>(this, Messages.ExamsTabPageSelected,
                (awPage) =>
                {
                    CurrentPage = "Exams";
                });
            // The exams tab starts selected; the setter passes OnCurrentPageChanged as the change
            // callback, the path that performs the first exams load.
            CurrentPage = "Exams";
        }

        /// <summary>
        /// Next row to read for each tab; kept apart so paging one tab does not shift the other.
        /// </summary>
        private int ItemsPageOffset { get; set; }
        private int ExamsPageOffset { get; set; }
        
        #region Item Properties

        public ObservableCollection<ItemSummaryDto> ItemsList
        {
            get { return itemsList; }
            set { SetProperty(ref itemsList, value, ItemsListPropertyName); }
        }
        public ItemSummaryDto ItemSelectedItem
        {
            get { return itemSelectedItem; }
            set { SetProperty(ref itemSelectedItem, value, ItemSelectedItemPropertyName); }
        }
        public Command ItemRefreshCommand
        {
            get
            {
                return itemRefreshCommand ??
                       (itemRefreshCommand = new Command(async () =>
                       {
                           await ExecuteItemRefreshCommand();
                       }));
            }
        }
        Task ExecuteItemRefreshCommand()
        {            
            // Runs on the main thread, which owns the bound list; loading the page and moving the
            // offset happen in that order so LoadItems works out ItemCanLoadMore from the offset
            // before it moves. A failed load is logged and shown and leaves the offset.
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    LoadItems();
                    ItemsPageOffset += PageSize;
                }
                catch (Exception exception)
                {
                    Log.Error(null, exception);
                    ShowErrorMessage();
                }
                // Cleared whether or not the load failed, so the refresh indicator stops.
                ItemIsRefreshing = false;
            });
        }
        public bool ItemCanLoadMore
        {
            get { return itemCanLoadMore; }
            set { SetProperty(ref itemCanLoadMore, value, ItemCanLoadMorePropertyName); }
        }
        public bool ItemIsRefreshing
        {
            get { return itemIsRefreshing; }
            set { SetProperty(ref itemIsRefreshing, value, ItemIsRefreshingPropertyName); }
        }
        public static readonly string ItemsListPropertyName = "ItemsList";
        public static readonly string ItemSelectedItemPropertyName = "ItemSelectedItem";
        public static readonly string ItemCanLoadMorePropertyName = "ItemCanLoadMore";
        public static readonly string ItemIsRefreshingPropertyName = "ItemIsRefreshing";

        #endregion

        #region Exam Properties

        public ObservableCollection<InspectionSummaryDto> ExamsList
        {
            get { return examsList; }
            set { SetProperty(ref examsList, value, ExamsListPropertyName); }
        }
        public InspectionSummaryDto ExamSelectedItem
        {
            get { return examSelectedItem; }
            set { SetProperty(ref examSelectedItem, value, ExamSelectedItemPropertyName); }
        }
        public Command ExamRefreshCommand
        {
            get
            {
                return examRefreshCommand ??
                       (examRefreshCommand = new Command(async () =>
                       {
                           await ExecuteExamRefreshCommand();
                       }));
            }
        }
        /// <summary>
        /// Same sequence as the item refresh: load, advance the offset only on success, then clear
        /// the refreshing flag.
        /// </summary>
        Task ExecuteExamRefreshCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    LoadExams();
                    ExamsPageOffset += PageSize;
                }
                catch (Exception exception)
                {
                    Log.Error(null, exception);
                    ShowErrorMessage();
                }
                ExamIsRefreshing = false;
            });
        }
        public bool ExamCanLoadMore
        {
            get { return examCanLoadMore; }
            set { SetProperty(ref examCanLoadMore, value, ExamCanLoadMorePropertyName); }
        }
        public bool ExamIsRefreshing
        {
            get { return examIsRefreshing; }
            set { SetProperty(ref examIsRefreshing, value, ExamIsRefreshingPropertyName); }
        }

        public static readonly string ExamsListPropertyName = "ExamsList";
        public static readonly string ExamSelectedItemPropertyName = "ExamSelectedItem";
        public static readonly string ExamCanLoadMorePropertyName = "ExamCanLoadMore";
        public static readonly string ExamIsRefreshingPropertyName = "ExamIsRefreshing";

        #endregion

        #region Generic Properties
        
        public string CurrentPage
        {
            get { return currentPage; }
            // The change callback turns a tab switch into a first-time load for that tab.
            set { SetProperty(ref currentPage, value, CurrentPagePropertyName, OnCurrentPageChanged); }
        }

        public static readonly string CurrentPagePropertyName = "CurrentPage";
              

        /// <summary>
        /// Loads a tab only on its first visit: once the list exists, switching back returns at
        /// once and keeps the pages already read. If the load throws, the list stays null, so the
        /// next switch to that tab tries again.
        /// </summary>
        private void OnCurrentPageChanged()
        {
            try
            {
                // These strings must match the values the message handlers and constructor assign.
                if (CurrentPage == "Items")
                {
                    if (ItemsList != null)
                    {
                        return;
                    }

                    LoadItems();
                    // Set rather than added: after this first-page load, the next refresh reads
                    // from row PageSize (15).
                    ItemsPageOffset = PageSize;
                }
                else if (CurrentPage == "Exams")
                {
                    if (ExamsList != null)
                    {
                        return;
                    }

                    LoadExams();
                    // Same as for items: the next exams refresh reads from row 15.
                    ExamsPageOffset = PageSize;
                }
            }
            catch (Exception exception)
            {
                Log.Error(null, exception);
                ShowErrorMessage();
            }
        }

        private void LoadItems()
        {
            // Items are narrowed to the session's division and customer; exams below use only the
            // sync date and paging.
            var tmpList = dataManager.GetAwaitingSyncItems(sessionViewModel.DivisionId,
                sessionViewModel.CustomerId, syncService.LastSyncDate, ItemsPageOffset, PageSize);
            // A refresh appends the new page to the list in place; any other call builds a fresh
            // collection and replaces the bound list.
            if (ItemIsRefreshing)
            {
                foreach (var item in tmpList)
                {
                    ItemsList.Add(item);
                }
            }
            else
            {
                ItemsList = new ObservableCollection<ItemSummaryDto>(tmpList);
            }

            // Full-page check against the offset before it advances. Example: a refresh at offset
            // 15 adds 15 rows to 15, so 30 == 15 + 15 and more may follow; adding 4 gives 19 and
            // turns paging off.
            ItemCanLoadMore = ItemsList.Count > 0 && ItemsList.Count == ItemsPageOffset + PageSize;
        }

        private void LoadExams()
        {
            var tmpList = dataManager.GetAwaitingSyncExams(syncService.LastSyncDate, ExamsPageOffset, PageSize);
            if (ExamIsRefreshing)
            {
                foreach (var item in tmpList)
                {
                    ExamsList.Add(item);
                }
            }
            else
            {
                ExamsList = new ObservableCollection<InspectionSummaryDto>(tmpList);
            }

            // Same full-page rule as for items: an empty list or a short last page gives false.
            ExamCanLoadMore = ExamsList.Count > 0 && ExamsList.Count == ExamsPageOffset + PageSize;
        }

        #endregion

    }
}

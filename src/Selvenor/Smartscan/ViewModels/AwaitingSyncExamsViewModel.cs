/*
 * Shows exams awaiting sync as a list read in pages of PageSize rows, filtered by the sync
 * service's last sync date. InitializeAsync loads the first page, and each later run of the
 * refresh command loads the page at ExamsPageOffset. The page is appended when ExamIsRefreshing is
 * true and replaces the whole list otherwise. All loading runs on the main thread, and
 * ExamCanLoadMore tells the view whether the last page came back full.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Selvenor.Smartscan.Ui.Views;

namespace Selvenor.Smartscan.ViewModels
{
    class AwaitingSyncExamsViewModel : BaseViewModel
    {
        private const int PageSize = 15;

        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;
        private readonly ISyncService syncService;

        private bool examCanLoadMore;
        private bool examIsRefreshing;
        private Command examRefreshCommand;
        private InspectionSummaryDto examSelectedItem;
        private ObservableCollection<InspectionSummaryDto> examsList;
        
        public AwaitingSyncExamsViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;

            dataManager = DependencyService.Get<IDataManager>();
            syncService = DependencyService.Get<ISyncService>();
            // Drops any tab-selection handlers registered for this instance; this class adds none
            // of its own.
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this,Messages.ItemsTabPageSelected);
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this,Messages.ExamsTabPageSelected);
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
        public InspectionSummaryDto ExamSelectedItem
        {
            get { return examSelectedItem; }
            set { SetProperty(ref examSelectedItem, value, ExamSelectedItemPropertyName); }
        }
        public ObservableCollection<InspectionSummaryDto> ExamsList
        {
            get { return examsList; }
            set { SetProperty(ref examsList, value, ExamsListPropertyName); }
        }

        /// <summary>
        /// Start of the next page to read: 0 until the first successful load, then raised by
        /// PageSize after each one.
        /// </summary>
        private int ExamsPageOffset { get; set; }
        private int ItemsPageOffset { get; set; }

        /// <summary>
        /// Navigation data is ignored; the first page is read through the same path as a refresh.
        /// </summary>
        public override Task InitializeAsync(params object[] navigationData)
        {
            return ExecuteExamRefreshCommand();
        }

        Task ExecuteExamRefreshCommand()
        {
            // Runs on the main thread, so the list and property changes below happen on the UI
            // thread. A failed load is logged and shown and leaves the offset.
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    LoadExams();
                    // Moved only after LoadExams has computed ExamCanLoadMore against the offset
                    // of the page just read.
                    ExamsPageOffset += PageSize;
                }
                catch (Exception exception)
                {
                    Log.Error(null, exception);
                    ShowErrorMessage();
                }
                // Cleared on success and failure alike, so the refresh indicator always stops.
                ExamIsRefreshing = false;
            });
        }

        private void LoadExams()
        {
            var tmpList = dataManager.GetAwaitingSyncExams(syncService.LastSyncDate, ExamsPageOffset, PageSize);
            // While refreshing, the new page is added to the existing collection; otherwise a new
            // collection replaces it and the list property raises its change.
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

            // True only when the list holds exactly the rows of every page read so far. Example:
            // offset 0 and 15 rows gives 15 == 0 + 15, so more may exist; 9 rows gives false, as
            // does an empty result.
            ExamCanLoadMore = ExamsList.Count > 0 && ExamsList.Count == ExamsPageOffset + PageSize;
        }

        public static readonly string ExamCanLoadMorePropertyName = "ExamCanLoadMore";
        public static readonly string ExamIsRefreshingPropertyName = "ExamIsRefreshing";
        public static readonly string ExamSelectedItemPropertyName = "ExamSelectedItem";
        public static readonly string ExamsListPropertyName = "ExamsList";
    }
}

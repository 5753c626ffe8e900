/*
 * Backs a three-tab screen of inspection summaries that are overdue, due today and due soon. Each
 * tab is loaded from the data manager in pages of 15 rows for the session's division and customer.
 * Tab-selected messages from the page set CurrentPage, and the first visit to a tab loads its
 * first page, while later visits keep the list already loaded. Every tab has a refresh command
 * that appends the next page while its IsRefreshing flag is set. The overdue and soon-due tabs
 * also have a reload command that starts again from offset zero. A per-tab offset records how many
 * rows have been requested, and CanLoadMore stays true only while every page so far came back
 * full.
 */
namespace Selvenor.Smartscan.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Selvenor.Smartscan.Ui.Views;
    using Xamarin.Forms;

    /// <summary>
    ///     ExamsDue Page View Model.
    /// </summary>
    internal class ExamsDueViewModel : BaseViewModel
    {
        /// <summary>
        /// These names are handed to SetProperty so that change notifications carry the bound
        /// property's name.
        /// </summary>
        public static readonly string OverdueListPropertyName = nameof(OverdueList);
        public static readonly string OverdueSelectedItemPropertyName = nameof(OverdueSelectedItem);
        public static readonly string OverdueCanLoadMorePropertyName = nameof(OverdueCanLoadMore);
        public static readonly string OverdueIsRefreshingPropertyName = nameof(OverdueIsRefreshing);
        public static readonly string OverdueDaysPropertyName = nameof(OverdueDays);

        public static readonly string TodaydueListPropertyName = nameof(TodaydueList);
        public static readonly string TodaydueSelectedItemPropertyName = nameof(TodaydueSelectedItem);
        public static readonly string TodaydueCanLoadMorePropertyName = nameof(TodaydueCanLoadMore);
        public static readonly string TodaydueIsRefreshingPropertyName = nameof(TodaydueIsRefreshing);

        public static readonly string SoondueListPropertyName = nameof(SoondueList);
        public static readonly string SoondueSelectedItemPropertyName = nameof(SoondueSelectedItem);
        public static readonly string SoondueCanLoadMorePropertyName = nameof(SoondueCanLoadMore);
        public static readonly string SoondueIsRefreshingPropertyName = nameof(SoondueIsRefreshing);
        public static readonly string SoondueDaysPropertyName = nameof(SoondueDays);
        public static readonly string CurrentPagePropertyName = nameof(CurrentPage);
        /// <summary>
        /// PageSize is the row count for every query and the step by which each tab's offset
        /// advances.
        /// </summary>
        const int PageSize = 15;
        readonly IDataManager dataManager;
        readonly ISyncService syncService;
        ObservableCollection<InspectionSummaryDto> overdueList;
        InspectionSummaryDto overdueSelectedItem;
        Command overdueRefreshCommand;
        bool overdueCanLoadMore;
        bool overdueIsRefreshing;
        /// <summary>
        /// The overdue day window is passed to GetExamsOverdue. Changing it resets the overdue
        /// offset.
        /// </summary>
        int overdueDays;
        Command overdueReloadCommand;
        ObservableCollection<InspectionSummaryDto> todaydueList;
        InspectionSummaryDto todaydueSelectedItem;
        Command todaydueRefreshCommand;
        bool todaydueCanLoadMore;
        bool todaydueIsRefreshing;

        ObservableCollection<InspectionSummaryDto> soondueList;
        InspectionSummaryDto soondueSelectedItem;
        Command soondueRefreshCommand;
        bool soondueCanLoadMore;
        bool soondueIsRefreshing;
        int soondueDays;
        Command soondueReloadCommand;
        /// <summary>
        /// This holds "Overdue", "Todaydue" or "Soondue". OnCurrentPageChanged compares against
        /// these exact strings, and any other value loads nothing.
        /// </summary>
        string currentPage;
        readonly SessionViewModel sessionViewModel;

        public ExamsDueViewModel()
        {
            this.sessionViewModel = SessionViewModel.Instance;
            this.dataManager = DependencyService.Get<IDataManager>();
            this.syncService = DependencyService.Get<ISyncService>();
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this, Messages.OverdueTabPageSelected);
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this, Messages.TodaydueTabPageSelected);
            MessagingCenter.Unsubscribe<AwaitingSyncPage>(this, Messages.SoondueTabPageSelected);

            // Each subscription is keyed to this instance, and the sender must be an ExamsDuePage.
            // A message only switches CurrentPage, and the property setter does the loading.
            MessagingCenter.Subscribe<ExamsDuePage>(this, Messages.OverdueTabPageSelected, duePage =>
            {
                this.CurrentPage = "Overdue";
            });

            MessagingCenter.Subscribe<ExamsDuePage>(this, Messages.TodaydueTabPageSelected, duePage =>
            {
                this.CurrentPage = "Todaydue";
            });

            MessagingCenter.Subscribe<ExamsDuePage>(this, Messages.SoondueTabPageSelected, duePage =>
            {
                this.CurrentPage = "Soondue";
            });

            // The day windows are written to the fields directly, so their change callbacks don't
            // run during construction.
            this.overdueDays = 7;

            this.soondueDays = 7;
            // This goes through the property so that OnCurrentPageChanged runs and loads the first
            // page of the today-due tab during construction. The day windows are already set by
            // this point.
            this.CurrentPage = "Todaydue";
        }

        /// <summary>
        /// Each offset counts the rows already requested for its tab and is passed to the data
        /// manager as the starting row of the next query. It starts at 0.
        /// </summary>
        int OverduePageOffset { get; set; }
        int TodayduePageOffset { get; set; }
        int SoonduePageOffset { get; set; }

        /// <summary>
        ///     The OverdueList property.
        /// </summary>
        public ObservableCollection<InspectionSummaryDto> OverdueList
        {
            get => this.overdueList;
            set => this.SetProperty(ref this.overdueList, value, OverdueListPropertyName);
        }

        /// <summary>
        ///     The SelectedItem property.
        /// </summary>
        public InspectionSummaryDto OverdueSelectedItem
        {
            get => this.overdueSelectedItem;
            set => this.SetProperty(ref this.overdueSelectedItem, value, OverdueSelectedItemPropertyName);
        }

        /// <summary>
        ///     The RefreshCommand command.
        /// </summary>
        public Command OverdueRefreshCommand => this.overdueRefreshCommand
                                        ?? (this.overdueRefreshCommand = new Command(async () => await this.ExecuteOverdueRefreshCommand()));

        /// <summary>
        /// This runs on the main thread, so the list changes and property notifications happen on
        /// the UI thread. The offset moves forward only after the page has loaded; a failed load
        /// is logged and shown.
        /// </summary>
        Task ExecuteOverdueRefreshCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // The page loads at the current offset and only then advances. For example, an
                    // offset of 15 fetches rows 15 to 29, and the offset becomes 30.
                    this.LoadOverdue();
                    this.OverduePageOffset += PageSize;
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);
                    this.ShowErrorMessage();
                }
                // The refreshing flag is cleared whether the load succeeded or failed.
                this.OverdueIsRefreshing = false;
            });
        }

        /// <summary>
        ///     The CanLoadMore property.
        /// </summary>
        public bool OverdueCanLoadMore
        {
            get => this.overdueCanLoadMore;
            set => this.SetProperty(ref this.overdueCanLoadMore, value, OverdueCanLoadMorePropertyName);
        }

        /// <summary>
        ///     The IsRefreshing property.
        /// </summary>
        public bool OverdueIsRefreshing
        {
            get => this.overdueIsRefreshing;
            set => this.SetProperty(ref this.overdueIsRefreshing, value, OverdueIsRefreshingPropertyName);
        }

        /// <summary>
        ///     The OverdueDays property.
        /// </summary>
        public int OverdueDays
        {
            get => this.overdueDays;
            // OnOverdueDaysChanged is passed as the change callback.
            set => this.SetProperty(ref this.overdueDays, value, OverdueDaysPropertyName, this.OnOverdueDaysChanged);
        }

        void OnOverdueDaysChanged()
        {
            // Only the offset is reset here, and the list is not reloaded. The next load fetches
            // the first page of the new window.
            this.OverduePageOffset = 0;
        }

        /// <summary>
        ///     The ReloadCommand property.
        /// </summary>
        public Command OverdueReloadCommand => this.overdueReloadCommand
                                        ?? (this.overdueReloadCommand = new Command(async () => await this.ExecuteOverdueReloadCommand()));

        /// <summary>
        /// Reloads the overdue tab from its first page.
        /// </summary>
        Task ExecuteOverdueReloadCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // The offset is set to zero before loading and then to PageSize, not
                    // increased, because exactly one page has been requested. IsRefreshing is not
                    // touched, so LoadOverdue replaces or appends according to its current value.
                    this.OverduePageOffset = 0;
                    this.LoadOverdue();
                    this.OverduePageOffset = PageSize;
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);
                    this.ShowErrorMessage();
                }
            });
        }

        /// <summary>
        ///     The TodaydueList property.
        /// </summary>
        public ObservableCollection<InspectionSummaryDto> TodaydueList
        {
            get => this.todaydueList;
            set => this.SetProperty(ref this.todaydueList, value, TodaydueListPropertyName);
        }

        /// <summary>
        ///     The SelectedItem property.
        /// </summary>
        public InspectionSummaryDto TodaydueSelectedItem
        {
            get => this.todaydueSelectedItem;
            set => this.SetProperty(ref this.todaydueSelectedItem, value, TodaydueSelectedItemPropertyName);
        }

        /// <summary>
        ///     The RefreshCommand command.
        /// </summary>
        public Command TodaydueRefreshCommand => this.todaydueRefreshCommand
                                        ?? (this.todaydueRefreshCommand = new Command(async () => await this.ExecuteTodaydueRefreshCommand()));

        /// <summary>
        /// Follows the overdue refresh pattern for the today-due tab, which has no day window.
        /// </summary>
        Task ExecuteTodaydueRefreshCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // The today-due page loads at the current offset before the offset moves
                    // forward by one page.
                    this.LoadTodaydue();
                    this.TodayduePageOffset += PageSize;
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);
                    this.ShowErrorMessage();
                }
                // The refreshing flag is cleared even after a failed load.
                this.TodaydueIsRefreshing = false;
            });
        }

        /// <summary>
        ///     The CanLoadMore property.
        /// </summary>
        public bool TodaydueCanLoadMore
        {
            get => this.todaydueCanLoadMore;
            set => this.SetProperty(ref this.todaydueCanLoadMore, value, TodaydueCanLoadMorePropertyName);
        }

        /// <summary>
        ///     The IsRefreshing property.
        /// </summary>
        public bool TodaydueIsRefreshing
        {
            get => this.todaydueIsRefreshing;
            set => this.SetProperty(ref this.todaydueIsRefreshing, value, TodaydueIsRefreshingPropertyName);
        }

        /// <summary>
        ///     The SoondueList property.
        /// </summary>
        public ObservableCollection<InspectionSummaryDto> SoondueList
        {
            get => this.soondueList;
            set => this.SetProperty(ref this.soondueList, value, SoondueListPropertyName);
        }

        /// <summary>
        ///     The SelectedItem property.
        /// </summary>
        public InspectionSummaryDto SoondueSelectedItem
        {
            get => this.soondueSelectedItem;
            set => this.SetProperty(ref this.soondueSelectedItem, value, SoondueSelectedItemPropertyName);
        }

        /// <summary>
        ///     The RefreshCommand command.
        /// </summary>
        public Command SoondueRefreshCommand => this.soondueRefreshCommand
                                        ?? (this.soondueRefreshCommand = new Command(async () => await this.ExecuteSoondueRefreshCommand()));

        /// <summary>
        /// Follows the overdue refresh pattern for the soon-due tab.
        /// </summary>
        Task ExecuteSoondueRefreshCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    this.LoadSoondue();
                    this.SoonduePageOffset += PageSize;
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);
                    this.ShowErrorMessage();
                }
                // The refreshing flag is cleared even after a failed load.
                this.SoondueIsRefreshing = false;
            });
        }

        /// <summary>
        ///     The CanLoadMore property.
        /// </summary>
        public bool SoondueCanLoadMore
        {
            get => this.soondueCanLoadMore;
            set => this.SetProperty(ref this.soondueCanLoadMore, value, SoondueCanLoadMorePropertyName);
        }

        /// <summary>
        ///     The IsRefreshing property.
        /// </summary>
        public bool SoondueIsRefreshing
        {
            get => this.soondueIsRefreshing;
            set => this.SetProperty(ref this.soondueIsRefreshing, value, SoondueIsRefreshingPropertyName);
        }

        /// <summary>
        ///     The SoondueDays property.
        /// </summary>
        public int SoondueDays
        {
            get => this.soondueDays;
            set => this.SetProperty(ref this.soondueDays, value, SoondueDaysPropertyName, this.OnSoondueDaysChanged);
        }

        void OnSoondueDaysChanged()
        {
            // Only the offset is reset, so the next soon-due load starts from the first page of
            // the new window.
            this.SoonduePageOffset = 0;
        }

        /// <summary>
        ///     The ReloadCommand property.
        /// </summary>
        public Command SoondueReloadCommand => this.soondueReloadCommand
                                        ?? (this.soondueReloadCommand = new Command(async () => await this.ExecuteSoondueReloadCommand()));

        /// <summary>
        /// Reloads the soon-due tab from its first page, leaving IsRefreshing as it is.
        /// </summary>
        Task ExecuteSoondueReloadCommand()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    this.SoonduePageOffset = 0;
                    this.LoadSoondue();
                    this.SoonduePageOffset = PageSize;
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);
                    this.ShowErrorMessage();
                }
            });
        }

        public string CurrentPage
        {
            get => this.currentPage;
            // OnCurrentPageChanged is passed as the change callback, so switching tabs can trigger
            // the first load.
            set => this.SetProperty(ref this.currentPage, value, CurrentPagePropertyName, this.OnCurrentPageChanged);
        }

        void OnCurrentPageChanged()
        {
            try
            {
                // At most one branch matches, because CurrentPage holds a single value.
                if (CurrentPage == @"Overdue")
                {
                    // A non-null list means the tab was already loaded, so its list and offset are
                    // kept as they are.
                    if (this.OverdueList != null)
                    {
                        return;
                    }
                    this.LoadOverdue();
                    // The offset is set only after a successful first load, because a thrown
                    // exception skips this assignment.
                    this.OverduePageOffset = PageSize;
                }

                if (CurrentPage == @"Todaydue")
                {
                    if (this.TodaydueList != null)
                    {
                        return;
                    }
                    this.LoadTodaydue();
                    this.TodayduePageOffset = PageSize;
                }

                if (CurrentPage == @"Soondue")
                {
                    if (this.SoondueList != null)
                    {
                        return;
                    }
                    this.LoadSoondue();
                    this.SoonduePageOffset = PageSize;
                }
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Queries one overdue page using the session's division and customer, the day window, the
        /// current offset and PageSize.
        /// </summary>
        void LoadOverdue()
        {
            IEnumerable<InspectionSummaryDto> list = this.dataManager.GetExamsOverdue(this.sessionViewModel.DivisionId,
                                                                               this.sessionViewModel.CustomerId, this.OverdueDays,
                                                                               this.OverduePageOffset, PageSize);
            // While refreshing, the new rows are appended to the existing list. Otherwise the list
            // is replaced, which raises OverdueList.
            if (this.OverdueIsRefreshing)
            {
                foreach (var exam in list)
                {
                    this.OverdueList.Add(exam);
                }
            }
            else
            {
                this.OverdueList = new ObservableCollection<InspectionSummaryDto>(list);
            }

            // The offset here is still the value used for the query. For example, at offset 0 a
            // page of 15 rows gives 15 == 0 + 15, so CanLoadMore is true. A refresh at offset 15
            // that returns 6 rows gives 21 against 30, so it is false. An empty list is always
            // false.
            this.OverdueCanLoadMore = this.OverdueList.Count > 0 && this.OverdueList.Count == this.OverduePageOffset + PageSize;
        }

        void LoadTodaydue()
        {
            // The today-due query takes no day window, only the division, customer, offset and
            // page size.
            IEnumerable<InspectionSummaryDto> list = this.dataManager.GetExamsTodaydue(this.sessionViewModel.DivisionId,
                                                                                 this.sessionViewModel.CustomerId,
                                                                                 this.TodayduePageOffset, PageSize);
            if (this.TodaydueIsRefreshing)
            {
                foreach (var exam in list)
                {
                    this.TodaydueList.Add(exam);
                }
            }
            else
            {
                this.TodaydueList = new ObservableCollection<InspectionSummaryDto>(list);
            }

            // Today-due pages are full-page tested the same way: the count must equal offset plus
            // PageSize.
            this.TodaydueCanLoadMore = this.TodaydueList.Count > 0 && this.TodaydueList.Count == this.TodayduePageOffset + PageSize;
        }

        void LoadSoondue()
        {
            // Queries one soon-due page with the soon-due day window.
            IEnumerable<InspectionSummaryDto> list = this.dataManager.GetExamsSoondue(this.sessionViewModel.DivisionId,
                                                                               this.sessionViewModel.CustomerId, this.SoondueDays,
                                                                               this.SoonduePageOffset, PageSize);
            if (this.SoondueIsRefreshing)
            {
                foreach (var exam in list)
                {
                    this.SoondueList.Add(exam);
                }
            }
            else
            {
                this.SoondueList = new ObservableCollection<InspectionSummaryDto>(list);
            }

            // CanLoadMore is true only while every soon-due page so far came back full.
            this.SoondueCanLoadMore = this.SoondueList.Count > 0 && this.SoondueList.Count == this.SoonduePageOffset + PageSize;
        }
    }
}

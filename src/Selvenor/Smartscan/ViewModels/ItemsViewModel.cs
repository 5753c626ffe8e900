/*
 * Backs an items screen with two modes: a search by serial number or scan id that accepts wildcard
 * patterns, and a lookup filtered by a group, sub-group and description cascade and, optionally,
 * by the session's location. Both modes load pages of PageSize items from IDataManager into
 * observable lists. Their refresh commands fetch the next page on a background task and append it
 * to the bound collection on the main thread. QueueSummary is re-read when the items page appears,
 * when an ItemAdded message arrives, or when an item is queued by command. MessagingCenter
 * subscriptions made in the constructor connect those page events to this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Selvenor.Smartscan.Ui.Views;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
  internal class ItemsViewModel : BaseViewModel
  {
    /// <summary>
    /// Property names passed to SetProperty for change notification; each must equal its property's
    /// name so that bindings refresh.
    /// </summary>
    public const string ScanIdPropertyName = "ScanId";
    public const string SerialNoPropertyName = "SerialNo";
    public static readonly string CanLoadMoreLookupPropertyName = "CanLoadMoreLookup";
    public static readonly string DescriptionIdPropertyName = "DescriptionId";
    public static readonly string DescriptionsListPropertyName = "DescriptionsList";
    public static readonly string GroupIdPropertyName = "GroupId";
    public static readonly string GroupsListPropertyName = "GroupsList";
    public static readonly string IsRefreshingLookupPropertyName = "IsRefreshingLookup";
    public static readonly string LookupItemsListPropertyName = "LookupItemsList";
    public static readonly string ShouldApplyLocationFiltersPropertyName = "ShouldApplyLocationFilters";
    public static readonly string SubGroupIdPropertyName = "SubGroupId";
    public static readonly string SubGroupsListPropertyName = "SubGroupsList";
    public static readonly string CanLoadMoreSearchPropertyName = "CanLoadMoreSearch";

    public static readonly string IsRefreshingSearchPropertyName = "IsRefreshingSearch";

    public static readonly string QueueSummaryPropertyName = "QueueSummary";

    public static readonly string SearchItemsListPropertyName = "SearchItemsList";

    #region Items search

    /// <summary>
    /// Resolves the session and services first, because the handlers subscribed below use them as
    /// soon as a message arrives.
    /// </summary>
    public ItemsViewModel()
    {
      sessionViewModel = SessionViewModel.Instance;
      dataManager = DependencyService.Get<IDataManager>();
      barcodeService = DependencyService.Get<IBarcodeService>();

      SearchItemsList = new ObservableCollection<ItemSummaryDto>();
      CanLoadMoreSearch = true;

      CanLoadMoreLookup = true;
      LookupItemsList = new ObservableCollection<ItemSummaryDto>();

      FilteredBySerialNo = true;

      // Removes any earlier subscription this instance holds for these messages before
      // subscribing, so a handler is not registered twice.
      MessagingCenter.Unsubscribe<BaseViewModel, Guid>(this, Messages.ItemAdded);
      MessagingCenter.Unsubscribe<ItemsPage>(this, Messages.ItemsLookupPageSelected);
      MessagingCenter.Unsubscribe<ItemsPage>(this, Messages.ItemsPageAppearing);
      MessagingCenter.Subscribe<BaseViewModel, Guid>(this, Messages.ItemAdded,
        (BaseViewModel mv, Guid itemId) => OnQueueItem(itemId));
      MessagingCenter.Subscribe<ItemsPage>(this, Messages.ItemsLookupPageSelected,
        (ItemsPage itemsPage) => OnItemsLookupPageSelected());
      MessagingCenter.Subscribe<ItemsPage>(this, Messages.ItemsPageAppearing,
        (ItemsPage itemsPage) => OnItemsPageAppearing());
      // Both paging flags end up false, so no more pages can be loaded until a search or lookup
      // has run and set them from its first page.
      CanLoadMoreSearch = false;
      CanLoadMoreLookup = false;
    }

    /// <summary>
    /// Re-reads the queue summary whenever the items page appears, so the count reflects items
    /// queued from other screens.
    /// </summary>
    private void OnItemsPageAppearing()
    {
      try
      {
        // TopQueueSerialNo (5) is passed along with the user and customer to limit the summary.
        QueueSummary = dataManager.GetQueueSummary(SessionViewModel.User.ID,
          SessionViewModel.Instance.CustomerId, TopQueueSerialNo);
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
    }

    public bool CanLoadMoreSearch
    {
      get => canLoadMoreSearch;
      set => SetProperty(ref canLoadMoreSearch, value,
        CanLoadMoreSearchPropertyName);
    }

    /// <summary>
    /// gets the add item command
    /// </summary>
    public Command AddItemCommand => addItemCommand ??
                                     (addItemCommand =
                                       new Command(async serial =>
                                         await ExecuteAddItemCommand((string)serial)));

    /// <summary>
    /// gets the home command
    /// </summary>
    public Command HomeCommand => homeCommand ??
                                  (homeCommand =
                                    new Command(async () => await ExecuteHomeCommand()));

    /// <summary>
    /// gets the search refresh command
    /// </summary>
    public Command SearchRefreshCommand => searchRefreshCommand ??
                                           (searchRefreshCommand = new Command(async () =>
                                             await ExecuteSearchRefreshCommand(),
                                             () => !IsRefreshingSearch));

    public bool IsRefreshingSearch
    {
      get => isRefreshingSearch;
      set => SetProperty(ref isRefreshingSearch, value,
        IsRefreshingSearchPropertyName);
    }

    /// <summary>
    /// gets the next command
    /// </summary>
    public Command NextCommand => nextCommand ??
                                  (nextCommand =
                                    new Command(async () => await ExecuteNextCommand()));

    /// <summary>
    /// gets the queue item command
    /// </summary>
    public Command QueueItemCommand => queueItemCommand ??
                                       (queueItemCommand = new Command(async id =>
                                         await ExecuteQueueItemCommand(id)));

    /// <summary>
    /// gets the scan search id command
    /// </summary>
    public Command ScanScanIdCommand => scanScanIdCommand ??
                                        (scanScanIdCommand =
                                          new Command(async () =>
                                            await ExecuteScanScanIdCommand()));

    /// <summary>
    /// gets the search id command
    /// </summary>
    public Command SearchScanIdCommand => searchScanIdCommand ??
                                          (searchScanIdCommand = new Command(async () =>
                                            await ExecuteSearchScanIdCommand(ScanId)));

    /// <summary>
    /// gets the search serial no command
    /// </summary>
    public Command SearchSerialNoCommand => searchSerialNoCommand ??
                                            (searchSerialNoCommand = new Command(async () =>
                                            {
                                              // IsBusy is cleared after the catch, so it is reset
                                              // whether or not the search throws.
                                              IsBusy = true;
                                              try
                                              {
                                                await ExecuteSearchSerialNoCommand(SerialNo);
                                              }
                                              catch (Exception exception)
                                              {
                                                Log.Error(null, exception);
                                                ShowErrorMessage();
                                              }
                                              IsBusy = false;
                                            }));

    /// <summary>
    /// gets the view queue command
    /// </summary>
    public Command ViewQueueCommand => viewQueueCommand ??
                                       (viewQueueCommand =
                                         new Command(async () =>
                                           await ExecuteViewQueueCommand()));

    /// <summary>
    /// Key is read as the number of queued items; ExecuteNextCommand only proceeds when it is above
    /// zero.
    /// </summary>
    public KeyValuePair<int, IEnumerable<string>> QueueSummary
    {
      get => queueSummary;
      set => SetProperty(ref queueSummary, value, QueueSummaryPropertyName);
    }

    /// <summary>
    /// gets or sets a scan id
    /// </summary>
    public string ScanId
    {
      get => scanId;
      set => SetProperty(ref scanId, value, ScanIdPropertyName);
    }

    /// <summary>
    /// gets or sets the search items list
    /// </summary>
    public ObservableCollection<ItemSummaryDto> SearchItemsList
    {
      get => searchItemsList;
      set => SetProperty(ref searchItemsList, value, SearchItemsListPropertyName);
    }

    /// <summary>
    /// gets or sets a serial no
    /// </summary>
    public string SerialNo
    {
      get => serialNo;
      set => SetProperty(ref serialNo, value, SerialNoPropertyName);
    }

    /// <summary>
    /// Records which kind of search produced the current list, so that a refresh repeats the same
    /// kind; it starts true.
    /// </summary>
    private bool FilteredBySerialNo { get; set; }

    /// <summary>
    /// Offset of the last page appended to SearchItemsList; a new search resets it to 0 and each
    /// refresh adds PageSize.
    /// </summary>
    private int PageOffsetSearch { get; set; }

    /// <summary>
    /// parses a search pattern and builds the esql condition for the search operation
    /// </summary>
    /// <param name="pattern">
    /// the pattern to interprete
    /// </param>
    /// <returns>
    /// the esql operator (=, LIKE) to use + the esql expression
    /// </returns>
    private static KeyValuePair<string, string> ParseSearchPattern(string pattern)
    {
      // Translates the user's wildcard syntax into a LIKE expression: '!' matches any run of
      // characters and '?' matches exactly one. Literal '%' and '_' are backslash-escaped, so
      // typing them never acts as a wildcard. Example: "AB!7?" gives ("LIKE", "AB%7_"), and "A_1"
      // gives ("=", "A_1"). Null is treated as empty, which yields ("=", "").
      if (string.IsNullOrEmpty(pattern))
        pattern = string.Empty;

      var expression = string.Empty;
      // Stays "=" unless a '!' or '?' wildcard is seen, at which point the pattern is sent to the
      // pattern query.
      var sqlOperator = "=";
      for (int l = pattern.Length, i = 0; i < l; i++)
      {
        switch (pattern[i])
        {
          case '%':
            expression += "\\%";
            continue;
          case '_':
            expression += "\\_";
            continue;
          case '!':
            expression += "%";
            sqlOperator = "LIKE";
            continue;
          case '?':
            expression += "_";
            sqlOperator = "LIKE";
            continue;
          // A backslash escapes only a following '!' or '?'. That pair is copied as is and both
          // characters are consumed. Any other backslash, including a trailing one, becomes an
          // escaped backslash, and the next character is processed normally.
          case '\\':
            if (i + 1 >= l)
            {
              expression += "\\\\";
              continue;
            }

            // Example: "A\!B" gives "A\!B" with "=", and the unescape below turns it into "A!B",
            // so a literal '!' is matched exactly.
            var next = pattern[i + 1];
            if (next == '!' || next == '?')
            {
              expression += pattern[i].ToString() + next;
              i++;
            }
            else expression += "\\\\";

            continue;
        }
        // Characters with no special meaning are copied unchanged.
        expression += pattern[i].ToString();
      }

      // The expression is bound as a parameter, and only LIKE reads the backslash escapes, so the
      // exact match takes the text without them.
      if (sqlOperator == "=")
        expression = Regex.Replace(expression, @"\\(.)", "$1", RegexOptions.Singleline);
      return new KeyValuePair<string, string>(sqlOperator, expression);
    }

    /// <summary>
    /// The search text is forwarded as the navigation parameter, so the add page can start from the
    /// serial or scan id that found nothing.
    /// </summary>
    private async Task ExecuteAddItemCommand(string serial)
    {
      try
      {
        await NavigationService.NavigateToAsync<ItemAddViewModel>(serial);
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
    }

    /// <summary>
    /// Clears the navigation back stack rather than pushing a new page.
    /// </summary>
    private async Task ExecuteHomeCommand()
    {
      await NavigationService.RemoveBackStackAsync();
    }

    private async Task ExecuteNextCommand()
    {
      try
      {
        // The queue count comes from QueueSummary, which is updated whenever an item is queued or
        // the page appears.
        if (QueueSummary.Key > 0)
        {
          // A single CertifyViewModel is shared by the detail page and the queue menu page, so
          // choosing an item in the menu drives the detail page.
          var vm = new CertifyViewModel();
          var page = new CertifyPage(vm);
          var queuePage = new CertifyQueuePage(vm);
          var mp = Application.Current.MainPage as MainPage;
          if (mp != null)
          {
            mp.Master = queuePage;
            // On phones the master pane overlays the detail page, so it is closed after a queue
            // entry is selected.
            queuePage.AddMenuListViewItemSelectedEventHandler((s, e) =>
            {
              if (Device.Idiom == TargetIdiom.Phone) mp.IsPresented = false;
            });
          }
          await NavigationService.NavigateToAsync(page);
          // After navigation the first queued item is selected, so the certify page opens on an
          // item.
          vm.SelectedItem = vm.Queue.First();
          return;
        }
        await Dialog.AlertAsync("Please add some items in the queue.", "Empty queue");
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
    }

    /// <summary>
    /// The command parameter is cast to Guid and the item is queued on a thread-pool task; the
    /// returned task completes once the summary has been re-read.
    /// </summary>
    private Task ExecuteQueueItemCommand(object itemId)
    {
      try
      {
        return Task.Run(() => OnQueueItem((Guid)itemId));
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        return Dialog.AlertAsync("Queueing item failed!");
      }
    }

    private async Task ExecuteSearchSerialNoCommand(string pattern)
    {
      // An empty serial box does nothing, leaving the current results and paging state as they
      // are.
      if (string.IsNullOrEmpty(pattern)) return;

      // Loads page 0, then stores the pattern and mode so a refresh can continue from them.
      // Example: 15 results set CanLoadMoreSearch to true (15 >= 15); 9 results set it to false.
      var items = FindItemsBySerialNo(pattern, 0, PageSize).ToList();
      currentSearchPattern = pattern;
      FilteredBySerialNo = true;
      PageOffsetSearch = 0;
      SearchItemsList = new ObservableCollection<ItemSummaryDto>(items);
      CanLoadMoreSearch = items.Count >= PageSize;
      // When nothing matches, the user is offered to create an item with the typed pattern as its
      // serial.
      if (!items.Any())
      {
        var addOption =
          await Dialog.ConfirmAsync("Would you like to create one now?", "No item found", "YES",
            "NO");
        if (addOption) await ExecuteAddItemCommand(pattern);
      }
    }

    private void RefreshSearchSerialNo(string pattern)
    {
      // Requests the page after the current offset. With 15 items loaded at offset 0, this asks
      // for items 15 to 29.
      var newItems = FindItemsBySerialNo(pattern, PageOffsetSearch + PageSize, PageSize).ToList();
      var totalCount = SearchItemsList.Count + newItems.Count;
      // SearchItemsList is bound to the UI, so items are added on the main thread. totalCount is
      // computed beforehand, because the additions may not have run yet.
      Device.BeginInvokeOnMainThread(() =>
      {
        foreach (var newItem in newItems) SearchItemsList.Add(newItem);
      });
      PageOffsetSearch += PageSize;
      // Example: 15 loaded and 15 fetched give total 30 and offset 15, so 30 >= 30 keeps loading
      // on. Fetching only 4 gives 19 >= 30, which turns it off.
      CanLoadMoreSearch = totalCount >= PageOffsetSearch + PageSize;
    }

    private async Task ExecuteScanScanIdCommand()
    {
      try
      {
        // The scanner is handed the navigation service; a null or empty result is reported as no
        // barcode read.
        var barcode = await barcodeService.Scan(NavigationService);
        if (!string.IsNullOrEmpty(barcode))
        {
          // The scanned value is copied into ScanId so the entry field shows what was searched.
          ScanId = barcode;
          await ExecuteSearchScanIdCommand(barcode);
          return;
        }
        await Dialog.AlertAsync("No barcode read.", "Barcode scan", "OK");
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
    }

    private async Task ExecuteSearchScanIdCommand(string pattern)
    {
      // Mirrors the serial number search, but looks items up by scan id and handles its own IsBusy
      // and errors.
      if (string.IsNullOrEmpty(pattern)) return;

      IsBusy = true;
      try
      {
        var items = FindItemsByScanId(pattern, 0, PageSize).ToList();
        currentSearchPattern = pattern;
        // Marks the current list as a scan id search, so a refresh calls RefreshSearchScanId.
        FilteredBySerialNo = false;
        PageOffsetSearch = 0;
        SearchItemsList = new ObservableCollection<ItemSummaryDto>(items);
        CanLoadMoreSearch = items.Count >= PageSize;
        if (!items.Any())
        {
          var addOption =
            await Dialog.ConfirmAsync("Would you like to create one now?", "No item found", "YES",
              "NO");
          if (addOption) await ExecuteAddItemCommand(pattern);
        }
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
      IsBusy = false;
    }

    /// <summary>
    /// Same paging arithmetic as RefreshSearchSerialNo, but against the scan id queries.
    /// </summary>
    private void RefreshSearchScanId(string pattern)
    {
      var newItems = FindItemsByScanId(pattern, PageOffsetSearch + PageSize, PageSize).ToList();
      var totalCount = SearchItemsList.Count + newItems.Count;
      Device.BeginInvokeOnMainThread(() =>
      {
        foreach (var newItem in newItems) SearchItemsList.Add(newItem);
      });
      PageOffsetSearch += PageSize;
      CanLoadMoreSearch = totalCount >= PageOffsetSearch + PageSize;
    }

    /// <summary>
    /// Runs on a thread-pool task so the data queries do not block the UI; the collection updates
    /// inside are dispatched back to the main thread.
    /// </summary>
    private async Task ExecuteSearchRefreshCommand()
    {
      await Task.Run(() =>
      {
        IsBusy = true;
        // Before any search has run there is no pattern, so the refresh only clears its flags.
        if (string.IsNullOrEmpty(currentSearchPattern))
        {
          IsRefreshingSearch = false;
          IsBusy = false;
          return;
        }
        try
        {
          // Repeats whichever search kind last filled the list, continuing with the same pattern.
          if (FilteredBySerialNo) RefreshSearchSerialNo(currentSearchPattern);
          else RefreshSearchScanId(currentSearchPattern);
        }
        catch (Exception exception)
        {
          Log.Error(null, exception);
          ShowErrorMessage();
        }
        // IsRefreshingSearch is cleared on every path, which stops the refresh indicator and lets
        // the command's can-execute check pass again.
        IsRefreshingSearch = false;
        IsBusy = false;
      });
    }

    private async Task ExecuteViewQueueCommand()
    {
      try
      {
        await NavigationService.NavigateToAsync<QueueViewModel>();
      }
      catch (Exception exception)
      {
        Log.Error(null, exception);
        ShowErrorMessage();
      }
    }

    /// <summary>
    /// ParseSearchPattern picks the query: a LIKE result goes to the pattern lookup, and "=" goes
    /// to the exact lookup with the escapes removed. Both are scoped to the session's division and
    /// customer.
    /// </summary>
    private IEnumerable<ItemSummaryDto> FindItemsByScanId(string pattern, int pageOffsetSearch,
      int pageSize)
    {
      var parsed = ParseSearchPattern(pattern);
      return parsed.Key == "LIKE"
        ? dataManager.FindItemsByScanIdPattern(sessionViewModel.DivisionId,
          sessionViewModel.CustomerId, parsed.Value, pageOffsetSearch, pageSize)
        : dataManager.FindItemsByScanId(sessionViewModel.DivisionId, sessionViewModel.CustomerId,
          parsed.Value, pageOffsetSearch, pageSize);
    }

    /// <summary>
    /// Same dispatch as FindItemsByScanId, using the serial number queries.
    /// </summary>
    private IEnumerable<ItemSummaryDto> FindItemsBySerialNo(string pattern, int pageOffsetSearch,
      int pageSize)
    {
      var parsed = ParseSearchPattern(pattern);
      return parsed.Key == "LIKE"
        ? dataManager.FindItemsBySerialNoPattern(sessionViewModel.DivisionId,
          sessionViewModel.CustomerId, parsed.Value, pageOffsetSearch, pageSize)
        : dataManager.FindItemsBySerialNo(sessionViewModel.DivisionId, sessionViewModel.CustomerId,
          parsed.Value, pageOffsetSearch, pageSize);
    }

    /// <summary>
    /// Queues the item for the current user and customer, then re-reads the summary so QueueSummary
    /// shows the new count. It is reached both from the ItemAdded message and from
    /// QueueItemCommand.
    /// </summary>
    private void OnQueueItem(Guid itemId)
    {
      dataManager.QueueItem(itemId, SessionViewModel.User.ID, sessionViewModel.CustomerId);
      QueueSummary =
        dataManager.GetQueueSummary(SessionViewModel.User.ID, sessionViewModel.CustomerId,
        TopQueueSerialNo);
    }

    #endregion

    #region Items lookup

    /// <summary>
    /// gets or sets a group id
    /// </summary>
    public Guid? GroupId
    {
      get => groupId;
      // OnGroupIdChanged is handed to SetProperty as its change callback; it starts the cascade
      // that reloads sub-groups, then descriptions, then the lookup list.
      set => SetProperty(ref groupId, value, GroupIdPropertyName, OnGroupIdChanged);
    }

    /// <summary>
    /// gets or sets a subGroup id
    /// </summary>
    public Guid? SubGroupId
    {
      get => subGroupId;
      // Its callback reloads the descriptions for the new sub-group and then the lookup list.
      set => SetProperty(ref subGroupId, value, SubGroupIdPropertyName, OnSubGroupIdChanged);
    }

    /// <summary>
    /// gets or sets a description id
    /// </summary>
    public Guid? DescriptionId
    {
      get => descriptionId;
      // Its callback reloads only the lookup list, since descriptions are the last level of the
      // cascade.
      set => SetProperty(ref descriptionId, value, DescriptionIdPropertyName,
        OnDescriptionIdChanged);
    }

    /// <summary>
    /// gets a groups list
    /// </summary>
    public IList<SelectOption<Guid>> GroupsList
    {
      get => groupsList;
      set => SetProperty(ref groupsList, value, GroupsListPropertyName);
    }

    /// <summary>
    /// gets a subGroups list
    /// </summary>
    public IList<SelectOption<Guid>> SubGroupsList
    {
      get => subGroupsList;
      set => SetProperty(ref subGroupsList, value, SubGroupsListPropertyName);
    }

    /// <summary>
    /// gets a descriptions list
    /// </summary>
    public IList<SelectOption<Guid>> DescriptionsList
    {
      get => descriptionsList;
      set => SetProperty(ref descriptionsList, value, DescriptionsListPropertyName);
    }

    /// <summary>
    /// gets or sets the paging offset
    /// </summary>
    private int PageOffsetLookup { get; set; }

    public bool CanLoadMoreLookup
    {
      get => canLoadMoreLookup;
      set => SetProperty(ref canLoadMoreLookup, value,
        CanLoadMoreLookupPropertyName);
    }

    public bool IsRefreshingLookup
    {
      get => isRefreshingLookup;
      set => SetProperty(ref isRefreshingLookup, value,
        IsRefreshingLookupPropertyName);
    }

    /// <summary>
    /// gets or sets the items list
    /// </summary>
    public ObservableCollection<ItemSummaryDto> LookupItemsList
    {
      get => lookupItemsList;
      set => SetProperty(ref lookupItemsList, value, LookupItemsListPropertyName);
    }

    /// <summary>
    /// gets the look refresh command
    /// </summary>
    public Command LookupRefreshCommand
    {
      get
      {
        return lookupRefreshCommand ?? (lookupRefreshCommand = new Command(async () =>
          await ExecuteLookupRefreshCommand(), () => !IsRefreshingLookup));
      }
    }

    /// <summary>
    /// gets or sets ShouldApplyLocationFilters flag
    /// </summary>
    public bool ShouldApplyLocationFilters
    {
      get => shouldApplyLocationFilters;
      // Turning location filtering on or off reloads the lookup list from page 0 with the new
      // filter.
      set => SetProperty(ref shouldApplyLocationFilters, value, ShouldApplyLocationFiltersPropertyName, OnShouldApplyLocationFilters);
    }

    /// <summary>
    /// Appends the next lookup page with the same arithmetic as the search refresh. Example: 15
    /// loaded at offset 0 and 15 fetched give offset 15 and 30 &gt;= 30, so loading stays on.
    /// </summary>
    private Task ExecuteLookupRefreshCommand()
    {
      return Task.Run(() =>
      {
        IsBusy = true;
        try
        {
          var newItems = LookupItems(PageOffsetLookup + PageSize, PageSize).ToList();
          var totalCount = LookupItemsList.Count + newItems.Count;
          // LookupItemsList is bound to the UI, so it is changed on the main thread; totalCount is
          // taken beforehand.
          Device.BeginInvokeOnMainThread(() =>
          {
            foreach (var newItem in newItems) LookupItemsList.Add(newItem);
          });
          PageOffsetLookup = PageOffsetLookup + PageSize;
          CanLoadMoreLookup = totalCount >= PageOffsetLookup + PageSize;
        }
        catch (Exception exception)
        {
          Log.Error(null, exception);
          ShowErrorMessage();
        }
        IsRefreshingLookup = false;
        IsBusy = false;
      });
    }

    /// <summary>
    /// Groups are loaded only the first time the lookup page is selected; once GroupsList is set,
    /// later selections return at once.
    /// </summary>
    public void OnItemsLookupPageSelected()
    {
      if (GroupsList != null) return;
      GroupsList =
        new SelectOptionsCollection<Guid>(dataManager.GetGroupsList());
      // Runs the cascade once, so the sub-group, description and item lists are filled for the
      // current selection.
      OnGroupIdChanged();
    }

    private void OnGroupIdChanged()
    {
      // With no group selected, the sub-group list is empty rather than null, which keeps bindings
      // valid.
      SubGroupsList = GroupId == null
        ? new SelectOptionsCollection<Guid>()
        : new SelectOptionsCollection<Guid>(dataManager.GetSubGroupsList(GroupId.Value));
      OnSubGroupIdChanged();
    }

    private void OnSubGroupIdChanged()
    {
      // With no sub-group selected, the description list is empty; the lookup list is then
      // reloaded either way.
      DescriptionsList = SubGroupId == null
        ? new SelectOptionsCollection<Guid>()
        : new SelectOptionsCollection<Guid>(dataManager.GetDescriptionsList(SubGroupId.Value));
      OnDescriptionIdChanged();
    }

    /// <summary>
    /// Each filter change restarts paging at 0 and replaces the list rather than appending to it.
    /// </summary>
    private void OnDescriptionIdChanged()
    {
      try
      {
        IsBusy = true;
        PageOffsetLookup = 0;
        // Each call issues a fresh query for page 0. CanLoadMoreLookup is true only when a full
        // page of 15 came back.
        var items = LookupItems(0, PageSize).ToList();
        LookupItemsList = new ObservableCollection<ItemSummaryDto>(items);
        CanLoadMoreLookup = items.Count >= PageSize;
        IsBusy = false;
      }
      catch (Exception exception)
      {
        // IsBusy is reset in this branch too, so a failed lookup does not leave the busy state
        // set.
        Log.Error("Error", exception);
        ShowErrorMessage();
        IsBusy = false;
      }
    }

    /// <summary>
    /// Reuses the page-0 reload, so the filter change is applied from the first page.
    /// </summary>
    private void OnShouldApplyLocationFilters()
    {
      OnDescriptionIdChanged();
    }

    /// <summary>
    /// Chooses the data manager query from the deepest selected inventory level and, if enabled,
    /// the session location.
    /// </summary>
    private IEnumerable<ItemSummaryDto> LookupItems(int pageOffset, int pageSize)
    {
      IEnumerable<ItemSummaryDto> items;
      Guid? selectedInventoryId = null;
      Guid? selectedLocationId = null;

      // The most specific non-empty selection wins. With a description and a group both chosen,
      // only the description id is sent; Guid.Empty counts as unselected.
      if (DescriptionId != null && DescriptionId.Value != Guid.Empty)
        selectedInventoryId = DescriptionId;
      else if (SubGroupId != null && SubGroupId.Value != Guid.Empty)
        selectedInventoryId = SubGroupId;
      else if (GroupId != null && GroupId.Value != Guid.Empty)
        selectedInventoryId = GroupId;

      // A non-empty sub-location takes precedence over the location; if both are empty, no
      // location is used.
      if (sessionViewModel.SubLocationId != null && sessionViewModel.SubLocationId.Value != Guid.Empty)
        selectedLocationId = sessionViewModel.SubLocationId.Value;
      else if (sessionViewModel.LocationId != Guid.Empty)
        selectedLocationId = sessionViewModel.LocationId;

      // With location filtering off, any location is ignored, and the query uses the inventory id
      // or, failing that, everything for the division and customer.
      if (!ShouldApplyLocationFilters)
      {
        if (selectedInventoryId == null)
          items = dataManager.FindItems(sessionViewModel.DivisionId, sessionViewModel.CustomerId, pageOffset, pageSize);
        else
          items = dataManager.FindItemsByGroupId(sessionViewModel.DivisionId,
            sessionViewModel.CustomerId, selectedInventoryId.Value, pageOffset, pageSize);
      }
      else
      {
        // With filtering on, the four cases are: both ids, inventory only, location only, or
        // neither, which falls back to the unfiltered query.
        if (selectedInventoryId != null && selectedLocationId != null)
        {
          items = dataManager.FindItemsByGroupIdAndLocationId(sessionViewModel.DivisionId,
            sessionViewModel.CustomerId, selectedInventoryId.Value, selectedLocationId.Value,
            pageOffset, pageSize);
        }
        else if (selectedInventoryId != null)
        {
          items = dataManager.FindItemsByGroupId(sessionViewModel.DivisionId,
            sessionViewModel.CustomerId, selectedInventoryId.Value, pageOffset, pageSize);
        }
        else if (selectedLocationId != null)
        {
          items = dataManager.FindItemsByLocationId(sessionViewModel.DivisionId,
            sessionViewModel.CustomerId, selectedLocationId.Value, pageOffset, pageSize);
        }
        else
        {
          items = dataManager.FindItems(sessionViewModel.DivisionId, sessionViewModel.CustomerId,
            pageOffset, pageSize);
        }
      }

      return items;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Number of items per page for both the search and the lookup lists; the paging flags compare
    /// counts against it.
    /// </summary>
    private const int PageSize = 15;
    /// <summary>
    /// Upper limit passed to GetQueueSummary with each summary request.
    /// </summary>
    private const int TopQueueSerialNo = 5;
    private readonly IBarcodeService barcodeService;
    private readonly IDataManager dataManager;
    private bool canLoadMoreLookup;
    private bool canLoadMoreSearch;
    private Guid? descriptionId;

    private IList<SelectOption<Guid>> descriptionsList;
    private Guid? groupId;

    private IList<SelectOption<Guid>> groupsList;
    private bool isRefreshingLookup;
    private bool isRefreshingSearch;
    private ObservableCollection<ItemSummaryDto> lookupItemsList;
    private Command lookupRefreshCommand;
    private bool shouldApplyLocationFilters;
    private Guid? subGroupId;
    private IList<SelectOption<Guid>> subGroupsList;
    private readonly SessionViewModel sessionViewModel;

    #endregion

    #region Commands

    private Command addItemCommand;
    private Command homeCommand;
    private Command nextCommand;
    private Command queueItemCommand;
    private Command searchRefreshCommand;
    private Command scanScanIdCommand;
    private Command searchScanIdCommand;
    private Command searchSerialNoCommand;
    private Command viewQueueCommand;
    private KeyValuePair<int, IEnumerable<string>> queueSummary;
    private ObservableCollection<ItemSummaryDto> searchItemsList;

    private string scanId;

    private string serialNo;

    /// <summary>
    /// The pattern of the last search that ran; the refresh command reuses it and does nothing
    /// while it is null or empty.
    /// </summary>
    private string currentSearchPattern;
    #endregion
  }
}

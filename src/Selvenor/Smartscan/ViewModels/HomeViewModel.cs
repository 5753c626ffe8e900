/*
 * Acts as the view model for the home screen, where the user picks a division, customer, location,
 * sub-location and assignee and can enter a job and PO number. Every choice is copied into the
 * shared session view model, and lists further down are reloaded from the data manager when a
 * choice above them changes: a new customer reloads locations and assignees, and a new location
 * reloads sub-locations. Messages from the add pages insert and select new entries. Commands lead
 * to the add pages, sync, settings, the next step and logout. A back-button message arms a short
 * exit window.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Selvenor.Smartscan.Ui.Views;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies every option list, looked up through the dependency service; customer and
        /// location ids are passed in to narrow the results.
        /// </summary>
        private readonly IDataManager dataManager;
        private string jobNumber = string.Empty;
        private string poNumber = string.Empty;
        /// <summary>
        /// These names are handed to SetProperty as the property name for change notification, so
        /// each must match its public property's name.
        /// </summary>
        public static string DivisionPropertyName = "Division";
        public static string DivisionsListPropertyName = "DivisionsList";
        public static string CustomerPropertyName = "Customer";
        public static string CustomersListPropertyName = "CustomersList";
        public static string LocationPropertyName = "Location";
        public static string LocationsListPropertyName = "LocationsList";
        public static string SubLocationPropertyName = "SubLocation";
        public static string SubLocationsListPropertyName = "SubLocationsList";
        public static string JobNumberPropertyName = "JobNumber";
        public static string PoNumberPropertyName = "PoNumber";
        public static string AssigneePropertyName = "Assignee";
        public static string AssigneesListPropertyName = "AssigneesList";
        public static string CanExitPropertyName = "CanExit";

        private SelectOption<Guid> assignee;
        private SelectOptionsCollection<Guid> assigneesList;
        private SelectOption<int> customer;
        private SelectOptionsCollection<int> customersList;
        private SelectOption<int> division;
        private SelectOptionsCollection<int> divisionsList;
        private SelectOption<Guid> location;
        private SelectOptionsCollection<Guid> locationsList;
        private SelectOption<Guid> subLocation;
        private SelectOptionsCollection<Guid> subLocationsList;
        private Command addLocationCommand;
        private Command addSubLocationCommand;
        private Command addAssigneeCommand;
        private Command syncCommand;
        private Command nextCommand;
        private Command settingsCommand;
        private bool canExit;
        private Command logoutCommand;
        private readonly SessionViewModel sessionViewModel;
        /// <summary>
        /// Holds the most recently built home view model, only so the next one can detach its
        /// busy-state handler from the shared session.
        /// </summary>
        private static HomeViewModel current;

        public HomeViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();

            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.LocationAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubLocationAdded);
            MessagingCenter.Unsubscribe<HomePage>(this, Messages.BackButtonPressed);

            // New entries created on the add pages come back through these messages and are
            // inserted and selected by the matching handler.
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded, OnAssigneeAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.LocationAdded, OnLocationAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubLocationAdded, OnSubLocationAdded);
            MessagingCenter.Subscribe<HomePage>(this, Messages.BackButtonPressed, OnBackButtonPressed);

            // Picks the second entry when there is more than one and otherwise the first; a list
            // of [a, b, c] selects b, while a list of [a] selects a.
            divisionsList = new SelectOptionsCollection<int>(dataManager.GetDivisionsList());
            division = divisionsList.Count > 1 ? divisionsList[1] : divisionsList.First();

            customersList = new SelectOptionsCollection<int>(dataManager.GetCustomersList());
            customer = customersList.Count > 1 ? customersList[1] : customersList.First();

            // Locations are loaded for the customer chosen just above, so the customer must be
            // picked before this line runs.
            locationsList = new SelectOptionsCollection<Guid>(dataManager.GetLocationsList(customer.Value));
            location = locationsList.Count > 1 ? locationsList[1] : locationsList.First();

            // Sub-locations need both the chosen location and the customer, so this comes after
            // both.
            subLocationsList = new SelectOptionsCollection<Guid>(dataManager.GetSubLocationsList(location.Value, customer.Value));
            // Unlike the lists above, sub-location and assignee always start on their first entry.
            subLocation = subLocationsList.First();

            assigneesList = new SelectOptionsCollection<Guid>(dataManager.GetAssigneesList(customer.Value));
            assignee = assigneesList.First();

            // Copies the starting choices into the session directly, without going through the
            // property setters.
            sessionViewModel.DivisionId = division.Value;
            sessionViewModel.DivisionName = division.Text;
            sessionViewModel.CustomerId = customer.Value;
            sessionViewModel.CustomerName = customer.Text;
            sessionViewModel.LocationId = location.Value;
            sessionViewModel.SubLocationId = subLocation.Value;
            sessionViewModel.AssigneeId = assignee.Value;

            // Removing the handler of the home screen made before this one keeps exactly one
            // subscription on the shared session, and lets the old one be freed.
            if (current != null)
                sessionViewModel.IsBusyChanged -= current.OnSessionIsBusyChanged;
            current = this;
            sessionViewModel.IsBusyChanged += OnSessionIsBusyChanged;
        }

        public bool IsThirdParty
        {
            get { return sessionViewModel.IsThirdParty; }
        }

        /// <summary>
        /// Mirrors the session's busy flag onto this view model whenever the session reports a
        /// change.
        /// </summary>
        private void OnSessionIsBusyChanged(object sender, EventArgs e)
        {
            IsBusy = sessionViewModel.IsBusy;
        }

        public SelectOption<int> Division
        {
            get
            {
                return division;
            }
            set
            {
                // OnDivisionChanged is passed to SetProperty as the callback that copies the new
                // division into the session.
                SetProperty(ref division, value, DivisionPropertyName, OnDivisionChanged);
            }
        }

        private void OnDivisionChanged()
        {
            // A null division is stored as id 0 with a null name.
            sessionViewModel.DivisionId = division?.Value ?? 0;
            sessionViewModel.DivisionName = division?.Text;
        }

        public SelectOptionsCollection<int> DivisionsList
        {
            get
            {
                return divisionsList;
            }
            set
            {
                SetProperty(ref divisionsList, value, DivisionsListPropertyName);
            }
        }

        public SelectOption<int> Customer
        {
            get
            {
                return customer;
            }
            set
            {
                SetProperty(ref customer, value, CustomerPropertyName, OnCustomerChanged);
            }
        }

        public SelectOptionsCollection<int> CustomersList
        {
            get
            {
                return customersList;
            }
            set
            {
                SetProperty(ref customersList, value, CustomersListPropertyName);
            }
        }

        public SelectOption<Guid> Location
        {
            get
            {
                return location;
            }

            set
            {
                SetProperty(ref location, value, LocationPropertyName, OnLocationChanged);
            }
        }

        public SelectOptionsCollection<Guid> LocationsList
        {
            get
            {
                return locationsList;
            }
            set
            {
                SetProperty(ref locationsList, value, LocationsListPropertyName);
            }
        }

        public SelectOption<Guid> SubLocation
        {
            get
            {
                return subLocation;
            }
            set
            {
                // A null sub-location is stored as a null id in the session, whereas a null
                // location is stored as Guid.Empty.
                SetProperty(
                    ref subLocation,
                    value,
                    SubLocationPropertyName,
                    () => sessionViewModel.SubLocationId = SubLocation?.Value);
            }
        }

        public SelectOptionsCollection<Guid> SubLocationsList
        {
            get
            {
                return subLocationsList;
            }
            set
            {
                SetProperty(ref subLocationsList, value, SubLocationsListPropertyName);
            }
        }

        public string JobNumber
        {
            get
            {
                return jobNumber;
            }
            set
            {
                SetProperty(
                    ref jobNumber,
                    value,
                    JobNumberPropertyName,
                    () => sessionViewModel.JobNumber = JobNumber);
            }
        }

        public string PoNumber
        {
            get
            {
                return poNumber;
            }

            set
            {
                SetProperty(
                    ref poNumber,
                    value,
                    PoNumberPropertyName,
                    () => sessionViewModel.PoNumber = PoNumber);
            }
        }

        public SelectOption<Guid> Assignee
        {
            get
            {
                return assignee;
            }
            set
            {
                // A null assignee is swapped for the first list entry before it is stored, so
                // clearing the selection falls back to that entry.
                if (value == null)
                {
                    value = AssigneesList.First();
                }

                SetProperty(
                    ref assignee,
                    value,
                    AssigneePropertyName,
                    () => sessionViewModel.AssigneeId = Assignee?.Value ?? Guid.Empty);
            }
        }

        public SelectOptionsCollection<Guid> AssigneesList
        {
            get
            {
                return assigneesList;
            }
            set
            {
                SetProperty(ref assigneesList, value, AssigneesListPropertyName);
            }
        }

        /// <summary>
        /// Stores the new customer id in the session before the lookups, because both lists below
        /// are fetched with the session's CustomerId.
        /// </summary>
        private void OnCustomerChanged()
        {
            sessionViewModel.CustomerId = Customer?.Value ?? 0;
            sessionViewModel.CustomerName = Customer?.Text;

            // Refills the existing collection in place instead of assigning a new one, then
            // selects its first entry; setting Location fires OnLocationChanged, which in turn
            // reloads sub-locations.
            LocationsList.Replace(dataManager.GetLocationsList(sessionViewModel.CustomerId));
            Location = LocationsList.First();

            // Assignees are refilled for the new customer the same way, and setting Assignee
            // copies the first entry's id into the session.
            AssigneesList.Replace(dataManager.GetAssigneesList(sessionViewModel.CustomerId));
            Assignee = AssigneesList.First();
        }

        private void OnLocationChanged()
        {
            // Both a null location and one whose value is Guid.Empty are stored as Guid.Empty.
            if (Location == null || Location.Value == Guid.Empty)
            {
                sessionViewModel.LocationId = Guid.Empty;
            }
            else
            {
                sessionViewModel.LocationId = Location.Value;
            }

            // Sub-locations are fetched for the stored location id and the current customer's
            // value.
            SubLocationsList.Replace(dataManager.GetSubLocationsList(
                sessionViewModel.LocationId,
                Customer.Value));
            // FirstOrDefault leaves SubLocation null when the new list is empty; the setter then
            // stores a null id in the session.
            SubLocation = SubLocationsList.FirstOrDefault();
        }

        public Command AddSubLocationCommand
        {
            get
            {
                // Each command is built on first read and cached in its field, so later reads
                // return the same instance.
                return addSubLocationCommand ??
                       (addSubLocationCommand = new Command(async () => { await ExecuteAddSubLocationCommand(); }));
            }
        }

        private async Task ExecuteAddSubLocationCommand()
        {
            try
            {
                // Customer id 0 is how a missing customer shows up, since a null customer is
                // stored as 0.
                if (sessionViewModel.CustomerId == 0)
                {
                    await Dialog.AlertAsync("Please select a customer.");
                    return;
                }

                // This is a reference comparison with the list's first entry, so keeping that
                // first entry selected counts as no location chosen.
                if (Location == LocationsList.First())
                {
                    await Dialog.AlertAsync("Please select a location.");
                    return;
                }
                // Opens the location add page with true passed as its argument, unlike
                // AddLocationCommand, which passes none.
                await NavigationService.NavigateToAsync<LocationAddViewModel>(true);
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        public Command AddAssigneeCommand
        {
            get
            {
                return addAssigneeCommand ??
                        (addAssigneeCommand = new Command(async () => { await ExecuteAddAssigneeCommand(); }));
            }
        }

        /// <summary>
        /// Returns the alert or navigation task directly, without the try/catch and logging that
        /// the other command handlers use.
        /// </summary>
        private Task ExecuteAddAssigneeCommand()
        {
            if (sessionViewModel.CustomerId == 0)
            {
                return Dialog.AlertAsync("Please select a customer.");
            }

            return NavigationService.NavigateToAsync<AssigneeAddViewModel>();
        }

        public Command AddLocationCommand
        {
            get
            {
                return addLocationCommand ??
                    (addLocationCommand = new Command(async () => { await ExecuteAddLocationCommand(); }));
            }
        }

        private async Task ExecuteAddLocationCommand()
        {
            try
            {
                if (sessionViewModel.CustomerId == 0)
                {
                    await Dialog.AlertAsync("Please select a customer.");
                    return;
                }
                await NavigationService.NavigateToAsync<LocationAddViewModel>();
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        public Command SyncCommand
        {
            get
            {
                return syncCommand ??
                    (syncCommand = new Command(async () => { await ExecuteSyncCommand(); }));
            }
        }

        private async Task ExecuteSyncCommand()
        {
            SyncViewModel vm = null;
            try
            {
                // The connectivity check comes first, so the user is not asked to confirm a sync
                // that cannot reach the network.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await Dialog.ConfirmAsync(
                        "Please check your device network connection and try again.",
                        "No Internet connection",
                        "OK");
                    return;
                }

                var answer = await Dialog.ConfirmAsync("Would you really want to sync now?", "Sync Confirmation", "Yes", "No");
                if (answer)
                {
                    // Shows the sync page before the session sync starts, and the sync runs only
                    // if the user answered Yes.
                    await NavigationService.NavigateToAsync<SyncViewModel>(true);
                    await sessionViewModel.SyncAsync();
                }
            }
            catch (WebException webex)
            {
                // A 401 response is reported as a credential problem; any other web failure,
                // including one with no HTTP response, gets the general network message.
                var response = webex.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Dialog.Alert("Login or password incorrect.", "Authentication", "ok");
                }
                else
                {
                    ShowErrorMessage("Network or server connection problems.");
                }
            }
            catch (Utilities.ApplicationException appex)
            {
                // Application exceptions carry a message meant for the user, so it is shown
                // unchanged and not logged, unlike unexpected exceptions below.
                ShowErrorMessage(appex.Message);
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
            finally
            {
                if (vm != null)
                {
                    vm.IsBusy = false;
                }
            }
        }

        public Command NextCommand
        {
            get
            {
                return nextCommand ??
                (nextCommand = new Command(async () => { await ExecuteNextCommand(); }));
            }
        }

        public Command LogoutCommand
        {
            get
            {
                return logoutCommand ??
                (logoutCommand = new Command(async () => { await ExecuteLogoutCommand(); }));
            }
        }

        private async Task ExecuteLogoutCommand()
        {
            // The back stack is removed before the session logs out.
            await NavigationService.RemoveBackStackAsync();
            await sessionViewModel.Logout();
        }

        private async Task ExecuteNextCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ExamTypeViewModel>();
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        public Command SettingsCommand
        {
            get
            {
                return settingsCommand ??
                (settingsCommand = new Command(async () => { await ExecuteSettingsCommand(); }));
            }
        }

        private async Task ExecuteSettingsCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<SettingsViewModel>();
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private void OnAssigneeAdded(BaseViewModel vm, SelectOption<Guid> newAssignee)
        {
            // Inserts the assignee sent by the add page into the current list and then selects it,
            // so the setter also copies its id into the session.
            AssigneesList.Insert(newAssignee);
            Assignee = newAssignee;
        }

        private void OnLocationAdded(BaseViewModel vm, SelectOption<Guid> loc)
        {
            LocationsList.Insert(loc);
            // Selecting the new location fires OnLocationChanged, which replaces the sub-location
            // list for it.
            Location = loc;
        }

        private void OnSubLocationAdded(BaseViewModel vm, SelectOption<Guid> subLoc)
        {
            SubLocationsList.Insert(subLoc);
            // The new sub-location is inserted into the current list and selected, which also
            // updates the session's sub-location id.
            SubLocation = subLoc;
        }

        public bool CanExit
        {
            get
            {
                return canExit;
            }
            set
            {
                SetProperty(ref canExit, value, CanExitPropertyName);
            }
        }

        /// <summary>
        /// Sets CanExit and shows a hint, then clears the flag after 5000 ms; a press at 0 s keeps
        /// CanExit true until about 5 s.
        /// </summary>
        public void OnBackButtonPressed(HomePage homePage)
        {
            CanExit = true;
            Dialog.Toast("Tap back again to leave.");
            // Each press starts its own delay; the continuation is not awaited, so this method
            // returns as soon as the timer has started.
            Task.Delay(5000).ContinueWith(t =>
            {
                CanExit = false;
            });
        }
    }
}

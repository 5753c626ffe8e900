/*
 * Serves as the single shared session, where a lazily created instance holds the selections that
 * drive the inspection workflow, such as division, customer, location, job and inspection type,
 * and static fields hold the signed-in user and their company. It wraps the sync service for
 * first-run database setup, initial-sync checks and tenant-checked syncs. Sign-in loads the tenant
 * and opens the main page, and logout clears the state and returns to the login page. Other view
 * models read and write these values directly instead of passing them between pages.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Services;
using Selvenor.Smartscan.Utilities;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class SessionViewModel : BaseViewModel
    {
        #region Constants

        public const string DatabaseName = "scdb.sqlite";
        public const string DocsFolderName = "scdocs";
        public const string LogFilename = "log.txt";
        public const string PictureExt = "jpg";

        public static readonly string AssigneeIdPropertyName = nameof(AssigneeId);
        public static readonly string CustomerIdPropertyName = nameof(CustomerId);
        public static readonly string DataSyncErrorMsg = "An error occured during data sync. Please check your connection and try again.";
        public static readonly string DivisionIdPropertyName = nameof(DivisionId);
        public static readonly string InspectionTypeIdPropertyName = nameof(InspectionTypeId);
        public static readonly string JobNumberPropertyName = nameof(JobNumber);
        public static readonly string LocationIdPropertyName = nameof(LocationId);
        public static readonly string PeriodicityIdPropertyName = nameof(PeriodicityId);
        public static readonly string PoNumberPropertyName = nameof(PoNumber);
        public static readonly string SubLocationIdPropertyName = nameof(SubLocationId);

        #endregion Constants

        /// <summary>
        /// Although static, this is assigned in the private constructor, so it is set only after
        /// Instance has been read once.
        /// </summary>
        private static IDataManager dataManager;
        private static SessionViewModel instance;
        /// <summary>
        /// User is set by Signin and by the login screen before an initial sync, Tenant is set by
        /// CompleteLogin, and Logout sets both to null.
        /// </summary>
        public static Company Tenant;
        public static User User;

        private Guid? assigneeId;
        private int customerId;
        private int divisionId;
        private int inspectionTypeId;
        private string jobNumber;
        private Guid locationId;
        private int periodicityId;
        private string poNumber;
        private Guid? subLocationId;
        private readonly ISyncService syncService;

        private SessionViewModel()
        {
            dataManager = DependencyService.Get<IDataManager>();
            syncService = DependencyService.Get<ISyncService>();
        }

        public static SessionViewModel Instance
        {
            // The instance is created on first access and the same one is returned afterwards.
            get { return instance ?? (instance = new SessionViewModel()); }
        }

        public static bool IsLoggingIn { get; set; }

        public string DivisionName { get; set; }
        public string CustomerName { get; set; }
        public bool IsThirdParty { get; set; }
        public static bool SyncInitialized => Instance.syncService.HasInitialized;

        #region NEW APP PROPERTIES

        public Guid? AssigneeId
        {
            get { return assigneeId; }
            set { SetProperty(ref assigneeId, value, AssigneeIdPropertyName); }
        }

        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value, CustomerIdPropertyName); }
        }

        public int DivisionId
        {
            get { return divisionId; }
            set { SetProperty(ref divisionId, value, DivisionIdPropertyName); }
        }

        public int InspectionTypeId
        {
            get { return inspectionTypeId; }
            set { SetProperty(ref inspectionTypeId, value, InspectionTypeIdPropertyName); }
        }

        public string JobNumber
        {
            get { return jobNumber; }
            set { SetProperty(ref jobNumber, value, JobNumberPropertyName); }
        }

        public Guid LocationId
        {
            get { return locationId; }
            set { SetProperty(ref locationId, value, LocationIdPropertyName); }
        }

        public int PeriodicityId
        {
            get { return periodicityId; }
            set { SetProperty(ref periodicityId, value, PeriodicityIdPropertyName); }
        }

        public string PoNumber
        {
            get { return poNumber; }
            set { SetProperty(ref poNumber, value, PoNumberPropertyName); }
        }

        public Guid? SubLocationId
        {
            get { return subLocationId; }
            set { SetProperty(ref subLocationId, value, SubLocationIdPropertyName); }
        }

        #endregion NEW APP PROPERTIES

        #region Utilities

        /// <summary>
        /// Appends each non-zero part in day, hour, minute and second order with no separators; for
        /// example 1 day, 0 hours, 5 minutes and 3 seconds gives "1d5mn3s". Anything under one
        /// second gives "&lt;1s", and milliseconds are dropped, so 1.9 seconds gives "1s".
        /// </summary>
        public static string DurationToString(TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 1) return "<1s";

            var duration = string.Empty;

            if (timeSpan.Days > 0)
                duration = string.Concat(duration, timeSpan.Days, "d");
            if (timeSpan.Hours > 0)
                duration = string.Concat(duration, timeSpan.Hours, "h");
            if (timeSpan.Minutes > 0)
                duration = string.Concat(duration, timeSpan.Minutes, "mn");
            if (timeSpan.Seconds > 0)
                duration = string.Concat(duration, timeSpan.Seconds, "s");

            return duration;
        }

        #endregion Utilities

        public static bool ExistsAwaitingDocs()
        {
            return Instance.syncService.AwaitingDocs();
        }

        public static bool InitialSyncDone()
        {
            return Instance.syncService.HasCompleted;
        }

        /// <summary>
        /// Re-syncs as the signed-in user with the stored tenant id, skipping the remote tenant
        /// lookup and the mismatch check; User and Tenant must both be set.
        /// </summary>
        public async Task<bool> SyncAsync()
        {
            return await SyncAsync(User.UserName, User.Password, Tenant.ID);
        }

        /// <summary>
        /// Asks the server which tenant the credentials belong to and compares it with the tenant
        /// stored on the device. A local id above zero that differs means the device holds another
        /// tenant's data, so an ApplicationException is thrown before the sync runs. A remote id of
        /// zero or less returns false without syncing; otherwise the full sync runs and true is
        /// returned.
        /// </summary>
        public async Task<bool> SyncAsync(string username, string password)
        {
            // request remote tenant id
            var remoteTenantId = await Instance.syncService.GetRemoteTenantIdAsync(username, password);
            // get local tenant id
            var localTenantId = Instance.syncService.GetLocalTenantId();
            // if tenant ids different, user overwriting different client db => throws error
            if (localTenantId > 0 && localTenantId != remoteTenantId)
            {
                throw new Utilities.ApplicationException("Tenant mismatch.");
            }
            // start synching all tables if user input is provided
            if (remoteTenantId > 0)
            {
                return await SyncAsync(username, password, remoteTenantId);
            }
            return false;
        }

        private async Task<bool> SyncAsync(string username, string password, int tenantId)
        {
            // The handler is resolved on every call, and true is returned once Run completes, with
            // any failure surfacing as an exception from Run.
            var handler = DependencyService.Get<ISyncHandler>();
            await handler.Run(username, password, tenantId);

            return true;
        }

        public async Task InitAsync()
        {
            try
            {
                // While the database check runs, IsBusy is true, and the login screen mirrors it
                // to disable its buttons.
                IsBusy = true;
                // create db if not exists
                await CreateDatabaseIfNotExistAsync();
            }
            catch (Exception e)
            {
                // Errors are logged and shown but not rethrown, so callers cannot tell from the
                // returned task whether setup succeeded.
                Log.Fatal("Error", e);
                Dialog.Alert("Cannot check database status. Please close and restart the app.", "Fatal error");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task Logout()
        {
            // Clears the static user and tenant and resets each session selection to its empty
            // value, then empties the back stack before opening the login page.
            User = null;
            Tenant = null;
            Instance.DivisionId = 0;
            Instance.DivisionName = null;
            Instance.CustomerId = 0;
            Instance.CustomerName = null;
            Instance.LocationId = default(Guid);
            Instance.SubLocationId = null;
            Instance.JobNumber = null;
            Instance.PoNumber = null;
            Instance.AssigneeId = null;
            Instance.InspectionTypeId = 0;
            Instance.PeriodicityId = 0;
            await NavigationService.RemoveBackStackAsync();
            await NavigationService.NavigateToAsync<LoginViewModel>();
        }

        public async Task Signin(string username, string password)
        {
            var user = DependencyService.Get<IAuthService>().Authenticate(username, password);
            // A null result means the credentials were rejected, which shows an alert and does not
            // throw.
            if (user != null)
            {
                User = user;
                // The typed password is kept on the user because the no-argument SyncAsync and the
                // scan page's sync command read it from User.
                User.Password = password;
                await CompleteLogin();
            }
            else
            {
                await Dialog.AlertAsync("Login or password incorrect.", "Authentication", "ok");
            }
        }

        internal async Task CreateDatabaseIfNotExistAsync()
        {
            // check db state
            var dbStatus = syncService.Configuration != null;
            // create db if not exist
            if (!dbStatus)
            {
                await dataManager.ProvisionDbAsync();
                await syncService.ProvisionDbAsync();
            }
        }

        private async Task CompleteLogin()
        {
            Tenant = dataManager.GetTenant(User.TenantID);
            // IsThirdParty is true only when the tenant's role is ThirdPartyTenant, and it is
            // recomputed on every sign-in before the main page opens.
            IsThirdParty = Tenant.Role == CompanyRoleEnum.ThirdPartyTenant;
            await NavigationService.NavigateToAsync<MainViewModel>();
        }
    }
}

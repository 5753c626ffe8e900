/*
 * Data sync goes through the DefaultScope context with a NetworkCredential, while tenant lookups
 * and document uploads are plain HttpWebRequests with Basic credentials. Uploads run only after an
 * error-free data sync, and each phase yields its own SyncStatistics, returned as a pair. Every
 * local query opens a short-lived SQLite connection on the same file the context uses.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DefaultScope;
using Microsoft.Synchronization.ClientServices;
using Microsoft.Synchronization.ClientServices.SQLite;
using Newtonsoft.Json;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.ViewModels;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(Selvenor.Smartscan.Services.SyncService))]

namespace Selvenor.Smartscan.Services
{
    /// <summary>
    /// Syncs the local database with the Smartscan server through the DefaultScope sync context,
    /// then uploads the document files, and reports progress through MessagingCenter with this
    /// class as sender.
    /// </summary>
    public class SyncService : ISyncService
    {
        /// <summary>
        /// Only the constructor reads this, so changing it later does not move an existing
        /// instance; Config does that.
        /// </summary>
        public static string BaseSyncUri = "http://localhost:5080";

        private const string ScopePath = "DefaultScope/";

        /// <summary>
        /// This is the same file that DataExport copies: the personal folder plus
        /// SessionViewModel.DatabaseName.
        /// </summary>
        private readonly string databasePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal), SessionViewModel.DatabaseName);

        private readonly DefaultScopeOfflineContext context;

        public SyncService()
        {
            context = new DefaultScopeOfflineContext(databasePath, new Uri(new Uri(BaseSyncUri), ScopePath));
            // A service URI already held in the context's configuration overrides the default
            // built from BaseSyncUri.
            var configuredUri = context.Configuration?.ServiceUri;
            if (configuredUri != null)
                context.SetServiceUri(configuredUri);
            // Progress is posted to the main thread, and subscribers receive a (Stage, Elapsed)
            // tuple.
            context.Progress += (sender, e) => Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send(this, Messages.SyncProgress, Tuple.Create(e.Stage, e.Elapsed)));
        }

        public SQLiteConfiguration Configuration => context.Configuration;

        /// <summary>
        /// Prefers the configured URI and falls back to the context's own.
        /// </summary>
        public Uri ServiceUri => Configuration?.ServiceUri ?? context.ServiceUri;

        public DateTime LastSyncDate => Configuration?.LastSyncDate ?? DateTime.MinValue;

        /// <summary>
        /// With no configuration both flags read false, since Anchor is then null and LastSyncDate
        /// is DateTime.MinValue.
        /// </summary>
        public bool HasInitialized => Configuration?.Anchor != null;

        public bool HasCompleted => LastSyncDate > DateTime.MinValue;

        /// <summary>
        /// CreateScope runs on a pool thread, so the caller's thread is not held.
        /// </summary>
        public Task ProvisionDbAsync() => Task.Run(() => context.CreateScope());

        public void Config(Uri baseUri) => context.SetServiceUri(new Uri(baseUri, ScopePath));

        public bool AwaitingDocs()
        {
            using (var conn = new SQLiteConnection(databasePath, false))
            {
                // True when any LocalDocument row still has Uploaded false.
                return conn.ExecuteScalar<int>("SELECT COUNT(*) FROM LocalDocument WHERE Uploaded = ?", false) > 0;
            }
        }

        public int GetLocalTenantId()
        {
            using (var conn = new SQLiteConnection(databasePath, false))
            {
                // Takes the ID from the first row with a tenant role; with no ORDER BY, which row
                // comes first is not defined when several match.
                return conn.ExecuteScalar<int>("SELECT ID FROM Company WHERE Role = ? OR Role = ?",
                    CompanyRoleEnum.ThirdPartyTenant, CompanyRoleEnum.InHouseTenant);
            }
        }

        public async Task<int> GetRemoteTenantIdAsync(string username, string password)
        {
            var request = CreateRequest("Api/Security/TenantId", "GET", username, password);
            // The response body must be a JSON integer.
            return JsonConvert.DeserializeObject<int>(await ReadAsync(request).ConfigureAwait(false));
        }

        /// <summary>
        /// Gets the JSON that the server answers at the address relative to the service and reads
        /// it as T.
        /// </summary>
        public async Task<T> GetRemoteDataAsync<T>(string relativeUrl)
        {
            // No credentials are sent, since a null user name skips the Authorization header.
            var request = CreateRequest(relativeUrl, "GET", null, null);
            return JsonConvert.DeserializeObject<T>(await ReadAsync(request).ConfigureAwait(false));
        }

        public Task<Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>> SyncAsync(string username, string password)
        {
            // Uses the tenant recorded in the local database.
            return SyncAsync(username, password, GetLocalTenantId());
        }

        public async Task<Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>> SyncAsync(string userName, string password, int tenantId)
        {
            SyncStatistics dataStats;
            try
            {
                // A failing data sync is stored in dataStats.Error rather than thrown, so the
                // messages below still go out.
                dataStats = new SyncStatistics(await context.SynchronizeAsync(new NetworkCredential(userName, password)).ConfigureAwait(false));
            }
            catch (Exception e)
            {
                dataStats = new SyncStatistics { Error = e };
            }
            // Documents upload only after an error-free data sync; otherwise fileStats stays null.
            var fileStats = dataStats.Error == null ? await UploadDocumentsAsync(userName, password).ConfigureAwait(false) : null;

            var result = Tuple.Create<ICacheRefreshStatistics, ICacheRefreshStatistics>(dataStats, fileStats);
            Device.BeginInvokeOnMainThread(() =>
            {
                // The data error wins, so an upload error is reported only when data sync
                // succeeded, and SyncError, when sent, comes before SyncEnded and SyncCompleted.
                var error = dataStats.Error ?? fileStats?.Error;
                if (error != null)
                    MessagingCenter.Send(this, Messages.SyncError, error);
                MessagingCenter.Send(this, Messages.SyncEnded);
                MessagingCenter.Send(this, Messages.SyncCompleted, result);
            });
            // This can return before the posted messages have run.
            return result;
        }

        /// <summary>
        /// Sends the files of the documents not uploaded yet, and marks each one sent.
        /// </summary>
        private async Task<SyncStatistics> UploadDocumentsAsync(string userName, string password)
        {
            var stats = new SyncStatistics { StartTime = DateTime.Now };
            try
            {
                using (var conn = new SQLiteConnection(databasePath, false))
                {
                    var docs = conn.Query<LocalDocumentRow>("SELECT DocumentID, Path FROM LocalDocument WHERE Uploaded = ?", false);
                    // E.g. with three pending documents where the second fails, TotalUploads is 3,
                    // TotalChangeSetsUploaded is 1 and Error is set, because the first failure
                    // ends the loop.
                    stats.TotalUploads = (uint)docs.Count;
                    foreach (var doc in docs)
                    {
                        // The file name is escaped, e.g. a b.jpg becomes a%20b.jpg.
                        var request = CreateRequest("Api/Documents/Upload?fileName=" + Uri.EscapeDataString(Path.GetFileName(doc.Path)),
                            "POST", userName, password);
                        // Document paths are stored relative to the personal folder.
                        var bytes = File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), doc.Path));
                        using (var body = await request.GetRequestStreamAsync().ConfigureAwait(false))
                        {
                            await body.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                        }
                        await ReadAsync(request).ConfigureAwait(false);
                        // The row is marked only after the server response has been read, so a
                        // failed upload stays pending for the next sync.
                        conn.Execute("UPDATE LocalDocument SET Uploaded = ? WHERE DocumentID = ?", true, doc.DocumentID);
                        stats.TotalChangeSetsUploaded++;
                    }
                }
            }
            catch (Exception e)
            {
                stats.Error = e;
            }
            stats.EndTime = DateTime.Now;
            // Reports an EndingSync stage with the phase's duration, on the main thread.
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send(this, Messages.SyncProgress, Tuple.Create("EndingSync", stats.EndTime - stats.StartTime)));
            return stats;
        }

        private HttpWebRequest CreateRequest(string relativeUrl, string method, string userName, string password)
        {
#pragma warning disable SYSLIB0014
            var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(ServiceUri, "/"), relativeUrl));
#pragma warning restore SYSLIB0014
            request.Method = method;
            if (userName != null)
            {
                // Basic scheme: "user:password" as UTF-8 bytes, then Base64.
                request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            }
            return request;
        }

        private static async Task<string> ReadAsync(HttpWebRequest request)
        {
            // GetResponseAsync throws WebException for error status codes, so a failed call
            // surfaces as an exception to the caller.
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The column names in the upload query map onto these properties.
        /// </summary>
        private class LocalDocumentRow
        {
            public string DocumentID { get; set; }

            public string Path { get; set; }
        }

        private class SyncStatistics : ICacheRefreshStatistics
        {
            public SyncStatistics()
            {
            }

            /// <summary>
            /// Copies every field of the library's statistics so that both phases share one mutable
            /// type.
            /// </summary>
            public SyncStatistics(CacheRefreshStatistics s)
            {
                Error = s.Error; Cancelled = s.Cancelled; StartTime = s.StartTime; EndTime = s.EndTime;
                TotalChangeSetsDownloaded = s.TotalChangeSetsDownloaded; TotalChangeSetsUploaded = s.TotalChangeSetsUploaded;
                TotalUploads = s.TotalUploads; TotalDownloads = s.TotalDownloads;
                TotalSyncConflicts = s.TotalSyncConflicts; TotalSyncErrors = s.TotalSyncErrors;
            }

            public Exception Error { get; set; }
            public bool Cancelled { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public uint TotalChangeSetsDownloaded { get; set; }
            public uint TotalChangeSetsUploaded { get; set; }
            public uint TotalUploads { get; set; }
            public uint TotalDownloads { get; set; }
            public uint TotalSyncConflicts { get; set; }
            public uint TotalSyncErrors { get; set; }
        }
    }
}

/*
 * Declares the sync service: scope provisioning, the service address, a sync that returns a pair
 * of statistics, pending-document status and local and remote tenant lookups.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace Selvenor.Smartscan
{
	public interface ISyncService
    {
        Task ProvisionDbAsync();

        Uri ServiceUri { get; }

        void Config(Uri baseUri);

        /// <summary>
        /// SyncService puts the data sync statistics first and the document upload statistics
        /// second, and the second is null when data sync failed.
        /// </summary>
        Task<Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>> SyncAsync(string userName, string password, int tenantId);

        Task<Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>> SyncAsync(string username, string password);

        DateTime LastSyncDate { get; }

        bool HasInitialized { get; }

        bool HasCompleted { get; }

        SQLiteConfiguration Configuration { get; }

        bool AwaitingDocs();

        Task<int> GetRemoteTenantIdAsync(string username, string password);

        int GetLocalTenantId();
    }
}

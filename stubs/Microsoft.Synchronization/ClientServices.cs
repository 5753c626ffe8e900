// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.Collections.Generic;

namespace Microsoft.Synchronization.ClientServices
{
    /// <summary>Marks an entity type that belongs to a sync scope.</summary>
    public interface IOfflineEntity
    {
    }

    /// <summary>What one SynchronizeAsync call did.</summary>
    public class CacheRefreshStatistics
    {
        public Exception Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public DateTime StartTime { get; internal set; }
        public DateTime EndTime { get; internal set; }
        public uint TotalChangeSetsDownloaded { get; internal set; }
        public uint TotalChangeSetsUploaded { get; internal set; }
        public uint TotalUploads { get; internal set; }
        public uint TotalDownloads { get; internal set; }
        public uint TotalSyncConflicts { get; internal set; }
        public uint TotalSyncErrors { get; internal set; }
    }
}

namespace Microsoft.Synchronization.ClientServices.Common
{
    /// <summary>The entity types of a scope, one table each.</summary>
    public class OfflineSchema
    {
        private readonly List<Type> collections = new List<Type>();

        public void AddCollection<T>() where T : IOfflineEntity
        {
            if (!collections.Contains(typeof(T)))
                collections.Add(typeof(T));
        }

        public IEnumerable<Type> Collections
        {
            get { return collections.AsReadOnly(); }
        }
    }
}

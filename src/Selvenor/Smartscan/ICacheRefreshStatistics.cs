/*
 * A read-only sync result holding an error, a cancel flag, start and end times and unsigned
 * counts; SyncService fills one for data sync and one for document uploads.
 */
using System;

namespace Selvenor.Smartscan
{
    public interface ICacheRefreshStatistics
    {
        Exception Error { get; }

        bool Cancelled { get; }

        DateTime StartTime { get; }

        DateTime EndTime { get; }

        uint TotalChangeSetsDownloaded { get; }

        uint TotalChangeSetsUploaded { get; }

        uint TotalUploads { get; }

        uint TotalDownloads { get; }

        uint TotalSyncConflicts { get; }

        uint TotalSyncErrors { get; }
    }
}

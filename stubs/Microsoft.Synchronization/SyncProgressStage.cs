// A stand-in for the Sync Framework toolkit client, written for running the app here.
namespace Microsoft.Synchronization
{
    /// <summary>The progress stage names SQLiteContext.SynchronizeAsync reports, in order.</summary>
    public static class SyncProgressStage
    {
        public const string StartingSync = "StartingSync";
        public const string ReadingConfiguration = "ReadingConfiguration";
        public const string CheckingTables = "CheckingTables";
        public const string UploadingChanges = "UploadingChanges";
        public const string DownloadingChanges = "DownloadingChanges";
        public const string ApplyingChanges = "ApplyingChanges";
        public const string EndingSync = "EndingSync";
    }
}

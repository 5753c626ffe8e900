/*
 * Holds the message keys passed to MessagingCenter.Send and Subscribe across the view models. A
 * sender and a subscriber meet only when they use the same key and the same sender and payload
 * types. Each value matches its constant's name.
 */
namespace Selvenor.Smartscan.ViewModels
{
    public class Messages
    {
        public const string AddDocument = "AddDocument";

        public const string AssigneeAdded = "AssigneeAdded";

        public const string BackButtonPressed = "BackButtonPressed";

        public const string DescriptionAdded = "DescriptionAdded";

        public const string ExamsTabPageSelected = "ExamsTabPageSelected";

        public const string GroupAdded = "GroupAdded";

        public const string InitialSyncDone = "InitialSyncDone";

        public const string ItemAdded = "ItemAdded";

        /// <summary>
        /// Sent with the item's Guid; QueueViewModel subscribes with BaseViewModel as sender type
        /// and removes that item from its list.
        /// </summary>
        public const string ItemDequeued = "ItemDequeued";

        public const string ItemsLookupPageSelected = "ItemsLookupPageSelected";

        public const string ItemsPageAppearing = "ItemsPageAppearing";

        public const string ItemsTabPageSelected = "ItemsTabPageSelected";

        public const string ItemUpdated = "ItemUpdated";

        public const string LocationAdded = "LocationAdded";

        /// <summary>
        /// Sent by ManufacturerAddViewModel after an insert, with a SelectOption&lt;Guid&gt;
        /// holding the new ID and name.
        /// </summary>
        public const string ManufacturerAdded = "ManufacturerAdded";

        public const string OverdueTabPageSelected = "OverdueTabPageSelected";

        public const string RemoveDocument = "RemoveDocument";

        public const string SoondueTabPageSelected = "SoondueTabPageSelected";

        public const string StartSync = "StartSync";

        public const string SubGroupAdded = "SubGroupAdded";

        public const string SubLocationAdded = "SubLocationAdded";

        public const string SyncCompleted = "SyncCompleted";

        public const string SyncEnded = "SyncEnded";

        public const string SyncError = "SyncError";

        public const string SyncProgress = "SyncProgress";

        public const string SyncStarted = "SyncStarted";

        public const string TodaydueTabPageSelected = "TodaydueTabPageSelected";

        public const string UpdateDocument = "UpdateDocument";
    }
}

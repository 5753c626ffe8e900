/*
 * SQLite row pairing an item with a user, a customer and an integer timestamp; both ItemID and
 * UserID carry [PrimaryKey].
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class QueueItem : BaseModel
    {
        [PrimaryKey]
        public Guid ItemID { get; set; }

        [PrimaryKey]
        public int UserID { get; set; }

        [NotNull]
        public int CustomerID { get; set; }

        [NotNull]
        public int TimeStamp { get; set; }
    }
}

/*
 * SQLite row placing a document in a folder, keyed by DocumentID, with optional user, group, item,
 * inspection and company links and a tenant.
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class FolderDocument : BaseModel
    {
        [PrimaryKey]
        public Guid DocumentID { get; set; }

        [NotNull]
        public int FolderID { get; set; }

        public int? UserID { get; set; }
        public Guid? GroupID { get; set; }

        public Guid? ItemID { get; set; }
        public Guid? InspectionID { get; set; }
        public int? CompanyID { get; set; }

        [NotNull]
        public int TenantID { get; set; }
    }
}

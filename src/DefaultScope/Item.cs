/*
 * Holds one item row as a synced SQLite entity keyed by a Guid, with references to its group,
 * location, customer and division and, optionally, an assignee and a manufacturer. Each setter
 * brackets the field store with OnPropertyChanging and OnPropertyChanged and does not skip
 * unchanged values. Answers to ext fields and group custom fields sit in two in-memory lists that
 * the table mapping ignores, so they travel with the object but not with its row.
 */
using System;
using System.Collections.Generic;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
    /// <summary>
    /// An inspected item; its answers to the ext fields and group fields are saved with it.
    /// </summary>
    public class Item : SQLiteOfflineEntity
    {
        private Guid _ID;
        private string _SerialID;
        private string _ScanID;
        private string _ORCertNo;
        private string _Notes;
        /// <summary>
        /// _IsActive and _IsFixed start false, so a newly built Item reads as inactive until
        /// IsActive is set.
        /// </summary>
        private bool _IsActive;
        private bool _IsFixed;
        private Guid _GroupID;
        private Guid _LocationID;
        /// <summary>
        /// _AssigneeID and _ManufacturerID are nullable, so an item may have neither; the other
        /// references read Guid.Empty or 0 when never set.
        /// </summary>
        private Guid? _AssigneeID;
        private Guid? _ManufacturerID;
        /// <summary>
        /// _CustomerID is an int, the same type as Company.ID, while the group and location
        /// references are Guids.
        /// </summary>
        private int _CustomerID;
        private int _DivisionID;
        private bool _FromMobile;
        private DateTimeOffset _CreatedOn;
        private DateTimeOffset _ModifiedOn;
        private string _CreatedBy;
        private int _TenantID;

        [PrimaryKey]
        public Guid ID
        {
            get { return _ID; }
            // The changing notice fires while the old value is still readable; both notices fire
            // even when the value is the same.
            set { OnPropertyChanging("ID"); _ID = value; OnPropertyChanged("ID"); }
        }

        [MaxLength(50)]
        public string SerialID
        {
            get { return _SerialID; }
            set { OnPropertyChanging("SerialID"); _SerialID = value; OnPropertyChanged("SerialID"); }
        }

        [MaxLength(50)]
        public string ScanID
        {
            get { return _ScanID; }
            set { OnPropertyChanging("ScanID"); _ScanID = value; OnPropertyChanged("ScanID"); }
        }

        [MaxLength(50)]
        public string ORCertNo
        {
            get { return _ORCertNo; }
            set { OnPropertyChanging("ORCertNo"); _ORCertNo = value; OnPropertyChanged("ORCertNo"); }
        }

        public string Notes
        {
            get { return _Notes; }
            set { OnPropertyChanging("Notes"); _Notes = value; OnPropertyChanged("Notes"); }
        }

        public bool IsActive
        {
            get { return _IsActive; }
            set { OnPropertyChanging("IsActive"); _IsActive = value; OnPropertyChanged("IsActive"); }
        }

        public bool IsFixed
        {
            get { return _IsFixed; }
            set { OnPropertyChanging("IsFixed"); _IsFixed = value; OnPropertyChanged("IsFixed"); }
        }

        public Guid GroupID
        {
            get { return _GroupID; }
            set { OnPropertyChanging("GroupID"); _GroupID = value; OnPropertyChanged("GroupID"); }
        }

        public Guid LocationID
        {
            get { return _LocationID; }
            set { OnPropertyChanging("LocationID"); _LocationID = value; OnPropertyChanged("LocationID"); }
        }

        public Guid? AssigneeID
        {
            get { return _AssigneeID; }
            set { OnPropertyChanging("AssigneeID"); _AssigneeID = value; OnPropertyChanged("AssigneeID"); }
        }

        public Guid? ManufacturerID
        {
            get { return _ManufacturerID; }
            set { OnPropertyChanging("ManufacturerID"); _ManufacturerID = value; OnPropertyChanged("ManufacturerID"); }
        }

        public int CustomerID
        {
            get { return _CustomerID; }
            set { OnPropertyChanging("CustomerID"); _CustomerID = value; OnPropertyChanged("CustomerID"); }
        }

        public int DivisionID
        {
            get { return _DivisionID; }
            set { OnPropertyChanging("DivisionID"); _DivisionID = value; OnPropertyChanged("DivisionID"); }
        }

        public bool FromMobile
        {
            get { return _FromMobile; }
            set { OnPropertyChanging("FromMobile"); _FromMobile = value; OnPropertyChanged("FromMobile"); }
        }

        public DateTimeOffset CreatedOn
        {
            get { return _CreatedOn; }
            set { OnPropertyChanging("CreatedOn"); _CreatedOn = value; OnPropertyChanged("CreatedOn"); }
        }

        public DateTimeOffset ModifiedOn
        {
            get { return _ModifiedOn; }
            set { OnPropertyChanging("ModifiedOn"); _ModifiedOn = value; OnPropertyChanged("ModifiedOn"); }
        }

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set { OnPropertyChanging("CreatedBy"); _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }

        /// <summary>
        /// Get-only and created with the item, so the list is never null and can only be filled or
        /// cleared. Being marked SQLite.Ignore, it stays out of the row, so its answers are saved
        /// and loaded apart from it, and changes to the list raise no property notices.
        /// </summary>
        [SQLite.Ignore]
        public List<ExtFieldAnswer> ExtFieldAnswers { get; } = new List<ExtFieldAnswer>();

        /// <summary>
        /// The same rules as ExtFieldAnswers hold; nothing here links the two lists or checks which
        /// item an answer belongs to.
        /// </summary>
        [SQLite.Ignore]
        public List<GroupCustomFieldAnswer> GroupCustomFieldAnswers { get; } = new List<GroupCustomFieldAnswer>();
    }
}

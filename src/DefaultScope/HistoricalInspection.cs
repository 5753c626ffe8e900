/*
 * Holds one archived inspection as a synced SQLite entity keyed by a Guid. Every setter calls
 * OnPropertyChanging, stores the field, then calls OnPropertyChanged, without comparing old and
 * new values, so an equal assignment still raises both notices. The scalar properties map to
 * columns. The question answers ride along in an in-memory list that the table mapping ignores, so
 * they are not stored with this row.
 */
using System;
using System.Collections.Generic;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
    /// <summary>
    /// An archived inspection: the columns of CurrentInspection and the date it was archived.
    /// </summary>
    public class HistoricalInspection : SQLiteOfflineEntity
    {
        /// <summary>
        /// An ID never assigned stays Guid.Empty; nothing in this class generates one.
        /// </summary>
        private Guid _ID;
        private string _JobNumber;
        private string _PONumber;
        /// <summary>
        /// Only the fields typed DateTimeOffset? can be null; the plain DateTimeOffset ones read
        /// DateTimeOffset.MinValue until set, so a missing test or period date shows as that value,
        /// not as null.
        /// </summary>
        private DateTimeOffset? _LastTestedOn;
        private DateTimeOffset _TestedOn;
        private DateTimeOffset _ValidPeriodStartOn;
        private DateTimeOffset _ValidPeriodEndOn;
        private DateTimeOffset _NextTestOn;
        private DateTimeOffset? _ApprovedOn;
        /// <summary>
        /// _IsApproved, _ApprovedOn and _ApproverID are independent fields; no setter here keeps
        /// them consistent, so each can be set without the others.
        /// </summary>
        private bool _IsApproved;
        private int? _CertNumber;
        private string _Notes;
        private Guid _LocationID;
        /// <summary>
        /// The int and Guid reference fields are plain values: nothing here checks that a matching
        /// row exists, and an unset one reads 0 or Guid.Empty.
        /// </summary>
        private int _PeriodicityID;
        private int _TypeID;
        private int _StatusID;
        private int _ExaminerID;
        private int? _ApproverID;
        private Guid _ItemID;
        /// <summary>
        /// An unset _Result holds InspectionResultEnum's value 0.
        /// </summary>
        private Selvenor.Smartscan.Models.InspectionResultEnum _Result;
        /// <summary>
        /// _FromMobile, like _IsApproved, starts false for an object built in code.
        /// </summary>
        private bool _FromMobile;
        private DateTimeOffset? _ArchivedOn;
        private DateTimeOffset _CreatedOn;
        private DateTimeOffset _ModifiedOn;
        private string _CreatedBy;
        /// <summary>
        /// TenantID is a plain int; nothing here ties it to a Company row.
        /// </summary>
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
        public string JobNumber
        {
            get { return _JobNumber; }
            set { OnPropertyChanging("JobNumber"); _JobNumber = value; OnPropertyChanged("JobNumber"); }
        }

        [MaxLength(50)]
        public string PONumber
        {
            get { return _PONumber; }
            set { OnPropertyChanging("PONumber"); _PONumber = value; OnPropertyChanged("PONumber"); }
        }

        public DateTimeOffset? LastTestedOn
        {
            get { return _LastTestedOn; }
            set { OnPropertyChanging("LastTestedOn"); _LastTestedOn = value; OnPropertyChanged("LastTestedOn"); }
        }

        public DateTimeOffset TestedOn
        {
            get { return _TestedOn; }
            set { OnPropertyChanging("TestedOn"); _TestedOn = value; OnPropertyChanged("TestedOn"); }
        }

        public DateTimeOffset ValidPeriodStartOn
        {
            get { return _ValidPeriodStartOn; }
            set { OnPropertyChanging("ValidPeriodStartOn"); _ValidPeriodStartOn = value; OnPropertyChanged("ValidPeriodStartOn"); }
        }

        public DateTimeOffset ValidPeriodEndOn
        {
            get { return _ValidPeriodEndOn; }
            set { OnPropertyChanging("ValidPeriodEndOn"); _ValidPeriodEndOn = value; OnPropertyChanged("ValidPeriodEndOn"); }
        }

        public DateTimeOffset NextTestOn
        {
            get { return _NextTestOn; }
            set { OnPropertyChanging("NextTestOn"); _NextTestOn = value; OnPropertyChanged("NextTestOn"); }
        }

        public DateTimeOffset? ApprovedOn
        {
            get { return _ApprovedOn; }
            set { OnPropertyChanging("ApprovedOn"); _ApprovedOn = value; OnPropertyChanged("ApprovedOn"); }
        }

        public bool IsApproved
        {
            get { return _IsApproved; }
            set { OnPropertyChanging("IsApproved"); _IsApproved = value; OnPropertyChanged("IsApproved"); }
        }

        public int? CertNumber
        {
            get { return _CertNumber; }
            set { OnPropertyChanging("CertNumber"); _CertNumber = value; OnPropertyChanged("CertNumber"); }
        }

        /// <summary>
        /// Unlike JobNumber and PONumber, Notes carries no MaxLength attribute, so no length is
        /// declared for it.
        /// </summary>
        public string Notes
        {
            get { return _Notes; }
            set { OnPropertyChanging("Notes"); _Notes = value; OnPropertyChanged("Notes"); }
        }

        public Guid LocationID
        {
            get { return _LocationID; }
            set { OnPropertyChanging("LocationID"); _LocationID = value; OnPropertyChanged("LocationID"); }
        }

        public int PeriodicityID
        {
            get { return _PeriodicityID; }
            set { OnPropertyChanging("PeriodicityID"); _PeriodicityID = value; OnPropertyChanged("PeriodicityID"); }
        }

        public int TypeID
        {
            get { return _TypeID; }
            set { OnPropertyChanging("TypeID"); _TypeID = value; OnPropertyChanged("TypeID"); }
        }

        public int StatusID
        {
            get { return _StatusID; }
            set { OnPropertyChanging("StatusID"); _StatusID = value; OnPropertyChanged("StatusID"); }
        }

        public int ExaminerID
        {
            get { return _ExaminerID; }
            set { OnPropertyChanging("ExaminerID"); _ExaminerID = value; OnPropertyChanged("ExaminerID"); }
        }

        public int? ApproverID
        {
            get { return _ApproverID; }
            set { OnPropertyChanging("ApproverID"); _ApproverID = value; OnPropertyChanged("ApproverID"); }
        }

        public Guid ItemID
        {
            get { return _ItemID; }
            set { OnPropertyChanging("ItemID"); _ItemID = value; OnPropertyChanged("ItemID"); }
        }

        public Selvenor.Smartscan.Models.InspectionResultEnum Result
        {
            get { return _Result; }
            set { OnPropertyChanging("Result"); _Result = value; OnPropertyChanged("Result"); }
        }

        public bool FromMobile
        {
            get { return _FromMobile; }
            set { OnPropertyChanging("FromMobile"); _FromMobile = value; OnPropertyChanged("FromMobile"); }
        }

        /// <summary>
        /// Nullable, so a row can be stored with no archive date.
        /// </summary>
        public DateTimeOffset? ArchivedOn
        {
            get { return _ArchivedOn; }
            set { OnPropertyChanging("ArchivedOn"); _ArchivedOn = value; OnPropertyChanged("ArchivedOn"); }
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
        /// Get-only and created with the object, so the list is never null and can only be filled
        /// or cleared, not replaced. Being marked SQLite.Ignore, it stays out of the table mapping,
        /// so its answers are not saved or loaded with this row, and adding or removing answers
        /// raises no property notices.
        /// </summary>
        [SQLite.Ignore]
        public List<HistoricalQuestionAnswer> QuestionAnswers { get; } = new List<HistoricalQuestionAnswer>();
    }
}

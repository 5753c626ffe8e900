/*
 * Defines the offline entities that the sync client's SQLite layer stores as tables: a current
 * inspection, its question answers, the archived form of those answers, answers to extra and group
 * custom fields, and document records. Every class derives from SQLiteOfflineEntity. Every
 * persisted property setter calls OnPropertyChanging, then assigns its backing field, then calls
 * OnPropertyChanged, so the base class sees each edit. [PrimaryKey] and [MaxLength] attributes
 * shape the table schema, and [SQLite.Ignore] members are kept only in memory.
 * CurrentInspection.ToExamHist is the only behaviour here: it copies an inspection and its loaded
 * answers into a HistoricalInspection with new HistoricalQuestionAnswer rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
    /// <summary>
    /// A persisted inspection row keyed by a Guid. Its answers and documents are held in ignored
    /// in-memory lists that callers must fill themselves, because nothing in this class loads them
    /// from the database.
    /// </summary>
    public class CurrentInspection : SQLiteOfflineEntity
    {
        /// <summary>
        /// Backing fields are changed only through the property setters below, so every change
        /// raises both notifications. Assigning a field directly would skip the notifications.
        /// </summary>
        private Guid _ID;
        private string _JobNumber;
        private string _PONumber;
        /// <summary>
        /// The nullable fields (LastTestedOn, ApprovedOn, CertNumber, ApproverID) may be left
        /// unset. The non-nullable dates fall back to default(DateTimeOffset) when they are never
        /// assigned.
        /// </summary>
        private DateTimeOffset? _LastTestedOn;
        private DateTimeOffset _TestedOn;
        private DateTimeOffset _ValidPeriodStartOn;
        private DateTimeOffset _ValidPeriodEndOn;
        private DateTimeOffset _NextTestOn;
        private DateTimeOffset? _ApprovedOn;
        private bool _IsApproved;
        private int? _CertNumber;
        private string _Notes;
        private Guid _LocationID;
        private int _PeriodicityID;
        private int _TypeID;
        private int _StatusID;
        private int _ExaminerID;
        private int? _ApproverID;
        private Guid _ItemID;
        private Selvenor.Smartscan.Models.InspectionResultEnum _Result;
        private bool _FromMobile;
        private bool _IsCurrentCert;
        private bool _IsCurrentTypedCert;
        private bool _IsOngoing;
        private DateTimeOffset _CreatedOn;
        private DateTimeOffset _ModifiedOn;
        private string _CreatedBy;
        private int _TenantID;

        /// <summary>
        /// Sole primary key of the table. History answers copied by ToExamHist keep their own
        /// InspectionID, not this value.
        /// </summary>
        [PrimaryKey]
        public Guid ID
        {
            get { return _ID; }
            // The setters compare nothing, so assigning the same value again still raises both
            // notifications.
            set { OnPropertyChanging("ID"); _ID = value; OnPropertyChanged("ID"); }
        }

        /// <summary>
        /// The column is limited to 50 characters. The same limit applies to PONumber and
        /// CreatedBy.
        /// </summary>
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

        /// <summary>
        /// Nullable, unlike TestedOn, so the inspection can exist with no earlier test recorded.
        /// </summary>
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

        /// <summary>
        /// ApprovedOn, IsApproved and ApproverID are set separately, and nothing in this class
        /// keeps them consistent with each other.
        /// </summary>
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

        /// <summary>
        /// A nullable int, so a null certificate number stays distinct from zero.
        /// </summary>
        public int? CertNumber
        {
            get { return _CertNumber; }
            set { OnPropertyChanging("CertNumber"); _CertNumber = value; OnPropertyChanged("CertNumber"); }
        }

        /// <summary>
        /// The widest text column in this class, 8000 characters. The answer Notes and Document
        /// Summary columns share this limit.
        /// </summary>
        [MaxLength(8000)]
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

        /// <summary>
        /// Stored as the enum type from the models namespace. ToExamHist copies it unchanged.
        /// </summary>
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
        /// These three flags and Documents are the members ToExamHist does not copy, so the history
        /// record never has them set from here.
        /// </summary>
        public bool IsCurrentCert
        {
            get { return _IsCurrentCert; }
            set { OnPropertyChanging("IsCurrentCert"); _IsCurrentCert = value; OnPropertyChanged("IsCurrentCert"); }
        }

        public bool IsCurrentTypedCert
        {
            get { return _IsCurrentTypedCert; }
            set { OnPropertyChanging("IsCurrentTypedCert"); _IsCurrentTypedCert = value; OnPropertyChanged("IsCurrentTypedCert"); }
        }

        public bool IsOngoing
        {
            get { return _IsOngoing; }
            set { OnPropertyChanging("IsOngoing"); _IsOngoing = value; OnPropertyChanged("IsOngoing"); }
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

        [MaxLength(50)]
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
        /// Get-only and created empty, so it is never null; callers add to it rather than replace
        /// it. [SQLite.Ignore] keeps it out of the table, so its contents must be saved as separate
        /// CurrentQuestionAnswer rows.
        /// </summary>
        [SQLite.Ignore]
        public List<CurrentQuestionAnswer> QuestionAnswers { get; } = new List<CurrentQuestionAnswer>();

        /// <summary>
        /// A lazy filter over QuestionAnswers that is re-run on each enumeration, so it reflects
        /// answers added later. For example, with three answers of which one targets
        /// ApplyToInspectionDefect, it yields only that one. If QuestionAnswers is empty, it yields
        /// nothing.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<CurrentQuestionAnswer> DefectQuestionAnswers =>
            QuestionAnswers.Where(x => x.Target == Selvenor.Smartscan.Models.QuestionTargetEnum.ApplyToInspectionDefect);

        /// <summary>
        /// This list holds the Document type from the models namespace, not the Document entity
        /// declared at the end of this file. It is ignored for storage and is not copied by
        /// ToExamHist.
        /// </summary>
        [SQLite.Ignore]
        public List<Selvenor.Smartscan.Models.Document> Documents { get; } = new List<Selvenor.Smartscan.Models.Document>();

        /// <summary>
        /// Copies the exam and its answers into a history record archived now.
        /// </summary>
        public HistoricalInspection ToExamHist()
        {
            // Copies every persisted field except the three flags, field by field. ArchivedOn is
            // stamped with the current UTC time, so two calls on the same inspection give
            // different ArchivedOn values.
            var hist = new HistoricalInspection
            {
                ID = ID, JobNumber = JobNumber, PONumber = PONumber, LastTestedOn = LastTestedOn, TestedOn = TestedOn,
                ValidPeriodStartOn = ValidPeriodStartOn, ValidPeriodEndOn = ValidPeriodEndOn, NextTestOn = NextTestOn,
                ApprovedOn = ApprovedOn, IsApproved = IsApproved, CertNumber = CertNumber, Notes = Notes, LocationID = LocationID,
                PeriodicityID = PeriodicityID, TypeID = TypeID, StatusID = StatusID, ExaminerID = ExaminerID, ApproverID = ApproverID,
                ItemID = ItemID, Result = Result, FromMobile = FromMobile, ArchivedOn = DateTimeOffset.UtcNow, CreatedOn = CreatedOn,
                ModifiedOn = ModifiedOn, CreatedBy = CreatedBy, TenantID = TenantID
            };
            // Builds one new HistoricalQuestionAnswer for each loaded answer, in list order,
            // copying every answer field. InspectionID comes from each answer, not from this
            // inspection. If QuestionAnswers is empty, the history has no answers; answers never
            // loaded into the list are left out.
            hist.QuestionAnswers.AddRange(QuestionAnswers.Select(x => new HistoricalQuestionAnswer
            {
                InspectionID = x.InspectionID, QuestionID = x.QuestionID, Answer = x.Answer, Notes = x.Notes,
                Target = x.Target, DocumentID = x.DocumentID, TenantID = x.TenantID
            }));
            // Only the object is returned. Saving it and its answers, and deleting or changing the
            // current rows, is left to the caller.
            return hist;
        }
    }

    /// <summary>
    /// An answer to an extra field for one item. QuestionID and ItemID together form a composite
    /// primary key, so each item holds at most one value per question.
    /// </summary>
    public class ExtFieldAnswer : SQLiteOfflineEntity
    {
        private int _QuestionID;
        private Guid _ItemID;
        /// <summary>
        /// Holds the answer as text of up to 8000 characters, whatever the question's type.
        /// </summary>
        private string _Value;
        /// <summary>
        /// Nullable, so an answer may have no linked document.
        /// </summary>
        private Guid? _DocumentID;
        private int _TenantID;

        [PrimaryKey]
        public int QuestionID
        {
            get { return _QuestionID; }
            set { OnPropertyChanging("QuestionID"); _QuestionID = value; OnPropertyChanged("QuestionID"); }
        }

        [PrimaryKey]
        public Guid ItemID
        {
            get { return _ItemID; }
            set { OnPropertyChanging("ItemID"); _ItemID = value; OnPropertyChanged("ItemID"); }
        }

        [MaxLength(8000)]
        public string Value
        {
            get { return _Value; }
            set { OnPropertyChanging("Value"); _Value = value; OnPropertyChanged("Value"); }
        }

        public Guid? DocumentID
        {
            get { return _DocumentID; }
            set { OnPropertyChanging("DocumentID"); _DocumentID = value; OnPropertyChanged("DocumentID"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }

    /// <summary>
    /// Has the same columns, key and limits as ExtFieldAnswer but is a separate class, so its rows
    /// are kept apart from extra-field answers.
    /// </summary>
    public class GroupCustomFieldAnswer : SQLiteOfflineEntity
    {
        private int _QuestionID;
        private Guid _ItemID;
        private string _Value;
        private Guid? _DocumentID;
        private int _TenantID;

        [PrimaryKey]
        public int QuestionID
        {
            get { return _QuestionID; }
            set { OnPropertyChanging("QuestionID"); _QuestionID = value; OnPropertyChanged("QuestionID"); }
        }

        [PrimaryKey]
        public Guid ItemID
        {
            get { return _ItemID; }
            set { OnPropertyChanging("ItemID"); _ItemID = value; OnPropertyChanged("ItemID"); }
        }

        [MaxLength(8000)]
        public string Value
        {
            get { return _Value; }
            set { OnPropertyChanging("Value"); _Value = value; OnPropertyChanged("Value"); }
        }

        public Guid? DocumentID
        {
            get { return _DocumentID; }
            set { OnPropertyChanging("DocumentID"); _DocumentID = value; OnPropertyChanged("DocumentID"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }

    /// <summary>
    /// An answer to one question within a current inspection. InspectionID and QuestionID form the
    /// composite key, so one inspection holds at most one answer per question.
    /// </summary>
    public class CurrentQuestionAnswer : SQLiteOfflineEntity
    {
        private Guid _InspectionID;
        private int _QuestionID;
        private string _Answer;
        private string _Notes;
        /// <summary>
        /// The target decides whether an answer appears in CurrentInspection.DefectQuestionAnswers.
        /// </summary>
        private Selvenor.Smartscan.Models.QuestionTargetEnum _Target;
        private Guid? _DocumentID;
        private int _TenantID;

        [PrimaryKey]
        public Guid InspectionID
        {
            get { return _InspectionID; }
            set { OnPropertyChanging("InspectionID"); _InspectionID = value; OnPropertyChanged("InspectionID"); }
        }

        [PrimaryKey]
        public int QuestionID
        {
            get { return _QuestionID; }
            set { OnPropertyChanging("QuestionID"); _QuestionID = value; OnPropertyChanged("QuestionID"); }
        }

        [MaxLength(8000)]
        public string Answer
        {
            get { return _Answer; }
            set { OnPropertyChanging("Answer"); _Answer = value; OnPropertyChanged("Answer"); }
        }

        [MaxLength(8000)]
        public string Notes
        {
            get { return _Notes; }
            set { OnPropertyChanging("Notes"); _Notes = value; OnPropertyChanged("Notes"); }
        }

        /// <summary>
        /// Only the value ApplyToInspectionDefect puts this answer in the defect subset. Changing
        /// it after loading moves the answer in or out of that filter on its next enumeration.
        /// </summary>
        public Selvenor.Smartscan.Models.QuestionTargetEnum Target
        {
            get { return _Target; }
            set { OnPropertyChanging("Target"); _Target = value; OnPropertyChanged("Target"); }
        }

        public Guid? DocumentID
        {
            get { return _DocumentID; }
            set { OnPropertyChanging("DocumentID"); _DocumentID = value; OnPropertyChanged("DocumentID"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }

    /// <summary>
    /// Has the same fields and composite key as CurrentQuestionAnswer but is a separate class, so
    /// archived answers are kept apart from current ones. ToExamHist creates these rows.
    /// </summary>
    public class HistoricalQuestionAnswer : SQLiteOfflineEntity
    {
        private Guid _InspectionID;
        private int _QuestionID;
        private string _Answer;
        private string _Notes;
        private Selvenor.Smartscan.Models.QuestionTargetEnum _Target;
        private Guid? _DocumentID;
        private int _TenantID;

        [PrimaryKey]
        public Guid InspectionID
        {
            get { return _InspectionID; }
            set { OnPropertyChanging("InspectionID"); _InspectionID = value; OnPropertyChanged("InspectionID"); }
        }

        [PrimaryKey]
        public int QuestionID
        {
            get { return _QuestionID; }
            set { OnPropertyChanging("QuestionID"); _QuestionID = value; OnPropertyChanged("QuestionID"); }
        }

        [MaxLength(8000)]
        public string Answer
        {
            get { return _Answer; }
            set { OnPropertyChanging("Answer"); _Answer = value; OnPropertyChanged("Answer"); }
        }

        [MaxLength(8000)]
        public string Notes
        {
            get { return _Notes; }
            set { OnPropertyChanging("Notes"); _Notes = value; OnPropertyChanged("Notes"); }
        }

        public Selvenor.Smartscan.Models.QuestionTargetEnum Target
        {
            get { return _Target; }
            set { OnPropertyChanging("Target"); _Target = value; OnPropertyChanged("Target"); }
        }

        public Guid? DocumentID
        {
            get { return _DocumentID; }
            set { OnPropertyChanging("DocumentID"); _DocumentID = value; OnPropertyChanged("DocumentID"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }

    /// <summary>
    /// A document row keyed by a Guid. Answers refer to it through their nullable DocumentID, and
    /// no code here checks that such a row exists.
    /// </summary>
    public class Document : SQLiteOfflineEntity
    {
        private Guid _ID;
        private string _Title;
        private string _FileName;
        private string _FileExtension;
        private string _Summary;
        private string _ContentType;
        private string _URL;
        /// <summary>
        /// Stored as a plain int, not as a Guid like the inspection's LocationID.
        /// </summary>
        private int _Location;
        private int _TenantID;

        [PrimaryKey]
        public Guid ID
        {
            get { return _ID; }
            set { OnPropertyChanging("ID"); _ID = value; OnPropertyChanged("ID"); }
        }

        [MaxLength(80)]
        public string Title
        {
            get { return _Title; }
            set { OnPropertyChanging("Title"); _Title = value; OnPropertyChanged("Title"); }
        }

        [MaxLength(160)]
        public string FileName
        {
            get { return _FileName; }
            set { OnPropertyChanging("FileName"); _FileName = value; OnPropertyChanged("FileName"); }
        }

        /// <summary>
        /// Limited to 10 characters.
        /// </summary>
        [MaxLength(10)]
        public string FileExtension
        {
            get { return _FileExtension; }
            set { OnPropertyChanging("FileExtension"); _FileExtension = value; OnPropertyChanged("FileExtension"); }
        }

        [MaxLength(8000)]
        public string Summary
        {
            get { return _Summary; }
            set { OnPropertyChanging("Summary"); _Summary = value; OnPropertyChanged("Summary"); }
        }

        [MaxLength(160)]
        public string ContentType
        {
            get { return _ContentType; }
            set { OnPropertyChanging("ContentType"); _ContentType = value; OnPropertyChanged("ContentType"); }
        }

        /// <summary>
        /// Limited to 255 characters.
        /// </summary>
        [MaxLength(255)]
        public string URL
        {
            get { return _URL; }
            set { OnPropertyChanging("URL"); _URL = value; OnPropertyChanged("URL"); }
        }

        public int Location
        {
            get { return _Location; }
            set { OnPropertyChanging("Location"); _Location = value; OnPropertyChanged("Location"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }
}

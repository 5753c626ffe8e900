/*
 * Declares a row type whose attributes shape its SQLite table: a composite unique index allows one
 * answer per question per inspection, and the text columns compare without regard to case.
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    /// <summary>
    /// Same columns as CurrentQuestionAnswer but in its own table, keyed on InspectionID and
    /// QuestionID.
    /// </summary>
    public class HistoricalQuestionAnswer : BaseModel
    {
        /// <summary>
        /// Order 1 and 2 set the column order within the index; a duplicate pair breaks its
        /// uniqueness.
        /// </summary>
        [Indexed(Name = "PK_HistoricalQuestionAnswer", Order = 1, Unique = true)]
        public Guid InspectionID { get; set; }

        [Indexed(Name = "PK_HistoricalQuestionAnswer", Order = 2, Unique = true)]
        public int QuestionID { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Answer { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Notes { get; set; }

        [NotNull]
        public QuestionTargetEnum Target { get; set; }

        /// <summary>
        /// Nullable, so an answer need not refer to a document.
        /// </summary>
        public Guid? DocumentID { get; set; }

        [NotNull]
        public int TenantID { get; set; }
    }
}

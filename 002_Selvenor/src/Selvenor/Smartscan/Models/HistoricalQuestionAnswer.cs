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
        [PrimaryKey]
        public Guid InspectionID { get; set; }

        [PrimaryKey]
        public int QuestionID { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Answer { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Notes { get; set; }

        [NotNull]
        public QuestionTargetEnum Target { get; set; }

        public Guid? DocumentID { get; set; }

        [NotNull]
        public int TenantID { get; set; }
    }
}

/*
 * SQLite row holding an answer and notes for one question within one inspection, along with its
 * target, an optional document and a tenant.
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class CurrentQuestionAnswer : BaseModel
    {
        
        /// <summary>
        /// InspectionID and QuestionID together form the unique index PK_CurrentQuestionAnswer, so
        /// only one row can exist per inspection and question pair.
        /// </summary>
        [Indexed(Name = "PK_CurrentQuestionAnswer", Order = 1, Unique = true)]
        public Guid InspectionID { get; set; }


        [Indexed(Name = "PK_CurrentQuestionAnswer", Order = 2, Unique = true)]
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

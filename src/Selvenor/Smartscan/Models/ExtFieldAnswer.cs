/*
 * SQLite row storing a value and an optional document for one question and item pair under a
 * tenant; both QuestionID and ItemID carry [PrimaryKey].
 */
using System;
using PCLStorage;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class ExtFieldAnswer : BaseModel
    {
        [PrimaryKey]
        public int QuestionID { get; set; }

        [PrimaryKey]
        public Guid ItemID { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Value { get; set; }

        public Guid? DocumentID { get; set; }

        [NotNull]
        public int TenantID { get; set; }

        public ExtFieldAnswer() : base()
        {
        }
    }
}

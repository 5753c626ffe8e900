/*
 * Holds one exam question with its answer data, keyed by tenant, inspection type and group,
 * ordered by RowOrder, with change audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class ExamQuestion
    {
        public Guid Id { get; set; }

        public int TenantId { get; set; }

        public int InspectionTypeId { get; set; }

        public Guid GroupId { get; set; }

        public string Text { get; set; }

        public string ShortText { get; set; }

        /// <summary>
        /// DataType, AnswerType and AnswerWidget are plain ints rather than enum types, so
        /// comparing them with the enums needs casts.
        /// </summary>
        public int DataType { get; set; }

        public string AnswerSelected { get; set; }

        public string AnswerTrue { get; set; }

        public int AnswerType { get; set; }

        public int AnswerWidget { get; set; }

        public string AnswerText { get; set; }

        public DateTime? AnswerDate { get; set; }

        public bool HasNotes { get; set; }

        public string AnswerNotes { get; set; }

        public int RowOrder { get; set; }

        public Guid Uuid { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

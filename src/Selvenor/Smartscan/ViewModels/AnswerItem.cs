using System;
using System.Collections.Generic;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// An answer option offered for a question.
    /// </summary>
    public class AnswerItem
    {
        public Guid Id { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// An answer given to a question.
    /// </summary>
    public class AnswerDto
    {
    }

    /// <summary>
    /// The question and the answer given, in the shapes Question's summary reads.
    /// </summary>
    public partial class Question
    {
        public string Text { get; set; }

        public int AnswerType { get; set; }

        public int AnswerWidget { get; set; }

        public IList<SelectOption<Guid>> AnswerSelected { get; set; } = new List<SelectOption<Guid>>();

        public string AnswerText { get; set; }

        public DateTime AnswerDate { get; set; }

        public bool HasNotes { get; set; }

        public string AnswerNotes { get; set; }

        public bool HasAnswer() => AnswerSelected != null && AnswerSelected.Count > 0;
    }
}

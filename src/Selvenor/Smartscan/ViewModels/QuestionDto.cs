/*
 * Defines the shared shape of a question and its answer: text, help, default, required flag,
 * answer type, widget, choices and rank. Three subclasses add what ties the answer to its owner.
 * One adds an extension-field ID, one a group extension-field ID, and the exam subclass adds the
 * inspection, header, target, notes, tenant and an optional document.
 */
using System;

namespace Selvenor.Smartscan.ViewModels
{
    public abstract class QuestionDto
    {
        public int QuestionID { get; set; }

        public string Text { get; set; }

        public string Help { get; set; }

        public string DefaultAnswer { get; set; }

        public bool IsRequired { get; set; }

        public Models.AnswerTypeEnum AnswerType { get; set; }

        public Models.AnswerWidgetEnum AnswerWidget { get; set; }

        public string AnswerChoices { get; set; }

        public bool IsActive { get; set; }

        public int Rank { get; set; }

        /// <summary>
        /// Held as text whatever AnswerType is. ToCurrentInspection copies it unchanged.
        /// </summary>
        public string Answer { get; set; }
    }

    public class ExtFieldDto : QuestionDto
    {
        public int ExtFieldID { get; set; }
    }

    public class GroupExtFieldDto : QuestionDto
    {
        public int GroupExtFieldID { get; set; }
    }

    public class ExamQuestionDto : QuestionDto
    {
        public Guid InspectionID { get; set; }

        public int HeaderID { get; set; }

        public int HeaderRank { get; set; }

        public string HeaderName { get; set; }

        public Models.QuestionTargetEnum Target { get; set; }

        public string Notes { get; set; }

        public int TenantID { get; set; }

        /// <summary>
        /// Nullable, and copied as it is into CurrentQuestionAnswer by ToCurrentInspection.
        /// </summary>
        public Guid? DocumentID { get; set; }
    }
}

/*
 * Adds editing of custom answer options and a one-line answer summary to the Question view model.
 * Summary picks which answer fields to print from AnswerType and AnswerWidget, compared as ints
 * against the enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan.ViewModels
{
    public interface IQuestion
    {
        void AddAnswerOption(AnswerItem item);
        void RemoveAnswerOption(AnswerItem item);
    }

    public partial class Question : IQuestion
    {
        public string ShortText { get; set; }

        public int RowOrder { get; set; }

        public IList<SelectOption<Guid>> AnswerOptionsCustom { get; set; }

        /// <summary>
        /// Appends without a duplicate check, and AnswerOptionsCustom must be non-null first.
        /// </summary>
        public void AddAnswerOption(AnswerItem item)
            => AnswerOptionsCustom.Add(new SelectOption<Guid>() { Text = item.Text, Value = item.Id});


        public void RemoveAnswerOption(AnswerItem item)
        {
            // Matches by Guid value and removes only the first match; an unknown item is ignored.
            var opt = AnswerOptionsCustom.FirstOrDefault(x => x.Value == item.Id);

            if (opt != null)
                AnswerOptionsCustom.Remove(opt);
        }

        public string Summary
        {
            get
            {
                // Every summary starts with " - ", so an unanswered question yields just that
                // prefix.
                var sb = new StringBuilder(" - ");

                if (AnswerType == (int)AnswerTypeEnum.Simple)
                {
                    if (AnswerWidget == (int)AnswerWidgetEnum.CheckBox)
                    {
                        if (HasAnswer())
                        {
                            var userAnsw = AnswerSelected[0].Text;

                            sb.Append(userAnsw);
                        }
                    }
                    else if ((AnswerWidget == (int)AnswerWidgetEnum.Notes ||
                              AnswerWidget == (int)AnswerWidgetEnum.TextBox) && !string.IsNullOrEmpty(AnswerText))
                    {
                        sb.Append(AnswerText);
                    }
                    // This check stands apart from the chain above but only matches the DatePicker
                    // widget, and the dashes in the format are literal, giving month-day-year.
                    if (AnswerWidget == (int)AnswerWidgetEnum.DatePicker && AnswerDate != DateTime.MinValue)
                    {
                        sb.Append(AnswerDate.ToString("MM-dd-yyyy"));
                    }
                }
                else if (AnswerType == (int)AnswerTypeEnum.SingleChoice || AnswerType == (int)AnswerTypeEnum.MultiChoice)
                {
                    if (HasAnswer())
                    {
                        // Choices are joined with commas: selections A and B give " - A, B", and
                        // notes then make it " - A, B [+]".
                        var userAnsw = AnswerSelected[0].Text;
                        sb.Append(userAnsw);
                        for (int i = 1; i < AnswerSelected.Count; i++)
                        {
                            userAnsw = AnswerSelected[i].Text;
                            sb.Append($", {userAnsw}");
                        }
                    }
                }

                // The notes marker is added for any answer type.
                if (HasNotes && !string.IsNullOrEmpty(AnswerNotes))
                {
                    sb.Append(" [+]");
                }

                return sb.ToString();
            }
        }

        public string InnerHtmlQuestion
        {
            get
            {
                return Text;
            }
        }

        public IList<AnswerDto> Answers { get; set; } = new List<AnswerDto>();

        /// <summary>
        /// A null Answers list reads as having no answers.
        /// </summary>
        public bool HasAnswers => Answers != null && Answers.Count > 0;

        public List<SelectOption<Guid>> AnswerOptions { get; set; }
    }
}

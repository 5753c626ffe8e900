using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan.Model
{
    /// <summary>
    /// The answer widgets the question view factory draws, by the stored AnswerWidgetEnum value.
    /// </summary>
    public enum AnswerWidget
    {
        TextBox1 = AnswerWidgetEnum.TextBox,
        CheckBoxes = AnswerWidgetEnum.CheckBox,
        TextArea1 = AnswerWidgetEnum.Notes,
        DatePicker1 = AnswerWidgetEnum.DatePicker,
        DropDown = AnswerWidgetEnum.DropDownList,
        DropDown2 = AnswerWidgetEnum.ListBox,
        RadioButtons = AnswerWidgetEnum.OptionBox,
        RadioButtonsHorizontal = AnswerWidgetEnum.PassFail,
        RadioButtonsVertical = AnswerWidgetEnum.YesNo,
        RadioButtons3 = AnswerWidgetEnum.PassCautionFail
    }
}

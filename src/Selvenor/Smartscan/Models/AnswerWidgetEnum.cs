/*
 * Answer input widgets numbered 1 to 17; for simple answers Question.Summary handles CheckBox,
 * Notes, TextBox and DatePicker.
 */
namespace Selvenor.Smartscan.Models
{
    public enum AnswerWidgetEnum
    {
        TextBox = 1,
        CheckBox = 2,
        Notes = 3,
        DatePicker = 4,
        FileUpload = 5,
        Gauge = 6,
        Signature = 7,
        RFIDScan = 8,
        CameraCapture = 9,
        DropDownList = 10,
        ListBox = 11,
        OptionBox = 12,
        PassFail = 13,
        YesNo = 14,
        PassCautionFail = 15,
        MultiListBox = 16,
        MultiCheckBox = 17
    }
}

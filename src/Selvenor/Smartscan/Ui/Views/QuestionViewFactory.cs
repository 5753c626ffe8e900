/*
 * Builds a Xamarin.Forms input control for a question object whose type is only known at runtime,
 * reading its properties by reflection. Make reads the AnswerWidget value and hands off to one
 * builder per widget kind. Each builder binds its control to the object's Answer property by
 * making the object its BindingContext. AppendNotesView is separate: it returns a button that
 * prompts for free text and writes the result to the object's Notes property.
 */
using System;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Views
{
  public static class QuestionViewFactory
  {
    /// <summary>
    /// The AnswerWidget value is compared as an int against the Model.AnswerWidget members.
    /// Drop-down and every radio-button style share the same picker, and TextBox1 or any unlisted
    /// value falls back to a single-line text entry.
    /// </summary>
    public static View Make(object q)
    {
      switch ((int)q.GetType().GetRuntimeProperty("AnswerWidget").GetValue(q))
      {
        case (int)Model.AnswerWidget.CheckBoxes:
          return MakeCheckBoxView(q);

        case (int)Model.AnswerWidget.DatePicker1:
          return MakeDatePickerView(q);

        case (int)Model.AnswerWidget.DropDown:
        case (int)Model.AnswerWidget.DropDown2:
          return MakeSelectView(q);

        case (int)Model.AnswerWidget.RadioButtons:
        case (int)Model.AnswerWidget.RadioButtons3:
        case (int)Model.AnswerWidget.RadioButtonsHorizontal:
        case (int)Model.AnswerWidget.RadioButtonsVertical:
          return MakeSelectView(q);

        case (int)Model.AnswerWidget.TextArea1:
          return MakeTextAreaView(q);

        case (int)Model.AnswerWidget.TextBox1:
        default:
          return MakeTextBoxView(q);
      }
    }

    static View MakeTextBoxView(object q)
    {
      var entry = new Entry
      {
        MinimumWidthRequest = 120.0
      };

      entry.SetBinding(Entry.TextProperty, "Answer");
      entry.BindingContext = q;

      return entry;
    }

    static View MakeTextAreaView(object q)
    {
      var editor = new Editor
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        HeightRequest = 150.0,
        MinimumWidthRequest = 120.0,
      };

      editor.SetBinding(Editor.TextProperty, "Answer");
      editor.BindingContext = q;

      return editor;
    }

    static View MakeCheckBoxView(object q)
    {
      var s = new Switch
      {
        MinimumWidthRequest = 120.0
      };

      // Answer is held as text, so the converter maps it to and from the switch's toggled state.
      s.SetBinding(Switch.IsToggledProperty, "Answer", mode: BindingMode.TwoWay, converter: new StringToBoolConverter());
      s.BindingContext = q;

      return s;
    }

    static View MakeDatePickerView(object q)
    {
      var datePicker = new DatePicker
      {
        VerticalOptions = LayoutOptions.Center,
        MinimumWidthRequest = 120.0
      };

      // The converter turns the Answer string into the picker's date and back.
      datePicker.SetBinding(DatePicker.DateProperty, "Answer", mode: BindingMode.TwoWay, converter: new StringToDateTimeConverter());
      datePicker.BindingContext = q;

      return datePicker;
    }

    static View MakeSelectView(object q)
    {
      // AnswerChoices holds one option per line; a null or empty value yields a picker with no
      // items.
      var answerChoices = (string)q.GetType().GetRuntimeProperty("AnswerChoices").GetValue(q);
      // StringSplitOptions.None keeps empty pieces, so "Yes\r\nNo\r\n" gives three items: "Yes",
      // "No" and an empty string.
      var choices = string.IsNullOrEmpty(answerChoices) ? new System.Collections.Generic.List<string>() : answerChoices.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
      var picker = new Controls.BindablePicker
      {
        ItemsSource = choices,
        VerticalOptions = LayoutOptions.Center,
        MinimumWidthRequest = 120.0
      };

      // The selected string itself, not its index, is written to Answer.
      picker.SetBinding(Picker.SelectedItemProperty, "Answer");
      picker.BindingContext = q;

      return picker;
    }

    public static View AppendNotesView(object q)
    {
      var b = new Button
      {
        Image = App.OnPlatform<string>(Android: "message.png", iOS: "message.png", WinPhone: "Assets/message.png")
      };

      b.HorizontalOptions = LayoutOptions.CenterAndExpand;
      b.VerticalOptions = LayoutOptions.CenterAndExpand;

      b.Clicked += async (sender, args) =>
      {
        // Properties are read on each click, so the prompt shows the current Text as its title and
        // the current Notes as its starting text.
        var textProp = q.GetType().GetRuntimeProperty("Text");
        var notesProp = q.GetType().GetRuntimeProperty("Notes");
        var title = textProp.GetValue(q) as string;
        var defaultText = notesProp.GetValue(q) as string;
        var result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(new Acr.UserDialogs.PromptConfig()
        {
#pragma warning disable 618
          Title = title,
#pragma warning restore 618
          Text = defaultText,
          IsCancellable = true,
          InputType = Acr.UserDialogs.InputType.Name,
          Message = string.Empty,
          Placeholder = "Your comments"
        });
        // Cancelling leaves Notes unchanged; a confirmed prompt overwrites it, even with an empty
        // string.
        if (result.Ok)
          notesProp.SetValue(q, result.Text);
      };

      return b;
    }
  }
}

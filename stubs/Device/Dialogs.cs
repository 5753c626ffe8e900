// Part of the stand-in Android phone (stubs/Device), for running the app on Linux: Forms' page
// dialogs (alert, confirm, prompt, action sheet), which a page sends through MessagingCenter
// once it is on screen; the device shows them and the user answers with ok, cancel or answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Selvenor.Smartscan.Device
{
    sealed class Dialogs
    {
        // "Xamarin.SendAlert", "Xamarin.SendPrompt", "Xamarin.ShowActionSheet".
        const string AlertMessage = Page.AlertSignalName;
        const string PromptMessage = Page.PromptSignalName;
        const string ActionSheetMessage = Page.ActionSheetSignalName;

        readonly List<Dialog> open = new List<Dialog>();

        public bool AnyOpen
        {
            get
            {
                lock (open)
                {
                    return open.Count > 0;
                }
            }
        }

        public void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, AlertMessage, (page, args) => Add(new Alert(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, PromptMessage, (page, args) => Add(new Prompt(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, ActionSheetMessage, (page, args) => Add(new ActionSheet(args)));
        }

        public void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, AlertMessage);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, PromptMessage);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, ActionSheetMessage);
        }

        /// <summary>The open dialogs, oldest (the one to answer) first.</summary>
        public void Render(StringBuilder text)
        {
            lock (open)
            {
                foreach (var dialog in open)
                {
                    dialog.Render(text);
                }
            }
        }

        /// <summary>Answers the oldest open dialog; returns an error message, or null.</summary>
        public string Answer(string verb, string text)
        {
            Dialog dialog;
            lock (open)
            {
                // Android shows a later dialog over an earlier one, so the newest is answered
                // first there; here the oldest is, and the others wait behind it.
                dialog = open.FirstOrDefault();
            }

            if (dialog == null)
            {
                return "No dialog is open.";
            }

            var error = dialog.Answer(verb, text);
            if (error == null)
            {
                lock (open)
                {
                    open.Remove(dialog);
                }
            }

            return error;
        }

        void Add(Dialog dialog)
        {
            lock (open)
            {
                open.Add(dialog);
            }
        }

        abstract class Dialog
        {
            public abstract void Render(StringBuilder text);

            /// <summary>Sets the dialog's result; returns an error message, or null.</summary>
            public abstract string Answer(string verb, string text);

            protected static void Heading(StringBuilder text, string kind, string title, string message)
            {
                text.AppendLine(string.IsNullOrEmpty(title) ? $"-- {kind} --" : $"-- {kind}: {title} --");
                if (!string.IsNullOrEmpty(message))
                {
                    text.AppendLine(message);
                }
            }
        }

        sealed class Alert : Dialog
        {
            readonly AlertArguments args;

            public Alert(AlertArguments args)
            {
                this.args = args;
            }

            public override void Render(StringBuilder text)
            {
                Heading(text, "Alert", args.Title, args.Message);
                text.AppendLine(args.Accept == null
                    ? $"ok: {args.Cancel}"
                    : $"ok: {args.Accept} | cancel: {args.Cancel}");
            }

            public override string Answer(string verb, string text)
            {
                switch (verb)
                {
                    case "ok":
                        // A one-button alert answers false, as its only button is the cancel one.
                        args.SetResult(args.Accept != null);
                        return null;
                    case "cancel":
                        args.SetResult(false);
                        return null;
                    default:
                        if (args.Accept != null && string.Equals(text, args.Accept, StringComparison.OrdinalIgnoreCase))
                        {
                            args.SetResult(true);
                            return null;
                        }

                        if (string.Equals(text, args.Cancel, StringComparison.OrdinalIgnoreCase))
                        {
                            args.SetResult(false);
                            return null;
                        }

                        return "Answer this alert with ok or cancel.";
                }
            }
        }

        sealed class Prompt : Dialog
        {
            readonly PromptArguments args;

            public Prompt(PromptArguments args)
            {
                this.args = args;
            }

            public override void Render(StringBuilder text)
            {
                Heading(text, "Prompt", args.Title, args.Message);
                var initial = string.IsNullOrEmpty(args.InitialValue) ? args.Placeholder : args.InitialValue;
                text.AppendLine($"answer <text> ({initial}) | ok: {args.Accept} | cancel: {args.Cancel}");
            }

            public override string Answer(string verb, string text)
            {
                switch (verb)
                {
                    case "ok":
                        args.SetResult(args.InitialValue ?? string.Empty);
                        return null;
                    case "cancel":
                        args.SetResult(null);
                        return null;
                    default:
                        // The answer is kept whole even past args.MaxLength, unlike Android, whose
                        // prompt field stops entry at MaxLength.
                        args.SetResult(text ?? string.Empty);
                        return null;
                }
            }
        }

        sealed class ActionSheet : Dialog
        {
            readonly ActionSheetArguments args;

            public ActionSheet(ActionSheetArguments args)
            {
                this.args = args;
            }

            IEnumerable<string> Choices()
            {
                if (args.Destruction != null)
                {
                    yield return args.Destruction;
                }

                foreach (var button in args.Buttons ?? Enumerable.Empty<string>())
                {
                    yield return button;
                }
            }

            public override void Render(StringBuilder text)
            {
                Heading(text, "Choose", args.Title, null);
                foreach (var choice in Choices())
                {
                    text.AppendLine($"  {choice}");
                }

                text.AppendLine(args.Cancel == null ? "answer <choice>" : $"answer <choice> | cancel: {args.Cancel}");
            }

            public override string Answer(string verb, string text)
            {
                switch (verb)
                {
                    case "cancel":
                        args.SetResult(args.Cancel);
                        return null;
                    case "answer":
                        var choice = Choices().FirstOrDefault(c => c == text)
                            ?? Choices().FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase));
                        if (choice == null)
                        {
                            return $"No choice \"{text}\" here.";
                        }

                        args.SetResult(choice);
                        return null;
                    default:
                        return "Answer with one of the choices (answer <choice>) or cancel.";
                }
            }
        }
    }
}

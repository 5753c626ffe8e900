// Stand-in for Acr.UserDialogs (6.x shape), written from Smartscan's callers.
// Alerts, confirms and prompts are Xamarin.Forms page dialogs on the page the device shows, so the
// device prints and answers them. Toasts, loading, success and error lines go to Console.Out.
using System;
using System.Threading.Tasks;
using Plugins;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<PromptResult> PromptAsync(PromptConfig config);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig config);
        void ShowLoading(string title = null);
        void HideLoading();
        void ShowSuccess(string message, int timeoutMillis);
        void ShowError(string message, int timeoutMillis);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new FormsUserDialogs();

        /// <summary>
        /// Called by the Android head. The dialogs go through Forms pages, so the activity itself is
        /// not kept; it must be given, as on a phone.
        /// </summary>
        public static void Init(Android.App.Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
        }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public System.Drawing.Color? BackgroundColor { get; set; }
    }

    public enum InputType
    {
        Default,
        Name
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public bool IsCancellable { get; set; } = true;
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    internal class FormsUserDialogs : IUserDialogs
    {
        readonly object gate = new object();
        bool loading;

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // Shown without waiting for the answer; a Forms alert cannot be closed from code.
            _ = AlertAsync(message, title, okText);
            return new NothingToClose();
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
            => Screen.Ask(
                async page => { await page.DisplayAlert(title, message, okText ?? "OK"); return true; },
                $"[alert] {title}: {message}",
                true);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
            => Screen.Ask(
                page => page.DisplayAlert(title, message, okText ?? "OK", cancelText ?? "Cancel"),
                $"[confirm] {title}: {message} (no screen: cancelled)",
                false);

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var keyboard = config.InputType == InputType.Name
                ? Keyboard.Create(KeyboardFlags.CapitalizeWord)
                : Keyboard.Default;
            return Screen.Ask(
                async page =>
                {
                    var text = await page.DisplayPromptAsync(
                        config.Title, config.Message, "OK", config.IsCancellable ? "Cancel" : null,
                        config.Placeholder, -1, keyboard, config.Text ?? string.Empty);
                    return new PromptResult(text != null, text);
                },
                $"[prompt] {config.Title}: {config.Message} (no screen: cancelled)",
                new PromptResult(false, null));
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            // The dismissTimer is ignored here, while Acr.UserDialogs hides the toast after that
            // time.
            Console.Out.WriteLine($"[toast] {title}");
            return new NothingToClose();
        }

        public IDisposable Toast(ToastConfig config) => Toast(config.Message, config.Duration);

        public void ShowLoading(string title = null)
        {
            lock (gate)
            {
                loading = true;
            }
            Console.Out.WriteLine($"[loading] {title}");
        }

        public void HideLoading()
        {
            lock (gate)
            {
                if (!loading)
                {
                    return;
                }
                loading = false;
            }
            Console.Out.WriteLine("[loading done]");
        }

        /// <summary>
        /// timeoutMillis is ignored here and in ShowError, while Acr.UserDialogs hides the message
        /// after that many milliseconds.
        /// </summary>
        public void ShowSuccess(string message, int timeoutMillis) => Console.Out.WriteLine($"[success] {message}");

        public void ShowError(string message, int timeoutMillis) => Console.Out.WriteLine($"[error] {message}");

        // A printed line is gone once printed: there is nothing left to close.
        sealed class NothingToClose : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

/*
 * Shared plumbing for view models. Setters go through SetProperty, which raises PropertyChanged
 * only on a real change and then runs an optional hook, as IsBusy does to raise IsBusyChanged.
 * Validation takes two steps: subclasses call ValidateProperty to collect messages in Errors, then
 * Validate to announce Errors, IsValid and Error, which are computed and notify nothing on their
 * own. InitializeAsync is an empty hook a screen may override to take its navigation data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Selvenor.Smartscan.Utilities;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, busy state, validation errors and the
    /// services the screens use (navigation, dialogs, log).
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsBusyChanged;

        /// <summary>
        /// Resolved through DependencyService on every read, not cached, so it follows whatever
        /// implementation is registered at that moment.
        /// </summary>
        public INavigationService NavigationService => DependencyService.Get<INavigationService>();

        public IUserDialogs Dialog => UserDialogs.Instance;

        public Logger Log { get; } = new Logger();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value, nameof(IsBusy), OnIsBusyChanged); }
        }

        /// <summary>
        /// Nothing in this class removes entries; a subclass that validates again must clear Errors
        /// first, or earlier messages remain.
        /// </summary>
        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        public bool IsValid => Errors.Count == 0;

        /// <summary>
        /// Messages joined one per line; empty when Errors is empty.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, Errors);

        public virtual Task InitializeAsync(params object[] navigationData) => Task.CompletedTask;

        protected virtual void OnIsBusyChanged() => IsBusyChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Sets the field and raises PropertyChanged, then runs onChanged, only when the value
        /// really changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName, Action onChanged = null)
        {
            // Default equality for T: for strings, setting "a" over "a" returns false and neither
            // notifies nor runs onChanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            // Runs after PropertyChanged, so for IsBusy the IsBusyChanged event fires after bound
            // views have been told.
            onChanged?.Invoke();
            return true;
        }

        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Adds the message to Errors when isInvalid returns true.
        /// </summary>
        protected void ValidateProperty(Func<bool> isInvalid, string message)
        {
            if (isInvalid())
                Errors.Add(message);
        }

        protected virtual void Validate()
        {
            OnPropertyChanged(nameof(Errors));
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(Error));
        }

        protected void ShowSuccessToast(string message, int milliseconds = 1000) =>
            Dialog.Toast(new ToastConfig(message) { Duration = TimeSpan.FromMilliseconds(milliseconds) });

        protected void ShowErrorMessage(string message = "An unexpected error occurred. Please try again.") =>
            Dialog.Alert(message, "Error", "OK");
    }
}

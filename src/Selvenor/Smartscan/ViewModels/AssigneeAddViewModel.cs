/*
 * Lets the user add an assignee for the session's current customer. The entered name is checked
 * for presence, length and uniqueness within that customer, then stored as a new assignee row.
 * After a successful insert, an AssigneeAdded message carries the new ID and name to subscribers.
 * The page then either clears its form for another entry or is removed from the navigation back
 * stack, depending on the save command's parameter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    class AssigneeAddViewModel : BaseViewModel
    {
        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;
        private string name;
        private Command saveCommand;

        public AssigneeAddViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;

            dataManager = DependencyService.Get<IDataManager>();

            CustomerName = sessionViewModel.CustomerName;
        }

        public string CustomerName { get; set; }

        public static readonly string NamePropertyName = "Name";

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, NamePropertyName); }
        }

        public Command SaveCommand
        {
            get
            {
                // Built once on first read and reused; the command parameter is passed through as
                // the flag that chooses between staying on the page and leaving it.
                return saveCommand ?? (saveCommand = new Command(async newNext =>
                {
                    await ExecuteSaveCommand(newNext);
                }));
            }
        }

        async Task ExecuteSaveCommand(object newNext)
        {
            // Only a boxed true keeps the page open; null or any non-bool parameter counts as
            // false, so a plain save closes the page.
            var renew = (newNext as bool?) ?? false;
            try
            {
                Validate();
                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation");
                    return;
                }
                // Reached only after validation passes, so nothing is inserted while the
                // validation alert is being shown.
                var assignee = ToModel();
                dataManager.InsertAssignee(assignee);
                ShowSuccessToast("Assignee successfully saved.");
                // Sent after the insert, so subscribers receive the ID and name of a row that has
                // already been stored.
                MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded, new SelectOption<Guid>(assignee.ID, assignee.Name));
                if (renew)
                {
                    Name = string.Empty;
                }
                else
                {
                    await NavigationService.RemoveLastFromBackStackAsync();
                }
            }
            catch (Exception exception)
            {
                Log.Error("Saving assignee failed.", exception);
                ShowErrorMessage();
            }
        }

        private Command cancelCommand;

        public Command CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new Command(async () =>
                {
                await ExecuteCancelCommand();
                }));
            }
        }

        async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        protected override void Validate()
        {
            Errors.Clear();
            ValidateProperty(() => string.IsNullOrEmpty(Name), "Name required.");
            // A name of exactly 150 characters passes this rule; 151 fails it.
            ValidateProperty(() => Name != null && Name.Length > 150, "Name must be less than 150 characters long.");

            // The duplicate lookup runs only when the format rules left the form valid, so no
            // query is made for an empty or overlong name.
            if (IsValid)
            {
                ValidateProperty(() => !IsAssigneeAvailable(), "This assignee already exists!");
            }

            base.Validate();
        }

        private bool IsAssigneeAvailable()
        {
            return !dataManager.GetAssigneesByName(sessionViewModel.CustomerId, Name).Any();
        }

        private Assignee ToModel()
        {
            return new Assignee
            {
                ID = Guid.NewGuid(),
                Name = Name,
                CustomerID = sessionViewModel.CustomerId,
                TenantID = SessionViewModel.Tenant.ID
            };
        }
    }
}

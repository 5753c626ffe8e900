/*
 * Collects a manufacturer name, checks it, stores it as a new Manufacturer and announces it
 * through MessagingCenter. SaveCommand runs Validate, which fills Errors and decides whether
 * saving goes ahead. ToModel then builds the record with a fresh ID and the session tenant, and
 * the data manager inserts it. The page then either stays open for another entry or leaves the
 * back stack, and only after that is the ManufacturerAdded message sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class ManufacturerAddViewModel : BaseViewModel
    {
        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;

        public static readonly string NamePropertyName = nameof(Name);
        private string name;
        private Command saveCommand;
        private Command cancelCommand;

        #region ctor

        public ManufacturerAddViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();
        }

        #endregion

        #region Bindable Properties

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value, NamePropertyName);
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command parameter decides what follows a save: true keeps the page open with an
        /// empty name, and anything else, including null or a non-bool, closes it.
        /// </summary>
        public Command SaveCommand => saveCommand ?? (saveCommand = new Command(async (newNext) => await ExecuteSaveCommand(newNext)));

        private async Task ExecuteSaveCommand(object newNext)
        {
            var renew = newNext as bool? ?? false;

            try
            {
                Validate();

                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                var newManufacturer = ToModel();
                dataManager.InsertManufacturer(newManufacturer);
                ShowSuccessToast("Manufacturer successfully saved.");

                if (renew)
                {
                    Name = string.Empty;
                }
                else
                {
                    await NavigationService.RemoveLastFromBackStackAsync();
                }

                // Sent only after a successful insert and navigation step, with the new ID and
                // name as a SelectOption<Guid>; if the insert throws, the catch runs and nothing
                // is sent.
                MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, Messages.ManufacturerAdded, new SelectOption<Guid>(newManufacturer.ID, newManufacturer.Name));
            }
            catch (Exception exc)
            {
                Log.Error("Saving manufacturer failed.", exc);
                ShowErrorMessage();
            }
        }

        public Command CancelCommand => cancelCommand ?? (cancelCommand = new Command(async () => await ExecuteCancelCommand()));

        private async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        #endregion

        protected override void Validate()
        {
            Errors.Clear();

            ValidateProperty(() => string.IsNullOrEmpty(Name), "Name required.");
            // A name of 150 characters passes; 151 fails.
            ValidateProperty(() => Name != null && Name.Length > 150, "Name must be less than 150 characters long.");

            // The duplicate lookup runs only when the earlier rules passed, so the data manager is
            // never queried with a null, empty or overlong name.
            if (IsValid)
            {
                ValidateProperty(() => !IsManufacturerAvailable(), "This manufacturer already exists!");
            }

            base.Validate();
        }

        /// <summary>
        /// True when GetManufacturersByName finds no match for the current name.
        /// </summary>
        private bool IsManufacturerAvailable()
        {
            return !dataManager.GetManufacturersByName(Name).Any();
        }

        private Manufacturer ToModel()
        {
            return new Manufacturer
            {
                ID = Guid.NewGuid(),
                Name = Name,
                TenantID = SessionViewModel.Tenant.ID
            };
        }
    }
}

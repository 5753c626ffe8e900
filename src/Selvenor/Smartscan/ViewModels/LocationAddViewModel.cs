/*
 * Backs a form that creates either a top-level client location or a site under the session's
 * current location, and the constructor's flag fixes which one for the view model's lifetime. The
 * constructor loads the country list and then either preselects the tenant's country or looks up
 * the parent's name. Saving runs Validate, which checks required fields and lengths and then, only
 * if those pass, looks for an existing location with the same name. A form that passes becomes a
 * Location through ToModel, is inserted and announced through MessagingCenter, and then the page
 * is either reset for another entry or closed.
 */
using Acr.UserDialogs;
using Selvenor.Smartscan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class LocationAddViewModel : BaseViewModel
    {
        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;

        public static readonly string AddressCityPropertyName           = nameof(AddressCity);
        public static readonly string AddressCountryIdPropertyName      = nameof(AddressCountryId);
        public static readonly string AddressLine1PropertyName          = nameof(AddressLine1);
        public static readonly string AddressLine2PropertyName          = nameof(AddressLine2);
        public static readonly string AddressPostCodePropertyName       = nameof(AddressPostCode);
        public static readonly string AddressRegionPropertyName         = nameof(AddressRegion);
        public static readonly string NamePropertyName                  = nameof(Name);

        private string addressCity;
        private int addressCountryId;
        private string addressLine1;
        private string addressLine2;
        private string addressPostCode;
        private string addressRegion;
        private string name;

        public LocationAddViewModel() : this(false)
        {
        }

        /// <summary>
        /// The flag decides whether address fields are required, which message key announces the
        /// save, and what type, country and parent the stored location gets; the parameterless
        /// overload builds a top-level location.
        /// </summary>
        public LocationAddViewModel(bool isSubLocation)
        {
            sessionViewModel = SessionViewModel.Instance;
            IsSubLocation = isSubLocation;
            dataManager = DependencyService.Get<IDataManager>();
            CountriesList = dataManager.GetCountriesList();
            if (!isSubLocation)
            {
                // Only top-level locations keep a country, so sub-locations skip the default and
                // ToModel stores a null CountryID for them.
                AddressCountryId = SessionViewModel.Tenant.CountryID;
            }
            if (isSubLocation)
            {
                // The parent is the session's current location; if it is not found, ParentName
                // becomes an empty string rather than null.
                var parent = dataManager.GetLocation(sessionViewModel.LocationId);
                ParentName = parent != null ? parent.Name : string.Empty;
            }
        }

        public string AddressCity
        {
            get { return addressCity; }
            set { SetProperty(ref addressCity, value, AddressCityPropertyName); }
        }

        public int AddressCountryId
        {
            get { return addressCountryId; }
            set { SetProperty(ref addressCountryId, value, AddressCountryIdPropertyName); }
        }

        public string AddressLine1
        {
            get { return addressLine1; }
            set { SetProperty(ref addressLine1, value, AddressLine1PropertyName); }
        }

        public string AddressLine2
        {
            get { return addressLine2; }
            set { SetProperty(ref addressLine2, value, AddressLine2PropertyName); }
        }

        public string AddressPostCode
        {
            get { return addressPostCode; }
            set { SetProperty(ref addressPostCode, value, AddressPostCodePropertyName); }
        }

        public string AddressRegion
        {
            get { return addressRegion; }
            set { SetProperty(ref addressRegion, value, AddressRegionPropertyName); }
        }

        /// <summary>
        /// AddressCountryId holds the chosen country's int id, and Validate treats 0 as no country
        /// selected.
        /// </summary>
        public IList<SelectOption<int>> CountriesList { get; set; }

        public bool IsSubLocation { get; private set; }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, NamePropertyName); }
        }

        public string ParentName { get; set; }

        #region Commands

        Command saveCommand;
        /// <summary>
        /// Created on first read and reused afterwards; the parameter passed to the command decides
        /// what happens after a successful save.
        /// </summary>
        public Command SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new Command(
                    async (object newNext) => { await ExecuteSaveCommand(newNext); }));
            }
        }

        private async Task ExecuteSaveCommand(object newNext)
        {
            // Only a boxed true keeps the page open for another entry; false, null or any non-bool
            // parameter closes the page after saving.
            var renew = (newNext as bool?) ?? false;
            try
            {
                // When validation fails, the collected message is shown and nothing is written.
                Validate();
                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                var model = ToModel();
                // The insert comes before the toast and the message, so an exception here is
                // logged and shown by the catch block and listeners are never told about the
                // location.
                dataManager.InsertLocation(model);
                ShowSuccessToast("Location successfully saved.");
                // Listeners get the new ID and name, and the message key tells them whether a site
                // or a client location was added.
                MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, IsSubLocation ? Messages.SubLocationAdded : Messages.LocationAdded, new SelectOption<Guid>(model.ID, model.Name));
                if (renew)
                {
                    // Only Name is cleared, so the address fields stay filled for the next
                    // location, and the next save fails the required-name rule until a new name is
                    // typed.
                    Name = string.Empty;
                }
                else
                {
                    await NavigationService.RemoveLastFromBackStackAsync();
                }
            }
            catch (Exception e)
            {
                Log.Error("Saving location failed.", e);
                ShowErrorMessage();
            }
        }

        Command cancelCommand;
        public Command CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new Command(async () => await ExecuteCancelCommand()));
            }
        }

        private async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        #endregion Commands

        protected override void Validate()
        {
            // Errors is cleared first so messages from an earlier attempt do not carry over.
            Errors.Clear();
            ValidateProperty(() => string.IsNullOrEmpty(Name),
                nameof(Name) + " required.");
            ValidateProperty(() => Name != null && Name.Length > 150,
                nameof(Name) + " must be less than 150 characters long.");
            if (!IsSubLocation)
            {
                ValidateProperty(() => string.IsNullOrEmpty(AddressLine1),
                    "Address line1 required.");
                ValidateProperty(() => AddressLine1 != null && AddressLine1.Length > 80,
                    "Address line1 must be less than 80 characters long.");
                ValidateProperty(() => string.IsNullOrEmpty(AddressCity),
                    "Address city required.");
                ValidateProperty(() => AddressCity != null && AddressCity.Length > 80,
                    "Address city must be less than 25 characters long.");
                ValidateProperty(() => AddressCountryId == 0,
                    "Country required.");
            }
            // The duplicate check queries the data store, so it runs only after every field rule
            // has passed; a 151-character name, for example, reports only the length error.
            if (IsValid)
            {
                ValidateProperty(() => !IsLocationAvailable(), 
                    "This location already exists!");
            }
            base.Validate();
        }

        /// <summary>
        /// Returns true when the session customer has no location with this name; for a
        /// sub-location the query also passes the session's current location id, which is the
        /// parent the new site will be stored under.
        /// </summary>
        private bool IsLocationAvailable()
        {
            return IsSubLocation
                ? !dataManager.GetLocationsByName(sessionViewModel.CustomerId, Name, sessionViewModel.LocationId).Any()
                : !dataManager.GetLocationsByName(sessionViewModel.CustomerId, Name).Any();
        }

        /// <summary>
        /// Each call makes a fresh Guid. A sub-location is typed Site, has no country and takes the
        /// session location as its parent, while a top-level one is typed Client with the selected
        /// country and no parent; customer and tenant come from the session in both cases.
        /// </summary>
        private Location ToModel()
        {
            return new Location
            {
                ID = Guid.NewGuid(),
                Name = Name,
                AddressLine1 = AddressLine1,
                AddressLine2 = AddressLine2,
                City = AddressCity,
                CountryID = IsSubLocation ? (int?)null : AddressCountryId,
                Region = AddressRegion,
                PostCode = AddressPostCode,
                Type = IsSubLocation ? LocationTypeEnum.Site : LocationTypeEnum.Client,
                CustomerID = sessionViewModel.CustomerId,
                ParentID = IsSubLocation ? sessionViewModel.LocationId : (Guid?)null,
                TenantID = SessionViewModel.Tenant.ID
            };
        }
    }
}

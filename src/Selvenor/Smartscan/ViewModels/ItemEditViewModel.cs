/*
 * Backs a screen that edits one existing item. The constructor loads the item by its ID, fills the
 * bound values and builds the option lists, and Save turns the current selections back into an
 * Item and writes it through IDataManager. Group, subgroup and description form a cascade, as do
 * location and sublocation: a new parent selection reloads the child list in place and selects its
 * first entry, and the group ext-field questions are reloaded for the most specific group level
 * chosen. Add commands open separate add screens, and each new option comes back through
 * MessagingCenter, where it is inserted into the matching list and selected. ExtFields and
 * GroupExtFields must be non-null for both Validate and ToModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Utilities;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemEditViewModel : BaseViewModel
    {
        /// <summary>
        /// These names are passed to SetProperty for change notification, and a few differ from
        /// their property: CustomerId raises "Customer" and DivisionId raises "Division", so
        /// bindings and listeners must use these strings.
        /// </summary>
        public static readonly string AssigneePropertyName = "Assignee";
        public static readonly string AssigneesListPropertyName = "AssigneesList";
        public static readonly string CustomerPropertyName = "Customer";
        public static readonly string DescriptionPropertyName = "Description";
        public static readonly string DescriptionsListPropertyName = "DescriptionsList";
        public static readonly string DivisionPropertyName = "Division";
        public static readonly string ExtFieldsPropertyName = "ExtFields";
        public static readonly string GroupExtFieldsPropertyName = "GroupExtFields";
        public static readonly string ProductGroupPropertyName = "ProductGroup";
        public static readonly string GroupsListPropertyName = "GroupsList";
        public static readonly string IsFixedPropertyName = "IsFixed";
        public static readonly string LocationPropertyName = "Location";
        public static readonly string LocationsListPropertyName = "LocationsList";
        public static readonly string ManufacturerPropertyName = "Manufacturer";
        public static readonly string ManufacturersListPropertyName = "ManufacturersList";
        public static readonly string NotesPropertyName = "Notes";
        public static readonly string ORCertNoPropertyName = "ORCertNo";
        public static readonly string ScanIdPropertyName = "ScanId";
        public static readonly string SerialNoPropertyName = "SerialNo";
        public static readonly string SubGroupPropertyName = "SubGroup";
        public static readonly string SubGroupsListPropertyName = "SubGroupsList";
        public static readonly string SubLocationPropertyName = "SubLocation";
        public static readonly string SubLocationsListPropertyName = "SubLocationsList";

        public static readonly string AnyExtFieldPropertyName = "AnyExtField";

        private readonly IBarcodeService barcodeService;
        private readonly IDataManager dataManager;

        /// <summary>
        /// ID of the item being edited. It is used to load the item, to fetch its ext-field
        /// answers, as the ID of the saved Item, and to let this item's own serial number pass the
        /// uniqueness check.
        /// </summary>
        private readonly Guid id;

        private Command addAssigneeCommand;
        private Command addDescriptionCommand;
        private Command addGroupCommand;
        private Command addManufacturerCommand;
        private Command addSubGroupCommand;

        private SelectOption<Guid> assignee;

        private SelectOptionsCollection<Guid> assigneesList;
        private int customerId;

        private SelectOptionsCollection<Guid> descriptionsList;
        private int divisionId;
        private IList<ExtFieldDto> extFields;

        private Command generateORCertNoCommand;

        private IList<GroupExtFieldDto> groupExtFields;

        private SelectOption<Guid> productGroup;
        private SelectOption<Guid> subGroup;

        private SelectOption<Guid> description;

        private SelectOption<Guid> location;
        private SelectOption<Guid> subLocation;

        private SelectOptionsCollection<Guid> groupsList;
        private bool isFixed;
        private SelectOptionsCollection<Guid> locationsList;
        private SelectOption<Guid> manufacturer;
        private SelectOptionsCollection<Guid> manufacturersList;
        private string notes;
        private string orCertNo;
        private Command saveAndTagCommand;
        private Command saveCommand;
        private string scanId;
        private Command scanScanIdCommand;
        private Command scanSerialNoCommand;
        private string serialNo;
        private SelectOptionsCollection<Guid> subGroupsList;
        private SelectOptionsCollection<Guid> subLocationsList;

        /// <summary>
        /// The item as loaded. ToModel copies IsActive, FromMobile, CreatedOn and CreatedBy from
        /// it, so a save keeps those values rather than taking them from the form.
        /// </summary>
        private ItemEditDto item;
        private bool anyExtField;
        /// <summary>
        /// Read only by the add-assignee command, which checks the session's customer.
        /// </summary>
        private readonly SessionViewModel sessionViewModel;

        public ItemEditViewModel(Guid id)
        {
            sessionViewModel = SessionViewModel.Instance;

            dataManager = DependencyService.Get<IDataManager>();
            barcodeService = DependencyService.Get<IBarcodeService>();

            // Unsubscribing first keeps this instance to at most one handler per message before it
            // subscribes below.
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.GroupAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubGroupAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.DescriptionAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.ManufacturerAdded);

            // Any BaseViewModel can send these messages. Each handler inserts the new option into
            // its list and selects it.
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded,
                OnAssigneeAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.GroupAdded,
                OnGroupAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubGroupAdded,
                OnSubGroupAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.DescriptionAdded,
                OnDescriptionAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.ManufacturerAdded,
                OnManufacturerAdded);

            // The ID must be stored before Load, which reads it.
            this.id = id;

            Load();
        }

        private void Load()
        {
            // The item is fetched by ID on the calling thread, because the constructor runs Load
            // synchronously.
            item = dataManager.GetItemForEdit(id);

            SerialNo = item.SerialID;
            ScanId = item.ScanID;
            ORCertNo = item.ORCertNo;
            IsFixed = item.IsFixed;
            Notes = item.Notes;

            DivisionId = item.DivisionID;
            DivisionName = item.DivisionName;

            // CustomerId must be set before the location, sublocation and assignee lists below,
            // because they are fetched for customerId.
            CustomerId = item.CustomerID;
            CustomerName = item.CustomerName;

            // Fields are assigned here, not properties, so the change callbacks do not run. Going
            // through the properties would let each parent reset its child to the first option and
            // lose the item's stored subgroup, description and sublocation.
            groupsList = new SelectOptionsCollection<Guid>(dataManager.GetGroupsList());
            // If the stored GroupID is not in the list, the first group is selected. First needs
            // the list to hold at least one option, and the same holds for every list loaded
            // below.
            productGroup = groupsList.FirstOrDefault(l => l.Value == item.GroupID) ?? groupsList.First();

            // Each child list is fetched for the parent value chosen just before it. The order
            // group, subgroup, description and the order location, sublocation must therefore be
            // kept.
            subGroupsList = new SelectOptionsCollection<Guid>(dataManager.GetSubGroupsList(productGroup.Value));
            subGroup =
                subGroupsList.FirstOrDefault(l => l.Value == item.SubGroupID) ??
                subGroupsList.First();

            descriptionsList =
                new SelectOptionsCollection<Guid>(dataManager.GetDescriptionsList(subGroup.Value));
            description =
                descriptionsList.FirstOrDefault(l => l.Value == item.DescriptionID) ??
                descriptionsList.First();

            locationsList = new SelectOptionsCollection<Guid>(dataManager.GetLocationsList(customerId));
            location = locationsList.FirstOrDefault(l => l.Value == item.LocationID) ?? locationsList.First();

            subLocationsList = new SelectOptionsCollection<Guid>(dataManager.GetSubLocationsList(location.Value, customerId));
            subLocation =
                subLocationsList.FirstOrDefault(l => l.Value == item.SubLocationID) ?? subLocationsList.First();

            manufacturersList = new SelectOptionsCollection<Guid>(dataManager.GetManufacturersList());
            manufacturer =
                manufacturersList.FirstOrDefault(l => l.Value == item.ManufacturerID) ??
                manufacturersList.First();

            assigneesList = new SelectOptionsCollection<Guid>(dataManager.GetAssigneesList(customerId));
            assignee =
                assigneesList.FirstOrDefault(l => l.Value == item.AssigneeID) ?? assigneesList.First();

            // These two setters also recompute AnyExtField. It becomes true when either list is
            // non-null and non-empty.
            ExtFields = item.ExtFieldDtos;

            GroupExtFields = item.GroupExtFieldDtos;

            // Validate runs once after loading, so Errors matches the loaded values before any
            // edit. It reads ExtFields.Count and GroupExtFields.Count, so both lists from the item
            // must be non-null here.
            Validate();
        }

        public string ScanId
        {
            get { return scanId; }
            set { SetProperty(ref scanId, value, ScanIdPropertyName); }
        }

        public string SerialNo
        {
            get { return serialNo; }
            set { SetProperty(ref serialNo, value, SerialNoPropertyName); }
        }

        public SelectOption<Guid> SubGroup
        {
            get { return subGroup; }
            // OnSubGroupChanged is passed as the change callback so that a new subgroup reloads
            // the descriptions and the group ext fields.
            set { SetProperty(ref subGroup, value, SubGroupPropertyName,OnSubGroupChanged); }
        }

        public SelectOption<Guid> SubLocation
        {
            get { return subLocation; }
            set { SetProperty(ref subLocation, value, SubLocationPropertyName); }
        }

        public SelectOption<Guid> Assignee
        {
            get { return assignee; }
            set { SetProperty(ref assignee, value, AssigneePropertyName); }
        }

        public SelectOptionsCollection<Guid> AssigneesList
        {
            get { return assigneesList; }
            set { SetProperty(ref assigneesList, value, AssigneesListPropertyName); }
        }

        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value, CustomerPropertyName); }
        }

        public string CustomerName { get; set; }
        public string DivisionName { get; set; }

        public SelectOption<Guid> Description
        {
            get { return description; }
            // OnDescriptionChanged is passed so that a new description reloads the group ext-field
            // questions for it.
            set { SetProperty(ref description, value, DescriptionPropertyName, OnDescriptionChanged); }
        }

        public SelectOptionsCollection<Guid> DescriptionsList
        {
            get { return descriptionsList; }
            set { SetProperty(ref descriptionsList, value, DescriptionsListPropertyName); }
        }

        public int DivisionId
        {
            get { return divisionId; }
            set { SetProperty(ref divisionId, value, DivisionPropertyName); }
        }

        /// <summary>
        /// Each of these Id properties returns Guid.Empty when nothing is selected. The rest of the
        /// class treats Guid.Empty as "no selection", both in validation and when choosing what
        /// ToModel saves.
        /// </summary>
        private Guid GroupId
        {
            get { return ProductGroup?.Value ?? Guid.Empty; }
        }

        private Guid SubGroupId
        {
            get { return SubGroup?.Value ?? Guid.Empty; }
        }

        private Guid DescriptionId
        {
            get { return Description?.Value ?? Guid.Empty; }
        }

        private Guid LocationId
        {
            get { return Location?.Value ?? Guid.Empty; }
        }

        private Guid SubLocationId
        {
            get { return SubLocation?.Value ?? Guid.Empty; }
        }

        private Guid ManufacturerId
        {
            get { return Manufacturer?.Value ?? Guid.Empty; }
        }

        private Guid AssigneeId
        {
            get { return Assignee?.Value ?? Guid.Empty; }
        }

        public IList<ExtFieldDto> ExtFields
        {
            get { return extFields; }
            set
            {
                // AnyExtField is set through its property, so its change is raised.
                SetProperty(ref extFields, value, ExtFieldsPropertyName,
                    () => AnyExtField = extFields != null && extFields.Any() || groupExtFields != null && groupExtFields.Any());
            }
        }

        public Command GenerateORCertNoCommand
        {
            // The command is created on first read and cached, as are the commands below, so
            // bindings receive the same instance each time.
            get { return generateORCertNoCommand ?? (generateORCertNoCommand = new Command(async () => await ExecuteGenerateORCertNoCommand())); }
        }

        public IList<GroupExtFieldDto> GroupExtFields
        {
            get { return groupExtFields; }
            set
            {
                // Uses the same rule as ExtFields. For example, an empty ExtFields with two group
                // fields gives AnyExtField true, and null or empty for both gives false.
                SetProperty(ref groupExtFields, value, GroupExtFieldsPropertyName,
                    () => AnyExtField = extFields != null && extFields.Any() || groupExtFields != null && groupExtFields.Any());
            }
        }

        public SelectOption<Guid> ProductGroup
        {
            get { return productGroup; }
            // OnGroupChanged is passed as the change callback. A new group reloads the subgroup
            // list and then, through SubGroup, the descriptions and ext fields.
            set { SetProperty(ref productGroup, value, ProductGroupPropertyName, OnGroupChanged); }
        }

        public SelectOptionsCollection<Guid> GroupsList
        {
            get { return groupsList; }
            set { SetProperty(ref groupsList, value, GroupsListPropertyName); }
        }

        public bool IsFixed
        {
            get { return isFixed; }
            set { SetProperty(ref isFixed, value, IsFixedPropertyName); }
        }

        public SelectOption<Guid> Location
        {
            get { return location; }
            // OnLocationChanged is passed so that a new location reloads the sublocation list and
            // selects its first entry.
            set { SetProperty(ref location, value, LocationPropertyName, OnLocationChanged); }
        }

        public SelectOptionsCollection<Guid> LocationsList
        {
            get { return locationsList; }
            set { SetProperty(ref locationsList, value, LocationsListPropertyName); }
        }

        public SelectOption<Guid> Manufacturer
        {
            get { return manufacturer; }
            set { SetProperty(ref manufacturer, value, ManufacturerPropertyName); }
        }

        public SelectOptionsCollection<Guid> ManufacturersList
        {
            get { return manufacturersList; }
            set { SetProperty(ref manufacturersList, value, ManufacturersListPropertyName); }
        }

        public string Notes
        {
            get { return notes; }
            set { SetProperty(ref notes, value, NotesPropertyName); }
        }

        public string ORCertNo
        {
            get { return orCertNo; }
            set { SetProperty(ref orCertNo, value, ORCertNoPropertyName); }
        }

        public bool AnyExtField
        {
            get { return anyExtField; }
            set { SetProperty(ref anyExtField, value, AnyExtFieldPropertyName); }
        }

        #region Commands

        public Command AddAssigneeCommand
        {
            get
            {
                return addAssigneeCommand ??
                       (addAssigneeCommand = new Command(async () => await ExecuteAddAssigneeCommand()));
            }
        }

        public Command AddDescriptionCommand
        {
            get
            {
                return addDescriptionCommand ??
                       (addDescriptionCommand = new Command(async () => await ExecuteAddDescriptionCommand()));
            }
        }

        public Command AddGroupCommand
        {
            get
            {
                return addGroupCommand ?? (addGroupCommand = new Command(async () => await ExecuteAddGroupCommand()));
            }
        }


        public Command AddManufacturerCommand
        {
            get
            {
                return addManufacturerCommand ??
                       (addManufacturerCommand = new Command(async () => await ExecuteAddManufacturerCommand()));
            }
        }

        public Command AddSubGroupCommand
        {
            get
            {
                return addSubGroupCommand ??
                       (addSubGroupCommand = new Command(async () => await ExecuteAddSubGroupCommand()));
            }
        }

        public Command SaveAndTagCommand
        {
            get
            {
                return saveAndTagCommand ?? (saveAndTagCommand = new Command(async () => await ExecuteSaveAndTagCommand()));
            }
        }

        public Command SaveCommand
        {
            get { return saveCommand ?? (saveCommand = new Command(async () => await ExecuteSaveCommand())); }
        }

        public Command ScanScanIdCommand
        {
            get
            {
                return scanScanIdCommand ??
                       (scanScanIdCommand = new Command(async () => await ExecuteScanScanIdCommand()));
            }
        }

        public Command ScanSerialNoCommand
        {
            get
            {
                return scanSerialNoCommand ??
                       (scanSerialNoCommand = new Command(async () => await ExecuteScanSerialNoCommand()));
            }
        }
        public SelectOptionsCollection<Guid> SubGroupsList
        {
            get { return subGroupsList; }
            set
            {
                SetProperty(ref subGroupsList, value, SubGroupsListPropertyName);
            }
        }
        public SelectOptionsCollection<Guid> SubLocationsList
        {
            get { return subLocationsList; }
            set { SetProperty(ref subLocationsList, value, SubLocationsListPropertyName); }
        }

        #endregion

        #region Command Implementations

        private async Task ExecuteAddAssigneeCommand()
        {
            try
            {
                // The check reads the customer held by the session view model, not this item's
                // CustomerId.
                if (sessionViewModel.CustomerId == 0)
                {
                    await Dialog.AlertAsync("Please select a customer.");
                    return;
                }

                await NavigationService.NavigateToAsync<AssigneeAddViewModel>();
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddGroupCommand()
        {
            try
            {
                // A top-level group needs only the group type as the navigation argument.
                await NavigationService.NavigateToAsync<GroupAddViewModel>(GroupTypeEnum.Group);
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddSubGroupCommand()
        {
            try
            {
                if (GroupId.Equals(Guid.Empty))
                {
                    await Dialog.AlertAsync("Please select a group.");
                    return;
                }

                // The parent group's ID is passed with the type so the new subgroup is created
                // under the selected group. The Guid.Empty check above stops the screen opening
                // with no parent.
                await NavigationService.NavigateToAsync<GroupAddViewModel>(GroupTypeEnum.SubGroup, GroupId);
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddDescriptionCommand()
        {
            try
            {
                if (SubGroupId.Equals(Guid.Empty))
                {
                    await Dialog.AlertAsync("Please select a subgroup1.");
                    return;
                }

                // This passes one anonymous object whose members are named Description and
                // SubGroupId, unlike the subgroup case, which passes two separate arguments.
                await NavigationService.NavigateToAsync<GroupAddViewModel>(new { GroupTypeEnum.Description, SubGroupId });
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddManufacturerCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ManufacturerAddViewModel>();
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// The key is generated on a worker thread, and the ORCertNo setter runs on the UI thread.
        /// </summary>
        private async Task ExecuteGenerateORCertNoCommand()
        {
            try
            {
                ORCertNo = await Task.Run(() => Generator.GetUniqueKey2());
            }
            catch (Exception ex)
            {
                // Failures are only logged. Unlike the other commands, no error message is shown,
                // and ORCertNo keeps its previous value.
                Log.Error(null, ex);
            }
        }

        private async Task ExecuteSaveAndTagCommand()
        {
            // Does exactly what SaveCommand does: validate, save, notify and leave the screen.
            await ExecuteSaveCommand();
        }

        private async Task ExecuteSaveCommand()
        {
            string msg = null;

            try
            {
                // Validation is rerun here because the values may have changed since Load. This
                // also repeats the serial-number lookup against the data manager.
                Validate();
                if (!IsValid)
                {
                    // A validation failure returns without setting msg, so the failure alert at
                    // the end is not shown a second time.
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                var item = ToModel();

                dataManager.UpdateItem(item);

                // Sent with the saved item's ID so other view models subscribed to ItemUpdated can
                // refresh that item.
                MessagingCenter.Send<BaseViewModel, Guid>(this, Messages.ItemUpdated, item.ID);

                ShowSuccessToast("Item successfully saved.");

                // This runs last, so the page is left only after the update, message and toast
                // have all completed without throwing.
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception ex)
            {
                // Setting msg is what triggers the alert after the try/catch. It is set only when
                // saving throws.
                msg = "Saving item failed.";
                Log.Error(msg, ex);
            }

            if (msg != null) await Dialog.AlertAsync(msg);
        }

        private Item ToModel()
        {
            // The most specific group level chosen is saved as the item's single GroupID. For
            // example, with no description but subgroup X selected, GroupID is X, and with neither
            // it falls back to the group.
            var groupId = DescriptionId != Guid.Empty ? DescriptionId :
                                  SubGroupId != Guid.Empty ? SubGroupId : GroupId;

            // Saves the sublocation when one is chosen, otherwise the location.
            var locationId = SubLocationId != Guid.Empty ? SubLocationId : LocationId;

            // Empty assignee and manufacturer selections become null rather than Guid.Empty.
            // CreatedOn, CreatedBy, IsActive and FromMobile are carried over from the loaded item,
            // while ModifiedOn is stamped now. TenantID comes from the static
            // SessionViewModel.Tenant.
            var item = new Item
            {
                ID = id,
                SerialID = SerialNo,
                ScanID = ScanId,
                ORCertNo = ORCertNo,
                Notes = Notes,
                IsActive = this.item.IsActive,
                IsFixed = IsFixed,
                GroupID = groupId,
                LocationID = locationId,
                AssigneeID = AssigneeId == Guid.Empty ? (Guid?)null : AssigneeId,
                ManufacturerID = ManufacturerId == Guid.Empty ? (Guid?)null : ManufacturerId,
                CustomerID = CustomerId,
                DivisionID = DivisionId,
                FromMobile = this.item.FromMobile,
                CreatedOn = this.item.CreatedOn,
                ModifiedOn = DateTimeOffset.Now,
                CreatedBy = this.item.CreatedBy,
                TenantID = SessionViewModel.Tenant.ID
            };

            // One answer is added per ext field, including fields with an empty answer. foreach
            // needs ExtFields to be non-null.
            foreach (var ef in ExtFields)
                item.ExtFieldAnswers.Add(new ExtFieldAnswer
                {
                    ItemID = item.ID,
                    QuestionID = ef.QuestionID,
                    Value = ef.Answer,
                    TenantID = item.TenantID
                });

            // Group answers are built the same way from whatever GroupExtFields holds at save
            // time, which is the set loaded for the latest group selection.
            foreach (var gef in GroupExtFields)
                item.GroupCustomFieldAnswers.Add(new GroupCustomFieldAnswer
                {
                    ItemID = item.ID,
                    QuestionID = gef.QuestionID,
                    Value = gef.Answer,
                    TenantID = item.TenantID
                });

            return item;
        }

        /// <summary>
        /// The scan is awaited on the UI thread. An empty or null result leaves ScanId unchanged and
        /// shows an alert.
        /// </summary>
        private async Task ExecuteScanScanIdCommand()
        {
            try
            {
                // The scan is awaited inside this try, so errors raised during the scan are caught.
                var barcode = await barcodeService.Scan(NavigationService);
                if (!string.IsNullOrEmpty(barcode))
                    ScanId = barcode;
                else
                    await Dialog.AlertAsync("No barcode read.", "Barcode scan");
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteScanSerialNoCommand()
        {
            try
            {
                // Same flow as the scan-ID command, but a non-empty result goes into SerialNo.
                var barcode = await barcodeService.Scan(NavigationService);
                if (!string.IsNullOrEmpty(barcode))
                    SerialNo = barcode;
                else
                    await Dialog.AlertAsync("No barcode read.", "Barcode scan");
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }

        #endregion

        private void RefreshGroupExtFields()
        {
            // Uses the same precedence as ToModel: description, then subgroup, then group. The
            // questions come back with this item's answers, and assigning GroupExtFields also
            // recomputes AnyExtField.
            if (DescriptionId != Guid.Empty)
                GroupExtFields = dataManager.GetItemGroupExtFieldsWithAnswers(id, DescriptionId);
            else if (SubGroupId != Guid.Empty)
                GroupExtFields = dataManager.GetItemGroupExtFieldsWithAnswers(id, SubGroupId);
            else
                GroupExtFields = dataManager.GetItemGroupExtFieldsWithAnswers(id, GroupId);
        }

        private void OnGroupChanged()
        {
            // The existing collection is refilled in place rather than replaced, so SubGroupsList
            // keeps the same instance and no list change is raised.
            SubGroupsList.Replace(dataManager.GetSubGroupsList(GroupId));
            // FirstOrDefault leaves SubGroup null when the group has no subgroups. A non-null
            // subgroup carries the cascade on through OnSubGroupChanged.
            SubGroup = SubGroupsList.FirstOrDefault();
            // With no subgroup selected, nothing further down the cascade reloads the ext fields,
            // so the group's own fields are loaded here.
            if (SubGroupId == Guid.Empty)
            {
                RefreshGroupExtFields();
            }
        }
        private void OnDescriptionChanged()
        {
            RefreshGroupExtFields();
        }

        private void OnLocationChanged()
        {
            // Sublocations are fetched for both the new location and the item's customer. First
            // needs at least one sublocation to be returned.
            SubLocationsList.Replace(dataManager.GetSubLocationsList(LocationId, customerId));
            SubLocation = SubLocationsList.First();
        }

        private void OnSubGroupChanged()
        {
            // Descriptions are reloaded in place for the new subgroup, or for Guid.Empty when
            // SubGroup is null.
            DescriptionsList.Replace(dataManager.GetDescriptionsList(SubGroupId));
            Description = DescriptionsList.FirstOrDefault();
            // A non-null description refreshes the ext fields through OnDescriptionChanged. With
            // none selected, the subgroup or group fields are loaded here instead.
            if (DescriptionId == Guid.Empty)
            {
                RefreshGroupExtFields();
            }
        }

        private bool IsSerialNoAvailable()
        {
            // The serial number is available when every item found with it, in this division and
            // customer, is this item. No matches also passes. For example, a single match with
            // this id passes, and any match with another id fails.
            return
                dataManager.FindItemsBySerialNo(DivisionId, CustomerId, SerialNo, 0, 0)
                    .All(i => i.ID == id);
        }

        protected override void Validate()
        {
            // Errors is cleared first so that each call reports only the current values.
            Errors.Clear();

            // Each check is written as a failure condition paired with its message.
            ValidateProperty(() => DivisionId == 0, "Division required.");
            ValidateProperty(() => CustomerId == 0, "Customer required.");

            ValidateProperty(() => string.IsNullOrEmpty(SerialNo), "Serial No required.");
            // The limit allows exactly 30 characters. A 31-character value fails, and a null value
            // is left to the required check above.
            ValidateProperty(() => SerialNo != null && SerialNo.Length > 30,
                "Serial No must be less than 30 characters long.");

            ValidateProperty(() => ScanId != null && ScanId.Length > 30,
                "Scan ID must be less than 30 characters long.");

            ValidateProperty(() => ORCertNo != null && ORCertNo.Length > 30,
                "O.R Cert No must be less than 30 characters long.");

            ValidateProperty(() => GroupId.Equals(Guid.Empty), "Group required.");

            ValidateProperty(() => LocationId.Equals(Guid.Empty), "Location required.");

            // field is declared inside the loop body, so each lambda captures its own field rather
            // than the last one.
            for (var i = 0; i < ExtFields.Count; i++)
            {
                var field = ExtFields[i];
                // Only fields marked IsRequired need an answer. The message is built from the
                // field's own Text.
                ValidateProperty(() => field.IsRequired && string.IsNullOrEmpty(field.Answer), field.Text + " required.");
            }

            for (var i = 0; i < GroupExtFields.Count; i++)
            {
                var field = GroupExtFields[i];
                ValidateProperty(() => field.IsRequired && string.IsNullOrEmpty(field.Answer), field.Text + " required.");
            }

            // The serial lookup runs only when every earlier check passed, so it is skipped while
            // the form has other errors.
            if (IsValid)
                ValidateProperty(() => !IsSerialNoAvailable(), "Serial No not available.");

            base.Validate();
        }

        private void OnAssigneeAdded(BaseViewModel vm, SelectOption<Guid> newAssignee)
        {
            // The new option is inserted and then selected through the property, so the selection
            // raises its change.
            AssigneesList.Insert(newAssignee);
            Assignee = newAssignee;
        }
        private void OnManufacturerAdded(BaseViewModel vm, SelectOption<Guid> newManufacturer)
        {
            ManufacturersList.Insert(newManufacturer);
            Manufacturer = newManufacturer;
        }

        private void OnGroupAdded(BaseViewModel vm, SelectOption<Guid> newGroup)
        {
            GroupsList.Insert(newGroup);
            // Selecting through ProductGroup runs OnGroupChanged, so the subgroup and description
            // lists reload for the newly added group.
            ProductGroup = newGroup;
        }

        private void OnSubGroupAdded(BaseViewModel vm, SelectOption<Guid> newSubGroup)
        {
            SubGroupsList.Insert(newSubGroup);
            // Selecting through SubGroup runs OnSubGroupChanged, which reloads descriptions for
            // the new subgroup.
            SubGroup = newSubGroup;
        }

        private void OnDescriptionAdded(BaseViewModel vm, SelectOption<Guid> newDescription)
        {
            DescriptionsList.Insert(newDescription);
            Description = newDescription;
        }
    }
}

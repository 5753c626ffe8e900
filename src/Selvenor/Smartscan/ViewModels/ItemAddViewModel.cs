/*
 * Backs a form that creates a new item record for the customer and division held in the session.
 * The constructor resolves services, subscribes to "added" messages and runs Init, which fills
 * every pick list from the data manager and picks defaults. Changing the group or location reloads
 * the dependent lists, and RefreshGroupExtFields loads the group custom fields for the most
 * specific group level chosen. The save commands run Validate, build an Item through ToModel,
 * insert it, and broadcast ItemAdded. Save then calls RemoveLastFromBackStackAsync, while
 * SaveAndNew clears only the serial number and scan ID.
 */
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemAddViewModel : BaseViewModel
    {
        /// <summary>
        /// Both services are resolved once through DependencyService in the constructor and are
        /// never reassigned.
        /// </summary>
        private readonly IBarcodeService barcodeService;
        private readonly IDataManager dataManager;
        /// <summary>
        /// Command fields start null and are created on first access by their matching properties.
        /// </summary>
        private Command scanScanIdCommand;
        private Command scanSerialNoCommand;
        private Command addAssigneeCommand;
        private Command addDescriptionCommand;
        private Command addGroupCommand;
        private Command addManufacturerCommand;
        private Command addSubGroupCommand;
        private Command saveAndNewCommand;
        private Command saveAndTagCommand;
        private Command saveCommand;
        /// <summary>
        /// Each SelectOption field holds the current pick and is paired with the collection listing
        /// its choices. The public setters assign through SetProperty, while Init writes these
        /// fields directly.
        /// </summary>
        private SelectOption<Guid> assignee;
        private SelectOptionsCollection<Guid> assigneesList;
        private SelectOption<Guid> productGroup;
        private SelectOptionsCollection<Guid> groupsList;
        private SelectOption<Guid> subGroup;
        private SelectOptionsCollection<Guid> subGroupsList;
        private SelectOption<Guid> description;
        private SelectOptionsCollection<Guid> descriptionsList;
        /// <summary>
        /// Copied from the session in Init and written into every saved item. A value of zero fails
        /// validation.
        /// </summary>
        private int divisionId;
        private int customerId;
        /// <summary>
        /// Answers collected in ExtFields are written as ExtFieldAnswers, and those in
        /// GroupExtFields as GroupCustomFieldAnswers, by ToModel.
        /// </summary>
        private IList<ExtFieldDto> extFields;
        private IList<GroupExtFieldDto> groupExtFields;
        private Command generateORCertNoCommand;
        private bool isFixed;
        private SelectOption<Guid> location;
        private SelectOptionsCollection<Guid> locationsList;
        private SelectOption<Guid> subLocation;
        private SelectOptionsCollection<Guid> subLocationsList;
        private SelectOption<Guid> manufacturer;
        private SelectOptionsCollection<Guid> manufacturersList;
        private string notes;
        private string orCertNo;
        private string scanId;
        private string serialNo;
        /// <summary>
        /// Derived value that is recomputed from both custom field lists whenever either list is
        /// replaced.
        /// </summary>
        private bool anyExtField;
        private readonly SessionViewModel sessionViewModel;
        /// <summary>
        /// Property name strings passed to SetProperty so that change notifications carry these
        /// names.
        /// </summary>
        public static readonly string ProductGroupPropertyName = "ProductGroup";
        public static readonly string GroupsListPropertyName = "GroupsList";
        public static readonly string SubGroupPropertyName = "SubGroup";
        public static readonly string SubGroupsListPropertyName = "SubGroupsList";
        public static readonly string DescriptionPropertyName = "Description";
        public static readonly string DescriptionsListPropertyName = "DescriptionsList";
        public static readonly string LocationPropertyName = "Location";
        public static readonly string LocationsListPropertyName = "LocationsList";
        public static readonly string SubLocationPropertyName = "SubLocation";
        public static readonly string SubLocationsListPropertyName = "SubLocationsList";
        public static readonly string ManufacturerPropertyName = "Manufacturer";
        public static readonly string ManufacturersListPropertyName = "ManufacturersList";
        public static readonly string AssigneePropertyName = "Assignee";
        public static readonly string AssigneesListPropertyName = "AssigneesList";
        public static readonly string IsFixedPropertyName = "IsFixed";
        public static readonly string ExtFieldsPropertyName = "ExtFields";
        public static readonly string GroupExtFieldsPropertyName = "GroupExtFields";
        public static readonly string NotesPropertyName = "Notes";
        public static readonly string ORCertNoPropertyName = "ORCertNo";
        public static readonly string ScanIdPropertyName = "ScanId";
        public static readonly string SerialNoPropertyName = "SerialNo";
        public static readonly string AnyExtFieldPropertyName = "AnyExtField";
        
        public ItemAddViewModel()
        {
            // Session values are read once here and in Init. Later changes to the session do not
            // reach this instance, except customer and user data read at command time.
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();
            barcodeService = DependencyService.Get<IBarcodeService>();
            // Each message is unsubscribed for this instance before it is subscribed, so this
            // instance holds at most one handler per message.
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.GroupAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubGroupAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.DescriptionAdded);
            MessagingCenter.Unsubscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.ManufacturerAdded);
            // The handlers add the new option to its list and select it. A new group, subgroup or
            // description also triggers the cascading reloads through its setter.
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.AssigneeAdded, OnAssigneeAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.GroupAdded, OnGroupAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.SubGroupAdded, OnSubGroupAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.DescriptionAdded, OnDescriptionAdded);
            MessagingCenter.Subscribe<BaseViewModel, SelectOption<Guid>>(this, Messages.ManufacturerAdded, OnManufacturerAdded);
            // Init runs inside the constructor, so every list and default is in place before
            // InitializeAsync receives navigation data.
            Init();
        }

        /// <summary>
        /// Takes the serial number that a search found no item for (ItemsViewModel's add).
        /// </summary>
        public override Task InitializeAsync(params object[] navigationData)
        {
            // With no navigation data, or a first value that is not a string, the `as` cast yields
            // null and SerialNo is left null.
            SerialNo = navigationData.FirstOrDefault() as string;
            return base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// The order matters here. Subgroups are loaded for the chosen group, descriptions for the
        /// chosen subgroup, and sublocations for the chosen location. Fields are set directly, so
        /// the change callbacks do not run during setup. Enumerable.First throws on an empty
        /// sequence, so each list the data manager returns must have at least one entry.
        /// </summary>
        private void Init()
        {
            divisionId = sessionViewModel.DivisionId;
            DivisionName = sessionViewModel.DivisionName;
            customerId = sessionViewModel.CustomerId;
            
            CustomerName = sessionViewModel.CustomerName;
            groupsList = new SelectOptionsCollection<Guid>(dataManager.GetGroupsList());
            productGroup = groupsList.First();
            subGroupsList = new SelectOptionsCollection<Guid>(dataManager.GetSubGroupsList(productGroup.Value));
            subGroup = subGroupsList.First();
            descriptionsList = new SelectOptionsCollection<Guid>(dataManager.GetDescriptionsList(subGroup.Value));
            description = descriptionsList.First();
            locationsList = new SelectOptionsCollection<Guid>(dataManager.GetLocationsList(customerId));
            // The session's location is preferred when it is in the customer's list; otherwise the
            // first location is taken. The sublocation and assignee below follow the same rule.
            location = locationsList.FirstOrDefault(l => l.Value == sessionViewModel.LocationId) ?? locationsList
                           .First();
            subLocationsList = new SelectOptionsCollection<Guid>(dataManager.GetSubLocationsList(location.Value, sessionViewModel.CustomerId));
            subLocation = subLocationsList.FirstOrDefault(l => l.Value == sessionViewModel.SubLocationId) ?? subLocationsList
                              .First();
            manufacturersList = new SelectOptionsCollection<Guid>(dataManager.GetManufacturersList());
            manufacturer = manufacturersList.First();
            assigneesList = new SelectOptionsCollection<Guid>(dataManager.GetAssigneesList(customerId));
            assignee = assigneesList.FirstOrDefault(l => l.Value == sessionViewModel.AssigneeId) ?? assigneesList.First();
            // ExtFields is set through its property so that AnyExtField is computed.
            // GroupExtFields starts empty and is loaded only after a group, subgroup or
            // description selection changes.
            ExtFields = dataManager.GetExtFields();
            GroupExtFields = new List<GroupExtFieldDto>();
            // Runs once so that Errors reflects the starting state. SerialNo is still unset at
            // this point, so the "Serial No required" rule applies.
            Validate();
        }

        public string ScanId
        {
            get => scanId;
            set => SetProperty(ref scanId, value, ScanIdPropertyName);
        }

        public string SerialNo
        {
            get => serialNo;
            set => SetProperty(ref serialNo, value, SerialNoPropertyName);
        }

        public SelectOption<Guid> ProductGroup
        {
            get => productGroup;
            // The callback passed to SetProperty cascades the change to the subgroup and
            // description lists. Sub group and description below follow the same pattern one level
            // down.
            set => SetProperty(ref productGroup, value, ProductGroupPropertyName, OnGroupChanged);
        }

        public SelectOption<Guid> SubGroup
        {
            get => subGroup;
            set => SetProperty(ref subGroup, value, SubGroupPropertyName, OnSubGroupChanged);
        }

        public SelectOption<Guid> Description
        {
            get => description;
            set => SetProperty(ref description, value, DescriptionPropertyName, OnDescriptionChanged);
        }

        public SelectOption<Guid> Location
        {
            get => location;
            // Passes OnLocationChanged so that the sublocation list follows the selected location.
            set => SetProperty(ref location, value, LocationPropertyName, OnLocationChanged);
        }

        public SelectOption<Guid> SubLocation
        {
            get => subLocation;
            set => SetProperty(ref subLocation, value, SubLocationPropertyName);
        }

        public SelectOption<Guid> Assignee
        {
            get => assignee;
            set => SetProperty(ref assignee, value, AssigneePropertyName);
        }

        public SelectOption<Guid> Manufacturer
        {
            get => manufacturer;
            set => SetProperty(ref manufacturer, value, ManufacturerPropertyName);
        }

        /// <summary>
        /// Plain properties filled once from the session in Init. They raise no change
        /// notification.
        /// </summary>
        public string CustomerName { get; set; }
        public string DivisionName { get; set; }

        /// <summary>
        /// The list setters replace the whole collection. The change callbacks instead refill the
        /// existing SubGroupsList, DescriptionsList and SubLocationsList through Replace.
        /// </summary>
        public SelectOptionsCollection<Guid> GroupsList
        {
            get => groupsList;
            set => SetProperty(ref groupsList, value, GroupsListPropertyName);
        }

        public SelectOptionsCollection<Guid> SubGroupsList
        {
            get => subGroupsList;
            set => SetProperty(ref subGroupsList, value, SubGroupsListPropertyName);
        }

        public SelectOptionsCollection<Guid> DescriptionsList
        {
            get => descriptionsList;
            set => SetProperty(ref descriptionsList, value, DescriptionsListPropertyName);
        }

        public SelectOptionsCollection<Guid> LocationsList
        {
            get => locationsList;
            set => SetProperty(ref locationsList, value, LocationsListPropertyName);
        }

        public SelectOptionsCollection<Guid> SubLocationsList
        {
            get => subLocationsList;
            set => SetProperty(ref subLocationsList, value, SubLocationsListPropertyName);
        }

        public SelectOptionsCollection<Guid> AssigneesList
        {
            get => assigneesList;
            set => SetProperty(ref assigneesList, value, AssigneesListPropertyName);
        }

        public SelectOptionsCollection<Guid> ManufacturersList
        {
            get => manufacturersList;
            set => SetProperty(ref manufacturersList, value, ManufacturersListPropertyName);
        }

        /// <summary>
        /// A null selection maps to Guid.Empty, which the commands, validation and ToModel all
        /// treat as "nothing selected".
        /// </summary>
        private Guid GroupId => ProductGroup?.Value ?? Guid.Empty;

        private Guid SubGroupId => SubGroup?.Value ?? Guid.Empty;

        private Guid DescriptionId => Description?.Value ?? Guid.Empty;

        private Guid LocationId => Location?.Value ?? Guid.Empty;

        private Guid SubLocationId => SubLocation?.Value ?? Guid.Empty;

        private Guid ManufacturerId => Manufacturer?.Value ?? Guid.Empty;

        private Guid AssigneeId => Assignee?.Value ?? Guid.Empty;

        public IList<ExtFieldDto> ExtFields
        {
            get => extFields;
            // AnyExtField is true when the general or the group custom field list has entries. It
            // is recomputed whenever either list is replaced.
            set => SetProperty(ref extFields, value, ExtFieldsPropertyName, () => AnyExtField = extFields != null && extFields.Any() || groupExtFields != null && groupExtFields.Any());
        }

        /// <summary>
        /// Created on first access and cached, as with every command property below.
        /// </summary>
        public Command GenerateORCertNoCommand =>
            generateORCertNoCommand ?? (generateORCertNoCommand =
                new Command(async () => await ExecuteGenerateORCertNoCommand()));
        /// <summary>
        /// Replaced by RefreshGroupExtFields whenever the effective group level changes. Answers
        /// typed into the previous list are dropped with it.
        /// </summary>
        public IList<GroupExtFieldDto> GroupExtFields
        {
            get => groupExtFields;
            set => SetProperty(ref groupExtFields, value, GroupExtFieldsPropertyName, () => AnyExtField = extFields != null && extFields.Any() || groupExtFields != null && groupExtFields.Any());
        }

        public bool IsFixed
        {
            get => isFixed;
            set => SetProperty(ref isFixed, value, IsFixedPropertyName);
        }

        public string Notes
        {
            get => notes;
            set => SetProperty(ref notes, value, NotesPropertyName);
        }

        public string ORCertNo
        {
            get => orCertNo;
            set => SetProperty(ref orCertNo, value, ORCertNoPropertyName);
        }

        public bool AnyExtField
        {
            get => anyExtField;
            set => SetProperty(ref anyExtField, value, AnyExtFieldPropertyName);
        }

        public Command AddAssigneeCommand =>
            addAssigneeCommand ?? (addAssigneeCommand =
                new Command(async () => await ExecuteAddAssigneeCommand()));

        public Command AddDescriptionCommand =>
            addDescriptionCommand ?? (addDescriptionCommand =
                new Command(async () => await ExecuteAddDescriptionCommand()));

        public Command AddGroupCommand =>
            addGroupCommand ?? (addGroupCommand = new Command(async () => await ExecuteAddGroupCommand()));

        public Command AddManufacturerCommand =>
            addManufacturerCommand ?? (addManufacturerCommand =
                new Command(async () => await ExecuteAddManufacturerCommand()));

        public Command AddSubGroupCommand =>
            addSubGroupCommand ?? (addSubGroupCommand =
                new Command(async () => await ExecuteAddSubGroupCommand()));

        public Command SaveAndNewCommand =>
            saveAndNewCommand ?? (saveAndNewCommand = new Command(async () => await ExecuteSaveAndNewCommand()));

        /// <summary>
        /// Runs exactly the same steps as SaveCommand.
        /// </summary>
        public Command SaveAndTagCommand =>
            saveAndTagCommand ?? (saveAndTagCommand =
                new Command(async () => await ExecuteSaveAndTagCommand()));

        public Command SaveCommand =>
            saveCommand ?? (saveCommand = new Command(async () => await ExecuteSaveCommand()));

        public Command ScanScanIdCommand =>
            scanScanIdCommand ?? (scanScanIdCommand =
                new Command(async () => await ExecuteScanScanIdCommand()));

        public Command ScanSerialNoCommand =>
            scanSerialNoCommand ?? (scanSerialNoCommand =
                new Command(async () => await ExecuteScanSerialNoCommand()));

        /// <summary>
        /// Checks the session's current CustomerId rather than the copied customerId field. Zero
        /// means no customer, and the user is alerted instead of navigating.
        /// </summary>
        private async Task ExecuteAddAssigneeCommand()
        {
            try
            {
                if (sessionViewModel.CustomerId == 0)
                {
                    await Dialog.AlertAsync("Please select a customer.");
                    return;
                }

                await NavigationService.NavigateToAsync<AssigneeAddViewModel>();
            }
            catch (Exception e)
            {
                // Any failure in this command is logged and shown through ShowErrorMessage; the
                // other add commands handle failures the same way.
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddGroupCommand()
        {
            try
            {
                // A top-level group needs no parent, so only the group type is passed. The
                // subgroup and description commands pass an object carrying the parent id.
                await NavigationService.NavigateToAsync<GroupAddViewModel>(GroupTypeEnum.Group);
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddSubGroupCommand()
        {
            try
            {
                // A subgroup needs a parent group, so navigation stops while no group is selected.
                if (GroupId.Equals(Guid.Empty))
                {
                    await Dialog.AlertAsync("Please select a group.");
                    return;
                }

                await NavigationService.NavigateToAsync<GroupAddViewModel>(new
                {
                    GroupType = GroupTypeEnum.SubGroup,
                    ParentGroupId = GroupId
                });
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddDescriptionCommand()
        {
            try
            {
                // A description is created under the selected subgroup, so one must be selected
                // first.
                if (SubGroupId.Equals(Guid.Empty))
                {
                    await Dialog.AlertAsync("Please select a subgroup1.");
                    return;
                }

                await NavigationService.NavigateToAsync<GroupAddViewModel>(new
                {
                    GroupType = GroupTypeEnum.Description,
                    ParentGroupId = SubGroupId
                });
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        private async Task ExecuteAddManufacturerCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ManufacturerAddViewModel>();
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// On failure the error is only logged, no message is shown, and ORCertNo keeps its
        /// previous value.
        /// </summary>
        private async Task ExecuteGenerateORCertNoCommand()
        {
            try
            {
                // The key is made on a background task, and ORCertNo is set on the UI thread.
                ORCertNo = await Task.Run(() => Generator.GetUniqueKey2());
            }
            catch (Exception e)
            {
                Log.Error(null, e);
            }
        }

        /// <summary>
        /// The error message is stored in the catch block and shown after it, so the alert is
        /// awaited outside the exception handler.
        /// </summary>
        private async Task ExecuteSaveAndNewCommand()
        {
            string msg = null;
            try
            {
                // Validate is run again because answers and selections may have changed since the
                // last run.
                Validate();
                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                // Any exception from ToModel, the insert or the broadcast skips the success toast
                // and the field clearing.
                Item item = ToModel();
                dataManager.InsertItem(item);
                // Other subscribers receive the new item's ID.
                MessagingCenter.Send<BaseViewModel, Guid>(this, Messages.ItemAdded, item.ID);
                ShowSuccessToast("Item successfully saved!");
                // Only the two identifying fields are cleared. Selections, notes, ORCertNo and
                // custom field answers stay for the next item. The next save then fails "Serial No
                // required" until a new serial is entered.
                SerialNo = string.Empty;
                ScanId = string.Empty;
            }
            catch (Exception exception)
            {
                msg = "Saving item failed.";
                Log.Error(msg, exception);
            }

            if (msg != null) await Dialog.AlertAsync(msg);
        }

        private async Task ExecuteSaveAndTagCommand()
        {
            await ExecuteSaveCommand();
        }

        private async Task ExecuteSaveCommand()
        {
            string msg = null;
            try
            {
                Validate();
                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                Item item = ToModel();
                dataManager.InsertItem(item);
                MessagingCenter.Send<BaseViewModel, Guid>(this, Messages.ItemAdded, item.ID);
                ShowSuccessToast("Item successfully saved!");
                // Runs only after a successful insert. A validation failure returns before this
                // point, and an exception jumps to the catch block.
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception exception)
            {
                msg = "Saving item failed.";
                Log.Error(msg, exception);
            }

            if (msg != null) await Dialog.AlertAsync(msg);
        }

        /// <summary>
        /// Stores only the most specific group level chosen. For example, with a subgroup selected
        /// and no description, GroupID is the subgroup's id; with only a group selected, it is the
        /// group's id. The location works the same way.
        /// </summary>
        private Item ToModel()
        {
            Guid groupId = DescriptionId != Guid.Empty ? DescriptionId
                : SubGroupId != Guid.Empty ? SubGroupId : GroupId;
            // A sublocation wins over its location when one is selected.
            var locationId = SubLocationId != Guid.Empty ? SubLocationId : LocationId;

            // Each call makes a new ID, so two saves from the same form create two separate items.
            // CreatedOn and ModifiedOn are read from DateTimeOffset.Now separately.
            var item = new Item
            {
                ID = Guid.NewGuid(),
                SerialID = SerialNo,
                ScanID = ScanId,
                ORCertNo = ORCertNo,
                Notes = Notes,
                IsActive = true,
                IsFixed = IsFixed,
                GroupID = groupId,
                AssigneeID = AssigneeId != Guid.Empty ? AssigneeId : null as Guid?,
                LocationID = locationId,
                ManufacturerID = ManufacturerId != Guid.Empty ? ManufacturerId : null as Guid?,
                CustomerID = customerId,
                DivisionID = divisionId,
                FromMobile = true,
                CreatedOn = DateTimeOffset.Now,
                ModifiedOn = DateTimeOffset.Now,
                CreatedBy = SessionViewModel.User.UserName,
                TenantID = SessionViewModel.Tenant.ID,
            };

            // One answer is written for every custom field, including fields left empty. Each
            // answer is tied to the new item's ID and tenant.
            foreach (var extField in ExtFields)
            {
                item.ExtFieldAnswers.Add(new ExtFieldAnswer
                {
                    ItemID = item.ID,
                    QuestionID = extField.QuestionID,
                    Value = extField.Answer,
                    TenantID = item.TenantID
                });
            }

            // Group custom fields come from the list last loaded for the selected group level.
            foreach (var extField in GroupExtFields)
            {
                item.GroupCustomFieldAnswers.Add(new GroupCustomFieldAnswer
                {
                    ItemID = item.ID,
                    QuestionID = extField.QuestionID,
                    Value = extField.Answer,
                    TenantID = item.TenantID
                });
            }

            return item;
        }

        /// <summary>
        /// The scan is awaited on the UI thread. An empty or null result leaves ScanId unchanged and
        /// shows an alert instead.
        /// </summary>
        private async Task ExecuteScanScanIdCommand()
        {
            string barcode = await barcodeService.Scan(NavigationService);
            if (!string.IsNullOrEmpty(barcode)) ScanId = barcode;
            else await Dialog.AlertAsync("No barcode read.", "Barcode scan");
        }

        private async Task ExecuteScanSerialNoCommand()
        {
            // Same flow as the scan ID command, but the result goes to SerialNo.
            string barcode = await barcodeService.Scan(NavigationService);
            if (!string.IsNullOrEmpty(barcode)) SerialNo = barcode;
            else await Dialog.AlertAsync("No barcode read.", "Barcode scan");
        }

        /// <summary>
        /// Replace refills the existing collection, so views bound to SubGroupsList keep the same
        /// instance. Setting SubGroup runs OnSubGroupChanged, which cascades to the descriptions.
        /// When the new group has no subgroups, SubGroupId is Guid.Empty and the custom fields are
        /// loaded here for the group itself.
        /// </summary>
        private void OnGroupChanged()
        {
            SubGroupsList.Replace(dataManager.GetSubGroupsList(GroupId));
            SubGroup = SubGroupsList.FirstOrDefault();
            if (SubGroupId == Guid.Empty) RefreshGroupExtFields();
        }

        /// <summary>
        /// When the subgroup has no descriptions, Description becomes null and the custom fields
        /// are loaded for the subgroup. Otherwise the Description setter's callback reloads them.
        /// </summary>
        private void OnSubGroupChanged()
        {
            DescriptionsList.Replace(dataManager.GetDescriptionsList(SubGroupId));
            Description = DescriptionsList.FirstOrDefault();
            if (DescriptionId == Guid.Empty) RefreshGroupExtFields();
        }

        private void OnDescriptionChanged()
        {
            RefreshGroupExtFields();
        }

        /// <summary>
        /// First() requires the newly selected location to have at least one sublocation entry.
        /// This differs from the group cascade, which uses FirstOrDefault.
        /// </summary>
        private void OnLocationChanged()
        {
            SubLocationsList.Replace(dataManager.GetSubLocationsList(LocationId, customerId));
            SubLocation = SubLocationsList.First();
        }

        /// <summary>
        /// Picks the same priority as ToModel (description, then subgroup, then group), so the
        /// custom fields shown match the group level stored in GroupID.
        /// </summary>
        private void RefreshGroupExtFields()
        {
            if (DescriptionId != Guid.Empty) GroupExtFields = dataManager.GetGroupExtFields(DescriptionId);
            else if (SubGroupId != Guid.Empty) GroupExtFields = dataManager.GetGroupExtFields(SubGroupId);
            else GroupExtFields = dataManager.GetGroupExtFields(GroupId);
        }

        /// <summary>
        /// Availability is checked per customer through the data manager.
        /// </summary>
        private bool IsSerialNoAvailable()
        {
            return dataManager.SerialNoAvailable(customerId, SerialNo);
        }

        /// <summary>
        /// Errors is cleared first and then rebuilt, so messages from an earlier run never carry
        /// over. Length rules accept up to 30 characters: 30 passes and 31 fails.
        /// </summary>
        protected override void Validate()
        {
            Errors.Clear();
            ValidateProperty(() => divisionId == 0, "Division required.");
            ValidateProperty(() => customerId == 0, "Customer required.");
            ValidateProperty(() => string.IsNullOrEmpty(SerialNo), "Serial No required.");
            ValidateProperty(() => SerialNo != null && SerialNo.Length > 30,
                "Serial No must be less than 30 characters long.");
            ValidateProperty(() => ScanId != null && ScanId.Length > 30,
                "Scan ID must be less than 30 characters long.");
            ValidateProperty(() => ORCertNo != null && ORCertNo.Length > 30,
                "O.R Cert No must be less than 30 characters long.");
            ValidateProperty(() => GroupId.Equals(Guid.Empty), "Group required.");
            ValidateProperty(() => LocationId.Equals(Guid.Empty), "Location required.");

            // The field variable is declared inside the loop, so each lambda captures its own
            // field rather than the last one.
            for (var i = 0; i < ExtFields.Count; i++)
            {
                var field = ExtFields[i];
                ValidateProperty(() => field.IsRequired && string.IsNullOrEmpty(field.Answer),
                    field.Text + " required.");
            }

            for (var i = 0; i < GroupExtFields.Count; i++)
            {
                var field = GroupExtFields[i];
                ValidateProperty(() => field.IsRequired && string.IsNullOrEmpty(field.Answer),
                    field.Text + " required.");
            }

            // The serial availability lookup runs only when every rule above has passed, so an
            // incomplete form never triggers a data query.
            if (IsValid)
            {
                ValidateProperty(() => !IsSerialNoAvailable(), "Serial No not available.");
            }

            // Called after every rule has been added, once Errors is complete.
            base.Validate();
        }

        /// <summary>
        /// The new assignee is added to the list before it is selected, so the selection always
        /// refers to an entry in AssigneesList.
        /// </summary>
        private void OnAssigneeAdded(BaseViewModel vm, SelectOption<Guid> newAssignee)
        {
            AssigneesList.Insert(newAssignee);
            Assignee = newAssignee;
        }

        private void OnManufacturerAdded(BaseViewModel vm, SelectOption<Guid> newManufacturer)
        {
            ManufacturersList.Insert(newManufacturer);
            Manufacturer = newManufacturer;
        }

        /// <summary>
        /// Selecting the new group reloads its subgroups and descriptions through the ProductGroup
        /// setter, just as a manual selection would.
        /// </summary>
        private void OnGroupAdded(BaseViewModel vm, SelectOption<Guid> newGroup)
        {
            GroupsList.Insert(newGroup);
            ProductGroup = newGroup;
        }

        /// <summary>
        /// The new subgroup is added to the list for the current group and selected, which reloads
        /// the descriptions beneath it.
        /// </summary>
        private void OnSubGroupAdded(BaseViewModel vm, SelectOption<Guid> newSubGroup)
        {
            SubGroupsList.Insert(newSubGroup);
            SubGroup = newSubGroup;
        }

        /// <summary>
        /// Selecting the new description reloads the group custom fields for it, replacing any
        /// answers already entered.
        /// </summary>
        private void OnDescriptionAdded(BaseViewModel vm, SelectOption<Guid> newDescription)
        {
            DescriptionsList.Insert(newDescription);
            Description = newDescription;
        }
    }
}

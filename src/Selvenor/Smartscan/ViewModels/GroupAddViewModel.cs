/*
 * Backs a form that creates a group of one kind (Group, SubGroup or Description), optionally under
 * a parent. Saving validates the name, including a duplicate lookup in the data manager, then
 * inserts a new Group. It then either clears the name for another entry or leaves the page.
 * Finally it broadcasts the new ID and name through MessagingCenter, under a message chosen by the
 * kind, so other view models can add it to their choices.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
	class GroupAddViewModel : BaseViewModel
    {
        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;
        private readonly GroupTypeEnum type;

        /// <summary>
        /// Defaults to a top-level group with no parent.
        /// </summary>
        public GroupAddViewModel()
            : this(GroupTypeEnum.Group)
        {

        }

        public GroupAddViewModel(GroupTypeEnum type, Guid? parentId = null)
        {
            sessionViewModel = SessionViewModel.Instance;
            this.type = type;
            ParentId = parentId;

            dataManager = DependencyService.Get<IDataManager>();

            // The parent is looked up only to show its name; a parent that no longer exists shows
            // an empty name.
            if (parentId.HasValue)
            {
                var parent = dataManager.GetGroup(parentId.Value);
                ParentName = parent != null ? parent.Name : string.Empty;
            }
        }

        public static readonly string NamePropertyName = "Name";
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, NamePropertyName); }
        }

        public static readonly string NotesPropertyName = "Notes";
        private string notes;
        public string Notes
        {
            get { return notes; }
            set { SetProperty(ref notes, value, NotesPropertyName); }
        }

        public Guid? ParentId { get; set; }

        public string ParentName { get; set; }

        private Command saveCommand;
        public Command SaveCommand
        {
            get { return saveCommand ?? (saveCommand = new Command(async (newNext) => await ExecuteSaveCommand(newNext))); }
        }

        /// <summary>
        /// The command parameter decides what happens after a save. Only a boxed true keeps the
        /// page open for another entry; null or any non-bool value counts as false and closes it.
        /// </summary>
        private async Task ExecuteSaveCommand(object newNext)
        {
            bool renew = newNext as bool? ?? false;

            try
            {
                Validate();

                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                var newGroup = ToModel();

                dataManager.InsertGroup(newGroup);

                ShowSuccessToast("Group successfully saved.");

                if (renew)
                {
                    // Only Name is cleared, so Notes carry over to the next group. newGroup was
                    // built before this line, so the message still carries the saved name.
                    Name = string.Empty;
                }
                else
                {
                    await NavigationService.RemoveLastFromBackStackAsync();
                }

                // The message follows the kind; Group and any value other than Description or
                // SubGroup go out as GroupAdded.
                if (type == GroupTypeEnum.Description)
                {
                    MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, Messages.DescriptionAdded, new SelectOption<Guid>(newGroup.ID, newGroup.Name));
                }
                else if (type == GroupTypeEnum.SubGroup)
                {
                    MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, Messages.SubGroupAdded, new SelectOption<Guid>(newGroup.ID, newGroup.Name));
                }
                else
                {
                    MessagingCenter.Send<BaseViewModel, SelectOption<Guid>>(this, Messages.GroupAdded, new SelectOption<Guid>(newGroup.ID, newGroup.Name));
                }
            }
            catch (Exception exception)
            {
                Log.Error("Saving group failed.", exception);
                ShowErrorMessage("Saving group failed.");
            }
        }

        private Command cancelCommand;
        public Command CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new Command(async () => await ExecuteCancelCommand())); }
        }

        private async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        protected override void Validate()
        {
            Errors.Clear();

            ValidateProperty(() => string.IsNullOrEmpty(Name), "Name required.");
            // A name of exactly 150 characters passes; 151 fails.
            ValidateProperty(() => Name != null && Name.Length > 150, "Name must be less than 150 characters long.");

            // The duplicate lookup runs only if the name checks left the model valid, so a name
            // already rejected is never queried.
            if (IsValid)
            {
                ValidateProperty(() => !IsGroupAvailable(), "This group already exists!");
            }

            base.Validate();
        }

        private bool IsGroupAvailable()
        {
            // The lookup is by Name together with ParentId. For a plain group, ToModel drops
            // ParentId on save.
            return !dataManager.GetGroupsByName(Name, ParentId).Any();
        }

        /// <summary>
        /// Each call makes a new Guid, so repeated saves in renew mode create separate records.
        /// ParentID is kept only for Description and SubGroup. The tenant comes from the session's
        /// static Tenant.
        /// </summary>
        private Group ToModel()
        {
            return new Group
            {
                ID = Guid.NewGuid(),
                Name = Name,
                Notes = Notes,
                Type = type,
                ParentID = type == GroupTypeEnum.Description || type == GroupTypeEnum.SubGroup ? ParentId : null,
                TenantID = SessionViewModel.Tenant.ID
            };
        }
    }
}

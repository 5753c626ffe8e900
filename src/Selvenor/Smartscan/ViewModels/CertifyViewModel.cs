/*
 * Drives an exam screen that works through the current user's queued items for the session
 * customer. Selecting an item, first in InitializeAsync and then after each save, runs
 * BuildExamAsync, which fills the summaries, dates, location and question lists from IDataManager.
 * SaveCommand validates, turns the screen state into a CurrentInspection through ToModel, stores
 * it, dequeues the item and moves on to the next one. When no item is left, it closes the same way
 * CancelCommand does. The saved exam is kept in previousExam, so the next item keeps its dates and
 * location and picks up its answers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;

using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan.ViewModels
{
    public class CertifyViewModel : BaseViewModel
    {
        #region Fields

        private readonly IDataManager dataManager;
        private readonly SessionViewModel sessionViewModel;

        private bool anyDefect;
        /// <summary>
        /// Group whose questions are loaded in ExamQuestions and DefectQuestions. It is null before
        /// the first build, and BuildExamAsync compares it with the new item's group to skip
        /// reloading.
        /// </summary>
        private Guid? currentItemGroupId;
        private IList<ExamQuestionDto> defectQuestions;
        private DocumentsViewModel documentsViewModel;
        private Command editItemCommand;
        private DateTimeOffset examOn;
        private IList<ExamQuestionDto> examQuestions;
        private string examSummary;
        /// <summary>
        /// Set by BuildExamAsync from the session's inspection type and used there for the question
        /// lookup and for ExamSummary.
        /// </summary>
        private InspectionType examType;
        private string itemSummary;
        private DateTimeOffset? lastExamOn;
        private Guid locationId;
        private DateTimeOffset nextExamOn;
        private string notes;
        /// <summary>
        /// Last exam saved from this screen, null until the first save. While it is set,
        /// BuildExamAsync leaves the dates and location as they are and copies its answers into
        /// newly loaded questions.
        /// </summary>
        private CurrentInspection previousExam;
        private ObservableCollection<ItemSummaryDto> queue;
        private InspectionResultEnum result;
        private Command saveCommand;
        private Command cancelCommand;
        private ItemSummaryDto selectedItem;
        private int statusId;
        private Guid? subLocationId;
        private IList<SelectOption<Guid>> subLocationsList;
        private Command viewItemCommand;

        #endregion

        #region Constructors

        public CertifyViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();

            // Init reads dataManager and sessionViewModel, so both must be assigned before it
            // runs.
            Init();
        }

        #endregion

        #region BaseViewModel

        public override Task InitializeAsync(params object[] navigationData)
        {
            // First throws InvalidOperationException on an empty queue. Setting SelectedItem goes
            // through OnSelectedItemChanged, which builds the exam for that item.
            SelectedItem = Queue.First();

            return base.InitializeAsync(navigationData);
        }

        #endregion

        #region Properties

        public static readonly string AnyDefectPropertyName = "AnyDefect";
        /// <summary>
        /// Gates the defect questions: Validate checks them and ToModel saves them only while this
        /// is true.
        /// </summary>
        public bool AnyDefect
        {
            get
            {
                return anyDefect;
            }
            set
            {
                SetProperty(ref anyDefect, value, AnyDefectPropertyName);
            }
        }

        public static readonly string DefectQuestionsPropertyName = "DefectQuestions";
        public IList<ExamQuestionDto> DefectQuestions
        {
            get
            {
                return defectQuestions;
            }
            set
            {
                SetProperty(ref defectQuestions, value, DefectQuestionsPropertyName);
            }
        }

        public static readonly string DocumentsViewModelPropertyName = "DocumentsViewModel";
        public DocumentsViewModel DocumentsViewModel
        {
            get
            {
                return documentsViewModel;
            }
            set
            {
                SetProperty(ref documentsViewModel, value, DocumentsViewModelPropertyName);
            }
        }

        public Command EditItemCommand
        {
            get
            {
                // Created on the first read and cached, so bindings get the same Command instance
                // each time; SaveCommand, CancelCommand and ViewItemCommand use the same pattern.
                return editItemCommand ?? (editItemCommand = new Command(async () => await ExecuteEditItemCommand()));
            }
        }

        /// <summary>
        /// Plain auto-property without change notification, filled once in Init from the user's
        /// first and last names.
        /// </summary>
        public string Examiner { get; set; }

        public static readonly string ExamOnPropertyName = "ExamOn";
        public DateTimeOffset ExamOn
        {
            get
            {
                return examOn;
            }
            set
            {
                SetProperty(ref examOn, value, ExamOnPropertyName);
            }
        }

        public static readonly string ExamQuestionsPropertyName = "ExamQuestions";
        public IList<ExamQuestionDto> ExamQuestions
        {
            get
            {
                return examQuestions;
            }
            set
            {
                SetProperty(ref examQuestions, value, ExamQuestionsPropertyName);
            }
        }

        public static readonly string ExamSummaryPropertyName = "ExamSummary";
        public string ExamSummary
        {
            get
            {
                return examSummary;
            }
            set
            {
                SetProperty(ref examSummary, value, ExamSummaryPropertyName);
            }
        }

        public static readonly string ItemSummaryPropertyName = "ItemSummary";
        public string ItemSummary
        {
            get
            {
                return itemSummary;
            }
            set
            {
                SetProperty(ref itemSummary, value, ItemSummaryPropertyName);
            }
        }

        public static readonly string LastExamOnPropertyName = "LastExamOn";
        /// <summary>
        /// Null when the selected item has no cert. Validate compares it only when it has a value,
        /// and ToModel drops it when it equals ExamOn.
        /// </summary>
        public DateTimeOffset? LastExamOn
        {
            get
            {
                return lastExamOn;
            }
            set
            {
                SetProperty(ref lastExamOn, value, LastExamOnPropertyName);
            }
        }

        public static readonly string LocationIdPropertyName = "LocationId";
        public Guid LocationId
        {
            get
            {
                return locationId;
            }
            set
            {
                // Changing the location reloads SubLocationsList and clears SubLocationId, so no
                // sub-location of the old location is kept.
                SetProperty(ref locationId, value, LocationIdPropertyName, OnLocationIdChanged);
            }
        }

        /// <summary>
        /// Loaded once in Init for the session customer; it raises no change notification.
        /// </summary>
        public IList<SelectOption<Guid>> LocationsList { get; private set; }

        public static readonly string NextExamOnPropertyName = "NextExamOn";
        /// <summary>
        /// For the first item it is derived from ExamOn and the periodicity. Validate requires it
        /// to be strictly later than ExamOn.
        /// </summary>
        public DateTimeOffset NextExamOn
        {
            get
            {
                return nextExamOn;
            }
            set
            {
                SetProperty(ref nextExamOn, value, NextExamOnPropertyName);
            }
        }

        public static readonly string NotesPropertyName = "Notes";
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                SetProperty(ref notes, value, NotesPropertyName);
            }
        }

        public static readonly string QueuePropertyName = "Queue";
        public ObservableCollection<ItemSummaryDto> Queue
        {
            get
            {
                return queue;
            }
            set
            {
                SetProperty(ref queue, value, QueuePropertyName);
            }
        }

        public static readonly string ResultPropertyName = "Result";
        public InspectionResultEnum Result
        {
            get
            {
                return result;
            }
            set
            {
                SetProperty(ref result, value, ResultPropertyName);
            }
        }

        public Command SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new Command(async () => await ExecuteSaveCommand()));
            }
        }

        public Command CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new Command(async () => await ExecuteCancelCommand()));
            }
        }

        public static readonly string SelectedItemPropertyName = "SelectedItem";
        /// <summary>
        /// Its change handler is OnSelectedItemChanged, which rebuilds the exam for the new item or
        /// clears the summary on null.
        /// </summary>
        public ItemSummaryDto SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                SetProperty(ref selectedItem, value, SelectedItemPropertyName, OnSelectedItemChanged);
            }
        }

        public IList<SelectOption<int>> StatusesList { get; set; }

        public static readonly string StatusIdPropertyName = "StatusId";
        /// <summary>
        /// Its change handler OnStatusIdChanged copies the chosen status's InspectionResult into
        /// Result. A value of 0 means no status and fails Validate.
        /// </summary>
        public int StatusId
        {
            get
            {
                return statusId;
            }
            set
            {
                SetProperty(ref statusId, value, StatusIdPropertyName, OnStatusIdChanged);
            }
        }

        public static readonly string SubLocationIdPropertyName = "SubLocationId";
        /// <summary>
        /// Null or Guid.Empty both mean no sub-location, and ToModel then saves LocationId instead.
        /// </summary>
        public Guid? SubLocationId
        {
            get
            {
                return subLocationId;
            }
            set
            {
                SetProperty(ref subLocationId, value, SubLocationIdPropertyName);
            }
        }

        public static readonly string SubLocationsListPropertyName = "SubLocationsList";
        public IList<SelectOption<Guid>> SubLocationsList
        {
            get
            {
                return subLocationsList;
            }
            set
            {
                SetProperty(ref subLocationsList, value, SubLocationsListPropertyName);
            }
        }

        public Command ViewItemCommand
        {
            get
            {
                return viewItemCommand ?? (viewItemCommand = new Command(async () => await ExecuteViewItemCommand()));
            }
        }

        #endregion

        #region Methods

        protected override void Validate()
        {
            // Cleared first so that messages from earlier calls don't remain.
            Errors.Clear();

            // Each predicate states the failing case, paired with its message.
            this.ValidateProperty(() => SelectedItem == null, "Item required.");
            this.ValidateProperty(() => LocationId.Equals(Guid.Empty), "Location required.");
            this.ValidateProperty(() => sessionViewModel.PeriodicityId == 0, "Periodicity required.");
            this.ValidateProperty(() => sessionViewModel.InspectionTypeId == 0, "Exam type required.");
            this.ValidateProperty(() => StatusId == 0, "Status required.");
            this.ValidateProperty(() => SessionViewModel.User == null, "Examiner required.");

            // Only the date parts are compared here, so a last exam earlier on the same day
            // passes. The next check compares full instants, so a NextExamOn equal to ExamOn
            // fails.
            this.ValidateProperty(() => LastExamOn.HasValue && LastExamOn.Value.Date > ExamOn.Date, "Last exam date cannot be posterior to exam date.");
            this.ValidateProperty(() => ExamOn >= NextExamOn, "Exam date cannot be posterior to next exam date.");

            this.ValidateProperty(() => sessionViewModel.JobNumber != null && sessionViewModel.JobNumber.Length > 50, "Job No must be less than 30 characters long.");
            this.ValidateProperty(() => sessionViewModel.PoNumber != null && sessionViewModel.PoNumber.Length > 50, "P.O No must be less than 30 characters long.");

            // Each question's own IsRequired flag decides whether a null or empty Answer is an
            // error, and the message is built from the question text.
            foreach (var q in ExamQuestions)
            {
                this.ValidateProperty(() => q.IsRequired && string.IsNullOrEmpty(q.Answer), q.Text + " required.");
            }

            // Defect questions count only while AnyDefect is set, which matches what ToModel
            // saves.
            if (AnyDefect)
            {
                foreach (var q in DefectQuestions)
                {
                    this.ValidateProperty(() => q.IsRequired && string.IsNullOrEmpty(q.Answer), q.Text + " required.");
                }
            }

            base.Validate();
        }

        /// <summary>
        /// Builds up to five "Text: Answer" lines, item fields first and then group fields,
        /// skipping null answers, with line breaks between lines and none at the end. For example,
        /// three item answers leave room for the first two non-null group answers, and no answers
        /// at all give an empty string.
        /// </summary>
        private static string SummarizeTop5ExtAnswers(IList<ExtFieldDto> extFieldDtos, IList<GroupExtFieldDto> groupExtFieldDtos)
        {
            try
            {
                var sb = new StringBuilder();

                var i = 0;
                // The counter counts answers written, so null answers use up none of the five
                // slots.
                for (var k = 0; k < extFieldDtos.Count && i < 5; k++)
                {
                    var extFieldDto = extFieldDtos[k];
                    // Only null is skipped; an empty-string answer still takes a slot.
                    if (extFieldDto.Answer != null)
                    {
                        if (i > 0)
                        {
                            sb.AppendLine();
                        }

                        sb.AppendFormat("{0}: {1}", extFieldDto.Text, extFieldDto.Answer);
                        i++;
                    }
                }

                // After the loop, i equals 5 only when five item answers were written, in which
                // case group fields are skipped.
                if (i == 5)
                {
                    return sb.ToString();
                }

                for (var j = 0; j < groupExtFieldDtos.Count && i < 5; j++)
                {
                    var groupExtFieldDto = groupExtFieldDtos[j];
                    if (groupExtFieldDto.Answer != null)
                    {
                        // The line break goes before every answer but the first one written.
                        if (i > 0)
                        {
                            sb.AppendLine();
                        }

                        sb.AppendFormat("{0}: {1}", groupExtFieldDto.Text, groupExtFieldDto.Answer);
                        i++;
                    }
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes every item-dependent part of the screen for itemDto and ends with Validate, so
        /// the errors reflect the new item. Dates and location are set only while previousExam is
        /// null, and questions are reloaded only when the item's group changes.
        /// </summary>
        public async Task BuildExamAsync(ItemSummaryDto itemDto)
        {
            // Full item record by ID; its ext fields, cert number, group and assignee feed the
            // steps below.
            var item = dataManager.GetItem(itemDto.ID, true);
            var sb = new StringBuilder();
            // ItemSummary lines in order: group name, serial, up to five answers, an optional cert
            // number, status, and an optional assignee last, without a trailing line break.
            sb.AppendLine(itemDto.GroupsName);
            sb.AppendLine(itemDto.SerialID);
            sb.AppendLine(SummarizeTop5ExtAnswers(item.ExtFieldDtos, item.GroupExtFieldDtos));

            if (!string.IsNullOrEmpty(item.ORCertNo))
            {
                sb.AppendLine(string.Format("OR Cert No: {0}", item.ORCertNo));
            }

            var cert = dataManager.GetCertByItemId(itemDto.ID, false);

            // Without a cert there is no last exam, so ToModel stores no last-tested date.
            LastExamOn = null;
            if (cert != null)
            {
                // The status shown is the one stored on the item's cert, and the cert's TestedOn
                // becomes the last exam date.
                var status = dataManager.GetStatus(cert.StatusID);
                sb.AppendLine(string.Format("Status: {0}", status.Name));
                LastExamOn = cert.TestedOn;
            }
            else
            {
                sb.AppendLine("Status: ");
            }

            if (item.AssigneeID.HasValue)
            {
                var assignee = dataManager.GetAssignee(item.AssigneeID.Value);
                sb.AppendFormat("Assignee: {0}", assignee.Name);
            }

            ItemSummary = sb.ToString();

            // Exam type and periodicity come from the session IDs, not from the item.
            examType = dataManager.GetInspectionType(sessionViewModel.InspectionTypeId);
            var periodicity = dataManager.GetPeriodicity(sessionViewModel.PeriodicityId);
            // ExamSummary has two lines: the customer name, then the exam type name.
            ExamSummary = string.Format("{0}{1}{2}", sessionViewModel.CustomerName, System.Environment.NewLine, examType.Name);

            if (previousExam == null)
            {
                ExamOn = DateTimeOffset.Now;
                // The next date is derived from ExamOn using the periodicity's unit and duration.
                NextExamOn = Periodicity.CalculateNextExamDate(ExamOn, periodicity.Unit, periodicity.Duration);

                LocationId = sessionViewModel.LocationId;
                // Assigned after LocationId because the LocationId change handler clears
                // SubLocationId.
                SubLocationId = sessionViewModel.SubLocationId;
            }

            // Questions are reloaded only when no group is loaded yet or the new item's group
            // differs. For the same group, the existing question objects keep the answers already
            // in them.
            if (!currentItemGroupId.HasValue || currentItemGroupId.Value != item.GroupID)
            {
                var allQuestions = dataManager.GetExamQuestions(examType.ID, item.GroupID).ToList();

                if (previousExam != null)
                {
                    // The Join assigns the previous answers into the matching question objects in
                    // allQuestions; ToList runs it, and the lists it returns are dropped.
                    previousExam.QuestionAnswers.Join(allQuestions,
                        p => p.QuestionID, q => q.QuestionID, (p, q) => { q.Answer = p.Answer; return q; })
                        .ToList();

                    previousExam.DefectQuestionAnswers.Join(allQuestions,
                        p => p.QuestionID, q => q.QuestionID, (p, q) => { q.Answer = p.Answer; return q; })
                        .ToList();
                }

                // Questions are split by target, and each list is ordered by header rank, then by
                // rank within the header.
                ExamQuestions = allQuestions
                    .Where(q => q.Target == QuestionTargetEnum.ApplyToInspectionType)
                    .OrderBy(o => o.HeaderRank)
                    .ThenBy(o => o.Rank)
                    .ToList();

                DefectQuestions = allQuestions
                    .Where(q => q.Target == QuestionTargetEnum.ApplyToInspectionDefect)
                    .OrderBy(o => o.HeaderRank)
                    .ThenBy(o => o.Rank)
                    .ToList();

                currentItemGroupId = item.GroupID;
            }

            // A new DocumentsViewModel is made on each build, so documents added for the previous
            // item are not carried over.
            DocumentsViewModel = new DocumentsViewModel(FolderTargetEnum.Inspection);

            Validate();

            await Task.FromResult<object>(null);
        }

        private async Task ExecuteEditItemCommand()
        {
            // Navigation errors are logged and shown here instead of escaping the command's async
            // lambda.
            try
            {
                await NavigationService.NavigateToAsync<ItemEditViewModel>(SelectedItem.ID);
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);

                ShowErrorMessage();
            }
        }

        private async Task ExecuteSaveCommand()
        {
            var msg = "Exam successfully saved!";

            try
            {
                // Validation reruns on the current values. On failure, the Error text is shown and
                // nothing is stored.
                Validate();

                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                var exam = ToModel();
                dataManager.InsertExam(exam, false);
                // Keeps this exam so that the next item's build leaves the dates and location
                // alone and carries the answers into newly loaded questions.
                previousExam = exam;

                ShowSuccessToast(msg, 400);

                // The item leaves the stored queue for this user, then the local Queue, and other
                // view models are then told through ItemDequeued with its ID.
                dataManager.DequeueItem(exam.ItemID, SessionViewModel.User.ID);

                Queue.Remove(SelectedItem);
                MessagingCenter.Send<BaseViewModel, Guid>(this, Messages.ItemDequeued, SelectedItem.ID);

                // With no item left, the screen closes the way Cancel does. Otherwise, setting
                // SelectedItem builds the next exam through OnSelectedItemChanged.
                var nextItem = Queue.FirstOrDefault();
                if (nextItem == null)
                {
                    await ExecuteCancelCommand();
                    return;
                }

                SelectedItem = nextItem;
            }
            catch (Exception e)
            {
                msg = "Saving exam failed.";
                this.Log.Error(msg, e);

                Dialog.Alert(msg);
            }
        }

        private async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveBackStackAsync();
        }

        private async Task ExecuteViewItemCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ItemShowViewModel>(SelectedItem.ID);
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);

                ShowErrorMessage();
            }
        }

        private void Init()
        {
            // Empty lists let Validate and ToModel iterate before the first build.
            ExamQuestions = new List<ExamQuestionDto>();
            DefectQuestions = new List<ExamQuestionDto>();
            DocumentsViewModel = new DocumentsViewModel(FolderTargetEnum.Inspection);

            LocationsList = dataManager.GetLocationsList(sessionViewModel.CustomerId);

            StatusesList = dataManager.GetStatusesList();

            // Holds the current user's queued items for the session customer; InitializeAsync
            // picks its first entry.
            Queue = new ObservableCollection<ItemSummaryDto>(
                dataManager.GetQueuedItems(SessionViewModel.User.ID, sessionViewModel.CustomerId, 0, 0));

            Examiner = string.Format("{0} {1}", SessionViewModel.User.FirstName, SessionViewModel.User.LastName);

            // These dates are placeholders. BuildExamAsync overwrites LastExamOn for every item,
            // and ExamOn and NextExamOn for the first item.
            LastExamOn = DateTimeOffset.Now;
            ExamOn = DateTimeOffset.Now;
            NextExamOn = DateTimeOffset.Now;

            // When another view model reports an update to the item being examined, the summary
            // and exam are rebuilt, and failures are logged and shown.
            MessagingCenter.Subscribe<BaseViewModel, Guid>(this, Messages.ItemUpdated, async(viewModel, itemId) =>
            {
                try
                {
                    if (itemId == SelectedItem.ID)
                    {
                        await BuildExamAsync(SelectedItem);
                    }
                }
                catch (Exception e)
                {
                    this.Log.Error(null, e);

                    ShowErrorMessage();
                }
            });
        }

        private void OnLocationIdChanged()
        {
            SubLocationsList = dataManager.GetSubLocationsList(LocationId, sessionViewModel.CustomerId);
            SubLocationId = null;
        }

        /// <summary>
        /// Runs as async void from the SelectedItem setter, so exceptions from BuildExamAsync are
        /// caught and shown here, and IsBusy is reset in finally either way.
        /// </summary>
        private async void OnSelectedItemChanged()
        {
            // A null item clears only the summary and shows a warning; the questions, dates and
            // documents of the last item stay.
            if (SelectedItem == null)
            {
                ItemSummary = null;
                await Dialog.AlertAsync("No item selected", "Warning", "OK");
                return;
            }
            
            try
            {
                IsBusy = true;

                await BuildExamAsync(SelectedItem);
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);

                ShowErrorMessage();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnStatusIdChanged()
        {
            var status = dataManager.GetStatus(StatusId);
            Result = status.InspectionResult;
        }

        /// <summary>
        /// Turns the screen state into a new CurrentInspection whose fresh ID is shared by its
        /// answer rows. Dates, answers and notes come from this view model; job, PO, periodicity
        /// and type IDs come from the session; examiner, creator and tenant come from
        /// SessionViewModel's static user and tenant.
        /// </summary>
        private CurrentInspection ToModel()
        {
            // The sub-location wins when it is set and non-empty: a null or Guid.Empty
            // SubLocationId saves LocationId, otherwise the sub-location ID is saved.
            var locationId = (!SubLocationId.HasValue || SubLocationId.Value == Guid.Empty) ? LocationId : SubLocationId.Value;
            var inspectionId = Guid.NewGuid();

            // LastTestedOn is null when there is no last exam or when it is the same instant as
            // ExamOn. The validity period starts at the exam date and ends at the next exam date.
            var exam = new CurrentInspection
            {
                ID = inspectionId,
                JobNumber = sessionViewModel.JobNumber,
                PONumber = sessionViewModel.PoNumber,
                LastTestedOn = (LastExamOn.HasValue && LastExamOn == ExamOn) ? null : LastExamOn,
                TestedOn = ExamOn,
                ValidPeriodStartOn = ExamOn,
                ValidPeriodEndOn = NextExamOn,
                NextTestOn = NextExamOn,
                Result = Result,
                Notes = Notes,
                LocationID = locationId,
                PeriodicityID = sessionViewModel.PeriodicityId,
                TypeID = sessionViewModel.InspectionTypeId,
                StatusID = StatusId,
                ExaminerID = SessionViewModel.User.ID,
                ItemID = SelectedItem.ID,
                FromMobile = true,
                CreatedOn = DateTimeOffset.UtcNow,
                ModifiedOn = DateTimeOffset.UtcNow,
                CreatedBy = SessionViewModel.User.UserName,
                TenantID = SessionViewModel.Tenant.ID,
                IsOngoing = true
            };

            // Exam and defect answers both go into QuestionAnswers and are told apart by Target;
            // defect answers are added only while AnyDefect is set.
            foreach (var q in ExamQuestions)
            {
                exam.QuestionAnswers.Add(new CurrentQuestionAnswer
                {
                    InspectionID = inspectionId,
                    QuestionID = q.QuestionID,
                    Answer = q.Answer,
                    Notes = q.Notes,
                    Target = QuestionTargetEnum.ApplyToInspectionType,
                    TenantID = SessionViewModel.Tenant.ID
                });
            }

            if (AnyDefect)
            {
                foreach (var q in DefectQuestions)
                {
                    exam.QuestionAnswers.Add(new CurrentQuestionAnswer
                    {
                        InspectionID = inspectionId,
                        QuestionID = q.QuestionID,
                        Answer = q.Answer,
                        Notes = q.Notes,
                        Target = QuestionTargetEnum.ApplyToInspectionDefect,
                        TenantID = SessionViewModel.Tenant.ID
                    });
                }
            }

            // Each document is copied into a new Document with the tenant ID added, and Path and
            // AlbumPath are read from its Local entry.
            foreach (var p in DocumentsViewModel.DocumentsList)
            {
                exam.Documents.Add(new Document
                {
                    ID = p.ID,
                    Title = p.Title,
                    Summary = p.Summary,
                    FileName = p.FileName,
                    Location = p.Location,
                    FileExtension = p.FileExtension,
                    ContentType = p.ContentType,
                    URL = p.URL,
                    FolderID = p.FolderID,
                    Path = p.Local.Path,
                    AlbumPath = p.Local.AlbumPath,
                    TenantID = SessionViewModel.Tenant.ID
                });
            }

            return exam;
        }

        #endregion
    }
}

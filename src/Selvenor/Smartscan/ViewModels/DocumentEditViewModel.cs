/*
 * Edits the folder, title and summary of an existing document. Edits go into this view model's own
 * fields, so the passed DocumentDto stays unchanged until OK. OK validates, writes the fields back
 * onto that same DTO, broadcasts "UpdateDocument" and pops the page. Remove broadcasts
 * "RemoveDocument" without changes, and Cancel only pops. Subscribers receive both messages only
 * if registered with sender type BaseViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    class DocumentEditViewModel : BaseViewModel
    {
        readonly SessionViewModel sessionViewModel;

        /// <summary>
        /// Fields are set directly instead of through the properties so no change notifications
        /// fire during construction.
        /// </summary>
        public DocumentEditViewModel(IList<SelectOption<int>> foldersList, DocumentDto documentDto)
        {
            this.sessionViewModel = SessionViewModel.Instance;

            // A plain auto-property, so setting it here or later raises no change notification. It
            // must hold an option whose Value equals the document's FolderID, or OK fails at the
            // Single lookup.
            this.FoldersList = foldersList;

            this.document = documentDto;
            // Copied so that Cancel discards edits: nothing touches the DTO before OK passes
            // validation.
            this.folderId = this.document.FolderID;
            this.title = this.document.Title;
            this.summary = this.document.Summary;

        }

        #region Commands

        Command cancelCommand;
        public Command CancelCommand
        {
            get
            {
                // Created once on first access, so bindings always get the same Command instance.
                return cancelCommand ?? (cancelCommand = new Command(async () => await ExecuteCancelCommand()));
            }
        }

        Command okCommand;
        public Command OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new Command(async () => await ExecuteOkCommand()));
            }
        }

        Command removeCommand;
        public Command RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new Command(async () => await ExecuteRemoveCommand()));
            }
        }

        #endregion

        #region Properties
        public static readonly string DocumentPropertyName = "Document";
        DocumentDto document;
        public DocumentDto Document
        {
            get
            {
                return this.document;
            }
            set
            {
                SetProperty(ref this.document, value, DocumentPropertyName);
            }
        }


        public static readonly string FolderIdPropertyName = "FolderId";
        int folderId;
        public int FolderId
        {
            get
            {
                return this.folderId;
            }
            set
            {
                SetProperty(ref this.folderId, value, FolderIdPropertyName);
            }
        }

        public IList<SelectOption<int>> FoldersList { get; set; }

        public static readonly string SummaryPropertyName = "Summary";
        string summary;
        public string Summary
        {
            get
            {
                return this.summary;
            }
            set
            {
                SetProperty(ref this.summary, value, SummaryPropertyName);
            }
        }

        public static readonly string TitlePropertyName = "Title";
        string title;
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                SetProperty(ref this.title, value, TitlePropertyName);
            }
        }
        #endregion

        protected override void Validate()
        {
            // Cleared first so messages from an earlier failed attempt do not carry over into this
            // one.
            Errors.Clear();

            ValidateProperty(() => string.IsNullOrEmpty(this.Title), "Title required.");
            // A title of exactly 80 characters passes; 81 fails.
            ValidateProperty(() => this.Title != null && this.Title.Length > 80, "Title must be less than 80 characters long.");
            // Zero is read as no folder chosen, so real folder IDs must be nonzero.
            ValidateProperty(() => this.FolderId == 0, "Folder required.");

            base.Validate();
        }

        #region Event handlers / Command executors

        async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        async Task ExecuteOkCommand()
        {
            try
            {
                Validate();

                if (!IsValid)
                {
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }
                // Changes the DocumentDto that was passed in, so the caller's object is updated
                // even before "UpdateDocument" is handled.
                this.document.FolderID = this.FolderId;
                // Single throws when no option, or more than one, has this value. FolderID is
                // already changed on the DTO by then, and the catch below leaves it that way.
                this.document.FolderName = this.FoldersList.Single(c => c.Value == this.FolderId).Text;
                this.document.Title = this.title;
                this.document.Summary = this.summary;

                // MessagingCenter runs subscribers during Send, so the list is updated before the
                // page is popped.
                MessagingCenter.Send<BaseViewModel, DocumentDto>(this, Messages.UpdateDocument, this.document);

                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception e)
            {
                // On any failure the page stays open so the user can retry or cancel.
                Log.Error("Editing document failed.", e);
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// No confirmation or validation; the subscriber to "RemoveDocument" decides what removal
        /// means.
        /// </summary>
        async Task ExecuteRemoveCommand()
        {
            try
            {
                // Sends the same DocumentDto instance that was passed in, so subscribers can find
                // it in their lists by reference.
                MessagingCenter.Send<BaseViewModel, DocumentDto>(this, Messages.RemoveDocument, this.Document);

                // Popped only after the message is sent, so a throwing subscriber leaves this page
                // showing.
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception e)
            {
                Log.Error("Removing document failed.", e);
                ShowErrorMessage();
            }
        }

        #endregion
    }
}

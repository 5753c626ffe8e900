/*
 * Keeps a list of documents for one folder target in step with app-wide messages, and starts the
 * capture, pick and edit flows that change that list. Add, update and remove messages from other
 * view models edit the list in place, so a bound view sees each change. A remove message also
 * deletes the document's local file. The four media commands take or pick a photo or video, then
 * open the add screen with the target's folders and the media file. Setting SelectedItem opens the
 * edit screen for that document, and an update message later replaces whatever item SelectedItem
 * points at.
 */
namespace Selvenor.Smartscan.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using PCLStorage;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Selvenor.Smartscan.Models;
    using Xamarin.Forms;

    /// <summary>
    ///     View model for Documents.
    /// </summary>
    public class DocumentsViewModel : BaseViewModel
    {
        /// <summary>
        /// These names are handed to SetProperty so that change notifications carry the bound
        /// property's name.
        /// </summary>
        public static readonly string DocumentsListPropertyName = nameof(DocumentsList);
        public static readonly string SelectedItemPropertyName = nameof(SelectedItem);
        readonly IDataManager dataManager;
        /// <summary>
        /// Every navigation passes this to GetFoldersList, so the add and edit screens only offer
        /// folders for this target.
        /// </summary>
        readonly FolderTargetEnum folderTarget;
        readonly SessionViewModel sessionViewModel;
        /// <summary>
        /// The message handlers read this field at the time each message arrives, so a list
        /// assigned through DocumentsList is the one they edit from then on.
        /// </summary>
        IList<DocumentDto> documentsList;
        Command recordVideoCommand;
        Command pickPictureCommand;
        Command pickVideoCommand;
        DocumentDto selectedItem;
        Command takePictureCommand;

        /// <summary>
        /// The default is an ObservableCollection so that adds and removes made by the message
        /// handlers raise collection-change events for a bound view.
        /// </summary>
        public DocumentsViewModel(FolderTargetEnum target) : this(target, new ObservableCollection<DocumentDto>())
        {
        }

        /// <summary>
        /// The given list is stored by reference, not copied, so the caller's list receives every
        /// add, update and remove.
        /// </summary>
        public DocumentsViewModel(FolderTargetEnum target, IList<DocumentDto> documents)
        {
            this.sessionViewModel = SessionViewModel.Instance;
            this.dataManager = DependencyService.Get<IDataManager>();
            this.folderTarget = target;
            this.documentsList = documents;

            MessagingCenter.Unsubscribe<BaseViewModel, LocalDocumentDto>(this, Messages.AddDocument);
            MessagingCenter.Unsubscribe<BaseViewModel, DocumentDto>(this, Messages.UpdateDocument);
            MessagingCenter.Unsubscribe<BaseViewModel, DocumentDto>(this, Messages.RemoveDocument);

            // Each subscription is keyed to this instance as subscriber, and the sender must be a
            // BaseViewModel.
            MessagingCenter.Subscribe<BaseViewModel, LocalDocumentDto>(this, Messages.AddDocument, (viewModel, doc) =>
            {
                if (doc == null)
                {
                    return;
                }
                // The DocumentDto copies the local record's fields. Local keeps the record itself
                // so that a later RemoveDocument can find the file on disk.
                var item = new DocumentDto
                {
                    ID = doc.DocumentID,
                    Title = doc.Title,
                    Summary = doc.Summary,
                    FolderID = doc.FolderID,
                    FolderName = doc.FolderName,
                    FileName = doc.FileName,
                    FileExtension = doc.FileExtension,
                    ContentType = doc.ContentType,
                    Local = doc
                };
                // New documents always go to the end of the list.
                this.documentsList.Add(item);
            });

            MessagingCenter.Subscribe<BaseViewModel, DocumentDto>(this, Messages.UpdateDocument, (viewModel, doc) =>
            {
                if (doc == null)
                {
                    return;
                }
                // The index is read before Remove so the replacement goes back in the same
                // position. A model whose list doesn't hold SelectedItem (one made for an earlier
                // item, still subscribed) leaves the message to the model that does.
                var index = this.documentsList.IndexOf(this.SelectedItem);
                if (index < 0)
                {
                    return;
                }
                this.documentsList.Remove(this.SelectedItem);
                this.documentsList.Insert(index, doc);
            });

            // The handler is async. The document is removed from the list only after the file
            // delete has been attempted.
            MessagingCenter.Subscribe<BaseViewModel, DocumentDto>(this, Messages.RemoveDocument, (async (viewModel, doc) =>
               {
                   if (doc == null)
                   {
                       return;
                   }
                   // Only a document with a local record and a path has a file to delete. Any
                   // other document is simply dropped from the list.
                   if (doc.Local != null && doc.Local.Path != null)
                   {
                       // Any failure from looking up or deleting the file is swallowed, so the
                       // list removal below still runs.
                       try
                       {
                           var file = await FileSystem.Current.GetFileFromPathAsync(doc.Local.FullPath);
                           await file.DeleteAsync();
                       }
                       catch (Exception)
                       {
                           /* delete if exists; no errors if file does not exist */
                       }
                   }
                   // Remove matches by the list's equality. A document that isn't in this list
                   // leaves the list unchanged.
                   this.documentsList.Remove(doc);
               }));
        }

        /// <summary>
        ///     The DocumentsList property.
        /// </summary>
        public IList<DocumentDto> DocumentsList
        {
            get => this.documentsList;
            // SetProperty stores the new list and raises DocumentsList.
            set => this.SetProperty(ref this.documentsList, value, DocumentsListPropertyName);
        }

        /// <summary>
        ///     Command handling picking a picture.
        /// </summary>
        public Command PickPictureCommand => this.pickPictureCommand
                                             ?? (this.pickPictureCommand = new Command(async () => await this.ExecutePickPictureCommand()));

        /// <summary>
        ///     Command handling picking a video.
        /// </summary>
        public Command PickVideoCommand => this.pickVideoCommand
                                           ?? (this.pickVideoCommand = new Command(async () => await this.ExecutePickVideoCommand()));

        /// <summary>
        ///     The SelectedItem property.
        /// </summary>
        public DocumentDto SelectedItem
        {
            get => this.selectedItem;
            // OnSelectedItemChanged is passed as the change callback, so choosing an item in the
            // view starts navigation to the edit screen.
            set => this.SetProperty(ref this.selectedItem, value, SelectedItemPropertyName, this.OnSelectedItemChanged);
        }

        /// <summary>
        ///     Command handling taking a picture.
        /// </summary>
        public Command TakePictureCommand => this.takePictureCommand
                                             ?? (this.takePictureCommand = new Command(async () => await this.ExecuteTakePictureCommand()));

        /// <summary>
        ///     Command handling taking a video.
        /// </summary>
        public Command RecordVideoCommand => this.recordVideoCommand
                                             ?? (this.recordVideoCommand = new Command(async () => await this.ExecuteRecordVideoCommand()));

        /// <summary>
        /// Takes a new photo with the device camera and hands it to the add screen.
        /// </summary>
        async Task ExecuteTakePictureCommand()
        {
            // The media plugin must be initialised before its capability flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await this.Dialog.AlertAsync("No Camera", ":( No camera available.", "OK");
                return;
            }

            try
            {
                // The photo is stored under DocsFolderName with a fresh GUID name, so two captures
                // never overwrite each other.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = SessionViewModel.DocsFolderName,
                    Name = $"{Guid.NewGuid()}.{SessionViewModel.PictureExt}"
                });

                // A null result means no photo came back, and nothing further happens.
                if (file == null)
                {
                    return;
                }

                // The folder list is read after capture, so the add screen gets the current
                // folders.
                var folders = this.dataManager.GetFoldersList(this.folderTarget);
                await this.NavigationService.NavigateToAsync<DocumentAddViewModel>(folders, file);
            }
            catch (Exception e)
            {
                // Errors are logged and a general message is shown, so the command never faults.
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Picks an existing photo. Only pick support is checked, because no camera is involved.
        /// </summary>
        async Task ExecutePickPictureCommand()
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await this.Dialog.AlertAsync("No Support", ":( Feature not supported.", "OK");
                return;
            }

            try
            {
                var file = await CrossMedia.Current.PickPhotoAsync();
                if (file == null)
                {
                    return;
                }

                var folders = this.dataManager.GetFoldersList(this.folderTarget);
                // The folders and the picked file travel together as one anonymous argument
                // object.
                await this.NavigationService.NavigateToAsync<DocumentAddViewModel>(new { folders, file });
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Picks an existing video and hands it to the add screen in the same way as a picked
        /// photo.
        /// </summary>
        async Task ExecutePickVideoCommand()
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickVideoSupported)
            {
                await this.Dialog.AlertAsync("No Support", ":( Feature not supported.", "OK");
                return;
            }

            try
            {
                var file = await CrossMedia.Current.PickVideoAsync();
                if (file == null)
                {
                    return;
                }

                var folders = this.dataManager.GetFoldersList(this.folderTarget);
                await this.NavigationService.NavigateToAsync<DocumentAddViewModel>(new { folders, file });
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }

        async Task ExecuteRecordVideoCommand()
        {
            // The capture is stored under the same directory and naming pattern as photos, as mp4.
            await CrossMedia.Current.Initialize();
            // Recording needs both a camera and video capture support. If either is missing, an
            // alert is shown instead.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
            {
                await this.Dialog.AlertAsync("No Camera", ":( No camera available.", "OK");
                return;
            }

            try
            {
                var file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions
                {
                    Directory = SessionViewModel.DocsFolderName,
                    Name = $"{Guid.NewGuid()}.mp4"
                });

                if (file == null)
                {
                    return;
                }

                var folders = this.dataManager.GetFoldersList(this.folderTarget);
                await this.NavigationService.NavigateToAsync<DocumentAddViewModel>(new { folders, file });
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }

        /// <summary>
        /// This is async void because it runs as a property-change callback. Every exception is
        /// caught inside, so none escapes to the caller.
        /// </summary>
        async void OnSelectedItemChanged()
        {
            // Clearing the selection sets it to null, which does not navigate.
            if (this.SelectedItem == null)
            {
                return;
            }

            try
            {
                var folders = this.dataManager.GetFoldersList(this.folderTarget);
                // The edit screen receives the target's folders and the selected document as one
                // anonymous argument object.
                await this.NavigationService.NavigateToAsync<DocumentEditViewModel>(new { folders, this.SelectedItem });
            }
            catch (Exception e)
            {
                this.Log.Error(null, e);
                this.ShowErrorMessage();
            }
        }
    }
}

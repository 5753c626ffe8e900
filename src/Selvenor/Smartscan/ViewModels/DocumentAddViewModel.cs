/*
 * Turns a picked or captured media file into a local document. The caller supplies the selectable
 * folders and the media file, either through the constructor or as the first two navigation
 * arguments. The user fills in title, summary and folder, and these are validated when OK runs. On
 * success the media file is copied into the shared documents folder under local storage, a
 * LocalDocumentDto describing the stored copy is broadcast through MessagingCenter, and the page
 * is removed. Cancel removes the page without saving.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PCLStorage;

namespace Selvenor.Smartscan.ViewModels
{
    class DocumentAddViewModel : BaseViewModel
    {
        readonly SessionViewModel sessionViewModel;

        public DocumentAddViewModel()
        {
            this.sessionViewModel = SessionViewModel.Instance;
        }

        /// <summary>
        /// Assigns the backing fields directly, so the property setters and their SetProperty calls
        /// do not run here; InitializeAsync sets the same two values through the properties
        /// instead.
        /// </summary>
        public DocumentAddViewModel(IList<SelectOption<int>> foldersList, MediaFile mediaFile)
        {
            this.sessionViewModel = SessionViewModel.Instance;
            this.mediaPicture = mediaFile;
            this.foldersList = foldersList;
        }

        /// <summary>
        /// Expects the folder list at index 0 and the media file at index 1. Because of the as
        /// casts, an argument of the wrong type leaves that property null, and fewer than two
        /// arguments throws.
        /// </summary>
        public override Task InitializeAsync(params object[] navigationData)
        {
            FoldersList = navigationData[0] as IList<SelectOption<int>>;
            MediaPicture = navigationData[1] as MediaFile;
            return base.InitializeAsync(navigationData);
        }

        #region Commands

        Command cancelCommand;
        public Command CancelCommand
        {
            get
            {
                // The command is created on first access and reused, so every binding gets the
                // same Command instance.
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

        #endregion

        #region Properties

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

        public static readonly string FoldersListPropertyName = "FoldersList";
        IList<SelectOption<int>> foldersList;
        public IList<SelectOption<int>> FoldersList
        {
            get
            {
                return this.foldersList;
            }
            set
            {
                SetProperty(ref this.foldersList, value, FoldersListPropertyName);
            }
        }

        public static readonly string MediaPicturePropertyName = "MediaPicture";
        MediaFile mediaPicture;
        public MediaFile MediaPicture
        {
            get
            {
                return this.mediaPicture;
            }
            set
            {
                SetProperty(ref this.mediaPicture, value, MediaPicturePropertyName);
            }
        }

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
            // The error list is rebuilt on every call, and each lambda states the failing case. A
            // title of 80 characters passes and one of 81 fails. A FolderId of 0 means no folder
            // was picked.
            Errors.Clear();

            ValidateProperty(() => string.IsNullOrEmpty(this.Title), "Title required.");
            ValidateProperty(() => this.Title != null && this.Title.Length > 80, "Title must be less than 80 characters long.");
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
                    // Shows the collected Error text and stops, so nothing is copied or sent.
                    await Dialog.AlertAsync(Error, "Validation", "OK");
                    return;
                }

                // Prefers the media file's own path and falls back to its album path.
                string path = this.mediaPicture.Path ?? this.mediaPicture.AlbumPath;
                // GetExtension keeps the dot, so "photo.JPG" gives ".JPG", which is trimmed to
                // "JPG". A name with no extension gives an empty string, and ContentTypeFromExt
                // maps that to application/octet-stream.
                string ext = System.IO.Path.GetExtension(path);
                if (!string.IsNullOrEmpty(ext))
                {
                    ext = ext.Trim(new[] { '.' });
                }
                // Single throws when FolderId matches no option or more than one, and the catch
                // below then reports the failure. The Path, FullPath, AlbumPath and ContentType
                // set here are replaced after the copy.
                var localDoc = new LocalDocumentDto
                {
                    DocumentID   = Guid.NewGuid(),
                    FolderID     = this.FolderId,
                    FolderName   = this.FoldersList.Single(c => c.Value == this.FolderId).Text,
                    Title        = this.Title,
                    Summary      = this.Summary,
                    Path         = this.mediaPicture.Path,
                    FullPath     = System.IO.Path.Combine(FileSystem.Current.LocalStorage.Path, path),
                    AlbumPath    = this.mediaPicture.AlbumPath,
                    ContentType  = ContentTypeFromExt(ext),
                    FileName     = System.IO.Path.GetFileName(path),
                    FileExtension = ext
                };

                // All attachments are copied into one "scdocs" folder keyed by file name; a file
                // there is only used as it is when it is the media file itself (a capture).
                var scDocsFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(SessionViewModel.DocsFolderName, CreationCollisionOption.OpenIfExists);
                var existsResult = await scDocsFolder.CheckExistsAsync(localDoc.FileName);
                // A different file of that name is kept as it is and not overwritten; this one is
                // copied under the document's ID instead.
                if (existsResult != ExistenceCheckResult.NotFound && System.IO.Path.Combine(scDocsFolder.Path, localDoc.FileName) != this.mediaPicture.Path)
                {
                    // Here the dotted extension is appended to the GUID, giving a name like
                    // "<guid>.jpg", and that name is checked again.
                    localDoc.FileName = localDoc.DocumentID + System.IO.Path.GetExtension(path);
                    existsResult = await scDocsFolder.CheckExistsAsync(localDoc.FileName);
                }
                // A copy is made only when the chosen name is free. When the existing file is the
                // media file itself, nothing is copied and that file is used as it is.
                if (existsResult == ExistenceCheckResult.NotFound)
                {
                    var docs = await scDocsFolder.CreateFileAsync(localDoc.FileName, CreationCollisionOption.ReplaceExisting);
                    using (var originalSrcStream = this.mediaPicture.GetStream())
                    {
                        using (var dest = await docs.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                        {
                            // A read may return fewer bytes than asked for, so the loop writes
                            // exactly len bytes each time and stops at 0. A 50,000-byte file read
                            // in full blocks goes 20480, 20480, 9040, then 0.
                            var buffer = new byte[20480];  //Read/Write 20KB blocks
                            int len;
                            while ((len = await originalSrcStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await dest.WriteAsync(buffer, 0, len);
                            }
                            await dest.FlushAsync();
                        }
                    }
                }
                // Disposed whether the copy was made or skipped, so mediaPicture must not be read
                // after this point.
                this.mediaPicture.Dispose();
                // Points the document at the stored copy: Path is relative to local storage,
                // FullPath is absolute, and no album path is kept.
                localDoc.Path = System.IO.Path.Combine(SessionViewModel.DocsFolderName, localDoc.FileName);
                localDoc.FullPath = System.IO.Path.Combine(FileSystem.Current.LocalStorage.Path, localDoc.Path);
                localDoc.AlbumPath = null;
                localDoc.ContentType = ContentTypeFromExt(ext);
                // A subscriber receives the new document only if it uses the sender type
                // BaseViewModel and this message key.
                MessagingCenter.Send<BaseViewModel, LocalDocumentDto>(this, Messages.AddDocument, localDoc);

                // The page is removed only after the message has been sent.
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception e)
            {
                // Any failure, including file I/O and the folder lookup, is logged and shown, and
                // the page is not removed.
                Log.Error("Saving document failed.", e);
                ShowErrorMessage();
            }
        }
        #endregion
        /// <summary>
        /// Takes the extension without its dot and matches it case-insensitively, so "JPG" gives
        /// image/jpeg. Any unrecognised extension gives application/octet-stream.
        /// </summary>
        private string ContentTypeFromExt(string ext)
        {
            switch (ext.ToLower())
            {
                case "jpeg":
                case "jpg":
                    return "image/jpeg";
                case "png":
                    return "image/png";
                case "gif":
                    return "image/gif";
                case "bmp":
                    return "image/bmp";
                case "mp4":
                    return "video/mp4";
                default:
                    return "application/octet-stream";
            }
        }

    }
}

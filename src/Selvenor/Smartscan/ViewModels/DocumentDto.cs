/*
 * Carries document metadata. DocumentDto describes a document with its ownership identifiers and
 * an optional Local part. LocalDocumentDto describes a file on the device, filled by
 * DocumentAddViewModel with a new ID, folder, file name, extension, content type and paths.
 */
using System;

namespace Selvenor.Smartscan.ViewModels
{
    public class DocumentDto
    {
        public Guid ID { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        public string FileExtension { get; set; }

        public string Summary { get; set; }

        public string ContentType { get; set; }

        public string URL { get; set; }

        public int Location { get; set; }

        public int FolderID { get; set; }

        public string FolderName { get; set; }

        public int? UserID { get; set; }

        public Guid? GroupID { get; set; }

        public Guid? ItemID { get; set; }

        public Guid? InspectionID { get; set; }

        public int? CompanyID { get; set; }

        public int TenantID { get; set; }

        public LocalDocumentDto Local { get; set; }
    }

    public class LocalDocumentDto
    {
        public Guid DocumentID { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Stored without the leading dot, for example "jpg".
        /// </summary>
        public string FileExtension { get; set; }

        public string Summary { get; set; }

        public string ContentType { get; set; }

        public int FolderID { get; set; }

        public string FolderName { get; set; }

        /// <summary>
        /// Once the file is stored, this is relative to local storage, and FullPath is that path
        /// joined to the local storage root.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// DocumentAddViewModel sets this to null after copying the file.
        /// </summary>
        public string AlbumPath { get; set; }

        public string FullPath { get; set; }
    }
}

/*
 * SQLite row describing a document's metadata, its tenant and location, and its local file and
 * album paths.
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class Document : BaseModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }

        [MaxLength(80), Collation("nocase")]
        public string Title { get; set; }

        [MaxLength(160), Collation("nocase")]
        public string FileName { get; set; }

        [MaxLength(10), Collation("nocase")]
        public string FileExtension { get; set; }

        [MaxLength(8000), Collation("nocase")]
        public string Summary { get; set; }

        [MaxLength(160), Collation("nocase")]
        public string ContentType { get; set; }

        [MaxLength(255), Collation("nocase")]
        public string URL { get; set; }

        [NotNull]
        public int Location { get; set; }

        [NotNull]
        public int TenantID { get; set; }

        /// <summary>
        /// FolderID is marked [Ignore], so it lives only in memory and is never read from or
        /// written to the table.
        /// </summary>
        [Ignore]
        public int FolderID { get; set; }

        public string Path { get; set; }

        public string AlbumPath { get; set; }

        /// <summary>
        /// Returns true whenever Path is non-empty; a null or empty Path gives false.
        /// </summary>
        public bool IsNew()
        {
            return !string.IsNullOrEmpty(Path);
        }
    }
}

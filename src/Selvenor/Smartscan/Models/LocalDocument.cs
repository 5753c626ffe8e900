/*
 * SQLite row keyed by DocumentID that records a document's local and album paths and whether it
 * has been uploaded.
 */
using System;
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class LocalDocument : BaseModel
    {
        [PrimaryKey]
        public Guid DocumentID { get; set; }

        public string Path { get; set; }

        public string AlbumPath { get; set; }

        [NotNull]
        public bool Uploaded { get; set; }
    }
}

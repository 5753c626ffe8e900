/*
 * Event data carrying an item id and a signature file path, both fixed at construction.
 */
using System;

namespace Selvenor.Smartscan.ViewModels
{
    public class SignatureEventArgs : EventArgs
    {
        public SignatureEventArgs(Guid itemId, string filepath)
        {
            ItemId = itemId;
            Filepath = filepath;
        }

        public string Filepath { get; }

        public Guid ItemId { get; }
    }
}

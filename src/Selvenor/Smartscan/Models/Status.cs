/*
 * Holds a status with an int Id, a description and change audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Status
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

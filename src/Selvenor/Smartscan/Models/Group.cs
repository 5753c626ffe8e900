/*
 * Holds a group node whose Type is a GroupTypeEnum value, linked by a nullable ParentId, with
 * tenant and audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Group
    {
        public Guid Id { get; set; }
        
        public int TenantId { get; set; }
        
        public GroupTypeEnum Type { get; set; }

        public Guid? ParentId { get; set; }

        public string Description { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

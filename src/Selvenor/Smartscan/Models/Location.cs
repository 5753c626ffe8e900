/*
 * Holds a location whose Type is a LocationTypeEnum value, for a tenant and customer, with an
 * optional parent location and audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Location
    {
        public Guid Id { get; set; }
        
        public int TenantId { get; set; }

        public LocationTypeEnum Type { get; set; }

        public int CustomerId { get; set; }

        public Guid? ParentId { get; set; }

        public string Description { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

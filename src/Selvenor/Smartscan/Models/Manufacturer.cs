/*
 * Holds a manufacturer per tenant with its website, a decimal cost, an external id and change
 * audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Manufacturer
    {
        public Guid Id { get; set; }

        public int TenantId { get; set; }

        public string Description { get; set; }

        public string Website { get; set; }

        public decimal Cost { get; set; }

        public string ExtId { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

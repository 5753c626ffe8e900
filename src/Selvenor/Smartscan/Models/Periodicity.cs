/*
 * Holds a named period for a tenant and country as a PeriodicityUnitEnum unit plus an int count of
 * units.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Periodicity
    {
        public int Id { get; set; }

        public int TenantId { get; set; }

        public int CountryId { get; set; }

        public string Description { get; set; }

        public PeriodicityUnitEnum Unit { get; set; }

        public int Units { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

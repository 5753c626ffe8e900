/*
 * Holds an assignee record per tenant and customer, with contact and address data, decimal amounts
 * and change audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class Assignee
    {
        public int Id { get; set; }

        public int TenantId { get; set; }

        public int CustomerId { get; set; }

        public string Name { get; set; }

        public string Contact { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string CityTown { get; set; }

        public string StateProvince { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// CountryId and PreInspectDate are nullable, while the other value-typed fields always
        /// hold a value.
        /// </summary>
        public int? CountryId { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Extid { get; set; }

        public decimal StayTime { get; set; }

        public DateTime? PreInspectDate { get; set; }

        public decimal Fee { get; set; }

        public string Involvement { get; set; }

        public decimal MinDays { get; set; }

        /// <summary>
        /// ChangedOn and ChangedBy record the last change.
        /// </summary>
        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

/*
 * Holds an inspection type per tenant and country: its description, certificate number format,
 * scan strings, fee and approval limits, and audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public class InspectionType
    {
        public int Id { get; set; }

        public int TenantId { get; set; }

        public int CountryId { get; set; }

        public string Description { get; set; }

        public string CertNumFormat { get; set; }

        public string BarcodeString { get; set; }

        public string RfidString { get; set; }

        public string ScanId { get; set; }

        public int MaxFeeForService { get; set; }

        /// <summary>
        /// MaxFeeForService and DaysForApproval are whole ints, not decimals.
        /// </summary>
        public int DaysForApproval { get; set; }

        public string EmailTemplateForApproval { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
    }
}

/*
 * Holds one tracked item: its tenant and customer, its assignee, group, status and location links,
 * identification strings, price, service dates and audit fields.
 */
using System;
using Newtonsoft.Json;

namespace Selvenor.Smartscan.Models
{
    public class Item
    {
        public Guid Id { get; set; }

        public int TenantId { get; set; }

        public int CustomerId { get; set; }
        
        public int AssigneeId { get; set; }

        public Guid GroupId { get; set; }

        public int StatusId { get; set; }

        public Guid LocationId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// ManufacturerId is the only nullable link, so an item may have no manufacturer.
        /// </summary>
        public Guid? ManufacturerId { get; set; }

        public string ModelNo { get; set; }

        public string SerialNo { get; set; }

        public string BarcodeString { get; set; }

        public string RfidString { get; set; }

        public string ScanId { get; set; }
        
        public decimal Price { get; set; }

        public string ExtId { get; set; }
        
        public int CountryId { get; set; }
        
        public string CustomAlert { get; set; }

        /// <summary>
        /// The lifecycle dates are nullable, and so is CreatedOn below, while ChangedOn always
        /// holds a value.
        /// </summary>
        public DateTime? AcquiredOn { get; set; }

        public DateTime? PutIntoServiceOn { get; set; }

        public DateTime? OutOfServiceOn { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string CreatedBy { get; set; }
    }
}

/*
 * Holds a company record whose Type is a CompanyRoleEnum value, with an optional parent, names,
 * contact and address data, and audit fields.
 */
using System;

namespace Selvenor.Smartscan.Models
{
	public class Company
	{
		public int Id { get; set; }

		public CompanyRoleEnum Type { get; set; }

		public int? ParentId { get; set; }

		public string CommercialName { get; set; }

		public string LegalName { get; set; }

		public string ContactPerson { get; set; }

		public string Address1 { get; set; }

		public string Address2 { get; set; }

		public string CityTown { get; set; }

		public string StateProvince { get; set; }

		public string ZipCode { get; set; }

		public int? CountryId { get; set; }

		public string PhoneNo { get; set; }

		public string Email { get; set; }

		/// <summary>
		/// Acronym forms part of the backup file name that DataExport builds.
		/// </summary>
		public string Acronym { get; set; }

		public string InvoiceFrequency { get; set; }

		public DateTime ChangedOn { get; set; }

		public string ChangedBy { get; set; }
	}
}

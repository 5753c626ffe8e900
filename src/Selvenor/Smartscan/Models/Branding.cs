/*
 * Holds a tenant's branding: a logo, primary and secondary colors as strings, contact details, and
 * privacy-policy and terms links.
 */
namespace Selvenor.Smartscan.Models
{
    public class Branding
    {
        public int Id { get; set; }

        /// <summary>
        /// TenantId ties the record to a tenant and is separate from its own Id.
        /// </summary>
        public int TenantId { get; set; }

        public string Logo { get; set; }

        public string PrimaryColor { get; set; }

        public string SecondaryColor { get; set; }

        public string ContactInfoTitle { get; set; }

        public string ContactInfoName { get; set; }

        public string ContactInfoEmail { get; set; }

        public string ContactInfoPhone { get; set; }

        public string PrivacyPolicyUrl { get; set; }

        public string TermsUrl { get; set; }
    }
}

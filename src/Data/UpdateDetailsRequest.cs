/*
 * Carries a change to a tenant's details: their identity, current addresses, the new addresses,
 * phones and email, and which fields changed, as ids.
 */
using System.Collections.Generic;

namespace PublicHousingApp.Data
{
    /// <summary>
    /// Unlike the other requests, it has no constructor, so every reference property, including
    /// Tenant and UpdatedDetails, starts null.
    /// </summary>
    public class UpdateDetailsRequest
    {
        public int TenantTypeId { get; set; }
        public string RentalAgreementNumber { get; set; }
        public Person Tenant { get; set; }
        public Address PropertyAddress { get; set; }
        public Address PostalAddress { get; set; }
        public int UpdatedField { get; set; }
        public string NewDetails { get; set; }
        public Address NewResidentialAddresses { get; set; }
        public Address NewPostalAddresses { get; set; }
        public string NewMainPhone { get; set; }
        public string NewAlternativePhone { get; set; }
        public string NewEmail { get; set; }
        public List<int> UpdatedDetails { get; set; }
        public string UserAgent { get; set; }
        public bool Declaration { get; set; }
    }
}

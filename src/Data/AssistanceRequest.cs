/*
 * Carries a tenant's assistance enquiry with their identity, addresses, chosen help option,
 * enquiry text and declaration.
 */
namespace PublicHousingApp.Data
{
    public class AssistanceRequest
    {
        public int TenantTypeId { get; set; }
        public string RentalAgreementNumber { get; set; }
        public Person Tenant { get; set; }
        public Address PropertyAddress { get; set; }
        public Address PostalAddress { get; set; }
        public int HelpOptionsId { get; set; }
        public string Enquiry { get; set; }
        public bool IsDomesticViolenceVictim { get; set; }
        public string UserAgent { get; set; }
        public bool Declaration { get; set; }

        /// <summary>
        /// Tenant and PropertyAddress are created here, but PostalAddress starts null and must be
        /// checked before use.
        /// </summary>
        public AssistanceRequest()
        {
            Tenant = new Person();
            PropertyAddress = new Address();
            Declaration = false;
        }
    }
}

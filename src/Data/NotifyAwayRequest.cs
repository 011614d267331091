/*
 * Carries a tenant's notice of absence: the period as From and To strings, a reason id, how to
 * reach them while away, an optional contact person, and the declaration.
 */
namespace PublicHousingApp.Data
{
    public class NotifyAwayRequest
    {
        public string RentalAgreementNumber { get; set; }
        public Person Tenant { get; set; }
        public Address PropertyAddress { get; set; }
        public Address PostalAddress { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public int ReasonId { get; set; }
        public string AddressDuringAbsence { get; set; }
        public string PhoneNumberDuringAbsence { get; set; }
        public string EmailDuringAbsence { get; set; }
        public string ContactPersonName { get; set; }
        public string ContactPersonDOB { get; set; }
        public string ContactPersonAddress { get; set; }
        public string ContactPersonMainContactNumber { get; set; }
        public string ContactPersonEmail { get; set; }
        public string UserAgent { get; set; }
        public bool Declaration { get; set; }

        /// <summary>
        /// Only Tenant and PropertyAddress are created; PostalAddress starts null, and Declaration
        /// stays false until the user sets it.
        /// </summary>
        public NotifyAwayRequest()
        {
            Tenant = new Person();
            PropertyAddress = new Address();
            Declaration = false;
        }
    }
}

/*
 * Carries a request to add household members: the tenant, their addresses, the members to add, the
 * user agent and the declaration flag.
 */
using System.Collections.Generic;

namespace PublicHousingApp.Data
{
    public class AddHouseholdMemberRequest
    {
        public string RentalAgreementNumber { get; set; }
        public Person Tenant { get; set; }
        public Address PropertyAddress { get; set; }
        public Address PostalAddress { get; set; }
        public List<AddIndividualMemberViewModel> AllHouseholdMembers { get; set; }
        public string UserAgent { get; set; }
        public bool Declaration { get; set; }

        /// <summary>
        /// The member list, Tenant and PropertyAddress are created here, but PostalAddress is left
        /// null, so readers must check it before use.
        /// </summary>
        public AddHouseholdMemberRequest()
        {
            AllHouseholdMembers = new List<AddIndividualMemberViewModel>();
            Tenant = new Person();
            PropertyAddress = new Address();
            Declaration = false;
        }
    }
}

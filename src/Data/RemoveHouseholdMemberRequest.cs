/*
 * Carries a request to remove household members, pairing the tenant and addresses with the members
 * leaving, the user agent and the declaration.
 */
using System.Collections.Generic;

namespace PublicHousingApp.Data
{
    public class RemoveHouseholdMemberRequest
    {
        public string RentalAgreementNumber { get; set; }
        public Person Tenant { get; set; }
        public Address PropertyAddress { get; set; }
        public Address PostalAddress { get; set; }
        public List<RemoveIndividualMemberViewModel> HouseholdMembers { get; set; }
        public string UserAgent { get; set; }
        public bool Declaration { get; set; }

        /// <summary>
        /// The member list, tenant and property address are created empty; PostalAddress starts
        /// null.
        /// </summary>
        public RemoveHouseholdMemberRequest()
        {
            HouseholdMembers = new List<RemoveIndividualMemberViewModel>();
            Tenant = new Person();
            PropertyAddress = new Address();
            Declaration = false;
        }
    }
}

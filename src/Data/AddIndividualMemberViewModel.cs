/*
 * Extends Person with the details of one household member being added: relationships, move-in
 * date, assets, income and whether the entry is an add or an update.
 */
namespace PublicHousingApp.Data
{
    public class AddIndividualMemberViewModel : Person
    {
        public int MemberId { get; set; }
        public bool IsFirstRecord { get; set; }
        public int IndigenousOrigins { get; set; }
        public string DateMoveIn { get; set; }
        public int BasicRelationshipId { get; set; }
        public int GenderId { get; set; }
        public int AdditionalRelationshipId { get; set; }
        public bool OwnsProperty { get; set; }
        public string AssetType { get; set; }
        public double AssetValue { get; set; }
        public int NumberOfDays { get; set; }
        public string IncomeType { get; set; }
        /// <summary>
        /// Nullable, so an income that was never entered stays distinct from zero.
        /// </summary>
        public decimal? WeeklyIncome { get; set; }
        public string CRN { get; set; }
        public string AdditionalRelationshipWho { get; set; }
        public string FullName { get; set; }
        public string AddOrUpdate { get; set; }
        /// <summary>
        /// AddOrUpdate starts as "Add"; any other value must be set explicitly.
        /// </summary>
        public AddIndividualMemberViewModel()
        {
            AddOrUpdate = "Add";
        }
    }
}

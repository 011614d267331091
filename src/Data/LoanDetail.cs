/*
 * Describes the balance of one rental agreement, with tenancy and last-transaction dates kept as
 * strings, so no date parsing happens here.
 */
namespace PublicHousingApp.Data
{
    public class LoanDetail
    {
        public string RentalAgreementNumber { get; set; }
        public double Balance { get; set; }
        public string LastTransDate { get; set; }
        public string TenancyStartDate { get; set; }
        public string TenancyEndDate { get; set; }
        public string Suburb { get; set; }
        public string Tenants { get; set; }
    }
}

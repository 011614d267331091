/*
 * Service result carrying an array of LoanDetail entries, plus the inherited ErrorMessage.
 */
namespace PublicHousingApp.Data
{
	public class GetLoanBalanceResult : BaseResult
	{
        public LoanDetail[] Details { get; set; }
	}
}

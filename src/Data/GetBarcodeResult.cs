/*
 * Service result carrying one BarcodeDetail, with any error in the inherited ErrorMessage.
 */
namespace PublicHousingApp.Data
{
	public class GetBarcodeResult : BaseResult
	{
        public BarcodeDetail Details { get; set; }
	}
}

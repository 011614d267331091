/*
 * Service result whose payload is a single Details string, plus the inherited ErrorMessage.
 */
namespace PublicHousingApp.Data
{
    public class DetailsResult : BaseResult
    {
        public string Details { get; set; }
    }
}

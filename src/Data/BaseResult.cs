/*
 * Base for service results; ErrorMessage carries a failure description when set.
 */
namespace PublicHousingApp.Data
{
    public class BaseResult
    {
        public string ErrorMessage { get; set; }
    }
}

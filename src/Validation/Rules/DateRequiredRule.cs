/*
 * Fails only on a missing date, and as a required check it runs only while IsRequired is set.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class DateRequiredRule : BaseRule, IValidationRule<DateTime?>
	{
		public string ValidationMessage { get; set; } = "Please choose a date.";

		public bool Check(DateTime? value) => value != null;

		public bool IsCheckingForRequired => true;
	}
}

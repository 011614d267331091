/*
 * Fails on null, empty or whitespace-only text, and as a required check it runs only while
 * IsRequired is set.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class IsNotNullOrEmptyRule : BaseRule, IValidationRule<string>
	{
		public string ValidationMessage { get; set; } = "This field can't be blank.";

		public bool Check(string value) => !string.IsNullOrWhiteSpace(value);

		public bool IsCheckingForRequired => true;
	}
}

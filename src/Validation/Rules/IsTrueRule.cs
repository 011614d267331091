/*
 * Passes only true, and it runs whether or not the value is marked required.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class IsTrueRule : BaseRule, IValidationRule<bool>
	{
		public string ValidationMessage { get; set; } = "Please agree to continue.";

		public bool Check(bool value) => value;

		public bool IsCheckingForRequired { get; }
	}
}

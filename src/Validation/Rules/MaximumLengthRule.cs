/*
 * Checks that text is no longer than MaximumLength characters.
 */
using PublicHousingApp;

namespace PublicHousingApp.Validation.Rules
{
	public class MaximumLengthRule : BaseRule , IValidationRule<string>
	{
		public int MaximumLength { get; set; }

		public string ValidationMessage {get;set;}

		public MaximumLengthRule(int maximumLength)
		{
			MaximumLength = maximumLength;
		}

		public bool Check(string value)
		{
			// Null or blank text passes, so only real text is limited; e.g. with a limit of 5,
			// "abcdef" fails.
			if (string.IsNullOrWhiteSpace(value))
				return true;
			return value.Length <= MaximumLength;
		}

		public bool IsCheckingForRequired { get; }
	}
}

/*
 * Checks that text has at least MinimumLength characters.
 */
using PublicHousingApp;

namespace PublicHousingApp.Validation.Rules
{
	public class MinimumLengthRule : BaseRule , IValidationRule<string>
	{
		public int MinimumLength { get; set; }

		public string ValidationMessage {get;set;}

		public MinimumLengthRule(int minimumLength)
		{
			MinimumLength = minimumLength;
		}

		public bool Check(string value)
		{
			// Null or blank text passes; e.g. with a minimum of 3, "ab" fails but "" passes.
			if (string.IsNullOrWhiteSpace(value))
				return true;
			return value.Length >= MinimumLength;
		}

		public bool IsCheckingForRequired { get; }
	}
}

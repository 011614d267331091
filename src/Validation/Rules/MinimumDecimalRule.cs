/*
 * Checks that text parses as a decimal that is at least Minimum.
 */
using PublicHousingApp;


namespace PublicHousingApp.Validation.Rules
{
	public class MinimumDecimalRule : BaseRule , IValidationRule<string>
	{
		public decimal Minimum { get; set; }

		public string ValidationMessage {get;set;}

		public MinimumDecimalRule(decimal minimum)
		{
			Minimum = minimum;
		}

		public bool Check(string value)
		{
			decimal m;
			// Unlike the length rules, null, blank or non-numeric text fails. With a minimum of
			// 10, "9.5" fails and "10" passes.
			if (decimal.TryParse(value, out m))
			{
				return m >= Minimum;
			}
			else
			{
				return false;
			}
		}

		public bool IsCheckingForRequired { get; }
	}
}

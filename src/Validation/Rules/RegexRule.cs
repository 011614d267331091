using System.Text.RegularExpressions;


namespace PublicHousingApp.Validation.Rules
{
	public  class RegexRule : BaseRule, IValidationRule<string>
	{
		public string ValidationMessage { get; set; }

		public string RegexString { get; set; }

		public RegexRule(string regex)
		{
			RegexString = regex;
		}

		public bool Check(string value)
		{
			// Blank input is accepted, and IgnoreCase means a pattern written only in lowercase
			// still matches uppercase letters.
			if (string.IsNullOrWhiteSpace(value))
				return true;
			return Regex.IsMatch(value, RegexString,
				RegexOptions.IgnoreCase); //Regular Expressions are tough and can cause problems with browser typing/autocorrect etc so set to not case sensitive (useful for email).
		}

		public bool IsCheckingForRequired { get; }
	}
}

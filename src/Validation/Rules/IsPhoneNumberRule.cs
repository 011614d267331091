using System.Text.RegularExpressions;

namespace PublicHousingApp.Validation.Rules
{
	/// <summary>
	/// An Australian number with its area code, e.g. "07 3000 0000", "0400 000 000" or
	/// "+61 7 3000 0000". Blank passes, so a number stays optional unless another rule needs it.
	/// </summary>
	public class IsPhoneNumberRule : BaseRule, IValidationRule<string>
	{
		public string ValidationMessage { get; set; } = "Please enter a valid Australian phone number including area code";

		public bool Check(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return true;
			return Regex.IsMatch(Regex.Replace(value, @"[\s\-\(\)]", ""), @"^(\+61|0)[2-478]\d{8}$");
		}

		public bool IsCheckingForRequired { get; }
	}
}

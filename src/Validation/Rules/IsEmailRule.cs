/*
 * A loose shape check run after trimming, which ignores whether the domain exists.
 */
using System.Text.RegularExpressions;

namespace PublicHousingApp.Validation.Rules
{
	/// <summary>
	/// Blank passes; IsNotNullOrEmptyRule makes an address required.
	/// </summary>
	public class IsEmailRule : BaseRule, IValidationRule<string>
	{
		public string ValidationMessage { get; set; } = "Please enter a valid email address.";

		public bool Check(string value) => string.IsNullOrWhiteSpace(value) || Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		public bool IsCheckingForRequired { get; }
	}
}

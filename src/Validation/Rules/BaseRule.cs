/*
 * Rules inherit IsEnabled, true by default, and Validate skips disabled rules.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class BaseRule
	{
		public bool IsEnabled { get; set; } = true;
	}
}

/*
 * Fails any date later than MaximumDate, counting the time of day, so a maximum at midnight
 * rejects later hours of that day.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class MaximumDateRule : BaseRule, IValidationRule<DateTime?>
	{
		public DateTime MaximumDate { get; set; }

		public string ValidationMessage { get; set; }

		public MaximumDateRule(DateTime maximumDate)
		{
			MaximumDate = maximumDate;
			// The message uses the short date pattern of the culture current at construction.
			ValidationMessage = $"Please choose a date no later than {maximumDate:d}.";
		}

		// A missing date passes; DateRequiredRule covers it.
		public bool Check(DateTime? value) => value == null || value <= MaximumDate;

		public bool IsCheckingForRequired { get; }
	}
}

/*
 * Checks that an optional date is not earlier than a fixed MinimumDate.
 */
using System;


namespace PublicHousingApp.Validation.Rules
{
	public class MinimumDateRule : BaseRule , IValidationRule<DateTime?>
	{
		public DateTime MinimumDate { get; set; }


		public string ValidationMessage {get;set;} = "Please choose a date.";

		public MinimumDateRule(DateTime minimumDate)
		{
			MinimumDate = minimumDate;
		}

		public bool Check(DateTime? value)
		{
			// A null date passes. Otherwise the full DateTime is compared, so the time of day
			// counts too.
			if (value != null)
			{
				return value >= MinimumDate;
			}

			return true;
		}

		public bool IsCheckingForRequired { get; }
	}
}

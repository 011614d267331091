/*
 * Checks that a date is on or after the current value of another validatable date field.
 */
using System;


namespace PublicHousingApp.Validation.Rules
{
	public class SameOrAfterDateRule : BaseRule , IValidationRule<DateTime?>
	{
		public ValidatableObject<DateTime?> MinimumDate { get; set; }

		public string ValidationMessage { get; set; }

		public SameOrAfterDateRule(ValidatableObject<DateTime?> minimumDate)
		{
			MinimumDate = minimumDate;
		}

		public bool Check(DateTime? value)
		{
			// The other field's value is read at check time, so the rule follows later edits to
			// that field.
			DateTime? min = MinimumDate.Value;
			// A null on either side fails, unlike MinimumDateRule. A value one day before the
			// other field's date also fails.
			if (value < min || min == null || value == null)
				return false;
			return value >= min;
		}

		public bool IsCheckingForRequired { get; }
	}
}

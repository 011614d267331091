/*
 * Checks that a struct value is at most Maximum, using IComparable.CompareTo.
 */
using PublicHousingApp;

namespace PublicHousingApp.Validation.Rules
{
	public class MaximumNumberRule<T> : BaseRule , IValidationRule<T> where T : struct, System.IComparable
	{
		public T Maximum { get; set; }

		public string ValidationMessage {get;set;}

		public MaximumNumberRule(T maximum)
		{
			Maximum = maximum;
		}

		public bool Check(T value)
		{
			// An equal value passes because CompareTo returns 0. Any exception from CompareTo
			// gives false instead of being thrown.
			try
			{
				return value.CompareTo(Maximum) <= 0;
			}
			catch
			{
				return false;
			}
		}

		public bool IsCheckingForRequired { get; }
	}
}

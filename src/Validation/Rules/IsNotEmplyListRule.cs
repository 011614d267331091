/*
 * Fails on null or an empty sequence, and since it is not a required check it runs whether or not
 * the value is required.
 */
namespace PublicHousingApp.Validation.Rules
{
	public class IsNotEmplyListRule<T> : BaseRule, IValidationRule<IEnumerable<T>>
	{
		public string ValidationMessage { get; set; } = "Please add at least one item.";

		public bool Check(IEnumerable<T> value) => value != null && value.Any();

		public bool IsCheckingForRequired { get; }
	}
}

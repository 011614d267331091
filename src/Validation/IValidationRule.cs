/*
 * Contravariant in T, so a rule for a base type can check values of derived types.
 */
namespace PublicHousingApp.Validation
{
	public interface IValidationRule<in T>
	{
		string ValidationMessage { get; set; }
		bool Check(T value);

		bool IsCheckingForRequired { get; }

		bool IsEnabled { get; set; }
	}
}

namespace PublicHousingApp.Validation.Rules
{
	/// <summary>
	/// Passes when at least one of the named ValidatableObject&lt;bool&gt; properties is true.
	/// </summary>
	public class AtLeastOneTrueValidatableRule<T> : BaseRule, IValidationRule<T>
	{
		readonly string[] _propertyNames;

		public string ValidationMessage { get; set; } = "Please choose at least one item.";

		public AtLeastOneTrueValidatableRule(T model, string[] propertyNames)
		{
			_propertyNames = propertyNames;
		}

		public bool Check(T value) => _propertyNames.Any(name =>
			(typeof(T).GetProperty(name)?.GetValue(value) as ValidatableObject<bool>)?.Value == true);

		public bool IsCheckingForRequired { get; }
	}
}

namespace PublicHousingApp.Validation.Rules
{
	/// <summary>
	/// Passes when at least one of the named ValidatableObject&lt;string&gt; properties has text.
	/// </summary>
	public class AtLeastOneNotEmptyStringValidatableRule<T> : BaseRule, IValidationRule<T>
	{
		readonly string[] _propertyNames;

		public string ValidationMessage { get; set; } = "Please fill in at least one item.";

		public AtLeastOneNotEmptyStringValidatableRule(T model, string[] propertyNames)
		{
			_propertyNames = propertyNames;
		}

		public bool Check(T value) => _propertyNames.Any(name =>
			!string.IsNullOrWhiteSpace((typeof(T).GetProperty(name)?.GetValue(value) as ValidatableObject<string>)?.Value));

		public bool IsCheckingForRequired { get; }
	}
}

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
	/// <summary>
	/// Names the Value that the form watches on every entry's validatable.
	/// </summary>
	public interface IValidatable
	{
		object Value { get; }
	}
}

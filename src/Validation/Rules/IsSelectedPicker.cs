using PublicHousingApp.Classes;

namespace PublicHousingApp.Validation.Rules
{
	/// <summary>
	/// Id -1 is the blank "nothing chosen" entry of every picker.
	/// </summary>
	public class IsSelectedPicker : BaseRule, IValidationRule<PickerItem>
	{
		public string ValidationMessage { get; set; } = "Please select a value.";

		public bool Check(PickerItem value) => value != null && value.Id != -1;

		public bool IsCheckingForRequired => true;
	}
}

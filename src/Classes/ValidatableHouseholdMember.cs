/*
 * Holds a household member's personal, address and contact details as validatables, and keeps
 * FullName in step with the two name fields.
 */
using Newtonsoft.Json;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Classes
{
	/// <summary>
	/// The person parts shared by a member joining and a member leaving the household.
	/// </summary>
	public class ValidatableHouseholdMember : BaseValidatable
	{
		/// <summary>
		/// FullName stores nothing, so a change in either name validatable is passed on as a
		/// FullName change; the handlers are attached to the initial objects, so an object later
		/// swapped in through a setter is not watched.
		/// </summary>
		public ValidatableHouseholdMember()
		{
			FirstName.PropertyChanged += (s, a) => RaisePropertyChanged(nameof(FullName));
			LastName.PropertyChanged += (s, a) => RaisePropertyChanged(nameof(FullName));
		}

		public int MemberId { get; set; }
		public ValidatableObject<string> FirstName { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> LastName { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<DateTime?> DOB { get; set; } = new ValidatableObject<DateTime?>();
		public ValidatableObject<PickerItem> Gender { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableAddress Address { get; set; } = new ValidatableAddress();
		public ValidatableObject<string> MainContactNumber { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> AlternativeContactNumber { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> Email { get; set; } = new ValidatableObject<string>();

		/// <summary>
		/// Trimming drops the space left by a missing name: first "Ann" with no last name gives
		/// "Ann".
		/// </summary>
		public string FullName => $"{FirstName?.Value} {LastName?.Value}".Trim();

		/// <summary>
		/// Kept out of JSON, so a serialised member carries only its data.
		/// </summary>
		[JsonIgnore]
		public Command DeleteCommand { get; set; }
	}
}

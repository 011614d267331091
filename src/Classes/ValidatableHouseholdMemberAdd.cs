/*
 * Adds the fields asked only of a member joining the household: relationships, origin, move-in
 * date, number of days, property and assets, income and Centrelink details, each a validatable of
 * its own.
 */
using PublicHousingApp.Validation;

namespace PublicHousingApp.Classes
{
	public class ValidatableHouseholdMemberAdd : ValidatableHouseholdMember
	{
		public ValidatableObject<PickerItem> BasicRelationship { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<PickerItem> AdditionalRelationship { get; set; } = new ValidatableObject<PickerItem>();
		/// <summary>
		/// Free text kept beside the additional relationship choice, as a separate validatable.
		/// </summary>
		public ValidatableObject<string> AdditionalRelationshipWho { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<PickerItem> IndigenousOrigin { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<DateTime?> DateMoveIn { get; set; } = new ValidatableObject<DateTime?>();
		public ValidatableObject<PickerItem> NumberOfDays { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<PickerItem> OwnsProperty { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<string> AssetType { get; set; } = new ValidatableObject<string>();
		/// <summary>
		/// Asset value and weekly income are held as strings, so the typed text is kept as is, not
		/// parsed into a number.
		/// </summary>
		public ValidatableObject<string> AssetValue { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<PickerItem> IncomeTypePicker { get; set; } = new ValidatableObject<PickerItem>();
		/// <summary>
		/// IncomeTypePicker holds a picker choice and IncomeType a string; they are two independent
		/// validatables, and nothing here links one to the other.
		/// </summary>
		public ValidatableObject<string> IncomeType { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> WeeklyIncome { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<PickerItem> ReceivesCentrelink { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<string> CRN { get; set; } = new ValidatableObject<string>();
	}
}

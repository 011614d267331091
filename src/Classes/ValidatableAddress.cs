/*
 * Holds one address as separately validatable fields: a title, a type chosen from picker items,
 * unit and street number, street, PO box and the suburb-with-postcode text, each starting as a new
 * validatable.
 */
using PublicHousingApp.Validation;

namespace PublicHousingApp.Classes
{
	public class ValidatableAddress
	{
		public ValidatableObject<string> AddressTitle { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<PickerItem> AddressType { get; set; } = new ValidatableObject<PickerItem>();
		public ValidatableObject<string> UnitStreetNo { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> Street { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> PoBox { get; set; } = new ValidatableObject<string>();
		public ValidatableObject<string> SuburbPostcode { get; set; } = new ValidatableObject<string>();
	}
}

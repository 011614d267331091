/*
 * Holds one household member, plus a picker choice for IsLegalTenant. The constructor subscribes
 * its handler before assigning, so the new IsLegalTenant wrapper receives its selection rule.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.Models
{
	public class RemoveHouseholdMemberAddMemberModel :BaseModel
	{
        public RemoveHouseholdMemberAddMemberModel()
		{
			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(IsLegalTenant))
				{
					// No ValidationMessage is set on this rule, unlike the picker rules elsewhere
					// in these models.
					IsLegalTenant.Validations.Add(new IsSelectedPicker());
				}
			};
			Tenant = new ValidatableHouseholdMemberRemove();
			IsLegalTenant = new ValidatableObject<PickerItem>();
		}
        ValidatableHouseholdMemberRemove tenant;
		public ValidatableHouseholdMemberRemove Tenant
		{
			get => tenant;
			set => SetProperty(ref tenant, value);
		}
		ValidatableObject<PickerItem> isLegalTenant;
		public ValidatableObject<PickerItem> IsLegalTenant
		{
			get => isLegalTenant;
			set => SetProperty(ref isLegalTenant, value);
		}
	}
}

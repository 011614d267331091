/*
 * Holds a request to remove household members: agreement number, tenant, addresses, a contact
 * choice and a validated member list. A PropertyChanged handler subscribed before the
 * constructor's assignments attaches rules to each new wrapper. For the member list it also hooks
 * CollectionChanged, so every add or remove re-raises the property, gives new members a delete
 * command and re-validates the list. Members arrive through HandleReverseInit and leave through
 * DeleteMember after a confirmation dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;
using Newtonsoft.Json;

namespace PublicHousingApp.Models
{
	public class RemoveHouseholdMemberModel : BaseModel
	{
		public RemoveHouseholdMemberModel()
		{
			PropertyChanged += (sender, args) =>
			{
				switch (args.PropertyName)
				{
					case nameof(RentalAgreementNumber):
						RentalAgreementNumber.Validations.Add(new IsNotNullOrEmptyRule() { ValidationMessage = "Rental agreement number can't be blank." });
						RentalAgreementNumber.Validations.Add(new MaximumLengthRule(25)
						{
							ValidationMessage = "Rental agreement number must be less than 25 characters."
						});
						break;
					case nameof(AllHouseholdMembers):
						// The collection handler below raises PropertyChanged for this same
						// property on every change, which re-enters this case. Checking for
						// existing rules makes the rule and the CollectionChanged subscription
						// happen once per wrapper instead of stacking up.
						if (AllHouseholdMembers.Validations.Count <= 0)
						{
							AllHouseholdMembers.Validations.Add(new IsNotEmplyListRule<ValidatableHouseholdMemberRemove>() { ValidationMessage = "Please add at least one household member" });
							AllHouseholdMembers.Value.CollectionChanged += (a, b) =>
							{
								RaisePropertyChanged(nameof(AllHouseholdMembers));
								if (b.NewItems != null)
								{
									foreach (ValidatableHouseholdMemberRemove member in b.NewItems)
									{
										// The loop casts every added item to
										// ValidatableHouseholdMemberRemove; any other type throws
										// here.
										member.DeleteCommand = new Command(async obj => await DeleteMember(member));
									}
								}
								AllHouseholdMembers.Validate();
							};
							// Covers members already present when a wrapper arrives with a filled
							// list. The list built in the constructor is empty, so this loop does
							// nothing then. Each lambda captures its own loop variable, so each
							// command deletes its own member.
							foreach (var member in AllHouseholdMembers.Value)
							{
								member.DeleteCommand = new Command(async obj => await DeleteMember(member));
							}
						}

						break;
					case nameof(HowToContact):
						HowToContact.Validations.Add(new IsSelectedPicker() { ValidationMessage = "Please select a value." });
						break;
				}
			};
			RentalAgreementNumber = new ValidatableObject<string>();
			PropertyAddress = new ValidatableAddress();
			PostalAddress = new ValidatableAddress();
			IsPostalAddressSameAsPropertyAddress = new ValidatableObject<bool>();
			Tenant = new ValidatablePerson();
			// The object initializer fills Value before the setter runs, so the handler's
			// CollectionChanged subscription finds a non-null collection.
			AllHouseholdMembers = new ValidatableObject<ObservableCollection<ValidatableHouseholdMemberRemove>> { Value = new ObservableCollection<ValidatableHouseholdMemberRemove>() };
			HowToContact = new ValidatableObject<PickerItem>();
		}

		public override void HandleReverseInit(object initValue)
		{
			// Any other init value is ignored here and only passed on to the base class. The
			// Contains check keeps a member that comes back twice from being listed twice.
			var model = initValue as RemoveHouseholdMemberAddMemberModel;
			if (model != null)
			{
				if (!AllHouseholdMembers.Value.Contains(model.Tenant))
				{
					AllHouseholdMembers.Value.Add(model.Tenant);
					model.Tenant.DeleteCommand = new Command(async obj => await DeleteMember(model.Tenant));
				}
			}
			base.HandleReverseInit(initValue);
		}
		public async Task DeleteMember(ValidatableHouseholdMemberRemove member)
		{
			var answer = await AcrCustom.GetAcrDialog().ConfirmAsync(
				$"Are you sure you want to remove '{member.FullName}' from the application?");
			// Removal happens only on confirmation. It fires CollectionChanged, so the list is
			// re-validated; removing the only member of a one-member list leaves an empty list for
			// the IsNotEmplyListRule to report.
			if (answer)
			{
				AllHouseholdMembers.Value.Remove(member);
			}
		}

		ValidatableObject<string> rentalAgreementNumber;
		ValidatablePerson tenant;
		ValidatableAddress propertyAddress;
		ValidatableAddress postalAddress;
		ValidatableObject<bool> isPostalAddressSameAsPropertyAddress;
		public ValidatableObject<string> RentalAgreementNumber
		{
			get => rentalAgreementNumber;
			set => SetProperty(ref rentalAgreementNumber, value);
		}
		public ValidatablePerson Tenant
		{
			get => tenant;
			set => SetProperty(ref tenant, value);
		}
		public ValidatableAddress PropertyAddress
		{
			get => propertyAddress;
			set => SetProperty(ref propertyAddress, value);
		}
		public ValidatableAddress PostalAddress
		{
			get => postalAddress;
			set => SetProperty(ref postalAddress, value);
		}
		public ValidatableObject<bool> IsPostalAddressSameAsPropertyAddress
		{
			get => isPostalAddressSameAsPropertyAddress;
			set => SetProperty(ref isPostalAddressSameAsPropertyAddress, value);
		}
		ValidatableObject<ObservableCollection<ValidatableHouseholdMemberRemove>> allHouseholdMemberRequests;
		public ValidatableObject<ObservableCollection<ValidatableHouseholdMemberRemove>> AllHouseholdMembers
		{
			get => allHouseholdMemberRequests;
			set => SetProperty(ref allHouseholdMemberRequests, value);
		}
		ValidatableObject<PickerItem> howtoContact;
		public ValidatableObject<PickerItem> HowToContact
		{
			get => howtoContact;
			set => SetProperty(ref howtoContact, value);
		}
	}
}

/*
 * Holds a form for adding household members to a rental agreement: the agreement number, the
 * tenant, property and postal addresses, a contact choice and the list of members to add. Each
 * property setter raises a change notification only when the value really changes. The constructor
 * subscribes its own handler before assigning the properties, so each first assignment attaches
 * that property's validation rules. The member list is revalidated and given delete commands
 * whenever it changes. Members come back from the add-member page through HandleReverseInit, and
 * DeleteMember removes them after the user confirms.
 */
using System.Collections.ObjectModel;
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.Models
{
    public class AddHouseholdMemberModel : BaseModel
    {
        #region Fields
        private ValidatableObject<string> _rentalAgreementNumber;
        private ValidatablePerson _tenant;
        private ValidatableAddress _propertyAddress;
        private ValidatableAddress _postalAddress;
        private ValidatableObject<bool> _isPostalAddressSameAsPropertyAddress;
        private ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>> _allHouseholdMembers;
        private ValidatableObject<PickerItem> _howToContact;
        #endregion

        #region Properties
        public ValidatableObject<string> RentalAgreementNumber
        {
            get => _rentalAgreementNumber;
            set
            {
                // Assigning the same value again returns early, so no notification is raised and
                // the handler does not attach a second set of rules.
                if (Equals(_rentalAgreementNumber, value))
                    return;
                _rentalAgreementNumber = value;
                RaisePropertyChanged();
            }
        }

        public ValidatablePerson Tenant
        {
            get => _tenant;
            set
            {
                if (Equals(_tenant, value))
                    return;
                _tenant = value;
                RaisePropertyChanged();
            }
        }

        public ValidatableAddress PropertyAddress
        {
            get => _propertyAddress;
            set
            {
                if (Equals(_propertyAddress, value))
                    return;
                _propertyAddress = value;
                RaisePropertyChanged();
            }
        }

        public ValidatableAddress PostalAddress
        {
            get => _postalAddress;
            set
            {
                if (Equals(_postalAddress, value))
                    return;
                _postalAddress = value;
                RaisePropertyChanged();
            }
        }

        public ValidatableObject<bool> IsPostalAddressSameAsPropertyAddress
        {
            get => _isPostalAddressSameAsPropertyAddress;
            set
            {
                if (Equals(_isPostalAddressSameAsPropertyAddress, value))
                    return;
                _isPostalAddressSameAsPropertyAddress = value;
                RaisePropertyChanged();
            }
        }

        public ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>> AllHouseholdMembers
        {
            get => _allHouseholdMembers;
            set
            {
                if (Equals(_allHouseholdMembers, value))
                    return;
                _allHouseholdMembers = value;
                RaisePropertyChanged();
            }
        }

        public ValidatableObject<PickerItem> HowToContact
        {
            get => _howToContact;
            set
            {
                if (Equals(_howToContact, value))
                    return;
                _howToContact = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        public AddHouseholdMemberModel()
        {
            // The subscription must come before the assignments below. Otherwise their
            // notifications would fire with no listener, and no validation rules would ever be
            // attached.
            PropertyChanged += _propertyChanged;
            RentalAgreementNumber = new ValidatableObject<string>();
            PropertyAddress = new ValidatableAddress();
            PostalAddress = new ValidatableAddress();
            IsPostalAddressSameAsPropertyAddress = new ValidatableObject<bool>();
            Tenant = new ValidatablePerson();
            // The collection is created together with its wrapper, so the handler can hook
            // CollectionChanged and walk the existing members as soon as this property is
            // assigned.
            AllHouseholdMembers = new ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>>{ Value = new ObservableCollection<ValidatableHouseholdMemberAdd>() };
            HowToContact = new ValidatableObject<PickerItem>();
        }
        
        #region Reverse Init
        public override void HandleReverseInit(object initValue)
        {
            // Any other type of init value is ignored. The Contains check stops the same member
            // object from being added twice if the page returns it again.
            var getValue = initValue as AddHouseholdMemberAddMemberModel;
            if (getValue != null && !AllHouseholdMembers.Value.Contains(getValue.Tenant))
            {
                AllHouseholdMembers.Value.Add(getValue.Tenant);
                // Binds the member's delete action to DeleteMember for this exact member instance.
                getValue.Tenant.DeleteCommand = new Command(async (object obj) => await DeleteMember(getValue.Tenant));
            }
            
            base.HandleReverseInit(initValue);
        }
        #endregion

        #region Delete
        /// <summary>
        /// The member is removed only when the user confirms. The removal raises CollectionChanged,
        /// so the list is revalidated straight away.
        /// </summary>
        public async Task DeleteMember(ValidatableHouseholdMemberAdd member)
        {
            // Confirm
            if (await AcrCustom.GetAcrDialog().ConfirmAsync($"Are you sure you want to remove '{member.FullName}' from the application?", null, null, null, null))
                AllHouseholdMembers.Value.Remove(member);
        }
        #endregion

        #region Private Methods
        private void _propertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(RentalAgreementNumber):
                    // These rules attach to whichever RentalAgreementNumber instance was just
                    // assigned. A different instance assigned later gets its own rules.
                    RentalAgreementNumber.Validations.Add(new IsNotNullOrEmptyRule() { ValidationMessage = "Rental agreement number can't be blank." });
                    RentalAgreementNumber.Validations.Add(new MaximumLengthRule(25) { ValidationMessage = "Rental agreement number must be less than 25 characters." });
                    break;
                case nameof(AllHouseholdMembers):
                    // The collection handler below raises this same property name, which comes
                    // back into this case. Without this guard, every add or remove would attach
                    // another rule and another CollectionChanged subscription, and the handlers
                    // would multiply.
                    if (AllHouseholdMembers.Validations.Count > 0)
                        return;
                    AllHouseholdMembers.Validations.Add(new IsNotEmplyListRule<ValidatableHouseholdMemberAdd> { ValidationMessage = "Please add at least one household member" });
                    AllHouseholdMembers.Value.CollectionChanged += (a, b) =>
                            {
                                // Re-raising the notification lets bindings on the member list
                                // refresh after an add or remove. The guard above stops this from
                                // re-subscribing.
                                RaisePropertyChanged(nameof(AllHouseholdMembers));

                                // NewItems is null for removals and resets, so only additions
                                // receive a delete command.
                                if (b.NewItems != null)
                                    foreach (ValidatableHouseholdMemberAdd member in b.NewItems)
                                        member.DeleteCommand = new Command(async (object obj) => await DeleteMember(member));

                                // Validating after each change keeps the message current. For
                                // example, deleting the only member leaves the list empty, so the
                                // rule fails and the message appears.
                                AllHouseholdMembers.Validate();
                            };
                    // Members already in the collection when it is assigned never pass through
                    // NewItems, so they are given delete commands here.
                    foreach (ValidatableHouseholdMemberAdd member in AllHouseholdMembers.Value)
                        member.DeleteCommand = new Command(async (object obj) => await DeleteMember(member));
                    break;
                case nameof(HowToContact):
                    // The contact choice must have a selected picker item for the form to
                    // validate.
                    HowToContact.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
                    break;
            }
        }
        #endregion
    }
}

/*
 * Form model for updating a tenant's contact details, built from validatable fields that carry
 * their own rule lists. The constructor first subscribes a handler to its own PropertyChanged,
 * then assigns every field. Each setter announces its property name, and the handler reacts either
 * by attaching rules to the new object or, for the four update flags, by hooking the flag so that
 * any change re-runs Validate. Validate checks only the model-level Validations list, which starts
 * with a rule over the four flags, and publishes the outcome through Errors, FirstError and
 * IsValid. JsonIgnore keeps that state out of serialized output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;
using System.Collections.ObjectModel;
using Newtonsoft.Json;


namespace PublicHousingApp.Models
{
    public class UpdateContactDetailsModel : BaseModel, IValidity
    {
        /// <summary>
        /// Backing fields; writing them directly bypasses the setters, so no rules or flag hooks
        /// would be attached.
        /// </summary>
        private ValidatableObject<PickerItem> applicantType;
        private ValidatableObject<string> rentalAgreementNumber;
        private ValidatablePerson tenant;
        private ValidatablePerson updatedTenant;
        private ValidatableAddress propertyAddress;
        private ValidatableAddress postalAddress;
        private ValidatableAddress updatedResidentialAddress;
        private ValidatableAddress updatedPostalAddress;
        private ValidatableObject<bool> isUpdateResidentialAddress;
        private ValidatableObject<bool> isUpdatePostalAddress;
        private ValidatableObject<PickerItem> updatePostalAddressType;
        private ValidatableObject<bool> isUpdateContactNumbers;
        private ValidatableObject<bool> isUpdateEmailAddress;
        private ValidatableObject<PickerItem> howToContact;
        private ValidatableObject<bool> isPostalAddressSameAsPropertyAddress;
        /// <summary>
        /// Filled in place by Validate; replacing the whole collection goes through the Errors
        /// setter instead.
        /// </summary>
        private ObservableCollection<string> errors = new ObservableCollection<string>();

        private bool isValid;
        private bool isDisabled;
        /// <summary>
        /// Starts true, unlike the other flags, and nothing in this class changes it.
        /// </summary>
        private bool isRequired = true;

        /// <summary>
        /// Model-level rules checked by Validate; the nested validatable fields keep separate rule
        /// lists, which Validate does not run.
        /// </summary>
        [JsonIgnore]
        public List<IValidationRule<UpdateContactDetailsModel>> Validations { get; } = new List<IValidationRule<UpdateContactDetailsModel>>();

        /// <summary>
        /// Public field of choices for the applicant type picker; the -1 entry gives a blank first
        /// option, and the numeric ids travel with the chosen item. JsonIgnore keeps this field out
        /// of serialized output too.
        /// </summary>
        [JsonIgnore]
        public PickerItem[] TenantTypes = new PickerItem[]
        {
            new PickerItem(-1, " "),
            new PickerItem(5, "A public housing tenant"),
            new PickerItem(6, "An applicant for social housing"),
            new PickerItem(7, "A previous public housing tenant"),
        };

        public UpdateContactDetailsModel()
        {
            // Subscribed before any property is assigned below; if this moved after those
            // assignments, the initial objects would get no rules or flag hooks. Each case fires
            // again whenever a property receives a different object and attaches rules to that new
            // object. Tenant, PropertyAddress, PostalAddress and
            // IsPostalAddressSameAsPropertyAddress have no case and get no rules.
            PropertyChanged += (sender, args) =>
            {
                switch (args.PropertyName)
                {
                    case nameof(ApplicantType):
                        ApplicantType.Validations.Add(new IsSelectedPicker { ValidationMessage = "Applicant Type can't be blank." });
                        break;
                    case nameof(RentalAgreementNumber):
                        RentalAgreementNumber.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Rental agreement number can't be blank." });
                        RentalAgreementNumber.Validations.Add(new MaximumLengthRule(25) { ValidationMessage = "Rental agreement number must be less than 25 characters." });
                        break;
                    case nameof(UpdatedTenant):
                        // The ?. stops the whole chain, so assigning null to UpdatedTenant
                        // attaches nothing instead of throwing.
                        UpdatedTenant?.MainContactNumber.Validations.Add(new IsPhoneNumberRule());
                        UpdatedTenant?.AlternativeContactNumber.Validations.Add(new IsPhoneNumberRule());
                        UpdatedTenant?.Email.Validations.Add(new IsEmailRule());
                        // Email gets both a format rule and a required rule; the phone numbers get
                        // only format rules.
                        UpdatedTenant?.Email.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Please enter an email address" });
                        break;

                    case nameof(UpdatedPostalAddress):
                        // Both the street and PO box parts receive required rules here, unlike the
                        // residential address, which gets no PO box rule.
                        UpdatedPostalAddress?.SuburbPostcode.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Please select a subutb" });
                        UpdatedPostalAddress?.UnitStreetNo.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Street can't be blank." });
                        UpdatedPostalAddress?.PoBox.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "PO Box can't be blank." });
                        break;

                    case nameof(UpdatedResidentialAddress):
                        UpdatedResidentialAddress?.UnitStreetNo.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Street can't be blank." });
                        UpdatedResidentialAddress?.SuburbPostcode.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Please select a subutb" });
                        break;

                    case nameof(HowToContact):
                        HowToContact.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
                        break;

                    case nameof(UpdatePostalAddressType):
                        // No ValidationMessage is set, so this rule keeps whatever message
                        // IsSelectedPicker starts with.
                        UpdatePostalAddressType.Validations.Add(new IsSelectedPicker());
                        break;

                    // A hook is added once for each flag object assigned, because the setter's
                    // Equals check skips re-assigning the same object.
                    case nameof(IsUpdateEmailAddress):
                        // this will force the validation of the form when the rule changes for this property.
                        IsUpdateEmailAddress.PropertyChanged += (s, a) => Validate();
                        break;

                    case nameof(IsUpdatePostalAddress):
                        // this will force the validation of the form when the rule changes for this property.
                        IsUpdatePostalAddress.PropertyChanged += (s, a) => Validate();
                        break;

                    case nameof(IsUpdateResidentialAddress):
                        // this will force the validation of the form when the rule changes for this property.
                        IsUpdateResidentialAddress.PropertyChanged += (s, a) => Validate();
                        break;


                    case nameof(IsUpdateContactNumbers):
                        // this will force the validation of the form when the rule changes for this property.
                        IsUpdateContactNumbers.PropertyChanged += (s, a) => Validate();
                        break;
                }
            };

            // These assignments run through the setters, so each one triggers the handler above;
            // on a new model every backing field is null, so each setter sees a change.
            PropertyAddress = new ValidatableAddress();
            PostalAddress = new ValidatableAddress();
            UpdatedResidentialAddress = new ValidatableAddress();
            UpdatedPostalAddress = new ValidatableAddress();
            Tenant = new ValidatablePerson();
            // UpdatedTenant is the only person object that receives rules.
            UpdatedTenant = new ValidatablePerson();
            ApplicantType = new ValidatableObject<PickerItem>();
            RentalAgreementNumber = new ValidatableObject<string>();
            IsUpdateResidentialAddress = new ValidatableObject<bool>();
            UpdatePostalAddressType = new ValidatableObject<PickerItem>();
            IsUpdatePostalAddress = new ValidatableObject<bool>();
            IsUpdateContactNumbers = new ValidatableObject<bool>();
            IsUpdateEmailAddress = new ValidatableObject<bool>();
            HowToContact = new ValidatableObject<PickerItem>();
            IsPostalAddressSameAsPropertyAddress = new ValidatableObject<bool>();

            // Added after the flags exist, this rule is given the model and the four flag property
            // names; Validate runs it and reports its message when its check fails.
            Validations.Add(new AtLeastOneTrueValidatableRule<UpdateContactDetailsModel>(this, new[] { nameof(IsUpdateEmailAddress), nameof(IsUpdatePostalAddress), nameof(IsUpdateContactNumbers), nameof(IsUpdateResidentialAddress) })
            {
                ValidationMessage = "Please choose at least one item to update"
            });
        }

        public ValidatableObject<PickerItem> ApplicantType
        {
            get => applicantType;
            set
            {
                // Equals short-circuits a repeated assignment, so no event fires and no duplicate
                // rules are attached to the same object; every setter below follows the same
                // pattern.
                if (Equals(applicantType, value)) return;
                applicantType = value;
                RaisePropertyChanged(nameof(ApplicantType));
            }
        }

        public ValidatableObject<string> RentalAgreementNumber
        {
            get => rentalAgreementNumber;
            set
            {

                if (Equals(rentalAgreementNumber, value)) return;
                rentalAgreementNumber = value;
                RaisePropertyChanged(nameof(RentalAgreementNumber));
            }
        }

        public ValidatablePerson Tenant
        {
            get => tenant;
            set
            {
                if (Equals(tenant, value)) return;
                tenant = value;
                RaisePropertyChanged(nameof(Tenant));
            }
        }

        public ValidatablePerson UpdatedTenant
        {
            get => updatedTenant;
            set
            {
                if (Equals(updatedTenant, value)) return;
                updatedTenant = value;
                RaisePropertyChanged(nameof(UpdatedTenant));
            }
        }

        public ValidatableAddress PropertyAddress
        {
            get => propertyAddress;
            set
            {
                if (Equals(propertyAddress, value)) return;
                propertyAddress = value;
                RaisePropertyChanged(nameof(PropertyAddress));
            }
        }

        public ValidatableAddress PostalAddress
        {
            get => postalAddress;
            set
            {
                if (Equals(postalAddress, value)) return;
                postalAddress = value;
                RaisePropertyChanged(nameof(PostalAddress));
            }
        }

        public ValidatableAddress UpdatedResidentialAddress
        {
            get => updatedResidentialAddress;
            set
            {
                if (Equals(updatedResidentialAddress, value)) return;
                updatedResidentialAddress = value;
                RaisePropertyChanged(nameof(UpdatedResidentialAddress));
            }
        }

        public ValidatableAddress UpdatedPostalAddress
        {
            get => updatedPostalAddress;
            set
            {
                if (Equals(updatedPostalAddress, value)) return;
                updatedPostalAddress = value;
                RaisePropertyChanged(nameof(UpdatedPostalAddress));
            }
        }

        public ValidatableObject<bool> IsUpdateResidentialAddress
        {
            get => isUpdateResidentialAddress;
            set
            {
                if (Equals(isUpdateResidentialAddress, value)) return;
                isUpdateResidentialAddress = value;
                RaisePropertyChanged(nameof(IsUpdateResidentialAddress));
            }
        }

        public ValidatableObject<bool> IsUpdatePostalAddress
        {
            get => isUpdatePostalAddress;
            set
            {
                if (Equals(isUpdatePostalAddress, value)) return;
                isUpdatePostalAddress = value;
                RaisePropertyChanged(nameof(IsUpdatePostalAddress));
            }
        }

        public ValidatableObject<PickerItem> UpdatePostalAddressType
        {
            get => updatePostalAddressType;
            set
            {
                if (Equals(updatePostalAddressType, value)) return;
                updatePostalAddressType = value;
                RaisePropertyChanged(nameof(UpdatePostalAddressType));
            }
        }

        public ValidatableObject<bool> IsUpdateContactNumbers
        {
            get => isUpdateContactNumbers;
            set
            {
                if (Equals(isUpdateContactNumbers, value)) return;
                isUpdateContactNumbers = value;
                RaisePropertyChanged(nameof(IsUpdateContactNumbers));
            }
        }

        public ValidatableObject<bool> IsUpdateEmailAddress
        {
            get => isUpdateEmailAddress;
            set
            {
                if (Equals(isUpdateEmailAddress, value)) return;
                isUpdateEmailAddress = value;
                RaisePropertyChanged(nameof(IsUpdateEmailAddress));
            }
        }

        public ValidatableObject<PickerItem> HowToContact
        {
            get => howToContact;
            set
            {
                if (Equals(howToContact, value)) return;
                howToContact = value;
                RaisePropertyChanged(nameof(HowToContact));
            }
        }

        public ValidatableObject<bool> IsPostalAddressSameAsPropertyAddress
        {
            get => isPostalAddressSameAsPropertyAddress;
            set
            {
                if (Equals(isPostalAddressSameAsPropertyAddress, value)) return;
                isPostalAddressSameAsPropertyAddress = value;
                RaisePropertyChanged(nameof(IsPostalAddressSameAsPropertyAddress));
            }
        }

        [JsonIgnore]
        public ObservableCollection<string> Errors
        {
            get => errors;
            set
            {
                if (Equals(errors, value)) return;
                errors = value;
                // FirstError is derived from Errors and is raised with it, so bound labels refresh
                // when the collection is swapped. Validate raises it for changes inside the same
                // collection.
                RaisePropertyChanged(nameof(FirstError));
                RaisePropertyChanged(nameof(Errors));
            }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get => isValid;
            set
            {
                // Raises only on an actual change, so repeated Validate calls with the same
                // outcome stay quiet.
                if (isValid == value) return;
                isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        [JsonIgnore]
        public string FirstError => Errors.FirstOrDefault();

        [JsonIgnore]
        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                if (isDisabled == value) return;
                isDisabled = value;
                RaisePropertyChanged(nameof(IsDisabled));
            }
        }

        [JsonIgnore]
        public bool IsRequired
        {
            get => isRequired;
            set
            {
                if (isRequired == value) return;
                isRequired = value;
                RaisePropertyChanged(nameof(IsRequired));
            }
        }

        public bool Validate()
        {
            // Clears the existing collection rather than replacing it, so bindings keep the same
            // object and the Errors setter does not fire.
            Errors.Clear();

            // Every rule in Validations is checked, and each failing rule adds one entry, in list
            // order.
            foreach (var rule in Validations.Where(v => !v.Check(this)))
            {
                // The message is used as a format string, with the model as arguments 0 and 1;
                // messages without placeholders pass through unchanged, while a stray brace would
                // make string.Format throw FormatException.
                Errors.Add(string.Format(rule.ValidationMessage, this, this));
            }

            // Example: with only the at-least-one rule present and its check failing, Errors holds
            // "Please choose at least one item to update", IsValid becomes false and FirstError
            // returns that text.
            IsValid = !Errors.Any();
            // Raised even when IsValid is unchanged, since the first message may differ between
            // runs.
            RaisePropertyChanged(nameof(FirstError));
            return IsValid;
        }
    }
}

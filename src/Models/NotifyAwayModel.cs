/*
 * Holds the fields of an away-from-home notification as validatable wrappers, each behind a
 * property whose setter goes through SetProperty. The constructor subscribes a PropertyChanged
 * handler first and only then assigns a fresh wrapper to every property. Each assignment that
 * raises a change notification lets the handler attach that field's validation rules to the new
 * wrapper. Only six properties get rules this way; the rest, including Address and all
 * contact-person fields, are created bare. The Reasons array supplies picker choices and is kept
 * out of JSON.
 */
using System;
using System.Runtime.CompilerServices;
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;

using PublicHousingApp.Validation.Rules;
using Newtonsoft.Json;

namespace PublicHousingApp.Models
{
    public class NotifyAwayModel : BaseModel
    {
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

		public ValidatablePerson TemporaryTenant
		{
			get => temporaryTenant;
			set => SetProperty(ref temporaryTenant, value);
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
		public ValidatableObject<string> TemporaryAddress
		{
			get => temporaryAddress;
			set => SetProperty(ref temporaryAddress, value);
		}
		public ValidatableObject<DateTime?> FromDate
		{
			get => fromDate;
			set => SetProperty(ref fromDate, value);
		}
		public ValidatableObject<DateTime?> ToDate
		{
			get => toDate;
			set => SetProperty(ref toDate, value);
		}
		public ValidatableObject<PickerItem> Reason
		{
			get => selectedReason;
			set => SetProperty(ref selectedReason, value);
		}
		/// <summary>
		/// A public field rather than a property, so it raises no change notifications, and
		/// JsonIgnore keeps it out of serialised output. Entries are listed in display order, not
		/// by id: the second and third shown have ids 1 and 4, while ids 2 and 3 appear sixth and
		/// seventh. The first entry has id -1 and a blank label.
		/// </summary>
		[JsonIgnore]
		public PickerItem[] Reasons =
		{
			new PickerItem(-1," "),
			new PickerItem(1,"Medical treatment"),
			new PickerItem(4,"Being hospitalised"),
			new PickerItem(5,"Undertake rehabilitation"),
			new PickerItem(6,"To meet family care responsibilities"),
			new PickerItem(2,"Work/study/training"),
			new PickerItem(3,"Cultural reasons"),
			new PickerItem(7,"Travel relating to a significant life event or emergency"),
			new PickerItem(8,"Escaping domestic or family violence"),
			new PickerItem(9,"Child safety issues"),
			new PickerItem(10,"In custody or in prison"),
			new PickerItem(11,"Holiday")
		};

		public ValidatableObject<string> Address
		{
			get => address;
			set => SetProperty(ref address, value);
		}

		public ValidatableObject<string> ContactPersonName
		{
			get => contactPersonName;
			set => SetProperty(ref contactPersonName, value);
		}
		public ValidatableObject<string> ContactPersonAddress
		{
			get => contactPersonAddress;
			set => SetProperty(ref contactPersonAddress, value);
		}
		public ValidatableObject<DateTime?> ContactPersonDOB
		{
			get => contactPersonDOB;
			set => SetProperty(ref contactPersonDOB, value);
		}
		public ValidatableObject<string> ContactPersonPhone
		{
			get => contactPersonPhone;
			set => SetProperty(ref contactPersonPhone, value);
		}
		public ValidatableObject<string> ContactPersonEmail
		{
			get => contactPersonEmail;
			set => SetProperty(ref contactPersonEmail, value);
		}
		public ValidatableObject<PickerItem> HowToContact
		{
			get => howtoContact;
			set => SetProperty(ref howtoContact, value);
		}

		public NotifyAwayModel()
        {
			// Must be subscribed before the assignments below, or the wrappers assigned there
			// would never receive their rules. The switch matches on nameof, so renaming a
			// property keeps its case in step, and properties with no case get no rules here.
			PropertyChanged += (sender, args) =>
			{
				switch (args.PropertyName)
				{
					case nameof(RentalAgreementNumber):
						RentalAgreementNumber.Validations.Add(new MaximumLengthRule(25)
						{
							ValidationMessage = "Rental agreement number must be less than 25 characters."
						});
						break;
					case nameof(FromDate):
						FromDate.Validations.Add(new DateRequiredRule()
						{
							ValidationMessage = "From date can't be blank."
						});
						break;
					case nameof(ToDate):
						ToDate.Validations.Add(new DateRequiredRule()
						{
							ValidationMessage = "To date can't be blank."
						});
						// The rule is handed the FromDate wrapper itself, which is why FromDate is
						// constructed before ToDate below. If that order were swapped, this case
						// would run while FromDate still returned null.
						ToDate.Validations.Add(new SameOrAfterDateRule(FromDate)
						{
							ValidationMessage = "To date must be after the From date."
						});
						break;
					case nameof(Reason):
						Reason.Validations.Add(new IsSelectedPicker() { ValidationMessage = "Reason can't be blank." });
						break;
                    case nameof(TemporaryAddress):
                        TemporaryAddress.Validations.Add(new IsNotNullOrEmptyRule() { ValidationMessage = "Address can't be blank." });
                        break;
		            case nameof(HowToContact):
						HowToContact.Validations.Add(new IsSelectedPicker() { ValidationMessage = "Please select a value."});
						break;
				}
			};
			// Assigning each wrapper through its property rather than its field is what fires the
			// handler above.
			RentalAgreementNumber = new ValidatableObject<string>();
			FromDate = new ValidatableObject<DateTime?>();
			ToDate = new ValidatableObject<DateTime?>();
			Reason = new ValidatableObject<PickerItem>();
			Address = new ValidatableObject<string>();
			ContactPersonName = new ValidatableObject<string>();
			ContactPersonAddress = new ValidatableObject<string>();
			ContactPersonDOB = new ValidatableObject<DateTime?>();
			ContactPersonPhone = new ValidatableObject<string>();
			ContactPersonEmail = new ValidatableObject<string>();
			TemporaryAddress = new ValidatableObject<string>();
			HowToContact = new ValidatableObject<PickerItem>();
			// Tenant, TemporaryTenant and the two addresses use composite wrapper types with no
			// rules added in this class. Nothing here links PostalAddress to
			// IsPostalAddressSameAsPropertyAddress.
			Tenant = new ValidatablePerson();
			TemporaryTenant = new ValidatablePerson();
			PropertyAddress = new ValidatableAddress();
			PostalAddress = new ValidatableAddress();
			IsPostalAddressSameAsPropertyAddress = new ValidatableObject<bool>();
        }

        /// <summary>
        /// Backing fields for the properties above. Set them only through the properties, because
        /// writing a field directly skips the change notification and with it any rules the handler
        /// would add.
        /// </summary>
        ValidatableObject<string> rentalAgreementNumber;
		ValidatablePerson tenant;
		ValidatablePerson temporaryTenant;
		ValidatableAddress propertyAddress;
		ValidatableAddress postalAddress;
		ValidatableObject<bool> isPostalAddressSameAsPropertyAddress;
		ValidatableObject<string> temporaryAddress;
		ValidatableObject<DateTime?> fromDate;
		ValidatableObject<DateTime?> toDate;
		ValidatableObject<PickerItem> selectedReason;
		ValidatableObject<string> address;
		ValidatableObject<string> contactPersonName;
		ValidatableObject<string> contactPersonAddress;
		ValidatableObject<DateTime?> contactPersonDOB;
		ValidatableObject<string> contactPersonPhone;
		ValidatableObject<string> contactPersonEmail;
		ValidatableObject<PickerItem> howtoContact;
	}
}

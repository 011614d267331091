/*
 * Holds one person's form fields as separately validated objects, plus a person-level rule list,
 * and raises change notifications for the UI. The constructor first subscribes to its own
 * PropertyChanged and then assigns each field. Every setter raises its own property name, and the
 * handler reacts by attaching that field's rules and, for names and phones, extra listeners. Name
 * edits re-announce the computed FullName strings. Phone edits rerun Validate, which refills
 * Errors from the person-level rules and updates IsValid and FirstError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.Classes
{
	public class ValidatablePerson : BaseValidatable, IValidity
	{
		/// <summary>
		/// Validate clears and refills this same instance rather than replacing it, so anything
		/// bound to it sees each change.
		/// </summary>
		private ObservableCollection<string> errors = new ObservableCollection<string>();
		private bool isValid;
		private bool isDisabled;
		private bool isRequired = true;
		private object itemValue;
		private ValidatableObject<string> firstName;
		private ValidatableObject<string> lastName;
		private ValidatableObject<DateTime?> dob;
		private ValidatableAddress address;
		private ValidatableObject<string> mainContactNumber;
		private ValidatableObject<string> alternativeContactNumber;
		private ValidatableObject<string> email;
		private ValidatableObject<PickerItem> gender;
		private ValidatableObject<int> contactType;


		public ValidatablePerson() : base()
		{
			// This must be subscribed before the assignments below, because the handler acts only
			// when a setter raises a field's name; fields assigned earlier would get no rules.
			// Each assignment of a new object to a field appends that field's rules to it. Address
			// and ContactType have no case, so they get no rules here.
			PropertyChanged += (sender, args) =>
			{
				switch (args.PropertyName)
				{
					case nameof(FirstName):
						FirstName.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "First name can't be blank." });
						FirstName.Validations.Add(new MaximumLengthRule(25) { ValidationMessage = "First name must be less than 25 characters." });
						// Listening to the inner object means editing its value, not only
						// replacing the object, re-announces both computed name strings.
						FirstName.PropertyChanged += (a, b) =>
						{
							RaisePropertyChanged(nameof(FullName));
							RaisePropertyChanged(nameof(FullNameAndDOB));
						};

						break;

					case nameof(LastName):
						LastName.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Last name can't be blank." });
						LastName.Validations.Add(new MaximumLengthRule(25) { ValidationMessage = "Last name must be less than 25 characters." });
						LastName.PropertyChanged += (a, b) =>
						{
							RaisePropertyChanged(nameof(FullName));
							RaisePropertyChanged(nameof(FullNameAndDOB));
						};

						break;

					case nameof(DOB):
						DOB.Validations.Add(new DateRequiredRule());

						// The bound is fixed when the DOB object is assigned, not when it is
						// validated: it is 118 years before that day, and the message shows it in
						// the current culture's short date format.
						var earliestDate = DateTime.Today.AddYears(-118);
						DOB.Validations.Add(new MinimumDateRule(earliestDate) { ValidationMessage = $"Date of Birth must be at least {earliestDate:d}."});
						DOB.Validations.Add(new MaximumDateRule(DateTime.Today) { ValidationMessage = "Date of Birth must not be in the future." });
						break;

					case nameof(MainContactNumber):
						MainContactNumber.Validations.Add(new IsPhoneNumberRule { ValidationMessage = "Please enter a valid Australian phone number including area code" });
						// A phone edit reruns the whole person-level rule list, so the
						// at-least-one-phone check updates as either number changes.
						MainContactNumber.PropertyChanged += (s, a) => Validate();

						break;

					case nameof(AlternativeContactNumber):
						AlternativeContactNumber.Validations.Add(new IsPhoneNumberRule { ValidationMessage = "Please enter a valid Australian phone number including area code" });
						AlternativeContactNumber.PropertyChanged += (s, a) => Validate();

						break;

					case nameof(Gender):
						Gender.Validations.Add(new IsSelectedPicker{ ValidationMessage = "Please select a value."});
						break;
					case nameof(Email):
						Email.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Please enter an email address." });
						Email.Validations.Add(new IsEmailRule { ValidationMessage = "Please enter a valid email address." });
						break;	
				}
			};

			FirstName = new ValidatableObject<string>();
			LastName = new ValidatableObject<string>();
			DOB = new ValidatableObject<DateTime?>();
			Address = new ValidatableAddress();
			MainContactNumber = new ValidatableObject<string>();
			AlternativeContactNumber = new ValidatableObject<string>();
			Email = new ValidatableObject<string>();
			Gender = new ValidatableObject<PickerItem>();
			ContactType = new ValidatableObject<int>();
			// The person-level rule is given this instance and the two phone property names;
			// Validate is the only method here that runs this list.
			Validations.Add(new AtLeastOneNotEmptyStringValidatableRule<ValidatablePerson>(this, new []
				{nameof(MainContactNumber), nameof(AlternativeContactNumber)})
			{
				ValidationMessage = "Please enter at least one phone number"
			});
		}

		[JsonIgnore]
		public ObservableCollection<string> Errors
		{
			get
			{
				return errors;
			}
			set
			{
				// Assigning the same or an equal collection does nothing; otherwise FirstError is
				// announced too, because it is read from the collection.
				if (object.Equals(errors, value))
				{
					return;
				}

				errors = value;
				this.RaisePropertyChanged("FirstError");
				this.RaisePropertyChanged("Errors");
			}
		}

		[JsonIgnore]
		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				// Raises only on a real change, so when Validate assigns an unchanged result, no
				// notification fires.
				if (isValid == value)
				{
					return;
				}

				isValid = value;
				this.RaisePropertyChanged("IsValid");
			}
		}

		[JsonIgnore]
		public string FirstError => Errors.FirstOrDefault();

		public ValidatableObject<string> FirstName
		{
			get
			{
				return firstName;
			}
			set
			{
				if (object.Equals(firstName, value))
				{
					return;
				}

				firstName = value;
				this.RaisePropertyChanged("FullName");
				this.RaisePropertyChanged("FullNameAndDOB");
				this.RaisePropertyChanged("FirstName");
			}
		}

		public ValidatableObject<string> LastName
		{
			get
			{
				return lastName;
			}
			set
			{
				if (object.Equals(lastName, value))
				{
					return;
				}

				lastName = value;
				this.RaisePropertyChanged("FullName");
				this.RaisePropertyChanged("FullNameAndDOB");
				this.RaisePropertyChanged("LastName");
			}
		}

		public ValidatableObject<DateTime?> DOB
		{
			get
			{
				return dob;
			}
			set
			{
				if (object.Equals(dob, value))
				{
					return;
				}

				dob = value;
				this.RaisePropertyChanged("FullNameAndDOB");
				this.RaisePropertyChanged("DOB");
			}
		}

		public ValidatableAddress Address
		{
			get
			{
				return address;
			}
			set
			{
				if (object.Equals(address, value))
				{
					return;
				}

				address = value;
				this.RaisePropertyChanged("Address");
			}
		}

		public ValidatableObject<string> MainContactNumber
		{
			get
			{
				return mainContactNumber;
			}
			set
			{
				if (object.Equals(mainContactNumber, value))
				{
					return;
				}

				mainContactNumber = value;
				this.RaisePropertyChanged("MainContactNumber");
			}
		}

		public ValidatableObject<string> AlternativeContactNumber
		{
			get
			{
				return alternativeContactNumber;
			}
			set
			{
				if (object.Equals(alternativeContactNumber, value))
				{
					return;
				}

				alternativeContactNumber = value;
				this.RaisePropertyChanged("AlternativeContactNumber");
			}
		}

		public ValidatableObject<string> Email
		{
			get
			{
				return email;
			}
			set
			{
				if (object.Equals(email, value))
				{
					return;
				}

				email = value;
				this.RaisePropertyChanged("Email");
			}
		}

		public ValidatableObject<PickerItem> Gender
		{
			get
			{
				return gender;
			}
			set
			{
				if (object.Equals(gender, value))
				{
					return;
				}

				gender = value;
				this.RaisePropertyChanged("Gender");
			}
		}

		public ValidatableObject<int> ContactType
		{
			get
			{
				return contactType;
			}
			set
			{
				if (object.Equals(contactType, value))
				{
					return;
				}

				contactType = value;
				this.RaisePropertyChanged("ContactType");
			}
		}

		[JsonIgnore]
		public bool IsDisabled
		{
			get
			{
				return isDisabled;
			}
			set
			{
				if (isDisabled == value)
				{
					return;
				}

				isDisabled = value;
				this.RaisePropertyChanged("IsDisabled");
			}
		}

		[JsonIgnore]
		public bool IsRequired
		{
			get
			{
				return isRequired;
			}
			set
			{
				if (isRequired == value)
				{
					return;
				}

				isRequired = value;
				this.RaisePropertyChanged("IsRequired");
			}
		}

		public object Value
		{
			get
			{
				return itemValue;
			}
			set
			{
				if (object.Equals(itemValue, value))
				{
					return;
				}

				itemValue = value;
				this.RaisePropertyChanged("Value");
			}
		}

		public string FullName
		{
			get
			{
				// Null objects or values become empty text, and Trim drops the leftover space,
				// e.g. first name "Ann" with no last name gives "Ann".
				return $"{FirstName?.Value} {LastName?.Value}".Trim();
			}
		}

		public string FullNameAndDOB
		{
			get
			{
				// The date shows the day and full month name without a year. With no DOB value the
				// brackets stay, e.g. "Ann Lee ()", because Trim removes only spaces.
				return $"{FirstName?.Value} {LastName?.Value} ({DOB?.Value:dd MMMM})".Trim();
			}
		}

		/// <summary>
		/// Person-level rules, each checked against the whole person. JsonIgnore keeps them, like
		/// the state flags, out of Newtonsoft output.
		/// </summary>
		[JsonIgnore]
		public List<IValidationRule<ValidatablePerson>> Validations { get; } = new List<IValidationRule<ValidatablePerson>>();

		public bool Validate()
		{
			// Clearing in place keeps the same Errors instance, so the Errors setter never fires
			// here.
			Errors.Clear();

			// ToArray runs every rule before any message is added. A rule fails when Check returns
			// false.
			var errors = Validations.Where(v => !v.Check(this)).ToArray();
			foreach (var error in errors)
			{
				// The person is passed as both format arguments, so a message may embed {0} or
				// {1}; a message without placeholders is added unchanged.
				Errors.Add(string.Format(error.ValidationMessage, this, this));
			}

			IsValid = !Errors.Any();
			// This is raised by hand because Clear and Add change the collection without calling
			// the Errors setter, and the IsValid setter stays silent when the result did not
			// change.
			this.RaisePropertyChanged("FirstError");
			return IsValid;
		}
	}
}

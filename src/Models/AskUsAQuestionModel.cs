/*
 * Holds the state of an enquiry form, with each field in a validatable wrapper whose rules are
 * attached when the field is assigned, through the model's own PropertyChanged handler set up in
 * the constructor. Picking enquiry topic 1 or 2 shows an alert with help numbers, at most once per
 * 30 seconds for each topic. Household members live in an observable collection. Each change to it
 * revalidates the list and gives new members a delete command that asks for confirmation first.
 * Members added on another page come back through HandleReverseInit.
 */
using Controls.UserDialogs.Maui;
using Newtonsoft.Json;
using PublicHousingApp.Classes;
using PublicHousingApp.Extensions;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Command = Microsoft.Maui.Controls.Command;

namespace PublicHousingApp.Models
{
	public class AskUsAQuestionModel : BaseModel
	{
		/// <summary>
		/// This is the minimum gap between two showings of the same alert. Each topic keeps its own
		/// timestamp, so the two alerts never hold each other back.
		/// </summary>
		private const int NumberOfSecondsBetweenMessages = 30;
		private DateTime _whenShownDvMessage;
		private DateTime _whenShownHomelessMessage;

		public AskUsAQuestionModel(IUserDialogs userDialogs)
		{
			// A draft read back from its file is made by JSON, which has no dialogs to hand in.
			userDialogs ??= AcrCustom.GetAcrDialog();

			// The stamp starts 28 seconds in the past, so an alert can first show only once more
			// than 2 seconds have passed since construction: (now - 28) + 30 = now + 2.
			_whenShownDvMessage = DateTime.Now.AddSeconds(-28);
			_whenShownHomelessMessage = DateTime.Now.AddSeconds(-28);

			// In each picker list, the item with Id -1 and a blank label is the empty first
			// choice.
			TenantTypes = new[]
			{
				new PickerItem(-1, " "),
				new PickerItem(1, "A public housing tenant"),
				new PickerItem(2, "A previous public housing tenant")
			};

			EnquiryTopics = new[]
			{
				new PickerItem(-1, " "),
				new PickerItem(1, "I am experiencing domestic and family violence and need help"),
				new PickerItem(2, "I am homeless and need help"),
				new PickerItem(3, "I have a tenancy issue"),
				new PickerItem(4, "I need help to rent in the private rental market"),
				new PickerItem(5, "I am renting and need help to sustain my tenancy"),
				new PickerItem(6, "I have a question about my social housing application"),
				new PickerItem(7, "I have a question about my Bond Loan application")
			};

			// This must be subscribed before the assignments below. Each assignment raises
			// PropertyChanged, and that is what attaches the field's rules; subscribed later, the
			// fields would be left with no rules.
			PropertyChanged += _OnPropertyChanged;

			RentalAgreementNumber = new ValidatableObject<string>();
			ApplicantType = new ValidatableObject<PickerItem>();
			HowToContact = new ValidatableObject<PickerItem>();
			EnquiryTopic = new ValidatableObject<PickerItem>();
			AddressType = new ValidatableObject<PickerItem>();
			Enquiry = new ValidatableObject<string>();
			// PropertyAddress, PostalAddress, IsPostalAddressSameAsPropertyAddress and Tenant have
			// no case in the handler, so no rules are attached to them here.
			PropertyAddress = new ValidatableAddress();
			PostalAddress = new ValidatableAddress();
			IsPostalAddressSameAsPropertyAddress = new ValidatableObject<bool>();
			Tenant = new ValidatablePerson();
			AllHouseholdMembers = new ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>>
			{
				Value = new ObservableCollection<ValidatableHouseholdMemberAdd>()
			};

			// Rules go onto whichever object the property holds when its change is raised, so
			// assigning a new wrapper gives that wrapper its own set of rules.
			void _OnPropertyChanged(object sender, PropertyChangedEventArgs args)
			{
				var propertyName = args.PropertyName;
				switch (propertyName)
				{
					case nameof(ApplicantType):
						ApplicantType.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
						break;
					case nameof(RentalAgreementNumber):
						// The null-conditional calls mean that assigning null skips the rules
						// instead of throwing.
						RentalAgreementNumber?.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Rental agreement number can't be blank." });
						RentalAgreementNumber?.Validations.Add(new MaximumLengthRule(25) { ValidationMessage = "Rental agreement number must be less than 25 characters." });
						break;
					case nameof(HowToContact):
						HowToContact.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
						break;
					case nameof(EnquiryTopic):
						EnquiryTopic.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
						// This handler sits on the topic wrapper, not on the model, and reacts
						// only to its Value changing. One handler is attached for each wrapper
						// assigned to EnquiryTopic.
						EnquiryTopic.PropertyChanged += new PropertyChangedEventHandler((o, eventArgs) =>
						{
							if (eventArgs.PropertyName != nameof(EnquiryTopic.Value)) return;

							// Example: if topic 1 is shown at 10:00:00 and its alert is closed at
							// 10:00:05, picking it again before 10:00:35 shows nothing.
							if (EnquiryTopic.Value?.Id == 1 && _whenShownDvMessage.AddSeconds(NumberOfSecondsBetweenMessages) < DateTime.Now)
							{
								// The stamp is set at once so that a re-pick during the delay
								// queues no second alert. It is set again after the alert closes,
								// so the 30 seconds count from dismissal.
								_whenShownDvMessage = DateTime.Now;
								Task.Run(async () =>
								{
									await Task.Delay(200);
									// The alert is dispatched to the main thread, where MAUI
									// dialogs have to run, after a 200 ms wait on a pool thread.
									MainThread.BeginInvokeOnMainThread(async () =>
									{
										await userDialogs.AlertAsync("If you are experiencing domestic and family violence and your immediate safety is at risk, please call the Police on 000 or DVConnect on 1800 811 811. These services operate 24hours/7days.");
										_whenShownDvMessage = DateTime.Now;
									});
								}).RunForget();
							}
							else if (EnquiryTopic.Value?.Id == 2 && _whenShownHomelessMessage.AddSeconds(NumberOfSecondsBetweenMessages) < DateTime.Now)
							{
								_whenShownHomelessMessage = DateTime.Now;
								Task.Run(async () =>
								{
									await Task.Delay(200);
									MainThread.BeginInvokeOnMainThread(async () =>
									{
										await userDialogs.AlertAsync("If you are homeless or at risk of homelessness, you can also call the Homeless Hotline on 1800 474 753. This service can provide you with information about where you can find support, accommodation, meals or showers. This service operates 24hours/7days.\n\nCalls are to the Homeless Hotline are free. Calls from mobiles are charged at the applicable rates.");
										_whenShownHomelessMessage = DateTime.Now;
									});
								}).RunForget();
							}
						});
						break;
					case nameof(AddressType):
						AddressType.Validations.Add(new IsSelectedPicker { ValidationMessage = "Please select a value." });
						break;
					case nameof(Enquiry):
						Enquiry.Validations.Add(new IsNotNullOrEmptyRule { ValidationMessage = "Please enter enquiry." });
						break;
					case nameof(AllHouseholdMembers):
						// Reached again on every collection change, because the handler below
						// raises this name; the count check attaches the rule and handler once.
						if (AllHouseholdMembers.Validations.Count > 0)
							break;
						AllHouseholdMembers.Validations.Add(new IsNotEmplyListRule<ValidatableHouseholdMemberAdd> { ValidationMessage = "Please add at least one household member" });
						AllHouseholdMembers.Value.CollectionChanged += new(CollectionChangedEventHandler);
						// Each add or remove raises AllHouseholdMembers again, which re-enters the
						// switch and is stopped by the count check. It also gives every new member
						// a delete command bound to this model and revalidates, so removing the
						// last member shows the rule's message.
						void CollectionChangedEventHandler(object a, System.Collections.Specialized.NotifyCollectionChangedEventArgs b)
						{
							RaisePropertyChanged(nameof(AllHouseholdMembers));

							if (null != b.NewItems)
							{
								foreach (ValidatableHouseholdMemberAdd member in b.NewItems)
								{
									member.DeleteCommand = new Command(async obj => await DeleteMember(member));
								}
							}

							//validate the added property
							AllHouseholdMembers.Validate();
						}

						// Members already in the collection before the handler was attached got no
						// CollectionChanged event, so they receive their delete command here.
						foreach (var member in AllHouseholdMembers.Value)
						{
							member.DeleteCommand = new Command(async obj => await DeleteMember(member));
						}
						break;
				}
			}
		}

		ValidatableObject<string> rentalAgreementNumber;
		public ValidatableObject<string> RentalAgreementNumber
		{
			get
			{
				return rentalAgreementNumber;
			}
			set
			{
				// Assigning the object already held raises nothing, so rules aren't attached to it
				// a second time; the other setters below follow the same pattern.
				if (Equals(rentalAgreementNumber, value))
					return;

				rentalAgreementNumber = value;
				RaisePropertyChanged(() => RentalAgreementNumber);
			}
		}

		ValidatableObject<PickerItem> applicantType;
		public ValidatableObject<PickerItem> ApplicantType
		{
			get
			{
				return applicantType;
			}
			set
			{
				if (Equals(applicantType, value))
					return;

				applicantType = value;
				RaisePropertyChanged(() => ApplicantType);
			}
		}

		ValidatableObject<PickerItem> howToContact;
		public ValidatableObject<PickerItem> HowToContact
		{
			get
			{
				return howToContact;
			}
			set
			{
				if (Equals(howToContact, value))
					return;

				howToContact = value;
				RaisePropertyChanged(() => HowToContact);
			}
		}

		ValidatableObject<PickerItem> enquiryTopic;
		public ValidatableObject<PickerItem> EnquiryTopic
		{
			get
			{
				return enquiryTopic;
			}
			set
			{
				if (Equals(enquiryTopic, value))
					return;

				enquiryTopic = value;
				RaisePropertyChanged(() => EnquiryTopic);
			}
		}

		ValidatableObject<PickerItem> addressType;
		public ValidatableObject<PickerItem> AddressType
		{
			get
			{
				return addressType;
			}
			set
			{
				if (Equals(addressType, value))
					return;

				addressType = value;
				RaisePropertyChanged(() => AddressType);
			}
		}

		ValidatableObject<string> enquiry;
		public ValidatableObject<string> Enquiry
		{
			get
			{
				return enquiry;
			}
			set
			{
				if (Equals(enquiry, value))
					return;

				enquiry = value;
				RaisePropertyChanged(() => Enquiry);
			}
		}

		private ValidatablePerson _tenant;

		public ValidatablePerson Tenant
		{
			get
			{
				return _tenant;
			}
			set
			{
				if (Equals(_tenant, value))
					return;

				_tenant = value;
				RaisePropertyChanged(() => Tenant);
			}
		}

		ValidatableAddress _propertyAddress;

		public ValidatableAddress PropertyAddress
		{
			get
			{
				return _propertyAddress;
			}
			set
			{
				if (Equals(_propertyAddress, value))
					return;

				_propertyAddress = value;
				RaisePropertyChanged(() => PropertyAddress);
			}
		}

		ValidatableAddress _postalAddress;
		public ValidatableAddress PostalAddress
		{
			get
			{
				return _postalAddress;
			}
			set
			{
				if (Equals(_postalAddress, value))
					return;

				_postalAddress = value;
				RaisePropertyChanged(() => PostalAddress);
			}
		}

		ValidatableObject<bool> _isPostalAddressSameAsPropertyAddress;
		public ValidatableObject<bool> IsPostalAddressSameAsPropertyAddress
		{
			get
			{
				return _isPostalAddressSameAsPropertyAddress;
			}
			set
			{
				if (Equals(_isPostalAddressSameAsPropertyAddress, value))
					return;

				_isPostalAddressSameAsPropertyAddress = value;
				RaisePropertyChanged(() => IsPostalAddressSameAsPropertyAddress);
			}
		}

		ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>> _allHouseholdMembers;
		public ValidatableObject<ObservableCollection<ValidatableHouseholdMemberAdd>> AllHouseholdMembers
		{
			get => _allHouseholdMembers;
			set
			{
				if (Equals(_allHouseholdMembers, value))
					return;

				_allHouseholdMembers = value;
				RaisePropertyChanged(() => AllHouseholdMembers);
			}
		}

		/// <summary>
		/// Receives the result of another page. A returned AddHouseholdMemberAddMemberModel has its
		/// Tenant added unless the collection already contains it, so coming back twice with the
		/// same object doesn't duplicate it.
		/// </summary>
		public override void HandleReverseInit(object initValue)
		{
			if (initValue is AddHouseholdMemberAddMemberModel returnModel)
			{
				if (!AllHouseholdMembers.Value.Contains(returnModel.Tenant))
				{
					AllHouseholdMembers.Value.Add(returnModel.Tenant);
					returnModel.Tenant.DeleteCommand = new Command(async obj => await DeleteMember(returnModel.Tenant));
				}
			}
			base.HandleReverseInit(initValue);
		}

		/// <summary>
		/// The member is removed only after the user confirms, and the removal raises
		/// CollectionChanged, which revalidates the list. The dialog comes from AcrCustom, not from
		/// the one handed to the constructor.
		/// </summary>
		public async Task DeleteMember(ValidatableHouseholdMemberAdd member)
		{
			var dialogResult = await AcrCustom.GetAcrDialog().ConfirmAsync($"Are you sure you want to remove '{member.FullName}' from the application?");
			if (dialogResult)
			{
				AllHouseholdMembers.Value.Remove(member);
			}
		}

		/// <summary>
		/// These lists are not serialized; the constructor rebuilds both of them, including for a
		/// draft read back from JSON.
		/// </summary>
		[JsonIgnore]
		public PickerItem[] TenantTypes;

		[JsonIgnore]
		public PickerItem[] EnquiryTopics;
	}
}

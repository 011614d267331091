/*
 * Builds the multi-page "Add household member" form, starting from a saved draft model when one
 * loads and otherwise from a new model prefilled with the signed-in tenant's details. Every page
 * entry binds to a validatable field of one shared AddHouseholdMemberModel, so what the user types
 * lands in that model. Some entries compute their visibility or whether they are required from
 * other fields: postal address entries hide while "Same as above" is on, and email becomes
 * required when contact option Id 1 is picked. Household members are added or edited in a separate
 * sub-form pushed over this one. Submitting validates the model, maps it into an
 * AddHouseholdMemberRequest and sends it with the attachment file names, then asks whether to keep
 * the draft before closing the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm.Maui;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using PublicHousingApp.Classes;
using PublicHousingApp.Controls.Cells;
using PublicHousingApp.Data;
using PublicHousingApp.PageModels;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using Keyboard = Microsoft.Maui.Keyboard;
using PublicHousingApp.Models;
using Controls.UserDialogs.Maui;
namespace PublicHousingApp.ApplicationForms
{
	public class AddMemberApplicationForm : ApplicationFormBase
    {

		/// <summary>
		/// Every dependency is captured by the command and entry lambdas below, so all of them stay
		/// in use for as long as the form lives. The suburbs list feeds the autocomplete sources on
		/// the address page and is also passed on to the member sub-form.
		/// </summary>
		public static async Task<ApplicationForm> Create (IAnalyticsService analytics, IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs, IPageModelCoreMethods coreMethods)
        {
			// Stays null when loading fails, so the failure path below falls through to a fresh
			// model.
			AddHouseholdMemberModel model = null;
            try
            {

                // A null result is treated the same as "no saved form" by the loadedModel check
                // further down.
                model = await fileService.LoadModel<AddHouseholdMemberModel>();

            }
            catch (Exception ex)
            {
                analytics.SetException("Error loaing saved AddMemberApplicationForm", false);
                analytics.SetException(ex, false);
                // The user is told their draft could not be restored before the form opens empty.
                await dialogs.AlertAsync("Error loading saved form.");
                try
                {
                    // Removing the saved model means the next open starts from a new model instead
                    // of reading the same data again. A failure here is only logged, so the form
                    // still opens.
                    await fileService.DeleteModel<AddHouseholdMemberModel>();
                }
                catch (Exception ex2)
                {
                    analytics.SetException(ex2, false);

                }

            }

			// Recorded before the null fallback below, because afterwards model is never null and
			// the flag is the only record of whether a draft was restored.
			var loadedModel = model != null;
			model = model ?? new AddHouseholdMemberModel();

			// Prefill runs only for new models, so a restored draft keeps what the user typed
			// instead of being overwritten with account details.
			if (!loadedModel && App.CurrentDetails != null)
			{
				// A missing detail becomes an empty string rather than null. DOB is copied as-is
				// and may stay null.
				model.RentalAgreementNumber.Value = App.CurrentDetails?.RentalAgreementNumber ?? "";
				model.Tenant.FirstName.Value = App.CurrentDetails?.FirstName ?? "";
				model.Tenant.LastName.Value = App.CurrentDetails?.Surname ?? "";
				model.Tenant.DOB.Value = App.CurrentDetails?.DateOfBirth;
			}

			// Pages starts empty and is filled in order below with Details, Address, New person,
			// Attach and Confirm. The entries write straight into model, which the commit command
			// reads when building the request.
			var form = new ApplicationForm (model)
            {
	            Title = "Add household member",
	            StartAlert = "Use this form to let us know who has moved into your property.",
				Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPage>()
            };

            form.CommitCommand = new Command(async () =>
            {
                try
                {
					// Set before validation, so the flag is already true when validation fails and
					// the command returns early.
					form.HasBeenSubmitted = true;

                    // If validation fails, nothing is sent and no loading indicator is shown.
                    var validated = await form.ValidateBeforeSubmit();

                    if ( ! validated)
                    {
                        return;
                    }

                    // Worked mappings for each member: MemberId 0 gives AddOrUpdate "Add" and 5
                    // gives "Update". A null AssetValue parses as 0. OwnsProperty is true only
                    // when the picked option has Id 1. IncomeType joins the picker name with the
                    // free text, so "Wages" plus "part time" gives "Wages - part time", while
                    // blank text gives just "Wages". Dates are sent as yyyy-MM-dd, and a missing
                    // picker Id becomes 0.
                    var request = new AddHouseholdMemberRequest()
                    {
                        RentalAgreementNumber = model.RentalAgreementNumber.Value,
                        Declaration = model.IAgree.Value,
                        UserAgent = UrlConfiguration.UserAgent,
                        PropertyAddress = new Address() {
                            AddressTitle = model.PropertyAddress.AddressTitle.Value,
                            Street = model.PropertyAddress.Street.Value,
                            SuburbPostcode = model.PropertyAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.PropertyAddress.UnitStreetNo.Value
                        },
                        Tenant = new Person() 
                        {
                            
                            Address = new Address()
                            {
				                AddressTitle = model.Tenant.Address?.AddressTitle?.Value,
				                Street = model.Tenant.Address?.Street?.Value,
				                SuburbPostcode = model.Tenant.Address?.SuburbPostcode?.Value,
				                UnitStreetNo = model.Tenant.Address?.UnitStreetNo?.Value
			                },
                            AlternativeContactNumber = model.Tenant.AlternativeContactNumber?.Value,
                            DOB = model.Tenant.DOB.Value?.ToString("yyyy-MM-dd"),
                            Email = model.Tenant.Email?.Value,
                            FirstName = model.Tenant.FirstName?.Value,
                            LastName = model.Tenant.LastName?.Value,
                            Gender = model.Tenant.Gender?.Value?.Name,
                            MainContactNumber = model.Tenant.MainContactNumber?.Value
                        },
                        AllHouseholdMembers = model.AllHouseholdMembers.Value?.Select(m => new AddIndividualMemberViewModel()
                        {
                            Address = new Address()
                            {
				                AddressTitle = m.Address?.AddressTitle?.Value,
				                Street = m.Address?.Street?.Value,
				                SuburbPostcode = m.Address?.SuburbPostcode?.Value,
				                UnitStreetNo = m.Address?.UnitStreetNo?.Value
			                },
                            AdditionalRelationshipId = m.AdditionalRelationship.Value?.Id ?? 0,
                            AdditionalRelationshipWho = m.AdditionalRelationshipWho.Value,
                            AddOrUpdate = m.MemberId > 0 ? "Update" : "Add",
                            AlternativeContactNumber = m.AlternativeContactNumber.Value,
                            AssetType = m.AssetType?.Value ?? "",
                            AssetValue = double.Parse(m.AssetValue?.Value ?? "0"),
                            BasicRelationshipId = m.BasicRelationship.Value?.Id ?? 0,
                            CRN = m.CRN.Value,
                            DateMoveIn = m.DateMoveIn.Value?.ToString("yyyy-MM-dd"),
                            Gender = m.Gender.Value?.Name,
                            IndigenousOrigins = m.IndigenousOrigin.Value?.Id ?? 0,
                            MemberId = m.MemberId,
                            Email = m.Email.Value,
                            MainContactNumber = m.MainContactNumber.Value,
                            DOB = m.DOB.Value?.ToString("yyyy-MM-dd"),
                            FirstName = m.FirstName.Value,
                            LastName = m.LastName.Value,
                            GenderId = m.Gender.Value?.Id ?? 0,
                            IncomeType = $"{m.IncomeTypePicker.Value.Name}{(! string.IsNullOrWhiteSpace(m.IncomeType.Value) ? $" - {m.IncomeType.Value}" : "")}",
                            NumberOfDays = m.NumberOfDays.Value.Id,
                            OwnsProperty = m.OwnsProperty.Value?.Id == 1,
                            WeeklyIncome = decimal.Parse(m.WeeklyIncome.Value)
                        }).ToList()
                    };

                    // With the switch on, the postal address copies the property address fields
                    // and leaves PoBox and IsPoBox unset.
                    if (model.IsPostalAddressSameAsPropertyAddress.Value)
                    {
	                    request.PostalAddress = new Address()
	                    {
		                    AddressTitle = model.PropertyAddress?.AddressTitle?.Value,
		                    Street = model.PropertyAddress?.Street?.Value,
		                    SuburbPostcode = model.PropertyAddress?.SuburbPostcode?.Value,
		                    UnitStreetNo = model.PropertyAddress?.UnitStreetNo?.Value
	                    };
                    }
                    else
                    {
	                    // IsPoBox is true only when the address type's Name is exactly "PO Box".
	                    // For the "Street Address" type, the street and unit fields are the ones
	                    // the address page showed.
	                    request.PostalAddress = new Address()
	                    {
		                    AddressTitle = model.PostalAddress?.AddressTitle?.Value,
		                    Street = model.PostalAddress?.Street?.Value,
		                    SuburbPostcode = model.PostalAddress?.SuburbPostcode?.Value,
		                    UnitStreetNo = model.PostalAddress?.UnitStreetNo?.Value,
		                    PoBox = model.PostalAddress.PoBox.Value,
		                    IsPoBox = model.PostalAddress.AddressType?.Value?.Name == "PO Box"
	                    };
                    }

					// Raised only once the request is fully built, so a mapping exception never
					// shows the loading state.
					form.IsLoadingData = true;

                    // Attachments go to the web service as file names only. The string the service
                    // returns is shown to the user as an alert.
                    await dialogs.AlertAsync(await webService.AddHouseholdMember(request, model.Attachments.Select(a => a.FileName)));

                    // ConfirmAsync returns true for the OK button, labelled "Don't save" here, so
                    // true deletes the draft and false ("Save for later") keeps it.
                    if (await dialogs.ConfirmAsync("Do you want to save this form so you can use it next time?", "Save?", "Don't save", "Save for later"))
                    {
                        // The analytics event uses the form title as its category, which is the
                        // same for both choices.
                        analytics.TrackEvent(form.Title, "DontSaveAfterSubmit");
                        await fileService.DeleteModel(model);
					} 
                    else
                    {
	                    analytics.TrackEvent(form.Title, "SaveAfterSubmit");
                        // Saving the submitted model lets the next Create call load it and skip
                        // the account prefill.
                        await fileService.SaveModel(model);
                    }
						

                    // The page closes only after a successful send and the save choice. It is
                    // popped as modal, with no data passed back.
                    await form.CoreMethods.PopPageModel(null, true);

                }
                catch (Exception ex)
                {
                    // Any failure is caught here, whether from validation, a parse during mapping,
                    // the web call or the file operations. It is logged and its message shown, and
                    // the form stays open with its data intact.
                    analytics.SetException(ex, false);
                    form.IsLoadingData = false;
                    await dialogs.AlertAsync(ex.Message);
                }
                finally
                {
                    // Runs on every exit, including the early return after failed validation, so
                    // the loading state never sticks.
                    form.IsLoadingData = false;
                }
            });

            //Step1
            form.Pages.Add(new ApplicationPage()
            {
                Title = "Details",
                Entries = {
	                new TitleEntry() { Text = "Tenant details", TitleType = TitleType.Title },
					new TextEntry() {
						Placeholder = "Rental agreement number", 
						IsRequired = true, 
						Validatable = model.RentalAgreementNumber, 
						InfoText = "Your Rental agreement number is on your rent payment card or on letters you’ve received from us."
					},
					new TextEntry() { Placeholder = "First name", IsRequired = true, Validatable = model.Tenant.FirstName },
					new TextEntry() { Placeholder = "Last name", IsRequired = true, Validatable = model.Tenant.LastName },
					new DateEntry() { Placeholder = "Date of birth", IsRequired = true, Validatable = model.Tenant.DOB, DefaultDate = Defaults.DateOfBirth},
						new PickerEntry() { Placeholder = "How can we contact you?", Validatable = model.HowToContact, IsRequired = true, Items = model.HowCanConnect, DisplayMember = "Name" },
						new TitleEntry() { Text = "At least one contact number must be provided*", TitleType = TitleType.Note},
					new TextEntry() { Placeholder = "Phone number", Validatable = model.Tenant.MainContactNumber, Keyboard = Keyboard.Telephone },
					new TextEntry() { Placeholder = "Mobile number", Validatable = model.Tenant.AlternativeContactNumber, Keyboard = Keyboard.Telephone },
        			new ValidationLabel() { Validatable = model.Tenant },
					new TextEntry() { Placeholder = "Email address", Validatable = model.Tenant.Email, IsRequiredDelegate = m => model.HowToContact.Value?.Id == 1, Keyboard = Keyboard.Email, ReturnType = ReturnType.Next}
                }

            });

            //Step2
            form.Pages.Add(new ApplicationPage()
            {
                Title = "Address",
                Entries = {
	                new TitleEntry() { Text = "Your address", TitleType = TitleType.Title },
					new TitleEntry() { TitleType = TitleType.Note, Text = "Can’t find your suburb or postcode? Contact your nearest Housing Service Centre."},
                    new AutocompleteEntry() { Placeholder = "Suburb or postcode", IsRequired = true, Validatable = model.PropertyAddress.SuburbPostcode, ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList() },
                    new AutocompleteEntry() { Placeholder = "Street", IsRequired = true, Validatable = model.PropertyAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PropertyAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
					new TextEntry() { Placeholder = "Unit/Street number", IsRequired = true, Validatable = model.PropertyAddress.UnitStreetNo, ReturnType = ReturnType.Next },
		            new MarginEntry() { Height = 30},
					new TitleEntry() { Text = "Postal address", TitleType = TitleType.Subtitle },
					new SwitchEntry() { Text = "Same as above", Validatable = model.IsPostalAddressSameAsPropertyAddress},
					new TitleEntry() { TitleType = TitleType.Note, Text = "If you cannot find your suburb by name, please enter your postcode. If there is no match, please contact your nearest Housing Service Centre" , IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value},
					new PickerEntry() { Placeholder = "Address type", Indent = 1, Items = model.AddressTypes, DisplayMember = "Name", Validatable = model.PostalAddress.AddressType, IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value, IsRequired = true },
                    new AutocompleteEntry() { Placeholder = "Suburb or postcode", Indent = 1, IsRequired = true, Validatable = model.PostalAddress.SuburbPostcode, ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(), IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value},
					new TextEntry() { IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value && model.PostalAddress.AddressType.Value?.Name == "PO Box", Indent = 1, IsRequired = true, Placeholder = "PO Box", Validatable = model.PostalAddress.PoBox },
                    new AutocompleteEntry() { IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value && ! String.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address", Indent = 1, Placeholder = "Street", IsRequired = true, Validatable = model.PostalAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PostalAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
					new TextEntry() { Placeholder = "Unit/Street number", IsVisibleDelegate = m => ! model.IsPostalAddressSameAsPropertyAddress.Value && ! String.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address", Indent = 1, IsRequired = true, Validatable = model.PostalAddress.UnitStreetNo, ReturnType = ReturnType.Next },
					new MarginEntry() { Height = 300 },
			    }
            });

	        // Builds one cell per household member on the "New person" page. Each cell gets its
	        // own tap handler, bound to that cell's binding context.
	        DataTemplate memberTemplate = new DataTemplate(() =>
	        {
		        var memberCell = new AddMemberCell();
		        memberCell.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () =>
		        {
			        // The cast requires the cell's binding context to be a
			        // ValidatableHouseholdMemberAdd. That member is wrapped as the Tenant of a new
			        // sub-form model, so edits apply to the same object held in the list.
			        var model = new AddHouseholdMemberAddMemberModel() { Tenant = (ValidatableHouseholdMemberAdd)memberCell.BindingContext };
			        // The sub-form is given the same suburbs list and services as this form, so
			        // its address lookups match the address page.
			        await coreMethods.PushPageModel<ApplicationFormPageModel>(AddMemberSubApplicationForm.Create(fileService, dialogs, webService, suburbs, coreMethods, model));
		        })});
		        return memberCell;
	        });

			//Step3
			form.Pages.Add(new ApplicationPage()
			{
				Title = "New person",
				Entries = {
					new TitleEntry() {TitleType = TitleType.Title, Text = "Who has moved in?"},
					new ButtonEntry()
					{
						Text = "Add household member",
						Command = new Command(async () =>
						{
							// Unlike a cell tap, no member model is passed here, so this button
							// opens the sub-form for a new member.
							await coreMethods.PushPageModel<ApplicationFormPageModel>(AddMemberSubApplicationForm.Create(fileService, dialogs, webService, suburbs, coreMethods));
						})
					},
					new ValidationLabel() {Validatable = model.AllHouseholdMembers},
					new ListEntry() {ItemTemplate = memberTemplate, ItemsSource = model.AllHouseholdMembers.Value},
				}
			});

            //Step4
            form.Pages.Add(new ApplicationPage()
            {
                Title = "Attach",
                Entries = {
					new TitleEntry() { TitleType = TitleType.Title, Text = "Attachments" },
					new TitleEntry() { TitleType = TitleType.Note, Text = "You must provide evidence of current income for all household members. Attach the evidence to this form or provide to your nearest Housing Service Centre.", InfoText = "Evidence of income may include;\n* Centrelink income and assets statement\n* Department of Veteran’s Affairs income statement\n* Employer’s declaration form\n* Four consecutive weeks’ payslips\n* Australian Tax Office Notice of Assessment (self-employed/contractors only)" },
					new TitleEntry() { TitleType = TitleType.Note, Text = "You can attach the evidence to this form or contact your nearest Housing Service Centre to find out what evidence you will need to provide."},
					new TitleEntry() { TitleType = TitleType.Note, Text = "(Maximum file size: 10 megabytes. We prefer PDF, Jpeg, GIF, or TIFF files)" },
					new AttachmentEntry()
					{
						Attachments = model.Attachments,
						AddAttachmentCommand = new Command(() =>
						{
							// A new config is built on every tap, so the platform check below is
							// re-evaluated each time the sheet opens.
							var actionSheetConfig = new ActionSheetConfig();
							
							// "Choose Document" is left out on iOS. There the sheet offers only
							// the two photo options plus Cancel.
							if ( Microsoft.Maui.Devices.DeviceInfo.Current.Platform != DevicePlatform.iOS)
								actionSheetConfig.Add("Choose Document", async () => { await ChooseDocumentCommand(model, analytics, dialogs, fileService); });
							
							// Each handler receives the shared model, so chosen files are added to
							// the same model whose Attachments list this entry shows.
							actionSheetConfig.Add("Choose Photo", async () => { await ChoosePhotoCommand(model, analytics, dialogs, fileService); });
							actionSheetConfig.Add("Take photo", async () => { await TakePhotoCommand(model, analytics, dialogs, fileService); });
							actionSheetConfig.UseBottomSheet = false;
							// Cancel is the destructive option and does nothing, so dismissing the
							// sheet leaves the attachments unchanged.
							actionSheetConfig.Destructive = new ActionSheetOption("Cancel", () => { });
							actionSheetConfig.Icon = "icon.png";
							dialogs.ActionSheet(actionSheetConfig);
						})
					}

                }
            });

            //Confirm
            form.Pages.Add(new ApplicationPage()
            {
                Title = "Confirm",
                Entries = {
					new TitleEntry() { Text = "Declaration", TitleType = TitleType.Title },
					new TitleEntry() { Text = "I understand that the department must approve all additional occupants and that submitting this form does not guarantee that approval.", TitleType = TitleType.Subtitle },
					new SwitchEntry() { Text = "I agree", Validatable = model.IAgree },
					new TitleEntry() { Text = "Personal information privacy notice", TitleType = TitleType.Title },
					new TitleEntry() { TitleType = TitleType.Note, Text = "The Department of Housing is collecting your personal information so we may provide you with housing assistance. To assist you with your housing needs and services, your personal information may be disclosed to partner agencies, service providers, local governments and non-governmental agencies that now, or will, provide you with housing and/or support services. Unless authorised or required by law, your personal information will not be disclosed to any other third party without your consent. More information about the Department's privacy obligation is available on our website at www.tenancy-services.example." },
					new ButtonEntry { Text = "Show privacy statement", Command = new Command(async () => { await Launcher.OpenAsync(new Uri(UrlConfiguration.PrivacyUrl)); }) }
                }
            });
            // The finished form goes through Configure together with the loadedModel flag, so its
            // setup can tell a restored draft from a new form.
            return form.Configure(loadedModel);
        }
    }
}

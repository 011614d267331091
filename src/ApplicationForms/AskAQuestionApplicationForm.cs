/*
 * Builds the "Ask us a question" application form. It restores a saved AskUsAQuestionModel or
 * starts a new one, then lays out four pages of entries, each bound to one of the model's
 * validatable fields. Entries carry their visibility and required rules as lambdas over that
 * shared model, so answers on one entry change which later entries show and which are required.
 * The commit command validates the form, maps the model into an AssistanceRequest, sends it, shows
 * the reply, asks whether to keep the answers for next time, and closes the page.
 */
using FreshMvvm.Maui;
using PublicHousingApp.Classes;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Controls.UserDialogs.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PublicHousingApp.Data;

namespace PublicHousingApp.ApplicationForms
{
	/// <summary>
	/// Has no state of its own: all of the form is assembled by the static Create factory, and the
	/// model it uses is held by the returned form and by the lambdas it captures.
	/// </summary>
	public class AskAQuestionApplicationForm : ApplicationFormBase
	{
		/// <summary>
		/// Every page entry and the commit command close over the same model instance. Edits made
		/// on any page are therefore exactly what is submitted and what is saved. The suburbs list
		/// feeds the address autocomplete entries, both when the pages are built and each time
		/// street suggestions are asked for.
		/// </summary>
		public static async Task<ApplicationForm> Create(IAnalyticsService analytics, IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs, IPageModelCoreMethods coreMethods)
		{
			// Stays null when loading throws, so the code below falls back to a fresh model.
			AskUsAQuestionModel model = null;
			try
			{
				model = await fileService.LoadModel<AskUsAQuestionModel>();
			}
			catch (Exception e)
			{
				// A saved file that fails to load is reported and then deleted, so the next open
				// does not fail on the same file. Errors from the delete are swallowed so the form
				// still opens, with a new model.
				analytics.SetException(e, false);
				await dialogs.AlertAsync("Error loading saved form.");
				try
				{
					await fileService.DeleteModel<AskUsAQuestionModel>();
				}
				catch { }
			}
			// Taken before the fallback below, so it is true only when a saved model actually
			// loaded; a load that returns null counts as no saved form.
			var hasLoadedSavedModel = model != null;
			model = model ?? new AskUsAQuestionModel(dialogs);

			// Prefill happens only for a fresh model, so restored answers are never overwritten by
			// the current details. Missing text values become empty strings, while a missing date
			// of birth stays null.
			if (!hasLoadedSavedModel && App.CurrentDetails != null)
			{
				model.RentalAgreementNumber.Value = App.CurrentDetails?.RentalAgreementNumber ?? "";
				model.Tenant.FirstName.Value = App.CurrentDetails?.FirstName ?? "";
				model.Tenant.LastName.Value = App.CurrentDetails?.Surname ?? "";
				model.Tenant.DOB.Value = App.CurrentDetails?.DateOfBirth;
			}
			
			var form = new ApplicationForm(model)
			{
				Title = "Ask us a question",
				StartAlert = "Use this form to ask questions about seeking housing assistance or about your existing tenancy or application.",
				Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPage>()
			};

			// Runs the whole submit path. Any exception from mapping, the web call or file work is
			// caught below, logged and shown, and the page stays open so the user can try again.
			form.CommitCommand = new Command(async () =>
			{
				try
				{
					// Set before validation, so it stays true even when validation fails and the
					// command returns early.
					form.HasBeenSubmitted = true;
					// On failure nothing is sent; the finally block still runs and clears the
					// loading flag.
					if (!await form.ValidateBeforeSubmit())
					{
						return;
					}

					var assistanceRequest = new PublicHousingApp.Data.AssistanceRequest()
					{
						RentalAgreementNumber = model.RentalAgreementNumber.Value,
						Declaration = model.IAgree.Value,
						Enquiry = model.Enquiry.Value
					};
					// Unselected pickers map to -1. With no topic chosen, HelpOptionsId is -1 and
					// IsDomesticViolenceVictim is false; with topic Id 1, HelpOptionsId is 1 and
					// the flag is true.
					assistanceRequest.HelpOptionsId = model.EnquiryTopic.Value?.Id ?? -1;
					assistanceRequest.IsDomesticViolenceVictim = (model.EnquiryTopic.Value?.Id ?? -1) == 1;
					assistanceRequest.TenantTypeId = model.ApplicantType.Value?.Id ?? -1;
					assistanceRequest.UserAgent = UrlConfiguration.UserAgent;
					// IsPoBox compares the selected AddressType's Name with the literal "PO Box",
					// so a renamed item would no longer match.
					assistanceRequest.PropertyAddress = new PublicHousingApp.Data.Address()
					{
						AddressTitle = model.PropertyAddress.AddressTitle.Value,
						Street = model.PropertyAddress.Street.Value,
						SuburbPostcode = model.PropertyAddress.SuburbPostcode.Value,
						UnitStreetNo = model.PropertyAddress.UnitStreetNo.Value,
						IsPoBox = model.AddressType.Value?.Name == "PO Box",
						PoBox = model.PropertyAddress.PoBox.Value,
					};
					// DOB goes out as yyyy-MM-dd: 5 March 1990 becomes "1990-03-05", and a null
					// date stays null. ContactType takes its Id from the HowToContact picker, or
					// -1 when nothing is selected.
					assistanceRequest.Tenant = new PublicHousingApp.Data.Person()
					{
						Address = new PublicHousingApp.Data.Address()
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
						MainContactNumber = model.Tenant.MainContactNumber?.Value,
						ContactType = model.HowToContact.Value?.Id ?? -1
					};
					// With the switch on, the postal address copies four fields from the property
					// address section. The PO Box fields are not set on this branch.
					if (model.IsPostalAddressSameAsPropertyAddress.Value)
					{
						assistanceRequest.PostalAddress = new PublicHousingApp.Data.Address()
						{
							AddressTitle = model.PropertyAddress?.AddressTitle?.Value,
							Street = model.PropertyAddress?.Street?.Value,
							SuburbPostcode = model.PropertyAddress?.SuburbPostcode?.Value,
							UnitStreetNo = model.PropertyAddress?.UnitStreetNo?.Value
						};
					}
					else
					{
						// With the switch off, the postal address comes from its own section, and
						// IsPoBox is decided by the postal section's own address type.
						assistanceRequest.PostalAddress = new PublicHousingApp.Data.Address()
						{
							AddressTitle = model.PostalAddress?.AddressTitle?.Value,
							Street = model.PostalAddress?.Street?.Value,
							SuburbPostcode = model.PostalAddress?.SuburbPostcode?.Value,
							UnitStreetNo = model.PostalAddress?.UnitStreetNo?.Value,
							PoBox = model.PostalAddress.PoBox.Value,
							IsPoBox = model.PostalAddress.AddressType?.Value?.Name == "PO Box"
						};
					}

					// Turned on just before the network call. The finally block turns it off again
					// on every exit path.
					form.IsLoadingData = true;
					var response = await webService.RequestAssistance(assistanceRequest);
					// The web service's reply string is shown to the user as it is, whatever it
					// says.
					await dialogs.AlertAsync(response);

					// ConfirmAsync returns true for its first button, "Don't save", so true
					// deletes the stored model and false saves it.
					if (await dialogs.ConfirmAsync("Do you want to save this form so you can use it next time?", null, "Don't save", "Save for later")){
						analytics.TrackEvent(form.Title, "DontSaveAfterSubmit", "");
						await fileService.DeleteModel<AskUsAQuestionModel>(model);
					}
					else{
						analytics.TrackEvent(form.Title, "SaveAfterSubmit", "");
						await fileService.SaveModel(model);
					}
					// The page is popped only after the save or delete has finished.
					await form.CoreMethods.PopPageModel(null, true, true);
				}
				catch (Exception e)
				{
					// The loading flag is also cleared here, before the alert awaits, so the busy
					// state ends while the message is on screen.
					analytics.SetException(e, false);
					form.IsLoadingData = false;
					await dialogs.AlertAsync(e.Message);
				}
				finally
				{
					form.IsLoadingData = false;
				}
			});

			// Rental agreement number is required only when the applicant type Id is 1 or 3. Email
			// is required only when the contact method Id is 1. The ValidationLabel is bound to
			// the whole Tenant object rather than to a single field, matching the note that at
			// least one contact number must be given.
			form.Pages.Add(new ApplicationPage
			{
				Title = "Details",
				Entries =
				{
					new TitleEntry
					{
						Text = "Your details",
						TitleType = TitleType.Title
					},
					new PickerEntry
					{
						Placeholder = "Are you?",
						IsRequired = true,
						Validatable = model.ApplicantType,
						Items = model.TenantTypes,
						DisplayMember = "Name"
					},
					new TextEntry
					{
						Placeholder = "Rental agreement number",
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1 || model.ApplicantType.Value?.Id == 3,
						Validatable = model.RentalAgreementNumber,
						InfoText = "Your Rental agrement number can be found on any letter you have received from us.\nIf you are a current or former public housing tenant, your Rental agreement number is on your rent payment card."
					},
					new TextEntry
					{
						Placeholder = "First name",
						Validatable = model.Tenant.FirstName
					},
					new TextEntry
					{
						Placeholder = "Last name",
						IsRequired = true,
						Validatable = model.Tenant.LastName
					},
					new DateEntry
					{
						Placeholder = "Date of birth",
						IsRequired = true,
						Validatable = model.Tenant.DOB,
						DefaultDate = Defaults.DateOfBirth
					},
					new PickerEntry
					{
						Placeholder = "How can we contact you?",
						Validatable = model.HowToContact,
						IsRequired = true,
						Items = model.HowCanConnect,
						DisplayMember = "Name"
					},
					new TitleEntry
					{
						Text = "At least one contact number must be provided*",
						TitleType = TitleType.Note
					},
					new TextEntry
					{
						Placeholder = "Phone number",
						Validatable = model.Tenant.MainContactNumber,
						Keyboard = Microsoft.Maui.Keyboard.Telephone,
					},
					new TextEntry
					{
						Placeholder = "Mobile number",
						Validatable = model.Tenant.AlternativeContactNumber,
						Keyboard = Microsoft.Maui.Keyboard.Telephone,
					},
					new ValidationLabel
					{
						Validatable = model.Tenant
					},
					new TextEntry
					{
						Placeholder = "Email",
						IsRequiredDelegate = m => model.HowToContact.Value?.Id == 1,
						Validatable = model.Tenant.Email,
						Keyboard = Microsoft.Maui.Keyboard.Email,
						ReturnType = Microsoft.Maui.ReturnType.Done
					}
				}
			});

			// Every address entry here is required only when the applicant type Id is 1. Suburb
			// suggestions are computed once, when the page is built. Street suggestions come from
			// a delegate that filters by the current suburb value, so choosing a different suburb
			// changes the streets offered. Postal entries hide while "Same as above" is on. The PO
			// Box entry shows only for the "PO Box" type. Street and unit show only for "Street
			// Address", and only once a suburb is entered. For example, choosing "Street Address"
			// with the suburb still empty shows the suburb entry alone.
			form.Pages.Add(new ApplicationPage
			{
				Title = "Address",
				Entries =
				{
					new TitleEntry
					{
						Text = "Your address",
						TitleType = TitleType.Title
					},
					new TitleEntry
					{
						TitleType = TitleType.Note,
						Text = "Can’t find your suburb or postcode? Contact your nearest Housing Service Centre"
					},
					new AutocompleteEntry
					{
						Placeholder = "Suburb or postcode",
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Validatable = model.PropertyAddress.SuburbPostcode,
						ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList()
					},
					new AutocompleteEntry
					{
						Indent = 1,
						Placeholder = "Street",
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Validatable = model.PropertyAddress.Street,
						ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PropertyAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
					},
					new TextEntry
					{
						Indent = 1,
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Placeholder = "Unit/Street number",
						Validatable = model.PropertyAddress.UnitStreetNo,
						ReturnType = Microsoft.Maui.ReturnType.Done
					},
					new MarginEntry
					{
						Height = 30
					},
					new TitleEntry
					{
						Text = "Postal address",
						TitleType = TitleType.Subtitle
					},
					new SwitchEntry
					{
						Text = "Same as above",
						Validatable = model.IsPostalAddressSameAsPropertyAddress
					},
					new TitleEntry
					{
						TitleType = TitleType.Note,
						Text = "If you cannot find your suburb by name, please enter your postcode. If there is no match, please contact your nearest Housing Service Centre",
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value
					},
					new PickerEntry
					{
						Placeholder = "Address type",
						Indent = 1,
						Items = model.AddressTypes,
						DisplayMember = "Name",
						Validatable = model.PostalAddress.AddressType,
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value,
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1
					},
					new AutocompleteEntry
					{
						Placeholder = "Suburb or postcode",
						Indent = 1,
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Validatable = model.PostalAddress.SuburbPostcode,
						ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value
					},
					new TextEntry
					{
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && model.PostalAddress.AddressType.Value?.Name == "PO Box",
						Indent = 1,
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Placeholder = "PO Box",
						Validatable = model.PostalAddress.PoBox
					},
					new AutocompleteEntry
					{
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address",
						Indent = 1,
						Placeholder = "Street",
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Validatable = model.PostalAddress.Street,
						ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PostalAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
					},
					new TextEntry
					{
						Placeholder = "Unit/Street number",
						Indent = 1,
						IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 1,
						Validatable = model.PostalAddress.UnitStreetNo,
						IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address",
						ReturnType = Microsoft.Maui.ReturnType.Done
					},
					new MarginEntry
					{
						Height = 300
					}
				}
			});

			// Topic Id 1 shows the DVConnect and emergency call buttons, and topic Id 2 shows the
			// hotline button. The same topic Id also sets HelpOptionsId on submit. The enquiry
			// text is required and goes into Enquiry.
			form.Pages.Add(new ApplicationPage
			{
				Title = "Details",
				Entries =
				{
					new PickerEntry
					{
						Placeholder = "What is your enquiry about?",
						Items = model.EnquiryTopics,
						DisplayMember = "Name",
						IsRequired = true,
						Validatable = model.EnquiryTopic
					},
					new ButtonEntry
					{
						Text = "DVConnect",
						Command = new Command(async () => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(UrlConfiguration.GetHousingSelfServiceGoUrl("DVConnect"), UriKind.Absolute))),
						IsVisibleDelegate = m => model.EnquiryTopic.Value?.Id == 1,
					},
					new ButtonEntry
					{
						Text = "Call 000",
						Command = new Command(async () => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("tel:000"))),
						IsVisibleDelegate = m => model.EnquiryTopic.Value?.Id == 1,
					},
					new ButtonEntry
					{
						Text = "Call Homeless Hotline",
						Command = new Command(async () => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("tel:1800 474 753"))),
						IsVisibleDelegate = m => model.EnquiryTopic.Value?.Id == 2,
					},
					new TextEntry
					{
						Placeholder = "Please give details of your enquiry",
						Validatable = model.Enquiry,
						MultiLine = true,
						IsRequired = true,
						MultiLineHeight = 200,
						ReturnType = Microsoft.Maui.ReturnType.Done
					},
				}
			});

			form.Pages.Add(new ApplicationPage
			{
				Title = "Confirm",
				Entries =
				{
					new TitleEntry()
					{
						Text = "Declaration",
						TitleType = TitleType.Title
					},
					new TitleEntry()
					{
						Text = "I am a legal tenant (person who signed the State tenancy agreement) or a client seeking housing assistance:",
						TitleType = TitleType.Subtitle
					},
					new SwitchEntry()
					{
						Text = "I agree",
						Validatable = model.IAgree,
						IsRequired = true
					},
					new TitleEntry()
					{
						Text = "Personal information privacy notice",
						TitleType = TitleType.Title
					},
					new TitleEntry()
					{
						TitleType = TitleType.Note,
						Text = "The Department of Housing is collecting your personal information so we may provide you with housing assistance. To assist you with your housing needs and services, your personal information may be disclosed to partner agencies, service providers, local governments and non-governmental agencies that now, or will, provide you with housing and/or support services. Unless authorised or required by law, your personal information will not be disclosed to any other third party without your consent. More information about the Department's privacy obligation is available on our website at www.housing.example."
					},
					new ButtonEntry()
					{
						Text = "Show privacy statement",
						Command = new Command(async () => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(UrlConfiguration.PrivacyUrl)))
					}
				}
			});

			// The flag tells Configure whether the answers came from a saved form or are new.
			return form.Configure(hasLoadedSavedModel);
		}
	}
}

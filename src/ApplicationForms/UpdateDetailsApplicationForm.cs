/*
 * Builds a four-page form that lets a tenant or applicant report changed contact details. It
 * restores a saved draft when one loads, and otherwise prefills identity fields from
 * App.CurrentDetails. A single model instance is shared by the entries' bindings, their visibility
 * and requirement delegates, and the submit command, so values entered on any page are read back
 * from it at submit time. Submitting validates, copies the model into an UpdateDetailsRequest,
 * sends it through the web service and shows the reply. It then saves or deletes the draft as the
 * user chooses and leaves the page. Pages are added in display order, and Configure is called last
 * with whether a saved draft was found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Controls.UserDialogs.Maui;
using PublicHousingApp.Classes;
using PublicHousingApp.Data;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace PublicHousingApp.ApplicationForms
{
   /// <summary>
   /// Stateless factory with Create as its only member; each call builds an independent form around
   /// its own model, so nothing is shared between two forms created one after the other.
   /// </summary>
   public static class UpdateDetailsApplicationForm
    {
        /// <summary>
        /// Returns a fully wired ApplicationForm. The suburbs list feeds every suburb autocomplete
        /// and, through delegates that run later, every street list, so it must stay populated for
        /// as long as the form is open. The lambdas below capture model and form, which keeps both
        /// alive while the form exists.
        /// </summary>
        public static async Task<ApplicationForm> Create(IAnalyticsService analytics, IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs)
        {
            // Starts null so that a failed load falls through to a fresh model below, exactly like
            // the case where no draft exists.
            UpdateContactDetailsModel model = null;
            try
            {
                // A null result is treated as "no saved draft" by the hasSavedModel check below;
                // only an exception takes the error path.
                model = await fileService.LoadModel<UpdateContactDetailsModel>();
            }
            catch (Exception loadEx)
            {
                // A failed load is reported to analytics and to the user but does not stop form
                // creation; the user simply gets a new, empty form.
                analytics.TrackEvent("Error loaing saved UpdateDetailsApplicationForm");
                analytics.SetException(loadEx);
                await dialogs.AlertAsync("Error loading saved form.");

                try
                {
                    // The stored copy is removed after a failed load so that the next call to
                    // Create does not try to read the same unreadable data again.
                    await fileService.DeleteModel<UpdateContactDetailsModel>();
                }
                catch (Exception delEx)
                {
                    // A failure to delete is only recorded; it is swallowed so that form creation
                    // still continues with a fresh model.
                    analytics.SetException(delEx);
                }
            }
            // This must be computed before the next line, because after the null-coalescing
            // assignment model is never null and a restored draft could no longer be told apart
            // from a new one.
            var hasSavedModel = model != null;
            model = model ?? new UpdateContactDetailsModel();

            // Prefill runs only for a new model, so values in a restored draft are never
            // overwritten by the current account details.
            if (!hasSavedModel && App.CurrentDetails != null)
            { 
                // Missing string values become empty strings rather than null, so the text entries
                // start blank instead of holding no value.
                model.RentalAgreementNumber.Value = App.CurrentDetails?.RentalAgreementNumber ?? "";
                model.Tenant.FirstName.Value = App.CurrentDetails?.FirstName ?? "";
                model.Tenant.LastName.Value = App.CurrentDetails?.Surname ?? "";
                // DOB stays nullable, so a missing date of birth leaves the date entry unset; the
                // entry is still required on page one.
                model.Tenant.DOB.Value = App.CurrentDetails?.DateOfBirth;
            }
            // Pages starts empty and is filled below in the order the pages are shown: details,
            // address, what to update, confirm.
            var form = new ApplicationForm(model)
            {
                Title = "Update your contact details",
                Pages = new ObservableCollection<ApplicationPage>(),
                StartAlert = "Use this form to let us know when your contact details change"
            };

            // Runs when the user submits. It reads the model only at this point, so it picks up
            // every change made on every page, including ones made after a draft was restored.
            form.CommitCommand = new Command(async () =>
            {
                try
                {
                    // This flag is set before validation and stays true even when validation fails
                    // and the command returns early.
                    form.HasBeenSubmitted = true;
                    // On failure the command returns before any request is built or the busy state
                    // is set; the finally block still runs and leaves IsLoadingData false.
                    var isValid = await form.ValidateBeforeSubmit();
                    if (!isValid)
                    {
                        return;
                    }

                    // TenantTypeId falls back to -1 when no applicant type is picked. The tenant's
                    // DOB is sent as "yyyy-MM-dd", so 3 March 1980 becomes "1980-03-03", and a
                    // null date gives a null string. Gender sends the picked item's Name, not its
                    // Id.
                    var request = new UpdateDetailsRequest
                    {
                        RentalAgreementNumber = model.RentalAgreementNumber.Value,
                        TenantTypeId = model.ApplicantType.Value?.Id ?? -1,
                        Declaration = model.IAgree.Value,
                        UserAgent = UrlConfiguration.UserAgent,
                        PropertyAddress = new Data.Address
                        {
                            AddressTitle = model.PropertyAddress.AddressTitle.Value,
                            Street = model.PropertyAddress.Street.Value,
                            SuburbPostcode = model.PropertyAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.PropertyAddress.UnitStreetNo.Value,
                        },
                        Tenant = new Data.Person
                        {
                            Address = new Data.Address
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
                        }
                    };
                    // With "Same as above" on, the postal address is a copy of the property
                    // address's four fields. PoBox and IsPoBox are left at their defaults, because
                    // the property address has no address type.
                    if(model.IsPostalAddressSameAsPropertyAddress.Value)
                    {
                        request.PostalAddress = new Data.Address
                        {
                            AddressTitle = model.PropertyAddress?.AddressTitle?.Value,
                            Street = model.PropertyAddress?.Street?.Value,
                            SuburbPostcode = model.PropertyAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PropertyAddress?.UnitStreetNo?.Value
                        };
                    }
                    else
                    {
                        // IsPoBox is true only when the picked type's Name is exactly "PO Box".
                        // The comparison is ordinal and case-sensitive, and no picked type gives
                        // false. PoBox and the street fields are both copied whatever the type.
                        request.PostalAddress = new Data.Address
                        {
                            AddressTitle = model.PostalAddress?.AddressTitle?.Value,
                            Street = model.PostalAddress?.Street?.Value,
                            SuburbPostcode = model.PostalAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PostalAddress?.UnitStreetNo?.Value,
                            PoBox = model.PostalAddress.PoBox.Value,
                            IsPoBox = (model.PostalAddress.AddressType?.Value?.Name == "PO Box")
                        };
                    }
                    // Each update section sends its values only when its switch on the "Contact
                    // Details" page is on.
                    if(model.IsUpdateResidentialAddress.Value)
                    {
                        request.NewResidentialAddresses = new Data.Address
                        {
                            AddressTitle = model.UpdatedResidentialAddress.AddressTitle.Value,
                            Street = model.UpdatedResidentialAddress.Street.Value,
                            SuburbPostcode = model.UpdatedResidentialAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.UpdatedResidentialAddress.UnitStreetNo.Value
                        };
                    }
                    else
                    {
                        // When the switch is off, an empty Address is sent rather than null, so
                        // the request always carries a NewResidentialAddresses object.
                        request.NewResidentialAddresses = new Data.Address();
                    }
                    // IsPoBox here is read from UpdatePostalAddressType, the separate picker on
                    // page three, not from the current postal address type on page two.
                    if(model.IsUpdatePostalAddress.Value)
                    {
                        request.NewPostalAddresses = new Data.Address
                        {
                            AddressTitle = model.UpdatedPostalAddress.AddressTitle.Value,
                            Street = model.UpdatedPostalAddress.Street.Value,
                            SuburbPostcode = model.UpdatedPostalAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.UpdatedPostalAddress.UnitStreetNo.Value,
                            IsPoBox = (model.UpdatePostalAddressType.Value?.Name == "PO Box"),
                            PoBox = model.UpdatedPostalAddress.PoBox.Value
                        };
                    }
                    else
                    {
                        // As with the residential address, an unchanged postal address is sent as
                        // an empty Address object rather than null.
                        request.NewPostalAddresses = new Data.Address();
                    }
                    // When the switch is off, NewMainPhone and NewAlternativePhone are not
                    // assigned and keep whatever the request object defaults them to.
                    if(model.IsUpdateContactNumbers.Value)
                    {
                        request.NewMainPhone = model.UpdatedTenant.MainContactNumber.Value;
                        request.NewAlternativePhone = model.UpdatedTenant.AlternativeContactNumber.Value;
                    }
                    // NewEmail is set only when the email switch is on; otherwise it stays
                    // unassigned like the phone fields.
                    if(model.IsUpdateEmailAddress.Value)
                    {
                        request.NewEmail = model.UpdatedTenant.Email.Value;
                    }

                    // The busy state is turned on only after validation and request building
                    // succeed. It covers the web call, both dialogs, the save or delete, and the
                    // navigation that follows.
                    form.IsLoadingData = true;
                    // The service's returned text is shown to the user as-is. If the call throws,
                    // control jumps to the catch, so the draft is neither saved nor deleted and
                    // the page stays open.
                    var alertText = await webService.UpdateDetails(request);
                    await dialogs.AlertAsync(alertText);

                    // ConfirmAsync returns true for the OK button, here labelled "Don't save".
                    // True therefore deletes the draft, while choosing "Save for later" returns
                    // false and saves it.
                    if (await dialogs.ConfirmAsync("Do you want to save this form so you can use it next time?", "Save?", "Don't save", "Save for later"))
                    {
                        analytics.TrackEvent(form.Title, "DontSaveAfterSubmit");
                        // Deleting after a successful submit means the next call to Create finds
                        // no draft and prefills from the current account details instead.
                        await fileService.DeleteModel<UpdateContactDetailsModel>(model);
                    }
                    else
                    {
                        analytics.TrackEvent(form.Title, "SaveAfterSubmit");
                        // Saving after submit means the next call to Create restores these exact
                        // values, including the update switches and the declaration.
                        await fileService.SaveModel(model);
                    }

                    // The form page closes only after the save choice is handled; if saving or
                    // deleting throws, the catch runs and the page stays open.
                    await form.CoreMethods.PopPageModel();
                }
                catch (Exception ex)
                {
                    // Any exception in the try lands here, from validation, the web call, a
                    // dialog, file access or navigation, and its raw Message is shown to the user.
                    analytics.SetException(ex);
                    // Clearing the busy state before the alert keeps the indicator from sitting
                    // behind the dialog. The finally block only runs after the alert is dismissed.
                    form.IsLoadingData = false;
                    await dialogs.AlertAsync(ex.Message);
                }
                finally
                {
                    // This also runs after the early return for an invalid form and after a
                    // successful pop, so IsLoadingData is false whichever way the command exits.
                    form.IsLoadingData = false;
                }
            });

            // Page one collects who the person is and how to reach them. The requirement delegates
            // read the model each time they are evaluated, so changing a picker changes which
            // fields are required without rebuilding the page.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Update your contact details",
                Entries =
                {
                    new PickerEntry
                    {
                        // The picked applicant type drives requirements across the form. The next
                        // entry is required when its Id is 0 or more; with nothing picked, Id is
                        // null, null >= 0 evaluates to false, and the field is optional. Email
                        // becomes required only when the contact method's Id is 1.
                        Placeholder = "Are you a:",
                        IsRequired = true,
                        Validatable = model.ApplicantType,
                        Items = model.TenantTypes,
                        DisplayMember = nameof(PickerItem.Name)
                    },
                    new TextEntry
                    {
                        Placeholder = "Rental agreement or Application number",
                        IsRequiredDelegate = (m) => model.ApplicantType.Value?.Id >= 0,
                        Validatable = model.RentalAgreementNumber,
                        InfoText = "Your Application or Rental agreement number can be found on any letter you have received from us.\nIf you are a current or former public housing tenant, your Rental agreement number is on your rent payment card."
                    },
                    new TextEntry
                    {
                        Placeholder = "First name",
                        IsRequired = true,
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
                        DisplayMember = nameof(PickerItem.Name)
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
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new TextEntry
                    {
                        Placeholder = "Mobile number",
                        Validatable = model.Tenant.AlternativeContactNumber,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new ValidationLabel
                    {
                        Validatable = model.Tenant
                    },
                    new TextEntry
                    {
                        Placeholder = "Email",
                        Validatable = model.Tenant.Email,
                        IsRequiredDelegate = (m) => model.HowToContact.Value?.Id == 1,
                        Keyboard = Microsoft.Maui.Keyboard.Email,
                        ReturnType = Microsoft.Maui.ReturnType.Done
                    }
                }
            });

            // Page two holds the address on record and the postal address. Every field here is
            // required only when the applicant type's Id equals 5; for any other type, or none
            // picked, all of them are optional.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Address",
                Entries =
                {
                    new TitleEntry
                    {
                        // The suburb list is computed once, when the form is built, while each
                        // street list comes from an ItemsSourceDelegate that runs later. It
                        // filters suburbs whose NamePostCode exactly equals the current suburb
                        // text, merges their streets and removes duplicates. Text that matches no
                        // suburb therefore gives an empty street list.
                        Text = "Address we currently have on record",
                        TitleType = TitleType.Subtitle
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "If you cannot find your suburb by name, please enter your postcode. If there is no match, please contact your nearest Housing Service Centre"
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PropertyAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList()
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Street",
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PropertyAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PropertyAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
                    new TextEntry
                    {
                        Placeholder = "Unit/Street number",
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PropertyAddress.UnitStreetNo,
                        ReturnType = Microsoft.Maui.ReturnType.Done
                    },
                    new MarginEntry{Height = 30},
                    new TitleEntry
                    {
                        Text = "Postal address",
                        TitleType = TitleType.Subtitle
                    },
                    new SwitchEntry
                    {
                        Text = "Same as above",
                        Validatable = model.IsPostalAddressSameAsPropertyAddress,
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
                        DisplayMember = nameof(PickerItem.Name),
                        Validatable = model.PostalAddress.AddressType,
                        IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value,
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        Indent = 1,
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PostalAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
                        IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && model.PostalAddress.AddressType.Value?.Name == "PO Box",
                        Indent = 1,
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Placeholder = "PO Box",
                        Validatable = model.PostalAddress.PoBox
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address",
                        Indent = 1,
                        Placeholder = "Street",
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PostalAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.PostalAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
                    new TextEntry
                    {
                        Placeholder = "Unit/Street number",
                        Indent = 1,
                        IsRequiredDelegate = m => model.ApplicantType.Value?.Id == 5,
                        Validatable = model.PostalAddress.UnitStreetNo,
                        IsVisibleDelegate = m => !model.IsPostalAddressSameAsPropertyAddress.Value && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address",
                        ReturnType = Microsoft.Maui.ReturnType.Done
                    },
                    new MarginEntry{Height = 300}
                }
            });

            // Page three lets the user pick which details to change. Each switch shows its own
            // indented fields, and those fields use plain IsRequired = true rather than the
            // applicant-type delegates used on page two.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Contact Details",
                Entries =
                {
                    new TitleEntry
                    {
                        // This label binds the whole model, not a single field, and is marked
                        // required, so it reports whatever validation the model itself produces.
                        // For the new postal address, the suburb field shows once any type is
                        // picked: an unpicked type gives null, which ?? turns into -1, and that
                        // hides the field. The street and number fields show only for "Street
                        // Address", and the PO Box field only for "PO Box".
                        TitleType = TitleType.Subtitle,
                        Text = "What information do you want to update?"
                    },
                    new ValidationLabel
                    {
                        IsRequired = true,
                        Validatable = model
                    },
                    new SwitchEntry
                    {
                        Text = "Residential address",
                        Validatable = model.IsUpdateResidentialAddress,
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateResidentialAddress.Value,
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "Suburb or postcode",
                        Validatable = model.UpdatedResidentialAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList()
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateResidentialAddress.Value,
                        Indent = 1,
                        Placeholder = "Street",
                        IsRequired = true,
                        Validatable = model.UpdatedResidentialAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.UpdatedResidentialAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateResidentialAddress.Value,
                        Placeholder = "Unit/Street number",
                        IsRequired = true,
                        Indent = 1,
                        Validatable = model.UpdatedResidentialAddress.UnitStreetNo
                    },
                    
                    new SwitchEntry
                    {
                        Text = "Postal address",
                        Validatable = model.IsUpdatePostalAddress,
                    },
                    new PickerEntry
                    {
                        Placeholder = "Address type",
                        Indent = 1,
                        Items = model.AddressTypes,
                        DisplayMember = nameof(PickerItem.Name),
                        Validatable = model.UpdatePostalAddressType,
                        IsVisibleDelegate = m => model.IsUpdatePostalAddress.Value,
                        IsRequired = true
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdatePostalAddress.Value && (model.UpdatePostalAddressType.Value?.Id ?? -1) != -1,
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "Suburb or postcode",
                        Validatable = model.UpdatedPostalAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList()
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdatePostalAddress.Value && model.UpdatePostalAddressType.Value?.Name == "Street Address",
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "Street",
                        Validatable = model.UpdatedPostalAddress.Street,
                        ItemsSourceDelegate = () => suburbs.Where(s => s.NamePostCode == model.UpdatedPostalAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList()
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdatePostalAddress.Value && model.UpdatePostalAddressType.Value?.Name == "Street Address",
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "Unit/Street number",
                        Validatable = model.UpdatedPostalAddress.UnitStreetNo
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdatePostalAddress.Value && model.UpdatePostalAddressType.Value?.Name == "PO Box",
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "PO Box",
                        Validatable = model.UpdatedPostalAddress.PoBox
                    },                
                    new SwitchEntry
                    {
                        Text = "Contact numbers",
                        Validatable = model.IsUpdateContactNumbers,
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateContactNumbers.Value,
                        Placeholder = "New phone number",
                        Indent = 1,
                        Validatable = model.UpdatedTenant.MainContactNumber,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateContactNumbers.Value,
                        Placeholder = "New mobile number",
                        Indent = 1,
                        Validatable = model.UpdatedTenant.AlternativeContactNumber,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new ValidationLabel
                    {
                        IsVisibleDelegate = m => model.IsUpdateContactNumbers.Value,
                        Validatable = model.UpdatedTenant
                    },
                    new SwitchEntry
                    {
                        Text = "Email",
                        Validatable = model.IsUpdateEmailAddress,
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => model.IsUpdateEmailAddress.Value,
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "New email address",
                        ReturnType = Microsoft.Maui.ReturnType.Done,
                        Validatable = model.UpdatedTenant.Email
                    }
                }
            });

            form.Pages.Add(new ApplicationPage
            {
                Title = "Confirm",
                Entries =
                {
                    new TitleEntry
                    {
                        // Only the switch and the button here are interactive; the TitleEntry
                        // items are static text shown at different heading levels.
                        Text = "Declaration",
                        TitleType = TitleType.Title
                    },
                    new TitleEntry
                    {
                        Text = "I am a legal tenant (person who signed the State tenancy agreement) or applicant (person who signed the application for housing assistance).",
                        TitleType = TitleType.Subtitle
                    },
                    new SwitchEntry
                    {
                        Text = "I agree",
                        Validatable = model.IAgree
                    },
                    new TitleEntry
                    {
                        Text = "Personal information privacy notice",
                        TitleType = TitleType.Title
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "The Department of Housing is collecting your personal information so we may provide you with housing assistance. To assist you with your housing needs and services, your personal information may be disclosed to partner agencies, service providers, local governments and non-governmental agencies that now, or will, provide you with housing and/or support services. Unless authorised or required by law, your personal information will not be disclosed to any other third party without your consent. More information about the Department's privacy obligation is available on our website at www.housing.example.",
                    },
                    new ButtonEntry
                    {
                        Text = "Show privacy statement",
                        Command = new Command(async () => {
                            // Builds a Uri from the configured privacy address and hands it to the
                            // platform's default handler through the MAUI Launcher, outside the
                            // app.
                            await Launcher.OpenAsync(new Uri(UrlConfiguration.PrivacyUrl));
                        })
                    }
                }
            });

            // Called last, after the submit command and all four pages are in place, with whether
            // a saved draft was restored; its result is what Create returns.
            return form.Configure(hasSavedModel);
        }
    }
}

/*
 * Builds the multi-page "away from home" notice form, wires its entries to a NotifyAwayModel, and
 * sets up the command that sends it to the web service. Create first tries to restore a saved
 * model, otherwise starts a fresh one and prefills tenant fields from App.CurrentDetails. Each
 * page's entries are bound to the model's validatable fields, so user input lands in that one
 * model instance. The commit command reads the same instance: it validates it, maps it into a
 * NotifyAwayRequest, submits it with the attachment file names, then saves or deletes the model
 * before closing the page.
 */
using Controls.UserDialogs.Maui;
using Microsoft.Maui.ApplicationModel;
using PublicHousingApp.Classes;
using PublicHousingApp.Data;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.ApplicationForms
{
    public class NotifyAwayApplicationForm : ApplicationFormBase
    {
        /// <summary>
        /// Returns the configured form with six pages, added in display order: away details,
        /// attachments, contact during absence, tenant details, address, declaration. The suburbs
        /// list feeds the suburb and street autocomplete entries; an empty list leaves those
        /// suggestions empty.
        /// </summary>
        public static async Task<ApplicationForm> Create(IAnalyticsService analytics, IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs, FreshMvvm.Maui.IPageModelCoreMethods coreMethods)
        {
            // Stays null when nothing is saved or loading fails; the null check below decides
            // between restoring and prefilling.
            NotifyAwayModel model = null;
            try
            {
                model = await fileService.LoadModel<NotifyAwayModel>();
            }
            catch(Exception ex)
            {
                // A corrupt or unreadable saved form is reported, then removed so the same failure
                // does not repeat on the next open.
                analytics.TrackEvent("Error loaing saved NotifyAwayApplicationForm");
                analytics.SetException(ex, false);
                await dialogs.AlertAsync("Error loading saved form.", null, null);
                // A failed delete is only logged, so the user still gets a fresh form instead of a
                // second error.
                try { await fileService.DeleteModel<NotifyAwayModel>(); } catch (Exception ex2) { analytics.SetException(ex2, false); }
            }

            // Captured before the fallback on the next line, because after that the model is never
            // null.
            var useFromFile = model != null;
            model = model ?? new NotifyAwayModel();

            // Prefill happens only for a new form, so details a user saved earlier are never
            // overwritten by the current account details.
            if (!useFromFile && App.CurrentDetails != null)
            {
                // Missing text values become empty strings rather than null.
                model.RentalAgreementNumber.Value = App.CurrentDetails?.RentalAgreementNumber ?? "";
                model.Tenant.FirstName.Value = App.CurrentDetails?.FirstName ?? "";
                model.Tenant.LastName.Value = App.CurrentDetails?.Surname ?? "";
                // The date of birth may stay null if CurrentDetails has none.
                model.Tenant.DOB.Value = App.CurrentDetails?.DateOfBirth;
            }

            // Pages starts empty and is filled in order below; Configure is called last, once
            // every page exists.
            var form = new ApplicationForm(model)
            {
                Title = "Tell us if you'll be away",
                StartAlert = "Use this form to notify us when you are going away from your home. While you are away, you will need to continue to meet your tenancy responsibilities including paying your rent and making sure someone is checking on your home.",
                Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPage>(),
            };

            // Runs on submit; any exception thrown inside is caught below, so the page stays open
            // with the model neither saved nor deleted.
            form.CommitCommand = new Command(async () =>
            {
                try
                {
                    // Set before validation, so the flag is already true whether validation passes
                    // or the command returns early.
                    form.HasBeenSubmitted = true;

                    // On failed validation nothing is sent and the user stays on the form.
                    if (!await form.ValidateBeforeSubmit())
                    {
                        return;
                    }

                    // Dates are sent as year-month-day text with a four-digit year and two-digit
                    // month and day; a null date stays null. ReasonId reads Reason.Value without a
                    // null check, and the reason picker on the first page is marked required. A
                    // main contact number holding only spaces counts as missing, so the mobile
                    // number is sent instead.
                    var request = new NotifyAwayRequest
                    {
                        RentalAgreementNumber = model.RentalAgreementNumber.Value,
                        Declaration = model.IAgree.Value,
                        UserAgent = UrlConfiguration.UserAgent,
                        PropertyAddress = new Address
                        {
                            AddressTitle = model.PropertyAddress.AddressTitle.Value,
                            Street = model.PropertyAddress.Street.Value,
                            SuburbPostcode = model.PropertyAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.PropertyAddress.UnitStreetNo.Value,
                        },
                        Tenant = new Person
                        {
                            Address = new Address
                            {
                                AddressTitle = model.Tenant.Address?.AddressTitle?.Value,
                                Street = model.Tenant.Address?.Street?.Value,
                                SuburbPostcode = model.Tenant.Address?.SuburbPostcode?.Value,
                                UnitStreetNo = model.Tenant.Address?.UnitStreetNo?.Value,
                            },
                            AlternativeContactNumber = model.Tenant.AlternativeContactNumber?.Value,
                            DOB = model.Tenant.DOB.Value?.ToString("yyyy-MM-dd"),
                            Email = model.Tenant.Email?.Value,
                            FirstName = model.Tenant.FirstName?.Value,
                            LastName = model.Tenant.LastName?.Value,
                            Gender = model.Tenant.Gender?.Value?.Name,
                            MainContactNumber = model.Tenant.MainContactNumber?.Value,
                        },
                        AddressDuringAbsence = model.TemporaryAddress.Value,
                        ContactPersonAddress = model.ContactPersonAddress.Value,
                        ContactPersonDOB = model.ContactPersonDOB.Value?.ToString("yyyy-MM-dd"),
                        ContactPersonEmail = model.ContactPersonEmail.Value,
                        ContactPersonName = model.ContactPersonName.Value,
                        ContactPersonMainContactNumber = model.ContactPersonPhone.Value,
                        From = model.FromDate.Value?.ToString("yyyy-MM-dd"),
                        To = model.ToDate.Value?.ToString("yyyy-MM-dd"),
                        ReasonId = model.Reason.Value.Id,
                        // The one number field takes the mobile number when no phone number is given.
                        PhoneNumberDuringAbsence = string.IsNullOrWhiteSpace(model.TemporaryTenant.MainContactNumber.Value) ? model.TemporaryTenant.AlternativeContactNumber.Value : model.TemporaryTenant.MainContactNumber.Value,
                        EmailDuringAbsence = model.TemporaryTenant.Email.Value,
                    };

                    // When the switch is on, the postal address is copied from the property
                    // address fields and carries no PO Box data, since those fields are hidden on
                    // the address page.
                    if(model.IsPostalAddressSameAsPropertyAddress.Value)
                    {
                        request.PostalAddress = new Address
                        {
                            AddressTitle = model.PropertyAddress?.AddressTitle?.Value,
                            Street = model.PropertyAddress?.Street?.Value,
                            SuburbPostcode = model.PropertyAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PropertyAddress?.UnitStreetNo?.Value,
                        };
                    }
                    else
                    {
                        // IsPoBox is true only when the chosen address type's Name is exactly "PO
                        // Box"; any other type, or none, gives false.
                        request.PostalAddress = new Address
                        {
                            AddressTitle = model.PostalAddress?.AddressTitle?.Value,
                            Street = model.PostalAddress?.Street?.Value,
                            SuburbPostcode = model.PostalAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PostalAddress?.UnitStreetNo?.Value,
                            PoBox = model.PostalAddress.PoBox.Value,
                            IsPoBox = model.PostalAddress.AddressType?.Value?.Name == "PO Box",
                        };
                    }

                    // Shows the busy state only once the request is built, just before the network
                    // call; the finally block clears it on every path.
                    form.IsLoadingData = true;
                    // The text returned by the web service is shown to the user as-is; only
                    // attachment file names are passed, not file contents.
                    await dialogs.AlertAsync(await webService.NotifyAway(request, model.Attachments.Select(a => a.FileName)));

                    //Save?
                    if (await dialogs.ConfirmAsync("Do you want to save this form so you can use it next time?", "Save?", "Don't save", "Save for later"))
                    {
                        // The first button label passed to ConfirmAsync is the confirming one, so
                        // true here means the user pressed "Don't save" and the stored copy is
                        // deleted.
                        analytics.TrackEvent(form.Title, "DontSaveAfterSubmit");
                        await fileService.DeleteModel(model);
                    }
                    else
                    {
                        analytics.TrackEvent(form.Title, "SaveAfterSubmit");
                        // Keeping the model lets the next Create call restore every field,
                        // attachments included, instead of prefilling.
                        await fileService.SaveModel(model);
                    }

                    //Close
                    await form.CoreMethods.PopPageModel();
                }
                catch (Exception ex)
                {
                    // Reached if building the request, the web call, saving or closing fails; the
                    // exception message is shown directly to the user.
                    analytics.SetException(ex, false);
                    form.IsLoadingData = false;
                    await dialogs.AlertAsync(ex.Message);
                }
                finally
                {
                    // Also runs after the early return from failed validation.
                    form.IsLoadingData = false;
                }
                return;
            });

            // The From and To dates default to today; the picker takes its choices from
            // model.Reasons and shows each item's Name.
            var awayDetailsPage = new ApplicationPage
            {
                Title = "Away Details",
                Entries =
                {
                    new TitleEntry
                    {
                        // The info text here and the note on the attachments page both describe
                        // the over-eight-weeks case.
                        TitleType = TitleType.Title,
                        Text = "Dates you will be away",
                        InfoText = "If you are going away for more than 8 weeks you need to seek approval and provide evidence of why you need to be away. We will assess your request and let you know the outcome.",
                    },
                    new DateEntry
                    {
                        Placeholder = "From",
                        IsRequired = true,
                        Validatable = model.FromDate,
                        DefaultDate = DateTime.Today,
                    },
                    new DateEntry
                    {
                        Placeholder = "To",
                        IsRequired = true,
                        Validatable = model.ToDate,
                        DefaultDate = DateTime.Today,
                    },
                    new PickerEntry
                    {
                        Placeholder = "Why will you be away?",
                        Validatable = model.Reason,
                        Items = model.Reasons,
                        DisplayMember = "Name",
                        IsRequired = true,
                        ReturnType = ReturnType.Done,
                    },
                },
            };
            // Pages appear in the order they are added, so this one is shown first.
            form.Pages.Add(awayDetailsPage);

            var attachmentsPage = new ApplicationPage
            {
                Title = "Attach",
                Entries =
                {
                    new TitleEntry
                    {
                        // The notes repeat the size and file type limits as text only; no entry on
                        // this page checks them.
                        TitleType = TitleType.Title,
                        Text = "Attachments",
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "If you are going away for more than 8 weeks, we will need to assess your request to be away from your home. You will also need to provide evidence of why you will be away.",
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "Attach your evidence to this form or contact your nearest Housing Service Centre to find out what evidence you will need to provide.",
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "Maximum file size: 10 megabytes. Preferred file types: PDF, jpeg, GIF or TIFF.",
                    },
                    new AttachmentEntry
                    {
                        Attachments = model.Attachments,
                        AddAttachmentCommand = new Command(async () =>
                        {
                            // The labels in this list must match the switch cases below exactly,
                            // since the chosen label text selects the action.
                            var options = new List<string> { "Choose Photo", "Take photo" };
                            // On iOS only the two photo options are offered; elsewhere the
                            // document option is put first.
                            if (DeviceInfo.Current.Platform != DevicePlatform.iOS)
                                options.Insert(0, "Add attachment");

                            // Cancel, or dismissing the sheet, matches no case, so nothing is
                            // added.
                            switch (await dialogs.ActionSheetAsync(string.Empty, string.Empty, "Cancel", options.ToArray()))
                            {
                                case "Add attachment":
                                    // The choose and take helpers are given the model, so new
                                    // attachments go into model.Attachments, which this entry
                                    // displays and which submit reads.
                                    await ChooseDocumentCommand(model, analytics, dialogs, fileService);
                                    break;

                                case "Choose Photo":
                                    await ChoosePhotoCommand(model, analytics, dialogs, fileService);
                                    break;

                                case "Take photo":
                                    await TakePhotoCommand(model, analytics, dialogs, fileService);
                                    break;
                            }
                        })
                    },
                },
            };
            // Attachments have no required flag, so this page can be passed without adding any.
            form.Pages.Add(attachmentsPage);



            var contactDetailsPage = new ApplicationPage
            {
                Title = "Your contact details during your absence",
                Entries =
                {
                    new TitleEntry
                    {
                        // The validation label bound to TemporaryTenant shows that object's own
                        // error, which the note above ties to having at least one of the two
                        // numbers. The contact person fields are all required except email.
                        Text = "Your contact details during your absence",
                        TitleType = TitleType.Title,
                    },
                    new TextEntry
                    {
                        Placeholder = "Address",
                        IsRequired = true,
                        Validatable = model.TemporaryAddress
                    },
                    new TitleEntry
                    {
                        Text = "At least one contact number must be provided*",
                        TitleType = TitleType.Note,
                    },
                    new TextEntry
                    {
                        Placeholder = "Phone number",
                        Validatable = model.TemporaryTenant.MainContactNumber,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new TextEntry
                    {
                        Placeholder = "Mobile number",
                        Validatable = model.TemporaryTenant.AlternativeContactNumber,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone
                    },
                    new ValidationLabel
                    {
                        Validatable = model.TemporaryTenant
                    },
                    new TextEntry
                    {
                        Placeholder = "Email",
                        Validatable = model.TemporaryTenant.Email,
                        Keyboard = Microsoft.Maui.Keyboard.Email
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Subtitle,
                        Text = "Details of a contact person to care for the property while you are away",
                    },
                    new TextEntry
                    {
                        Placeholder = "Name",
                        Validatable = model.ContactPersonName,
                        IsRequired = true
                    },
                    new DateEntry
                    {
                        Placeholder = "Date of birth",
                        Validatable = model.ContactPersonDOB,
                        DefaultDate = Defaults.DateOfBirth,
                        IsRequired = true
                    },
                    new TextEntry
                    {
                        Placeholder = "Address",
                        Validatable = model.ContactPersonAddress,
                        IsRequired = true
                    },
                    new TextEntry
                    {
                        Placeholder = "Phone number",
                        Validatable = model.ContactPersonPhone,
                        Keyboard = Microsoft.Maui.Keyboard.Telephone,
                        IsRequired = true
                    },
                    new TextEntry
                    {
                        Placeholder = "Email",
                        Validatable = model.ContactPersonEmail,
                        Keyboard = Microsoft.Maui.Keyboard.Email,
                        ReturnType = ReturnType.Done
                    },
                },
            };
            // Third page; its temporary tenant numbers feed PhoneNumberDuringAbsence on submit.
            form.Pages.Add(contactDetailsPage);

            //Tenant details
            var tenantDetailsPage = new ApplicationPage
            {
                Title = "Details",
                Entries =
                {
                    new TitleEntry
                    {
                        // The rental agreement number is optional here even when prefilled. Email
                        // becomes required only while the selected contact method's Id equals 1;
                        // with no method chosen it is optional.
                        TitleType = TitleType.Title,
                        Text = "Your details",
                    },
                    new TextEntry
                    {
                        Placeholder = "Rental agreement number",
                        IsRequired = false,
                        Validatable = model.RentalAgreementNumber,
                        InfoText = "Your Rental agreement number is on your rent payment card or on letters you’ve received from us.",
                    },
                    new TextEntry
                    {
                        Placeholder = "Given name",
                        IsRequired = true,
                        Validatable = model.Tenant.FirstName
                    },
                    new TextEntry
                    {
                        Placeholder = "Family name",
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
                        IsRequiredDelegate = (m) => { return model.HowToContact.Value?.Id == 1; },
                        Keyboard = Microsoft.Maui.Keyboard.Email,
                        ReturnType = ReturnType.Done
                    }
                },
            };
            // Fourth page; it edits the same Tenant fields that were prefilled from CurrentDetails
            // for a new form.
            form.Pages.Add(tenantDetailsPage);

            //Address page
            var addressDetailsPage = new ApplicationPage
            {
                Title = "Address",
                Entries =
                {
                    new TitleEntry
                    {
                        // Street suggestions are the streets of suburbs whose NamePostCode equals
                        // the entered suburb text exactly, with duplicates removed; until a listed
                        // suburb is chosen the street list is empty. Postal fields stay hidden
                        // while the switch is on. With it off, "PO Box" shows the PO Box field,
                        // and "Street Address" shows street and unit only once a suburb is
                        // entered.
                        Text = "Your address",
                        TitleType = TitleType.Title,
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "Can’t find your suburb or postcode? Contact your nearest Housing Service Centre.",
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        Validatable = model.PropertyAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
                        IsRequired = true
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Street",
                        Validatable = model.PropertyAddress.Street,
                        ItemsSourceDelegate = () => { return suburbs.Where(s => s.NamePostCode == model.PropertyAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList(); },
                        IsRequired = true
                    },
                    new TextEntry
                    {
                        Placeholder = "Unit/Street number",
                        Validatable = model.PropertyAddress.UnitStreetNo,
                        ReturnType = ReturnType.Done,
                        IsRequired = true
                    },
                    new MarginEntry
                    {
                        Height = 30
                    },
                    new TitleEntry
                    {
                        Text = "Your postal address",
                        TitleType = TitleType.Subtitle,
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
                        IsVisibleDelegate = (m) => { return model.IsPostalAddressSameAsPropertyAddress.Value == false; }
                    },
                    new PickerEntry
                    {
                        Placeholder = "Address type",
                        Indent = 1,
                        Items = model.AddressTypes,
                        DisplayMember = "Name",
                        Validatable = model.PostalAddress.AddressType,
                        IsVisibleDelegate = (m) => { return model.IsPostalAddressSameAsPropertyAddress.Value == false; },
                        IsRequired = true
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        Indent = 1,
                        IsRequired = true,
                        Validatable = model.PostalAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
                        IsVisibleDelegate = (m) => { return (model.IsPostalAddressSameAsPropertyAddress.Value == false); }
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = (m) => { return (model.IsPostalAddressSameAsPropertyAddress.Value == false && model.PostalAddress.AddressType.Value?.Name == "PO Box"); },
                        Indent = 1,
                        IsRequired = true,
                        Placeholder = "PO Box",
                        Validatable = model.PostalAddress.PoBox,
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Street",
                        Indent = 1,
                        IsVisibleDelegate = (m) => { return (model.IsPostalAddressSameAsPropertyAddress.Value == false && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address"); },
                        IsRequired = true,
                        Validatable = model.PostalAddress.Street,
                        ItemsSourceDelegate = () => { return suburbs.Where(s => s.NamePostCode == model.PostalAddress.SuburbPostcode.Value).SelectMany(s => s.Streets).Distinct().ToList(); }
                    },
                    new TextEntry
                    {
                        Placeholder = "Unit/Street number",
                        Indent = 1,
                        IsRequired = true,
                        Validatable = model.PostalAddress.UnitStreetNo,
                        IsVisibleDelegate = (m) => { return (model.IsPostalAddressSameAsPropertyAddress.Value == false && !string.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name == "Street Address"); },
                        ReturnType = ReturnType.Done
                    },
                    new MarginEntry
                    {
                        Height = 300
                    }
                },
            };

            
            // Fifth page; its switch value decides which branch builds PostalAddress on submit.
            form.Pages.Add(addressDetailsPage);


            //Declaration page
            var declarationPage = new ApplicationPage
            {
                Title = "Confirm",
                Entries =
                {
                    new TitleEntry
                    {
                        Text = "Declaration",
                        TitleType = TitleType.Title,
                    },
                    new TitleEntry
                    {
                        Text = "I am a legal tenant (person who signed the State tenancy agreement) and have read and understood the following privacy notice and declaration:",
                        TitleType = TitleType.Subtitle
                    },
                    new SwitchEntry
                    {
                        Text = "I agree",
                        Validatable = model.IAgree,
                        IsRequired = true
                    },
                    new TitleEntry
                    {
                        Text = "Personal information privacy notice",
                        TitleType = TitleType.Title,
                    },
                    new TitleEntry
                    {
                        TitleType = TitleType.Note,
                        Text = "The Department of Housing is collecting your personal information so we may provide you with housing assistance. To assist you with your housing needs and services, your personal information may be disclosed to partner agencies, service providers, local governments and non-governmental agencies that now, or will, provide you with housing and/or support services. Unless authorised or required by law, your personal information will not be disclosed to any other third party without your consent. More information about the Department's privacy obligation is available on our website at www.tenancy-agency.example."
                    },
                    new ButtonEntry
                    {
                        Text = "Show privacy statement",
                        Command = new Command(async () => await Launcher.OpenAsync(new Uri(UrlConfiguration.PrivacyUrl))),
                    },
                },
            };
            // The declaration page is added last, so it is the final page before submit.
            form.Pages.Add(declarationPage);

            // The flag tells Configure whether the model was restored from a saved file.
            return form.Configure(useFromFile);
        }
    }
}

/*
 * Builds a five-page "remove household member" application form backed by a single
 * RemoveHouseholdMemberModel, restoring a saved model from file storage when one loads and
 * otherwise starting fresh with details from App.CurrentDetails. Every page entry binds straight
 * to that one model's validatable fields. The visibility and item-source delegates read the model
 * each time they run, so later answers change what earlier-built entries show. Household members
 * are edited through RemoveMemberSubApplicationForm pages pushed with coreMethods. The commit
 * command validates the form, maps the model into a RemoveHouseholdMemberRequest, sends it through
 * the web service, and then saves or deletes the stored model as the user chooses.
 */
using Controls.UserDialogs.Maui;
using FreshMvvm.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using PublicHousingApp.Classes;
using PublicHousingApp.Controls.Cells;
using PublicHousingApp.Data;
using PublicHousingApp.Models;
using PublicHousingApp.PageModels;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PublicHousingApp.ApplicationForms
{
    /// <summary>
    /// Holds no state of its own; everything is built inside the static Create factory, and the
    /// returned form keeps the model alive through its closures.
    /// </summary>
    public class RemoveMemberApplicationForm : ApplicationFormBase
    {
        /// <summary>
        /// Returns whatever form.Configure produces, passing whether a saved model was restored;
        /// all the services and the suburb list are captured by the page entries and commands built
        /// here.
        /// </summary>
        public static async Task<ApplicationForm> Create(IAnalyticsService analytics, IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs, IPageModelCoreMethods coreMethods)
        {
            RemoveHouseholdMemberModel model = null;

            try
            {
                // A null result means nothing was saved, which leads to the same fresh-model path
                // as a failed load below.
                model = await fileService.LoadModel<RemoveHouseholdMemberModel>();
            }
            catch (Exception ex)
            {
                // When loading fails, the user is alerted and the stored model is deleted so the
                // same bad file is not loaded again; model stays null, so a new one is created
                // below.
                analytics.TrackEvent($"Error loaing saved RemoveMemberApplicationForm");
                analytics.SetException(ex, false);
                await dialogs.AlertAsync("Error loading saved form.");
                try
                {
                    // A failure to delete is only logged, so form creation still goes ahead with a
                    // fresh model.
                    await fileService.DeleteModel<RemoveHouseholdMemberModel>();
                }
                catch (Exception ex2)
                {
                    analytics.SetException(ex2, false);
                }
            }

            // Captured before the null-coalescing assignment, because after it model is never
            // null; it decides both the prefill below and the value passed to Configure.
            bool isNew = model == null;
            model = model ?? new RemoveHouseholdMemberModel();

            // Prefill runs only for a new model, so fields the user edited in a saved form are not
            // overwritten by the current account details.
            if (isNew && App.CurrentDetails != null)
            {
                model.RentalAgreementNumber.Value = App.CurrentDetails?.RentalAgreementNumber ?? "";
                model.Tenant.FirstName.Value = App.CurrentDetails?.FirstName ?? "";
                model.Tenant.LastName.Value = App.CurrentDetails?.Surname ?? "";
                model.Tenant.DOB.Value = App.CurrentDetails?.DateOfBirth;
            }

            var form = new ApplicationForm(model)
            {
                Title = "Remove household member",
                StartConfirm = new ConfirmConfig
                {
                    Message = "Use this form to let us know who has moved out of your home. You should tell us within 28 days of the person moving out, so your rent can be reassessed. \n You will need to provide current income details for all household members." +
"You can attach your evidence to this form or send to your nearest Housing Service Centre.",
                    CancelText = "Contact",
                    OkText = "Ok",
                    Action = async delegate (bool val)
                    {
                        // The Cancel button is labelled "Contact", so a false result means the
                        // user asked to contact someone, and the Housing Service Centres page is
                        // opened; pressing "Ok" does nothing more.
                        if (!val)
                        {
                            await Launcher.OpenAsync(new Uri(UrlConfiguration.HousingServiceCentresUrl));
                        }
                    }
                },
                Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPage>()
            };

            form.CommitCommand = new Command(async () =>
            {
                try
                {
                    // This is set before validation runs, so it stays true even when validation
                    // fails and the command returns early.
                    form.HasBeenSubmitted = true;
                    var isValidated = await form.ValidateBeforeSubmit();
                    if (!isValidated) { return; }

                    // Dates go out as yyyy-MM-dd text, and a null date stays null. Gender and
                    // address type send the picked item's Name. Tenant.Address is read with
                    // null-conditionals, but PropertyAddress is dereferenced directly.
                    var request = new RemoveHouseholdMemberRequest
                    {
                        RentalAgreementNumber = model.RentalAgreementNumber.Value,
                        Tenant = new Person
                        {
                            Address = new Address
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
                        HouseholdMembers = model.AllHouseholdMembers.Value?.Select(m => new RemoveIndividualMemberViewModel
                        {
                            AddOrUpdate = m.MemberId > 0 ? "Update" : "Add",
                            Address = new Address
                            {
                                AddressTitle = m.Address?.AddressTitle?.Value,
                                Street = m.Address?.Street?.Value,
                                SuburbPostcode = m.Address?.SuburbPostcode?.Value,
                                UnitStreetNo = m.Address?.UnitStreetNo?.Value
                            },
                            AlternativeContactNumber = m.AlternativeContactNumber.Value,
                            DateMoveOut = m.DateMoveOut.Value?.ToString("yyyy-MM-dd"),
                            Gender = m.Gender.Value?.Name,
                            MemberId = m.MemberId,
                            Email = m.Email.Value,
                            MainContactNumber = m.MainContactNumber.Value,
                            DOB = m.DOB.Value?.ToString("yyyy-MM-dd"),
                            FirstName = m.FirstName.Value,
                            LastName = m.LastName.Value
                        }).ToList(),
                        Declaration = model.IAgree.Value,
                        UserAgent = UrlConfiguration.UserAgent,
                        PropertyAddress = new Address
                        {
                            AddressTitle = model.PropertyAddress.AddressTitle.Value,
                            Street = model.PropertyAddress.Street.Value,
                            SuburbPostcode = model.PropertyAddress.SuburbPostcode.Value,
                            UnitStreetNo = model.PropertyAddress.UnitStreetNo.Value
                        }
                    };

                    // The postal address either copies the property address or comes from the
                    // postal fields; only the second branch fills PoBox and IsPoBox.
                    if (model.IsPostalAddressSameAsPropertyAddress.Value == true)
                    {
                        request.PostalAddress = new Address
                        {
                            AddressTitle = model.PropertyAddress?.AddressTitle?.Value,
                            Street = model.PropertyAddress?.Street?.Value,
                            SuburbPostcode = model.PropertyAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PropertyAddress?.UnitStreetNo?.Value
                        };
                    }
                    else
                    {
                        // IsPoBox is true only when the picked address type's Name is exactly "PO
                        // Box". For any other type, or none, it is false, while PoBox is still
                        // copied as it stands.
                        request.PostalAddress = new Address
                        {
                            AddressTitle = model.PostalAddress?.AddressTitle?.Value,
                            Street = model.PostalAddress?.Street?.Value,
                            SuburbPostcode = model.PostalAddress?.SuburbPostcode?.Value,
                            UnitStreetNo = model.PostalAddress?.UnitStreetNo?.Value,
                            PoBox = model.PostalAddress.PoBox.Value,
                            IsPoBox = model.PostalAddress.AddressType?.Value?.Name == "PO Box"
                        };
                    }

                    // The loading flag is raised only after the request is fully built, so a
                    // mapping exception never leaves the form marked busy.
                    form.IsLoadingData = true;

                    // Only the attachment file names are passed along with the request; the web
                    // service's string response is shown to the user as-is.
                    var response = await webService.RemoveHouseholdMember(request, model.Attachments.Select(a => a.FileName));
                    await dialogs.AlertAsync(response);

                    // The OK button is "Don't save", so a true result means the user declined to
                    // keep the form and the stored model is deleted; Cancel ("Save for later")
                    // stores the submitted model for reuse.
                    if (await dialogs.ConfirmAsync("Do you want to save this form so you can use it next time?", "Save?", "Don't save", "Save for later"))
                    {
                        analytics.TrackEvent(form.Title, "DontSaveAfterSubmit");
                        await fileService.DeleteModel<RemoveHouseholdMemberModel>(model);
                    }
                    else
                    {
                        analytics.TrackEvent(form.Title, "SaveAfterSubmit");
                        await fileService.SaveModel(model);
                    }

                    // The form page closes only after a successful submit and the save choice; any
                    // exception skips this and keeps the user on the form.
                    await form.CoreMethods.PopPageModel();
                }
                catch (Exception ex)
                {
                    // Any failure in validation, mapping, sending or storage ends here; it is
                    // logged as non-fatal and its message is shown directly to the user.
                    analytics.SetException(ex, false);
                    form.IsLoadingData = false;
                    await dialogs.AlertAsync(ex.Message);
                }
                finally
                {
                    // Runs on every path, including the early return after failed validation, so
                    // the busy state never stays on.
                    form.IsLoadingData = false;
                }
            });

            // The Details page covers the tenant's identity and contact details. Email becomes
            // required only while the chosen contact method has Id 1; because IsRequiredDelegate
            // reads HowToContact when it is evaluated, changing the picker changes the
            // requirement.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Details",
                Entries =
                {
                    new TitleEntry {TitleType = TitleType.Title, Text = "Tenant details"},
                    new TextEntry {Placeholder = "Rental agreement number", IsRequired = true, Validatable=model.RentalAgreementNumber, InfoText="Your Rental agreement number is on your rent payment card or on letters you’ve received from us." },
                    new TextEntry {Placeholder = "First name", IsRequired = true, Validatable = model.Tenant.FirstName},
                    new TextEntry {Placeholder = "Last name", IsRequired = true, Validatable = model.Tenant.LastName},
                    new DateEntry {Placeholder = "Date of birth", IsRequired = true, Validatable = model.Tenant.DOB, DefaultDate = Defaults.DateOfBirth},
                    new PickerEntry {Placeholder = "How can we contact you?", Validatable = model.HowToContact, IsRequired = true, Items=model.HowCanConnect, DisplayMember = "Name"},
                    new TitleEntry { Text = "At least one contact number must be provided*", TitleType = TitleType.Note},
                    new TextEntry {Placeholder = "Phone number", Validatable = model.Tenant.MainContactNumber, Keyboard = Keyboard.Telephone},
                    new TextEntry {Placeholder = "Mobile number", Validatable = model.Tenant.AlternativeContactNumber, Keyboard = Keyboard.Telephone},
                    new ValidationLabel {Validatable = model.Tenant},
                    new TextEntry {Placeholder ="Email", Validatable = model.Tenant.Email, IsRequiredDelegate=m=>model.HowToContact.Value?.Id==1, Keyboard = Keyboard.Email, ReturnType = ReturnType.Done},
                }
            });

            // The Address page shows the postal address fields only while the "Same as above"
            // switch is off. The PO Box field needs the type "PO Box". Street and unit need the
            // type "Street Address" and a suburb that isn't blank.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Address",
                Entries =
                {
                    new TitleEntry {TitleType = TitleType.Title, Text = "Your address"},
                    new TitleEntry { Text = "Can’t find your suburb or postcode? Contact your nearest Housing Service Centre.", TitleType = TitleType.Note},
                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        Validatable = model.PropertyAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
                        IsRequired = true,
                    },
                    new AutocompleteEntry
                    {
                        Placeholder = "Street",
                        Validatable = model.PropertyAddress.Street,
                        ItemsSourceDelegate = ()=>suburbs.Where(s=>s.NamePostCode==model.PropertyAddress.SuburbPostcode.Value).SelectMany(s=>s.Streets).Distinct().ToList(),
                        IsRequired = true
                    },
                    new TextEntry { Placeholder = "Unit/Street number", Validatable = model.PropertyAddress.UnitStreetNo, ReturnType = ReturnType.Done, IsRequired = true },
                    new MarginEntry {Height=30},
                    new TitleEntry { Text = "Postal address", TitleType = TitleType.Subtitle },
                    new SwitchEntry {Text = "Same as above", Validatable = model.IsPostalAddressSameAsPropertyAddress},
                    new TitleEntry { TitleType=TitleType.Note, Text="If you cannot find your suburb by name, please enter your postcode. If there is no match, please contact your nearest Housing Service Centre", IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value },
                    new PickerEntry {Placeholder = "Address type", Indent=1, Items = model.AddressTypes, DisplayMember="Name", Validatable = model.PostalAddress.AddressType, IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value, IsRequired = true},

                    new AutocompleteEntry
                    {
                        Placeholder = "Suburb or postcode",
                        Indent = 1,
                        IsRequired = true,
                        Validatable = model.PostalAddress.SuburbPostcode,
                        ItemsSource = suburbs.Select(s => s.NamePostCode).Distinct().ToList(),
                        IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value && model.PostalAddress.AddressType.Value?.Name=="PO Box",
                        Indent=1,
                        IsRequired=true,
                        Placeholder="PO Box",
                        Validatable = model.PostalAddress.PoBox
                    },
                    new AutocompleteEntry
                    {
                        IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value && !String.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name=="Street Address",
                        Indent = 1,
                        Placeholder = "Street",
                        IsRequired = true,
                        Validatable = model.PostalAddress.Street,
                        ItemsSourceDelegate = ()=>suburbs.Where(s=>s.NamePostCode==model.PostalAddress.SuburbPostcode.Value).SelectMany(s=>s.Streets).Distinct().ToList()
                    },
                    new TextEntry { Placeholder = "Unit/Street number", Indent=1, IsRequired=true, Validatable = model.PostalAddress.UnitStreetNo, IsVisibleDelegate = m=>!model.IsPostalAddressSameAsPropertyAddress.Value && !String.IsNullOrWhiteSpace(model.PostalAddress.SuburbPostcode.Value) && model.PostalAddress.AddressType.Value?.Name=="Street Address", ReturnType = ReturnType.Done},
                    new MarginEntry {Height=300},
                }
            });

            // Each household member row gets its own AddMemberCell whose tap opens the sub-form
            // for that member. The template runs once per realised cell, so every cell captures
            // its own reference.
            DataTemplate memberTemplate = new DataTemplate(() =>
            {
                AddMemberCell cell = new AddMemberCell();
                cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
                {
                    // The cell's BindingContext is cast directly, so a context of any other
                    // non-null type throws InvalidCastException; a null context passes through as
                    // a null Tenant.
                    var share = new RemoveHouseholdMemberAddMemberModel { Tenant = (ValidatableHouseholdMemberRemove)cell.BindingContext };
                    await coreMethods.PushPageModel<ApplicationFormPageModel>(RemoveMemberSubApplicationForm.Create(analytics, fileService, dialogs, webService, suburbs, coreMethods, share));
                })
                });
                return cell;
            });


            // The Tenants page lists the members already added. The ListEntry is bound to the list
            // instance held by AllHouseholdMembers.Value when the page is built, so replacing that
            // list later would not reach the list view.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Tenants",
                Entries =
                {
                    new TitleEntry {TitleType = TitleType.Title, Text = "Who has moved out?"},
                    new ButtonEntry {Text = "Remove household member", Command = new Command(async () =>
                    {
                        // Passing null instead of a share model opens the sub-form without an
                        // existing member, which is the path for adding a new departing member.
                        await coreMethods.PushPageModel<ApplicationFormPageModel>(RemoveMemberSubApplicationForm.Create(analytics, fileService, dialogs, webService, suburbs, coreMethods, null));
                    })},
                    new ValidationLabel{Validatable = model.AllHouseholdMembers },
                    new ListEntry{ItemTemplate = memberTemplate, ItemsSource = model.AllHouseholdMembers.Value},
                }
            });

            // The Attach page lets the user add evidence files, which end up in model.Attachments
            // and are sent by file name on submit.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Attach",
                Entries =
                {
                    new TitleEntry {TitleType = TitleType.Title, Text = "Attachments"},
                    new TitleEntry { TitleType=TitleType.Note, Text="You must provide evidence of current income for all remaining household members so we can reassess your rent. Attach the evidence to this form or provide to your nearest Housing Service Centre."},
                    new TitleEntry { TitleType=TitleType.Note, Text="Maximum file size: 10 megabytes. Preferred file types: PDF, jpeg, GIF or TIFF."},
                    new AttachmentEntry {Attachments = model.Attachments, AddAttachmentCommand = new Command(()=>
                    {
                        // The sheet is rebuilt on every tap, so the platform check runs each time
                        // the user adds an attachment.
                        var actionSheetConfig = new ActionSheetConfig();
                        // The document picker option is left out on iOS, so iOS users see only the
                        // two photo options plus Cancel.
                        if (DeviceInfo.Current.Platform != DevicePlatform.iOS) { actionSheetConfig.Add("Add attachment", async ()=>await ChooseDocumentCommand(model, analytics, dialogs, fileService), null); }
                        actionSheetConfig.Add("Choose Photo", async ()=>await ChoosePhotoCommand(model, analytics, dialogs, fileService), null);
                        actionSheetConfig.Add("Take photo", async ()=>await TakePhotoCommand(model, analytics, dialogs, fileService), null);
                        actionSheetConfig.UseBottomSheet = false;
                        // Cancel is the destructive option, and its action is empty, so choosing
                        // it just closes the sheet.
                        actionSheetConfig.Destructive = new ActionSheetOption("Cancel", () => { }, null);
                        actionSheetConfig.Icon = "icon.png";
                        dialogs.ActionSheet(actionSheetConfig);
                    })},
                }
            });

            // The Confirm page holds the declaration; IAgree is required, and its value is what
            // the request sends as Declaration.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Confirm",
                Entries =
                {
                    new TitleEntry {Text = "Declaration", TitleType = TitleType.Title},
                    new TitleEntry { Text="I am a legal tenant (person who signed the State tenancy agreement) and have read and understood the following privacy notice and declaration:", TitleType = TitleType.Subtitle},
                    new SwitchEntry {Text = "I agree", Validatable = model.IAgree, IsRequired = true},

                    new TitleEntry {Text="Personal information privacy notice", TitleType = TitleType.Title},
                    new TitleEntry { TitleType=TitleType.Note, Text="The Department of Housing is collecting your personal information so we may provide you with housing assistance. To assist you with your housing needs and services, your personal information may be disclosed to partner agencies, service providers, local governments and non-governmental agencies that now, or will, provide you with housing and/or support services. Unless authorised or required by law, your personal information will not be disclosed to any other third party without your consent. More information about the Department's privacy obligation is available on our website at www.housing.example."},
                    new ButtonEntry { Text="Show privacy statement", Command = new Command(async ()=>
                    {
                        // Opens the privacy statement with the system launcher, outside the app.
                        await Launcher.OpenAsync(new Uri(UrlConfiguration.PrivacyUrl));
                    })},
                }
            });

            // Configure receives true only when a saved model was restored; a fresh model,
            // including one created after a failed load, passes false.
            return form.Configure(!isNew);
        }
    }
}

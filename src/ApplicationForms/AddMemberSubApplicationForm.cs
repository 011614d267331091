/*
 * Builds the multi-page "Add household member" sub-form that collects one person's details,
 * relationships, property and income into an `AddHouseholdMemberAddMemberModel`. Every entry binds
 * to a property of `model.Tenant`, so input goes straight onto the model that the form wraps. Some
 * entries show only when an earlier picker holds a particular item `Id`. After the pages are
 * added, visibility is evaluated once and the form is configured before being returned.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.Models;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using PublicHousingApp.Services;
using Controls.UserDialogs.Maui;
using FreshMvvm.Maui;

namespace PublicHousingApp.ApplicationForms
{
    public static class AddMemberSubApplicationForm
    {
        /// <summary>
        /// Passing an existing model lets the form reopen with that member's values already bound;
        /// leaving it null starts from an empty model.
        /// </summary>
        public static ApplicationForm Create(IFileService fileService, IUserDialogs dialogs, IWebService webService, List<Suburb> suburbs, IPageModelCoreMethods coreMethods, AddHouseholdMemberAddMemberModel model = null)
        {
            // Replacing null here matters because every entry below dereferences `model.Tenant`
            // and `model`'s option lists.
            model = model ?? new AddHouseholdMemberAddMemberModel();

            // `CommitCommand` starts as null because its lambda must capture `form`, and C# does
            // not allow a local to be used inside its own initializer.
            var form = new ApplicationForm(model)
            {
                Title = "Add household member",
                CloseButtonText = "Cancel",
                CommitButtonText = "Ok",
                Pages = [],
                CommitCommand = null
            };

            // `form` exists now, so the commit lambda can capture it. It passes the form to
            // `DefaultCloseActionForSubForm`, which does the work when the user taps "Ok".
            form.CommitCommand = new Command(() =>
            {
                form.DefaultCloseActionForSubForm(form);
            });

            // The "Cancel" button routes to `DefaultCancelActionForSubForm` with the same captured
            // form, mirroring the commit wiring.
            form.CloseCommand = new Command(() =>
            {
                form.DefaultCancelActionForSubForm(form);
            });

            // Pages are appended in order: Details, Relationship, Property, Income.
            form.Pages.Add(
                new ApplicationPage
                {
                    Title = "Details",
                    Entries =
                    {
                        new TextEntry
                        {
                            // Every entry on this page is required and unconditional. The date
                            // pickers differ only in their initial date: `Defaults.DateOfBirth`
                            // for birth, and `DateTime.Today` as read when `Create` runs for the
                            // move-in date.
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
                            Placeholder = "Gender",
                            IsRequired = true,
                            Items = model.GenderTypes,
                            DisplayMember = nameof(PickerItem.Name),
                            Validatable = model.Tenant.Gender
                        },
                        new PickerEntry
                        {
                            Placeholder = "Does this person identify as:",
                            IsRequired = true,
                            Items = model.IndigenousOrigins,
                            DisplayMember = nameof(PickerItem.Name),
                            Validatable = model.Tenant.IndigenousOrigin
                        },
                        new DateEntry
                        {
                            Placeholder = "Date they move in?",
                            IsRequired = true,
                            Validatable = model.Tenant.DateMoveIn,
                            DefaultDate = DateTime.Today
                        }
                    }
                });

            // In the name entry on this page, the `IsVisibleDelegate` ignores its `m` argument and
            // reads `model` from the closure. It shows only when the selected additional
            // relationship has `Id` 5 or 6. With nothing selected, `Value?.Id` is null, both
            // comparisons are false, and the entry stays hidden.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Relationship",
                Entries =
                {
                    new PickerEntry
                    {
                        // The first two pickers draw from different lists,
                        // `RelationToTenantOptions` and `PartnerOrChildOptions`. Their selections
                        // are stored in separate fields, `BasicRelationship` and
                        // `AdditionalRelationship`.
                        Placeholder = "Their relationship to the legal tenant?",
                        IsRequired = true,
                        Items = model.RelationToTenantOptions,
                        DisplayMember =
                            nameof(PickerItem.Name),
                        Validatable = model.Tenant.BasicRelationship,
                    },
                    new PickerEntry
                    {
                        Placeholder = "Their relationship with other household members",
                        IsRequired = true,
                        InfoText =
                            "Include any other people you may be adding as part of this request.",
                        Items = model.PartnerOrChildOptions,
                        DisplayMember =
                            nameof(PickerItem.Name),
                        Validatable = model.Tenant.AdditionalRelationship
                    },
                    new TextEntry
                    {
                        Placeholder = "What is that person's name?",
                        InfoText = "The name of the person that this additional person is related to.",
                        IsRequired = true,
                        Validatable = model.Tenant.AdditionalRelationshipWho,
                        IsVisibleDelegate = m => (
                            (model.Tenant.AdditionalRelationship.Value?.Id == 5)
                        || (model.Tenant.AdditionalRelationship.Value?.Id == 6))
                    },
                    new PickerEntry
                    {
                        Placeholder = "Days per week this person will stay in your home?",
                        IsRequired = true,
                        DisplayMember =
                            nameof(PickerItem.Name),
                        Items = model.DaysPerWeek,
                        Validatable = model.Tenant.NumberOfDays
                    }
                }
            });

            // Both asset entries use the same condition: they appear only when the `OwnsProperty`
            // selection has `Id` 1. For example, picking an item whose `Id` is 2 hides the asset
            // type and value entries together.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Property",
                Entries =
                {
                    new PickerEntry
                    {
                        // The value entry uses a numeric keyboard and `ReturnType.Done`, while the
                        // text entry above it uses the default keyboard.
                        Placeholder =
                            "Do they own or part own any type of property in Australia or overseas? ",
                        IsRequired = true,
                        InfoText =
                            "This includes residential (e.g. house, unit, townhouse), commercial and industrial property, vacant land (rural and residential) and manufactured/transportable homes.",
                        Items = model.YesNoTypes,
                        DisplayMember = nameof(PickerItem.Name),
                        Validatable = model.Tenant.OwnsProperty
                    },
                    new TextEntry
                    {
                        Placeholder = "Asset type?",
                        IsRequired = true,
                        Validatable = model.Tenant.AssetType,
                        IsVisibleDelegate = m => (
                            model.Tenant.OwnsProperty
                            .Value?.Id == 1)
                    },
                    new TextEntry
                    {
                        Placeholder = "Value of asset?",
                        IsRequired = true,
                        Validatable = model.Tenant.AssetValue,
                        Keyboard = Keyboard.Numeric,
                        IsVisibleDelegate = m => (
                            model.Tenant.OwnsProperty
                            .Value?.Id == 1),
                        ReturnType = ReturnType.Done
                    }
                }
            });

            // Two entries on this page are conditional, and each is indented one level under the
            // picker that controls it. Free-text income type shows when `IncomeTypePicker` has
            // `Id` 1. The CRN shows when `ReceivesCentrelink` has `Id` 1. Weekly income is
            // unconditional and takes a numeric keyboard.
            form.Pages.Add(new ApplicationPage
            {
                Title = "Income",
                Entries =
                {
                    new PickerEntry
                    {
                        // Only the picker's selection is stored in `IncomeTypePicker`. The
                        // free-text `IncomeType` is a separate field, filled only when the
                        // indented entry is shown.
                        Placeholder = "Type of income this person receives?",
                        InfoText =
                            "If the person receives multiple income types (e.g. they receive wages and Parenting Payment, a pension, superannuation, child support or Family Tax Benefit), select their main income type here but provide evidence of all income they receive.",
                        IsRequired = true,
                        Items = model.TypesOfIncome,
                        DisplayMember = nameof(PickerItem.Name),
                        Validatable = model.Tenant.IncomeTypePicker,
                        Margin = new Thickness(0, 5)
                    },
                    new TextEntry
                    {
                        Placeholder = "Type of income?",
                        Indent = 1,
                        IsRequired = true,
                        Validatable = model.Tenant.IncomeType,
                        IsVisibleDelegate = m => (
                            model.Tenant.IncomeTypePicker.Value?.Id == 1),
                        Margin = new Thickness(0, 5)
                    },
                    new TextEntry
                    {
                        Placeholder = "Their gross weekly income (before tax)?",
                        IsRequired = true,
                        Validatable = model.Tenant.WeeklyIncome,
                        Keyboard = Keyboard.Numeric,
                        Margin = new Thickness(0, 5)
                    },
                    new PickerEntry
                    {
                        Placeholder = "Does the person receive a Centrelink payment?",
                        IsRequired = true,
                        Items = model.YesNoTypes,
                        DisplayMember = nameof(PickerItem.Name),
                        Validatable = model.Tenant.ReceivesCentrelink,
                        Margin = new Thickness(0, 5)
                    },
                    new TextEntry
                    {
                        IsVisibleDelegate = m => (
                            model.Tenant.ReceivesCentrelink
                                .Value?.Id == 1),
                        Indent = 1,
                        Placeholder = "Their Customer Reference Number (CRN)?",
                        IsRequired = true,
                        Validatable = model.Tenant.CRN,
                        ReturnType = ReturnType.Done
                    }
                }
            });


            // This runs after every page and entry exists, so all the `IsVisibleDelegate` closures
            // are in place. When an existing model is passed in, the delegates read its current
            // selections. With a new model, the selections have not been made yet, so under the
            // null checks above the conditional entries start hidden.
            form.CheckVisibility();

            // `Configure(false)` returns the form to the caller, which receives it already wired
            // with both commands and all four pages.
            return form.Configure(false);
        }
    }
}

/*
 * Builds a two-page sub-form that records which household member is leaving and when, bound to a
 * RemoveHouseholdMemberAddMemberModel. Create reuses the model it is given or makes a new one. It
 * wires both buttons to the form's default sub-form helpers, then adds a details page and a
 * tenancy page, runs the visibility checks once and returns the configured form. Every entry edits
 * a model field directly. The Form 13 notice depends on the legal-tenant answer.
 */
using FreshMvvm.Maui;
using PublicHousingApp.Classes;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;
using System.Collections.ObjectModel;
using Command = Microsoft.Maui.Controls.Command;

namespace PublicHousingApp.ApplicationForms;
/// <summary>
/// Only a static factory is declared here, and what it returns is an ApplicationForm built inside
/// it, not an instance of this class.
/// </summary>
public class RemoveMemberSubApplicationForm : ApplicationFormBase
{
    public static ApplicationForm Create(IAnalyticsService analytics,
                                                        IFileService fileService,
                                                        global::Controls.UserDialogs.Maui.IUserDialogs dialogs,
                                                        IWebService webService,
                                                        List<Suburb> suburbs,
                                                        IPageModelCoreMethods coreMethods,
                                                        RemoveHouseholdMemberAddMemberModel model = null)
    {
        // With a null argument a fresh model is created, so the entries below always have fields
        // to bind to. A supplied model makes the entries show and edit its current values.
        model = model ?? new RemoveHouseholdMemberAddMemberModel();
      
        // CommitCommand is set after construction because its lambda captures form, which cannot
        // be referenced inside its own object initializer.
        var form = new ApplicationForm(model)
        {
            Title = "Remove household member",
            CloseButtonText = "Cancel",
            CommitButtonText = "Ok",
            Pages = new ObservableCollection<ApplicationPage>(),
            CommitCommand = null
        };

        // Both buttons pass the form itself to the shared sub-form helpers, so those helpers act
        // on this specific instance.
        form.CommitCommand = new Command(() =>
        {

            // success
            form.DefaultCloseActionForSubForm(form);

        });

        form.CloseCommand = new Command(() =>
        {
            form.DefaultCancelActionForSubForm(form);

        });

        #region Page 1

        form.Pages.Add(new ApplicationPage
        {
            Title = "Details",
            Entries =
            {
                   new TextEntry
                    {
                        // Validatable is the model field itself, so typed values land in
                        // model.Tenant, and IsRequired marks the field as needing a value.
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
                }
        });

        #endregion

        #region Page 2

        form.Pages.Add(new ApplicationPage
        {
            Title = "Tenancy",
            Entries =
            {
                 new DateEntry
                    {
                        // The move-out date starts at the day the form is built.
                        Placeholder = "When did they move out?",
                        IsRequired = true,
                        Validatable = model.Tenant.DateMoveOut,
                        DefaultDate = DateTime.Today
                    },
                    
                   new PickerEntry
                    {
                        Placeholder = "Is this person a legal tenant?",
                        InfoText = "i.e. did they sign the State Tenancy Agreement?",
                        Items = model.YesNoTypes,
                        DisplayMember = "Name",
                        Validatable = model.IsLegalTenant,
                        IsRequired = true
                    },
                    
                     new TitleEntry
                    {
                        Text = "They must complete a Residential Tenancies Authority (RTA) - Notice of Intention to Leave form (Form 13).",
                        TitleType = TitleType.Subtitle,
                        Indent = 1,
                        IsVisibleDelegate = (m) =>
                        {
                            // The notice shows only when the chosen yes/no item has Id 1. With
                            // nothing picked, Value is null, ?. yields null, and null == 1 is
                            // false, so the notice stays hidden.
                            return model.IsLegalTenant.Value?.Id == 1;
                        }
                    },
                }
        });

        #endregion

        // Evaluates the visibility delegates before display, so the notice starts hidden or shown
        // according to the model's current answer.
        form.CheckVisibility();

        // false is passed whether or not a model was supplied, unlike the settings form, which
        // passes whether a saved model was loaded.
        return form.Configure(false);
    }
}

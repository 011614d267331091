/*
 * Builds the settings screen. It tries to restore a saved SettingsModel, falling back to a new
 * one, and on a load failure it reports to analytics, alerts the user and tries to delete the
 * stored copy. The opt-out switch is seeded from the inverted AnalyticsEnabled preference. A
 * change handler writes each change back to that preference and to the analytics service. Save and
 * Cancel both just pop the page. The single page offers relaunching onboarding, the tracking
 * switch and the app version.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Shared.PageModels.OnBoarding;
using PublicHousingApp.Utilities;
using System.Collections.ObjectModel;
using Command = Microsoft.Maui.Controls.Command;
using Preferences = Microsoft.Maui.Storage.Preferences;

namespace PublicHousingApp.ApplicationForms;

public static class SettingsApplicationForm
{
    public static async Task<ApplicationForm> Create(IAnalyticsService analytics, IFileService fileService)
    {
        // Starting at null means a throwing load leaves model null, so the fallback below still
        // produces a fresh one.
        SettingsModel model = null;
        bool isSavedModel;

        try
        {
            model = await fileService.LoadModel<SettingsModel>();
        }
        catch (Exception x)
        {
            analytics.TrackEvent("Error loaing saved SettingsApplicationForm", "", "");
            analytics.SetException(x);
            await AcrCustom.GetAcrDialog().AlertAsync("Error loading saved form.");

            try
            {
                // Deleting the unreadable copy stops the same load from failing next time. A
                // failed delete is only reported, so Create still returns a form.
                await fileService.DeleteModel<SettingsModel>();
            }
            catch (Exception x2)
            {
                analytics.SetException(x2);
            }
        }

        // Records whether storage produced a model before the fallback replaces null. The flag is
        // later handed to Configure.
        isSavedModel = model != null;
        model = model ?? new SettingsModel();

        #region Setup methods to listen/update preference changes
        // The preference stores "enabled" and the model stores "opt out", hence the negation. A
        // missing key defaults to true, leaving the switch off. This overrides whatever value a
        // loaded model held.
        model.OptOutOfTracking.Value = !Preferences.Get("AnalyticsEnabled", true);

        // Each PropertyChanged raised by OptOutOfTracking writes the negated value to the
        // preference and then passes it to the analytics service.
        model.OptOutOfTracking.PropertyChanged += async (sender, args) =>
        {
            Preferences.Set("AnalyticsEnabled", !model.OptOutOfTracking.Value);

            // Update the tracking
            await analytics.SetIsEnabled(!model.OptOutOfTracking.Value);
        };
        #endregion

        var form = new ApplicationForm(model)
        {
            Title = "Settings",
            CommitButtonText = "Save",
            CloseButtonText = "Cancel",
            Pages = new ObservableCollection<ApplicationPage>()
        };

        #region back button

        // Both buttons only pop the page. The tracking choice has already been applied by the
        // change handler as the switch moved.
        form.CommitCommand = new Command(() =>
        {
            // Go back
            form.CoreMethods.PopPageModel();
        });

        #endregion

        #region cancel
        // Setup cancel command
        form.CloseCommand = new Command(() =>
        {
            // Go back
            form.CoreMethods.PopPageModel();
        });
        #endregion

        #region Page 1

        form.Pages.Add(new ApplicationPage
        {
            Title = "General",
            Entries =
            {
                new TitleEntry
                {
                    Text="General application settings",
                    TitleType = TitleType.Title,
                    Margin = new Thickness(0,0,0,30)
                },

                new ButtonEntry
                {
                    Text = "Show onboarding screens",
                    InfoText = "These forms give you a general introduction to the app and are shown the first time you use it. This lets you show them again.",
                    Command = new Command(() =>
                    {
                        // Starts onboarding from its first page by replacing the app's current
                        // page, rather than pushing onto this form's navigation.
                        var page = new BoardingOne(analytics);
                        App.SetCurrentPage(page);
                    }),
                },

                new SwitchEntry
                {
                    Text="Opt out of tracking?",
                    InfoText = "We collect anonymous information about how you use the app. This is just used so we can better understand how people use the app so we can improve it. No personal information is shared in this tracking data. If you would like to opt-out of sending that usage data then just switch this on.",
                    Validatable=model.OptOutOfTracking
                },

                new TitleEntry
                {
                    Text="Application Version",
                    TitleType = TitleType.Title
                },

                new TitleEntry
                {
                    TitleType = TitleType.Note,
                    Text = App.AppVersion
                },
            }
        });

        #endregion

        // isSavedModel tells Configure whether the model came from storage or was newly created.
        return form.Configure(isSavedModel);
    }
}

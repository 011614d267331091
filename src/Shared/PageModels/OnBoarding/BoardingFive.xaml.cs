/*
 * Last onboarding page: finish and skip log different analytics actions before swapping in the
 * main page, and a third button opens the maintenance request address externally.
 */
using Microsoft.Maui.ApplicationModel;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.Shared.PageModels.OnBoarding;

public partial class BoardingFive : ContentPage
{
	public BoardingFive(IAnalyticsService analytics)
    {
		InitializeComponent();

        btnFinish.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "Finish", "");
            App.SetMainPage();
        });

        btnSkip.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "CloseEarly", "");
            App.SetMainPage();
        });

        btnReqMaint.Command = RequestMaintenanceCommand;
    }

    /// <summary>
    /// Every read returns a new Command, so the constructor's single read is what the button keeps.
    /// </summary>
    public Command RequestMaintenanceCommand
    {
        get
        {
            return new Command(async () =>
            {
                // UriKind.Absolute makes the Uri constructor throw if the configured address is
                // relative.
                await Launcher.OpenAsync(new Uri(UrlConfiguration.RequestForMaintenanceUrl, UriKind.Absolute));
            });
        }
    }
}

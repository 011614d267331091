/*
 * Fourth onboarding page that wires three buttons: skip logs an analytics event and opens the main
 * page, next logs one and shows BoardingFive with the same analytics service, and app info opens
 * an external page.
 */
using System.Diagnostics.CodeAnalysis;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.Shared.PageModels.OnBoarding;

public partial class BoardingFour : ContentPage
{
    public BoardingFour(IAnalyticsService analytics)
    {
        // Must run first, since it creates the buttons used below.
        InitializeComponent();
        btnSkip.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "CloseEarly" , "");
            App.SetMainPage();
        });

        btnNext.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "Next", "");
            App.SetCurrentPage(new BoardingFive(analytics));
        });
              
        BtnAppInfo.Command = AppInfoCommand;


    }

    /// <summary>
    /// Each read builds a new Command.
    /// </summary>
    public Command AppInfoCommand
    {
        get
        {
            return new Command(async () =>
            {
                await Launcher.OpenAsync(new Uri(UrlConfiguration.AppInfoPageUrl));
            });
        }
    }
}

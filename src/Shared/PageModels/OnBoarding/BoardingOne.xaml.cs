/*
 * First onboarding screen: it records a page view, Next logs an event and opens the second screen
 * with the same analytics service, and either skip button logs an early close and opens the main
 * page.
 */
#nullable enable
using PublicHousingApp.Services;


namespace PublicHousingApp.Shared.PageModels.OnBoarding;

public partial class BoardingOne : ContentPage
{
    public BoardingOne(IAnalyticsService analytics)
    {
        InitializeComponent();
        analytics.SetPageView("OnBoarding");

        btnNext.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "Next", "");
            App.SetCurrentPage(new BoardingTwo(analytics));
        });

        // Both skip buttons share one Command instance, so either of them logs the same CloseEarly
        // event.
        btnnextinDesc.Command = btnSkip.Command = new Command(() => {
            analytics.TrackEvent("Onboarding", "CloseEarly", "");
            App.SetMainPage();
        });

    }
}

using PublicHousingApp.Services;

namespace PublicHousingApp.Shared.PageModels.OnBoarding;

/// <summary>
/// Onboarding screen two: Next leads to screen three, Skip back to the main tabs.
/// </summary>
public partial class BoardingTwo : ContentPage
{
    public BoardingTwo(IAnalyticsService analytics)
    {
        InitializeComponent();
        btnNext.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "Next", "");
            App.SetCurrentPage(new BoardingThree(analytics));
        });

        btnSkip.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding", "CloseEarly", "");
            App.SetMainPage();
        });
    }
}

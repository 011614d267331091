/*
 * Third onboarding page: Next logs an event and opens the fourth page, while Skip logs a
 * close-early event and opens the main page.
 */
using PublicHousingApp.Services;

namespace PublicHousingApp.Shared.PageModels.OnBoarding;

public partial class BoardingThree : ContentPage
{
    public BoardingThree(IAnalyticsService analytics)
    {
        
        // Runs first because it creates btnNext and btnSkip from the XAML.
        InitializeComponent();
        this.btnNext.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding",
                "Next",
                "");
            App.SetCurrentPage(new BoardingFour(analytics));
        });

        this.btnSkip.Command = new Command(() =>
        {
            analytics.TrackEvent("Onboarding",
                "CloseEarly",
                "");
            App.SetMainPage();
        });
    }

}

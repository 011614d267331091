/*
 * Shows an onboarding page with its navigation bar hidden. Its binding context is a page model
 * built from the injected analytics service, and the page's own NextCommand forwards to that
 * model's NextCommand.
 */
using PublicHousingApp.PageModels;
using PublicHousingApp.Services;

namespace PublicHousingApp.Pages;

public partial class OnBoardingBarcodePage : ContentPage
{
	public OnBoardingBarcodePage(IAnalyticsService analyticsService)
	{
		NavigationPage.SetHasNavigationBar(this, false);

		InitializeComponent();

        AnalyticsService = analyticsService;


        // The model is given the same analytics service that the page exposes through its
        // property.
        BindingContext = new OnBoardingBarcodePageModel(AnalyticsService);
	}

    public Command NextCommand
    {
        get
        {
            // A new Command is built on each read. It throws if BindingContext is no longer an
            // OnBoardingBarcodePageModel.
            return new Command(() =>
            {
                ((OnBoardingBarcodePageModel)BindingContext).NextCommand.Execute(null);
            });
        }
    }

	public IAnalyticsService AnalyticsService { get; }

	protected override bool OnBackButtonPressed()
    {
		return base.OnBackButtonPressed();
	}

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
    }
}

/*
 * Builds the app's main screen in the constructor: a bottom tab controller with five tabs, laid
 * out once, placed at the bottom on Android and exposed through MainPage, while the first
 * construction in the process also reads the first-launch flag.
 */
using PublicHousingApp.Controls.Controls;
using PublicHousingApp.PageModels;
using PublicHousingApp.Services;

namespace PublicHousingApp.Shared.Pages.Onboarding
{
    public class LandingPage : BasePageModel
    {
        /// <summary>
        /// This static flag is separate from the one in ContentViewOnBoard1Model, so each class
        /// reads the first-launch flag once per process.
        /// </summary>
        private static bool hasShownOnboarding;

        public LandingPage(IAnalyticsService analyticsService)
            : base(analyticsService)
        {
            var tabbedPage = new FreshBottomTabbedNavigationController
            {
                BarTextColor = Colors.White,
                BarBackgroundColor = Color.FromRgb(167, 2, 64)
            };

            // Five tabs are added in this order, each bound to the page model named by its type
            // argument, with a title and an icon file.
            tabbedPage.AddTab<HomePageModel>("Home", "home.png", null);
            tabbedPage.AddTab<PublicHousingPageModel>("Services", "form.png", null);
            tabbedPage.AddTab<ContactUsPageModel>("Contacts", "info2.png", null);
            tabbedPage.AddTab<ExternalLinksPageModel>("Information", "externalLink.png", null);
            tabbedPage.AddTab<ExtrasPageModel>("More", "more.png", null);


            // toolbar hack
            tabbedPage.Layout(new Rect(0.0, 0.0, 100.0, 100.0));

            Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(tabbedPage.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>(), Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);

            if (hasShownOnboarding == false)
            {
                hasShownOnboarding = true;
                // Check welcome screen
                _ = VersionTracking.Default.IsFirstLaunchEver;
            }

            MainPage = tabbedPage;
        }

        /// <summary>
        /// The main tabs, which the app's window shows.
        /// </summary>
        public Page MainPage { get; }

        public override string PageTitle { get; set; } = "Tenant Assist";
    }
}

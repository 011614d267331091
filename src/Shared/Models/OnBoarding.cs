/*
 * Page model for the first onboarding view with a notifying title that, on the first appearance in
 * the process, reads the platform first-launch flag; IntroScreenModel only holds one intro
 * screen's title, image and description.
 */
using System;

namespace PublicHousingApp.Shared.Models
{
    class ContentViewOnBoard1Model : PublicHousingApp.PageModels.BasePageModel
    {
        /// <summary>
        /// Static, so shared by all instances: once any instance has appeared, the block in
        /// ViewIsAppearing is skipped for the rest of the process.
        /// </summary>
        private static bool hasShownOnboarding;

        public ContentViewOnBoard1Model(Services.IAnalyticsService analytics) : base(analytics)
        {
        }

        string pageTitle = "";
        public override string PageTitle { get
            {
                return pageTitle;
            }
            set
            {
                if (string.Equals(pageTitle, value, StringComparison.Ordinal))
                    return;
                pageTitle = value;
                // Raised only after the field is updated, so listeners reading PageTitle see the
                // new title.
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // check we havent shown onboarding already
            if (hasShownOnboarding == false)
            {
                hasShownOnboarding = true;
                // Check welcome screen
                _ = Microsoft.Maui.ApplicationModel.VersionTracking.Default.IsFirstLaunchEver;
            }
        }
    }


    public class IntroScreenModel
    {
        public string IntroTitle { get; set; }
        public string IntroImage { get; set; }
        public string IntroDescription { get; set; }

        public IntroScreenModel()
        {
        }
    }
}

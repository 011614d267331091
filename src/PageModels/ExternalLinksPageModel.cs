/*
 * Shows a page of web links whose address comes from UrlConfiguration. The first time each
 * instance appears, it also shows a one-off alert pointing to the website.
 */
using FreshMvvm.Maui;
using PublicHousingApp.Classes;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using Microsoft.Maui;
using Controls.UserDialogs.Maui;
using System;

namespace PublicHousingApp.PageModels
{
    public class ExternalLinksPageModel : BasePageModel
    {
        private string title = "Web Links";

        public override string PageTitle
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        public ExternalLinksPageModel(IAnalyticsService analytics) : base (analytics)
        {
        }

        /// <summary>
        /// Per instance, so a newly created page model shows the alert again.
        /// </summary>
        bool _hasShownMessage = false;

        /// <summary>
        /// Read on every access, so it always matches the current configured address.
        /// </summary>
        public string WebAddress
        {
            get => UrlConfiguration.ExternalLinksUrl;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing (sender, e);

            // The flag is set before the alert, so only the first appearance of this instance
            // shows it.
            if (!_hasShownMessage)
            {
                _hasShownMessage = true;

                AcrCustom.GetAcrDialog().Alert ("Visit our website for more information about your public housing tenancy");
            }
        }
    }
}

/*
 * Supplies the shared base for the app's page models: a loading flag tied to a global loading
 * dialog, a loading message, an abstract title, page-view analytics and reflection-based
 * validation. Loading changes show or hide the dialog only after the page has first appeared. The
 * analytics service and the suburb list are static, so all page models share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm.Maui;
using PublicHousingApp.Classes;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;
using System.Reflection;
using PublicHousingApp.Extensions;
using PublicHousingApp.Validation;

namespace PublicHousingApp.PageModels
{
    public abstract class BasePageModel : FreshBasePageModel
    {
        bool isLoadingData;
        public bool IsLoadingData
        {
            get => isLoadingData;
            set
            {
                if (isLoadingData == value)
                    return;

                isLoadingData = value;
                RaisePropertyChanged(nameof(IsLoadingData));
            }
        }

        string loadingDataMessage = "Working...";
        public string LoadingDataMessage
        {
            get => loadingDataMessage;
            set
            {
                if (string.Equals(loadingDataMessage, value, StringComparison.Ordinal))
                    return;

                loadingDataMessage = value;
                RaisePropertyChanged(nameof(LoadingDataMessage));
            }
        }

        /// <summary>
        /// Until the first ViewIsAppearing, changes to IsLoadingData only update the property and
        /// show no dialog.
        /// </summary>
        protected bool PageHasBeenShown = false;
        /// <summary>
        /// Records that this page model showed the loading dialog, so it hides only a dialog it
        /// opened itself.
        /// </summary>
        bool loadingScreen;
        bool LoadingScreen
        {
            get => loadingScreen;
            set
            {
                if (loadingScreen == value)
                    return;

                loadingScreen = value;
                RaisePropertyChanged(nameof(LoadingScreen));
            }
        }

        public abstract string PageTitle { get; set; }

        /// <summary>
        /// Static, so each constructor overwrites it and every page model uses the instance passed
        /// most recently.
        /// </summary>
        protected static IAnalyticsService Analytics;

        protected BasePageModel(IAnalyticsService analytics)
        {
            Analytics = analytics;

            this.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "IsLoadingData" && PageHasBeenShown)
                {
                    if (IsLoadingData)
                    {
                        // The message is read when loading starts. Changing LoadingDataMessage
                        // later does not update a dialog that is already showing.
                        AcrCustom.GetAcrDialog().ShowLoading(LoadingDataMessage);
                        LoadingScreen = true;
                    }
                    else
                    {
                        // HideHud runs only if this page model showed the loading dialog, once
                        // for each time it showed it.
                        if (LoadingScreen)
                        {
                            AcrCustom.GetAcrDialog().HideHud();
                            LoadingScreen = false;
                        }
                    }
                }
            };
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            PageHasBeenShown = true;
            // Re-raised so that a load started before the page appeared now shows its dialog.
            RaisePropertyChanged(nameof(IsLoadingData));

            // Falls back to the class name when there is no title.
            Analytics.SetPageView(PageTitle ?? GetType().Name);
        }

        /// <summary>
        /// Uses reflection to check every runtime property, public or not, whose type implements
        /// IValidity. Such a property must be non-null here, since its value is cast and called
        /// directly.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;

            foreach (PropertyInfo p in GetType().GetRuntimeProperties())
            {
                if (p.PropertyType.GetInterfaces().Contains(typeof(IValidity)))
                {
                    // Does not stop at the first failure, so every such property gets validated
                    // and the result is false if any one fails.
                    if (!((IValidity)p.GetValue(this)).Validate())
                        isValid = false;
                }
            }

            return isValid;
        }
        /// <summary>
        /// Static list shared by all page models; ContactUsPageModel passes it when it creates a
        /// question form.
        /// </summary>
        public static List<Suburb> Suburbs { get; set; }
    }
}

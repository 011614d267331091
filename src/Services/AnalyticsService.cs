/*
 * Forwards page views, custom events and handled exceptions to App Center Analytics and Crashes,
 * and switches App Center collection on or off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PublicHousingApp.DataServices;
using System;

namespace PublicHousingApp.Services;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

public class AnalyticsService : IAnalyticsService
{
    public void SetPageView(string name)
    {
        Analytics.TrackEvent($"Page View - {name}");
    }

    /// <summary>
    /// Records nothing; only the Exception overload reports to Crashes.
    /// </summary>
    public void SetException(string message, bool isFatal)
    {
    }

    public void SetException(Exception ex, bool isFatal = false)
    {
        // IsFatal is sent as the string "True" or "False" because event properties are
        // string-to-string.
        Crashes.TrackError(ex, new Dictionary<string, string> {{ "IsFatal", isFatal.ToString() } });
    }

    public void TrackEvent(string category, string action, string label)
    {
        Analytics.TrackEvent(category, new Dictionary<string, string>
        {
            { "Action", action },
            { "Label", label}
        });
    }

    public async Task SetIsEnabled(bool enabled)
    {
        await AppCenter.SetEnabledAsync(enabled);
    }
}

using System;
using System.Text.RegularExpressions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PublicHousingApp.Extensions;
namespace PublicHousingApp.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ExternalLinksPage
{
    public ExternalLinksPage()
    {
        // The page draws its own header row with the back button, so the navigation bar is hidden.
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        WebView.Navigating += (s, e) =>
        {
            // Any URL that fails the government check (a gov.au host or the page's own host),
            // including relative, non-HTTP(S) or unparsable ones, is handed to the device and the
            // in-app navigation is cancelled.
            if (!IsGovernmentAddress(e.Url))
            {
                try
                {
                    // Not waited for: the launcher may need this UI thread to open the address.
                    Launcher.OpenAsync(new Uri(e.Url)).RunForget();
                }
                catch (Exception)
                { 
                    // Do Nothing
                }

                e.Cancel = true;
            }
        };
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        WebView.GoBack();
    }

    private static bool IsGovernmentAddress(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            return false;
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return false;
        var host = uri.Host;
        // Matches "gov.au" itself or any subdomain, and the host of the page's own address;
        // "evilgov.au" fails because the suffix must start with a dot.
        return host.Equals("gov.au", StringComparison.OrdinalIgnoreCase)
            || host.EndsWith(".gov.au", StringComparison.OrdinalIgnoreCase)
            || host.Equals(new Uri(Utilities.UrlConfiguration.ExternalLinksUrl).Host, StringComparison.OrdinalIgnoreCase);
    }
}

/*
 * Drives the app's Contacts, Services, More and Information tabs on the shared Phone fixture and
 * checks what each row or page writes to the captured console. Each test picks a tab with ShowTab
 * and taps rows through TapRow, which sets the list's selected item by reflection. Before acting,
 * a test notes the output length as a mark, so Since(mark) searches only text written afterwards.
 * When a tap asks a question, its answer is queued with Answer before the tap. All classes in the
 * Phone collection share one phone, so the saved contacts file and the analytics preference that
 * these tests change carry over to later tests.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.PageModels;
using PublicHousingApp.Pages;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.Tests;

[Collection("Phone")]
public class OtherTabsTests
{
    /// <summary>
    /// The same Phone instance is handed by xUnit to every test class in the Phone collection.
    /// </summary>
    readonly Phone _phone;

    public OtherTabsTests(Phone phone) => _phone = phone;

    /// <summary>
    /// A tap on the row, as the list sets it; the selection clears again.
    /// </summary>
    void TapRow(object menu, string row)
    {
        // Reflection lets TapRow work with any page model that exposes Items and
        // SelectedMenuListItem. If either property is missing, GetProperty returns null and the
        // next call throws.
        var items = (MenuListItem[])menu.GetType().GetProperty("Items").GetValue(menu);
        var selected = menu.GetType().GetProperty("SelectedMenuListItem");
        // The selection is set on the main loop, where the row's action runs. Single throws when
        // no row, or more than one, has this text.
        _phone.OnMain(() => selected.SetValue(menu, items.Single(i => i.Text == row)));
        // The model is expected to reset the selection after acting on it, which lets a later tap
        // on the same row fire again.
        Assert.Null(_phone.OnMain(() => selected.GetValue(menu)));
    }

    [Fact]
    public async Task EmergencyContactsOfferTheSavedContactsElseTheBuiltInList()
    {
        // Fetching the contacts first writes contacts.json, so the first two taps offer the saved
        // list rather than the built-in one.
        var contacts = _phone.ShowTab<ContactUsPageModel>("Contacts");
        await new PublicHousingApp.Services.WebService(new PublicHousingApp.DataServices.FileService()).GetEmergencyContacts();
        // Output only grows, so its current length marks where the text from this tap begins.
        var mark = _phone.Output.Length;
        // The answer is queued before the tap because the choice prompt reads a console line, and
        // ScriptedInput waits up to five seconds for it. Here the choice is picked by its number.
        _phone.Answer("2");
        TapRow(contacts, "Emergency contacts");
        _phone.WaitForOutput(mark, "[Open] tel:1800811811");
        // The prompt heading and the numbered fourth row show that the saved list was offered.
        Assert.Contains("[Choose] Emergency contacts: If you are in immediate danger call 000 now!", _phone.Output.Since(mark));
        Assert.Contains("  4) Housing help after a disaster", _phone.Output.Since(mark));

        mark = _phone.Output.Length;
        // A choice can also be answered with a row's full text instead of its number. This one
        // opens a web address rather than dialling.
        _phone.Answer("Housing help after a disaster");
        TapRow(contacts, "Emergency contacts");
        _phone.WaitForOutput(mark, "[Open] https://www.housing.example/disaster-help");

        // With the saved file deleted, the next tap falls back to the built-in list, whose first
        // entry dials 000. The file stays deleted for later tests in the run.
        File.Delete(Path.Combine(Phone.DataFolder, "contacts.json"));
        mark = _phone.Output.Length;
        _phone.Answer("1");
        TapRow(contacts, "Emergency contacts");
        _phone.WaitForOutput(mark, "[Open] tel:000");
        Assert.Contains("13QGov (13 74 68)", _phone.Output.Since(mark));
    }

    [Fact]
    public void WebAddressRowsOpenTheirAddresses()
    {
        // One mark covers all eight taps. WaitForOutput searches everything after it, so the order
        // in which the addresses open is not checked.
        var mark = _phone.Output.Length;
        var services = _phone.ShowTab<PublicHousingPageModel>("Services");
        TapRow(services, "Request maintenance");
        TapRow(services, "Dalrinex housing services finder");
        var contacts = _phone.ShowTab<ContactUsPageModel>("Contacts");
        TapRow(contacts, "Contact us");
        TapRow(contacts, "Feedback");
        TapRow(contacts, "Compliments and complaints");
        var more = _phone.ShowTab<ExtrasPageModel>("More");
        TapRow(more, "Privacy");
        TapRow(more, "Disclaimer");
        TapRow(more, "Copyright");

        // The expected addresses come from UrlConfiguration, and the last three are built by
        // GetHousingSelfServiceGoUrl from a page name.
        foreach (var address in new[]
                 {
                     UrlConfiguration.RequestForMaintenanceUrl, UrlConfiguration.HousingServiceFinderUrl,
                     UrlConfiguration.ContactUsUrl, UrlConfiguration.FeedbackUrl, UrlConfiguration.ComplaintsUrl,
                     UrlConfiguration.GetHousingSelfServiceGoUrl("privacy"), UrlConfiguration.GetHousingSelfServiceGoUrl("disclaimer"),
                     UrlConfiguration.GetHousingSelfServiceGoUrl("copyright"),
                 })
            _phone.WaitForOutput(mark, $"[Open] {address}");
    }

    [Fact]
    public void InformationPageAlertsOnceAndOpensAddressesOutsideGovAuOutside()
    {
        // Restart gives a new host, so this is the first visit to the Information tab in this run.
        _phone.Restart();
        var mark = _phone.Output.Length;
        _phone.ShowTab<ExternalLinksPageModel>("Information");
        _phone.ShowTab<HomePageModel>("Home");
        _phone.ShowTab<ExternalLinksPageModel>("Information");
        var page = (ExternalLinksPage)_phone.TopPage;
        // Splitting on the alert text gives two pieces when the alert appears exactly once. The
        // tab is visited twice, with Home in between, but it alerts only on the first visit.
        Assert.Equal(2, _phone.Output.Since(mark).Split("[Alert] Visit our website for more information").Length);

        var web = _phone.OnMain(() => page.FindByName<WebView>("WebView"));
        Assert.Equal(UrlConfiguration.ExternalLinksUrl, _phone.OnMain(() => ((UrlWebViewSource)web.Source).Url));

        // The three navigations are to an outside address, an address on the housing site and the
        // page's own start address. Only the first should be cancelled and opened outside the app.
        var outside = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, "https://www.example.com/page");
        var inside = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, "https://www.housing.qld.gov.au/page");
        var own = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, UrlConfiguration.ExternalLinksUrl);
        mark = _phone.Output.Length;
        // SendNavigating raises the WebView's Navigating event as a real navigation would, so the
        // page's handler can set Cancel on each args object.
        _phone.OnMain(() => ((IWebViewController)web).SendNavigating(outside));
        _phone.OnMain(() => ((IWebViewController)web).SendNavigating(inside));
        _phone.OnMain(() => ((IWebViewController)web).SendNavigating(own));

        Assert.True(outside.Cancel);
        Assert.False(inside.Cancel);
        Assert.False(own.Cancel);
        Assert.Contains("[Open] https://www.example.com/page", _phone.Output.Since(mark));
        Assert.DoesNotContain("gov.au/page", _phone.Output.Since(mark));
        Assert.DoesNotContain(UrlConfiguration.ExternalLinksUrl, _phone.Output.Since(mark));
    }

    [Fact]
    public void SettingsStoreTheOptOutAndSwitchAnalytics()
    {
        // Setting the preference to true first makes the test start opted in, whatever earlier
        // tests left behind.
        Preferences.Set("AnalyticsEnabled", true);
        var more = _phone.ShowTab<ExtrasPageModel>("More");
        TapRow(more, "Settings");
        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, "the settings form");
        var page = _phone.TopModel<ApplicationFormPageModel>();
        // The form's first page holds exactly one switch, the opt-out. It reads false while
        // analytics is enabled.
        var optOut = (PublicHousingApp.Validation.ValidatableObject<bool>)page.Form.Pages[0].Entries.OfType<SwitchEntry>().Single().Validatable;
        Assert.False(optOut.Value);
        // The same page also shows the app version, which must read 1.0.0.
        Assert.Contains(page.Form.Pages[0].Entries.OfType<TitleEntry>(), t => t.Text == App.AppVersion && App.AppVersion == "1.0.0");

        // Flipping the switch takes effect immediately: AppCenter is disabled and the preference
        // is stored before the form is committed.
        _phone.OnMain(() => optOut.Value = true);
        _phone.WaitFor(() => !Microsoft.AppCenter.AppCenter.IsEnabled, "analytics off");
        Assert.False(Preferences.Get("AnalyticsEnabled", true));
        var mark = _phone.Output.Length;
        // Committing the form after opting out must not write any AppCenter output.
        _phone.Tap(page.CommitCommand);
        _phone.WaitFor(() => _phone.TopPage is ExtrasPage, "the form closed");
        Assert.DoesNotContain("[AppCenter]", _phone.Output.Since(mark));

        // The next start of the app, on the same phone, stays opted out.
        var start = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "PublicHousingApp.Tests"), "host"), "PublicHousingApp.Host.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        // A separate host process reads the same data folder, because the child process inherits
        // XDG_DATA_HOME. Its dll path is found by swapping the tests folder for host in this
        // test's output directory. Closing its input right away lets it run to the end, and
        // ReadToEnd waits for the process to finish writing. Its output must show the tabs screen
        // and no AppCenter line.
        using (var app = System.Diagnostics.Process.Start(start))
        {
            app.StandardInput.Close();
            var screen = app.StandardOutput.ReadToEnd();
            Assert.Contains("[Screen] tabs", screen);
            Assert.DoesNotContain("[AppCenter]", screen);
        }

        // Reopening Settings reads the stored opt-out, so the switch now shows on.
        TapRow(more, "Settings");
        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, "the settings form");
        page = _phone.TopModel<ApplicationFormPageModel>();
        optOut = (PublicHousingApp.Validation.ValidatableObject<bool>)page.Form.Pages[0].Entries.OfType<SwitchEntry>().Single().Validatable;
        Assert.True(optOut.Value);
        _phone.OnMain(() => optOut.Value = false);
        _phone.WaitFor(() => Microsoft.AppCenter.AppCenter.IsEnabled, "analytics on");
        // The form is closed without committing, yet switching back on has already re-enabled
        // AppCenter and stored true.
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is ExtrasPage, "the form closed");
        Assert.True(Preferences.Get("AnalyticsEnabled", false));
    }
}

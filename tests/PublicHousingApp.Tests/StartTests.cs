/*
 * Checks how the app starts and how its screen changes on the shared phone: the first screen, the
 * order of the tabs, the five onboarding screens reached from Settings or skipped, and one
 * [Screen] line for each change. Onboarding screens replace the window's page rather than being
 * pushed, so buttons are looked up by name on Host.Window.Page and their commands run through Tap.
 * Each onboarding flow must end with a TabbedPage as the window's page again. FirstScreen is
 * captured when the fixture starts the app, so the first-launch check holds whatever order the
 * tests run in.
 */
using PublicHousingApp.PageModels;
using PublicHousingApp.Shared.PageModels.OnBoarding;

namespace PublicHousingApp.Tests;

[Collection("Phone")]
public class StartTests
{
    readonly Phone _phone;

    public StartTests(Phone phone) => _phone = phone;

    [Fact]
    public void FirstLaunchShowsOnboardingThenTheMainTabsWithHomeRunning()
    {
        // FirstScreen was taken on an empty data folder, before any test ran.
        Assert.IsType<BoardingOne>(_phone.FirstScreen);

        var home = _phone.ShowTab<HomePageModel>("Home");
        // The tabs must appear in exactly this order.
        Assert.Equal(new[] { "Home", "Services", "Contacts", "Information", "More" }, _phone.OnMain(() => _phone.Tabs.Children.Select(c => c.Title).ToArray()));
        Assert.NotNull(home.CoreMethods);
        // Home's start-up loading reached the server stand-in: its suburb list was saved.
        _phone.WaitFor(() => File.Exists(Path.Combine(Phone.DataFolder, "contacts.json")), "the emergency contacts saved from the server");
    }
}

[Collection("Phone")]
public class OnboardingTests
{
    readonly Phone _phone;

    public OnboardingTests(Phone phone) => _phone = phone;

    /// <summary>
    /// The button is looked up on the window's page, not TopPage, because onboarding screens are
    /// set as the window's page. When no button has the name, the result is null and reading its
    /// Command throws.
    /// </summary>
    Button Button(string name) => _phone.OnMain(() => ((Page)_phone.Host.Window.Page).FindByName<Button>(name));

    [Fact]
    public void SettingsShowsTheFiveScreensInOrderBackToTheTabs()
    {
        var more = _phone.ShowTab<ExtrasPageModel>("More");
        // Sets the selection directly, which is what TapRow does through reflection.
        _phone.OnMain(() => more.SelectedMenuListItem = more.Items.First(i => i.Text == "Settings"));
        _phone.WaitFor(() => _phone.TopPage.BindingContext is ApplicationFormPageModel, "the settings form");
        var settings = _phone.TopModel<ApplicationFormPageModel>();
        // The settings form's first page holds exactly one button entry, which starts onboarding.
        var show = settings.Form.Pages[0].Entries.OfType<PublicHousingApp.Shared.Classes.ApplicationForms.ButtonEntry>().Single();
        Assert.Equal("Show onboarding screens", show.Text);

        _phone.Tap(show.Command);
        Assert.IsType<BoardingOne>(_phone.OnMain(() => _phone.Host.Window.Page));
        _phone.Tap(Button("btnNext").Command);
        Assert.IsType<BoardingTwo>(_phone.OnMain(() => _phone.Host.Window.Page));
        _phone.Tap(Button("btnNext").Command);
        Assert.IsType<BoardingThree>(_phone.OnMain(() => _phone.Host.Window.Page));
        _phone.Tap(Button("btnNext").Command);
        Assert.IsType<BoardingFour>(_phone.OnMain(() => _phone.Host.Window.Page));

        // One mark serves both waits, since each looks for a different address.
        var mark = _phone.Output.Length;
        _phone.Tap(Button("BtnAppInfo").Command);
        _phone.WaitForOutput(mark, $"[Open] {PublicHousingApp.Utilities.UrlConfiguration.AppInfoPageUrl}");

        _phone.Tap(Button("btnNext").Command);
        Assert.IsType<BoardingFive>(_phone.OnMain(() => _phone.Host.Window.Page));
        _phone.Tap(Button("btnReqMaint").Command);
        _phone.WaitForOutput(mark, $"[Open] {PublicHousingApp.Utilities.UrlConfiguration.RequestForMaintenanceUrl}");

        // Finish must return the window to the tabs, not to the settings form.
        _phone.Tap(Button("btnFinish").Command);
        Assert.IsAssignableFrom<TabbedPage>(_phone.OnMain(() => _phone.Host.Window.Page));
    }

    [Fact]
    public void SkipAndShowMeReturnToTheTabs()
    {
        // The analytics service is taken from the host's services, so the hand-built screens get
        // the same instance as the app.
        var analytics = _phone.Host.MauiApp.Services.GetRequiredService<PublicHousingApp.Services.IAnalyticsService>();
        // Each case builds a new screen, so a button tapped in one case cannot affect the next.
        foreach (var (screen, button) in new (Func<Page>, string)[]
                 {
                     (() => new BoardingOne(analytics), "btnnextinDesc"),
                     (() => new BoardingOne(analytics), "btnSkip"),
                     (() => new BoardingTwo(analytics), "btnSkip"),
                     (() => new BoardingFive(analytics), "btnSkip"),
                 })
        {
            // SetCurrentPage makes the screen the window's page, which is where Button looks.
            _phone.OnMain(() => App.SetCurrentPage(screen()));
            _phone.Tap(Button(button).Command);
            Assert.IsAssignableFrom<TabbedPage>(_phone.OnMain(() => _phone.Host.Window.Page));
        }
    }
}

[Collection("Phone")]
public class ScreenTests
{
    readonly Phone _phone;

    public ScreenTests(Phone phone) => _phone = phone;

    [Fact]
    public void EveryChangeOfTheScreenPrintsOneLine()
    {
        // ShowTab first makes Home the starting tab, and the mark leaves out any earlier output.
        var home = _phone.ShowTab<HomePageModel>("Home");
        var mark = _phone.Output.Length;
        foreach (var title in new[] { "Services", "Contacts", "Home", "More", "Home" })
            _phone.OnMain(() => _phone.Tabs.CurrentPage = _phone.Tabs.Children.First(c => c.Title == title));
        // Pushing the login page inside the Home tab prints a line, as does the pop that follows.
        _phone.Tap(home.AddLoginCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingApp.Pages.LoginPage, "the login page");
        _phone.OnMain(() => ((NavigationPage)_phone.Tabs.CurrentPage).PopAsync(false));
        // The pop is not awaited, so a short sleep lets its line print before the lines are
        // counted.
        Thread.Sleep(200);

        var lines = _phone.Output.Since(mark).Split('\n').Where(l => l.StartsWith("[Screen]")).ToArray();
        // Seven lines are expected: five tab changes, the push and the pop. The sixth line names
        // LoginPage, and the seventh names HomePage after the pop.
        Assert.Equal(7, lines.Length);
        Assert.Contains("Services selected", lines[0]);
        Assert.Contains("Home selected: LoginPage", lines[5]);
        Assert.Contains("Home selected: HomePage", lines[6]);
    }
}

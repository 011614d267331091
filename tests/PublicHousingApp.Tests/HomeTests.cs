/*
 * Drives the running app through the shared Phone fixture to check the Home tab end to end: adding
 * logins, input and server errors, refreshing balances, signing out, barcode panels, the details
 * page, restarts and form prefill. Most tests reach Home through Home() and then add a card with
 * AddLogin, which chains OpenLogin, Fill and a tap on LoginCommand, then waits until the new card
 * is selected. View-model state is read and written inside _phone.OnMain. Later results are polled
 * with WaitFor, or with WaitForOutput from an output mark taken just before a tap. The tests share
 * the saved files under Phone.DataFolder, so some first clear existing logins with SignOutAll and
 * others restore the files they change.
 */
using Newtonsoft.Json.Linq;
using PublicHousingApp.Data;
using PublicHousingApp.PageModels;
using PublicHousingApp.Pages;
using ZXing.Net.Maui.Controls;

namespace PublicHousingApp.Tests;

/// <summary>
/// Joins the "Phone" collection, so these tests share one Phone fixture and do not run in parallel
/// against the same app.
/// </summary>
[Collection("Phone")]
public class HomeTests
{
    readonly Phone _phone;

    public HomeTests(Phone phone) => _phone = phone;

    /// <summary>
    /// The saved list of logins; tests poll its text with WaitFor rather than read it once, because
    /// the write can land after the UI has changed.
    /// </summary>
    static string RentalItemsFile => Path.Combine(Phone.DataFolder, "RentalItems.json");

    HomePageModel Home() => _phone.ShowTab<HomePageModel>("Home");

    /// <summary>
    /// Home's add button, then the login page filled in as typed.
    /// </summary>
    LoginPageModel OpenLogin(HomePageModel home)
    {
        _phone.Tap(home.AddLoginCommand);
        // The tap can return before navigation finishes, so the login page is awaited before its
        // model is taken.
        _phone.WaitFor(() => _phone.TopPage is LoginPage, "the login page");
        var login = _phone.TopModel<LoginPageModel>();
        // The last login used, if any, is filled in off the main thread first.
        if (File.Exists(Path.Combine(Phone.DataFolder, "LastLogin.json")))
            _phone.WaitFor(() => login.RentalAgreementNumber.Value != null, "the last login's fields");
        return login;
    }

    LoginPageModel Fill(LoginPageModel login, string first, string surname, string agreement, DateTime? birth)
    {
        // All four fields are set in one main-thread call, so the form is complete before the next
        // tap; the model is returned for chaining.
        _phone.OnMain(() =>
        {
            login.FirstName.Value = first;
            login.Surname.Value = surname;
            login.RentalAgreementNumber.Value = agreement;
            login.DateOfBirth.Value = birth;
        });
        return login;
    }

    /// <summary>
    /// A null birth becomes a fixed date. The wait needs both Home on top and the selected card
    /// holding this agreement, which tells this login apart from any earlier card.
    /// </summary>
    RentalPayment AddLogin(HomePageModel home, string agreement = "100200300", DateTime? birth = null)
    {
        var login = Fill(OpenLogin(home), "Jo", "Citizen", agreement, birth ?? new DateTime(1980, 5, 17));
        _phone.Tap(login.LoginCommand);
        _phone.WaitFor(() => _phone.TopPage is HomePage && home.SelectedItem?.RentalAgreementNumber == agreement, "the new card on Home");
        // This is the live card object, so later steps can change it and then see a refresh or the
        // details page act on that same reference.
        return _phone.OnMain(() => home.SelectedItem);
    }

    void SignOutAll(HomePageModel home)
    {
        // Count is re-read on each pass and used in the wait. With two cards it taps twice,
        // waiting for the count to go from 2 to 1 and then from 1 to 0.
        while (_phone.OnMain(() => home.RentalItems.Count) > 0)
        {
            var count = _phone.OnMain(() => home.RentalItems.Count);
            // Selecting index 0 first gives LogoutCommand a definite card to remove.
            _phone.OnMain(() => home.SelectedIndex = 0);
            _phone.Tap(home.LogoutCommand);
            _phone.WaitFor(() => home.RentalItems.Count < count, "a login signed out");
        }
    }

    [Fact]
    public void AddLoginShowsAndSavesTheCardFromTheServer()
    {
        var home = Home();
        // Starting with no cards makes the saved-file and CurrentDetails checks about this login
        // alone.
        SignOutAll(home);

        var card = AddLogin(home);

        // The name is first name and surname joined by a space; the figures below are what the
        // test expects back for the default agreement.
        Assert.Equal("Jo Citizen", card.Name);
        Assert.Equal(185.5, card.Balance.Rent);
        Assert.Equal(42.75, card.Balance.RentBalance);
        Assert.Equal(0, card.Balance.MaintenanceBalance);
        Assert.Equal("93612345678901234567", card.Barcode.RentalBarcode);
        // The refresh stamp must fall within the last minute, so it was set when the card was
        // fetched.
        Assert.True(DateTime.Now - card.LastRefreshed < TimeSpan.FromMinutes(1));
        Assert.True(_phone.OnMain(() => home.HasBarcodeData));
        _phone.WaitFor(() => File.Exists(RentalItemsFile) && File.ReadAllText(RentalItemsFile).Contains("100200300"), "the saved list");
        // The new login also becomes the app-wide current login.
        Assert.Equal("100200300", App.CurrentDetails.RentalAgreementNumber);
    }

    [Fact]
    public void LoginRefusesMissingValuesWithoutCallingTheServerAndShowsTheServersError()
    {
        var home = Home();
        var login = Fill(OpenLogin(home), "Jo", "", "100200300", new DateTime(1980, 5, 17));
        // The output length before the tap marks where this step's lines begin, for both
        // WaitForOutput and Since.
        var mark = _phone.Output.Length;
        _phone.Tap(login.LoginCommand);
        _phone.WaitForOutput(mark, "[Alert] Please check entered values");
        // No [Loading] line after the mark shows that the empty surname was refused before any
        // server call.
        Assert.DoesNotContain("[Loading]", _phone.Output.Since(mark));

        Fill(login, "Jo", "Citizen", "", new DateTime(1980, 5, 17));
        mark = _phone.Output.Length;
        _phone.Tap(login.LoginCommand);
        _phone.WaitForOutput(mark, "[Alert] Please check entered values");

        // A well-formed but unknown agreement passes the local checks, so the server's error is
        // shown and the login page stays on top.
        Fill(login, "Jo", "Citizen", "999999", new DateTime(1980, 5, 17));
        mark = _phone.Output.Length;
        _phone.Tap(login.LoginCommand);
        _phone.WaitForOutput(mark, "[Alert] Error logging in: We could not find a tenancy with that rental agreement number.");
        Assert.IsType<LoginPage>(_phone.TopPage);

        _phone.Tap(login.CancelCommand);
        _phone.WaitFor(() => _phone.TopPage is HomePage, "Home again");
    }

    [Fact]
    public void RefreshAsksEveryBalanceAgainAndSavesTheList()
    {
        var home = Home();
        var card = AddLogin(home);
        // Blanking the balance and back-dating the stamp mean that any later values can only come
        // from the refresh.
        _phone.OnMain(() =>
        {
            card.Balance = new RentalBalanceResult();
            card.LastRefreshed = new DateTime(2020, 1, 1);
        });

        _phone.Tap(home.RefreshCommand);

        _phone.WaitFor(() => card.LastRefreshed > new DateTime(2020, 1, 1), "the refresh");
        Assert.Equal(42.75, card.Balance.RentBalance);
        // The back-dated stamp's text must disappear from the saved file, which shows that the
        // refreshed list was written.
        _phone.WaitFor(() => !File.ReadAllText(RentalItemsFile).Contains("2020-01-01"), "the saved list");
    }

    [Fact]
    public void RefreshFailureIsShown()
    {
        var home = Home();
        AddLogin(home);
        // A card with an unknown agreement is put straight into the list so that refreshing it
        // fails.
        _phone.OnMain(() => home.RentalItems.Add(new RentalPayment { RentalAgreementNumber = "555", DateOfBirth = new DateTime(1990, 1, 1) }));
        var mark = _phone.Output.Length;

        _phone.Tap(home.RefreshCommand);

        _phone.WaitForOutput(mark, "[Alert] Error refreshing: We could not find a tenancy with that rental agreement number.");
        // Removed again so that later tests sharing the fixture don't refresh it.
        _phone.OnMain(() => home.RentalItems.Remove(home.RentalItems.Single(i => i.RentalAgreementNumber == "555")));
    }

    [Fact]
    public void SignOutRemovesTheLoginAndPrefillsTheNextLogin()
    {
        var home = Home();
        SignOutAll(home);
        // A distinct agreement and birth date make the prefill checks below specific to this
        // sign-out.
        AddLogin(home, "400500600", new DateTime(1962, 11, 2));

        _phone.Tap(home.LogoutCommand);

        _phone.WaitFor(() => home.RentalItems.Count == 0, "the login removed");
        // An empty JSON array: the list is saved again after its last card is removed.
        _phone.WaitFor(() => File.ReadAllText(RentalItemsFile) == "[]", "the saved list");
        var login = OpenLogin(home);
        // OpenLogin only waits for a non-null agreement, so this waits for the exact signed-out
        // value.
        _phone.WaitFor(() => login.RentalAgreementNumber.Value == "400500600", "the signed-out login's fields");
        Assert.Equal("Citizen", login.Surname.Value);
        Assert.Equal(new DateTime(1962, 11, 2), login.DateOfBirth.Value);
        _phone.Tap(login.CancelCommand);
    }

    [Fact]
    public void SigningOutTheFirstOfTwoLoginsMakesTheOtherTheCurrentLogin()
    {
        var home = Home();
        SignOutAll(home);
        AddLogin(home);
        var other = AddLogin(home, "400500600", new DateTime(1962, 11, 2));
        // Selects the first card, so the logout removes it and not the card just added.
        _phone.OnMain(() => home.SelectedIndex = 0);

        _phone.Tap(home.LogoutCommand);

        _phone.WaitFor(() => home.RentalItems.Count == 1, "the login signed out");
        // Same reference: the current login becomes the remaining card object itself.
        Assert.Same(other, _phone.OnMain(() => App.CurrentDetails));
    }

    [Fact]
    public void BarcodePanelsShowTheSelectedLoginsBarcodes()
    {
        var home = Home();
        var card = AddLogin(home);
        var page = (HomePage)_phone.TopPage;
        var mark = _phone.Output.Length;

        _phone.Tap(home.ShowRentalBarcodeCommand);
        // The panel flags are checked without waiting, while the alert is polled for.
        Assert.True(_phone.OnMain(() => home.IsShowingRentalBarcode && !home.IsShowingDetails));
        _phone.WaitForOutput(mark, "[Alert] You can use this app to make your repayment at Australia Post");
        var shown = _phone.OnMain(() => Descendants(page).Where(v => v.IsVisible).ToList());
        Assert.Contains(shown.OfType<BarcodeGeneratorView>(), b => b.Value == "93612345678901234567");
        Assert.Contains(shown.OfType<Label>(), l => l.Text == "BPay Biller 123456");
        Assert.Contains(shown.OfType<Label>(), l => l.Text == "BPay 1002003005");
        Assert.Contains(shown.OfType<Label>(), l => l.Text == "Rent account 100200300");
        _phone.Tap(home.HideRentalBarcodeCommand);
        Assert.False(_phone.OnMain(() => home.IsShowingRentalBarcode));

        _phone.Tap(home.ShowMaintenanceBarcodeCommand);
        shown = _phone.OnMain(() => Descendants(page).Where(v => v.IsVisible).ToList());
        Assert.Contains(shown.OfType<BarcodeGeneratorView>(), b => b.Value == card.Barcode.MaintenanceBarcode);
        _phone.Tap(home.HideMaintenanceCommand);
        // Hiding the maintenance panel brings the details view back.
        Assert.True(_phone.OnMain(() => home.IsShowingDetails));
    }

    /// <summary>
    /// Walks logical children, skipping invisible elements together with their whole subtrees, so a
    /// barcode in a hidden panel is never counted; each element comes before its descendants.
    /// </summary>
    static IEnumerable<VisualElement> Descendants(Element element) =>
        element.LogicalChildren.OfType<VisualElement>().Where(v => v.IsVisible).SelectMany(v => new[] { v }.Concat(Descendants(v)));

    [Fact]
    public void DetailsPageShowsTheSelectedLoginAndOpensItsLinks()
    {
        var home = Home();
        var card = AddLogin(home);

        _phone.Tap(home.DetailsCommand);

        _phone.WaitFor(() => _phone.TopPage is BalanceDetailsPage, "the details page");
        var details = _phone.TopModel<BalanceDetailsPageModel>();
        // The details page gets the selected card itself, not an equal copy.
        Assert.Same(card, details.RentalItem);
        var mark = _phone.Output.Length;
        _phone.Tap(details.ShowHowToPayCommand);
        _phone.Tap(details.ShowHousingServiceCenterCommand);
        _phone.Tap(details.ShowMaintenanceDebtsCommand);
        // Each wait scans from the same mark, so the three links may be opened in any order; only
        // the path end is matched for the third.
        _phone.WaitForOutput(mark, "[Open] https://www.housing.example/housing/public-community-housing/how-to-pay-rent/");
        _phone.WaitForOutput(mark, "[Open] https://www.housing.example/housing/public-community-housing/housing-service-centre/");
        _phone.WaitForOutput(mark, "/ending-your-tenancy/maintenance-debts/");

        _phone.Tap(details.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is HomePage, "Home again");
    }

    [Fact]
    public void NextStartShowsTheSavedLoginsAndFetchesTheListsAgain()
    {
        AddLogin(Home());
        var contacts = Path.Combine(Phone.DataFolder, "contacts.json");
        // Deleting the contacts file lets the restart show that the list is fetched again.
        File.Delete(contacts);
        // A suburb file that can't be read stops none of the later steps.
        var suburbs = Path.Combine(Phone.DataFolder, "suburbs.csv");
        var savedSuburbs = File.ReadAllBytes(suburbs);
        // A header followed by a row with too few columns.
        File.WriteAllText(suburbs, "Name,Postcode,Street\nBROKEN ROW\n");
        try
        {
            _phone.Restart();

            var home = Home();
            // Waits for the saved agreement together with its rent figure after the restart.
            _phone.WaitFor(() => home.RentalItems.Any(i => i.RentalAgreementNumber == "100200300" && i.Balance.Rent == 185.5), "the saved login");
            _phone.WaitFor(() => File.Exists(contacts), "the emergency contacts fetched again");
        }
        finally
        {
            // Puts the original bytes back even if a wait fails.
            File.WriteAllBytes(suburbs, savedSuburbs);
        }
    }

    [Fact]
    public void FirstRunCopiesTheEmbeddedSuburbList()
    {
        var clean = Directory.CreateTempSubdirectory().FullName;
        // Points the app's data location at the new empty folder, so the restart looks like a
        // first run.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", clean);
        try
        {
            // Clearing the static list means the wait below can only pass once the restart fills
            // it again.
            BasePageModel.Suburbs = null;
            _phone.Restart();
            // Only the embedded list has South Brisbane; the server's list comes after it.
            _phone.WaitFor(() => BasePageModel.Suburbs?.Any(s => s.NamePostCode == "SOUTH BRISBANE 4101") == true, "the embedded suburbs");
            // After that first run, the first-time flag is cleared.
            Assert.False(PublicHousingApp.Utilities.Settings.IsFirstTime);
        }
        finally
        {
            // Points back to the shared folder and restarts, so later tests see the usual data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Phone.DataFolder);
            _phone.Restart();
        }
    }

    [Fact]
    public async Task SelectedLoginPrefillsANewForm()
    {
        AddLogin(Home());
        // Deleting any saved away-notice model means the values checked below cannot come from an
        // earlier saved form.
        await new PublicHousingApp.DataServices.FileService().DeleteModel<PublicHousingApp.Models.NotifyAwayModel>();
        var services = _phone.ShowTab<PublicHousingPageModel>("Services");

        // Setting the selected menu item opens the form, as a tap on the list would.
        _phone.OnMain(() => services.SelectedMenuListItem = services.Items.Single(i => i.Text == "Tell us if you'll be away"));

        _phone.WaitFor(() => _phone.TopPage is ApplicationFormPage, "the form");
        var page = _phone.TopModel<ApplicationFormPageModel>();
        var model = (PublicHousingApp.Models.NotifyAwayModel)page.Form.Model;
        Assert.Equal("100200300", model.RentalAgreementNumber.Value);
        Assert.Equal("Jo", model.Tenant.FirstName.Value);
        Assert.Equal("Citizen", model.Tenant.LastName.Value);
        Assert.Equal(new DateTime(1980, 5, 17), model.Tenant.DOB.Value);
        _phone.Answer("2");
        _phone.Tap(page.CloseCommand);
        _phone.WaitFor(() => _phone.TopPage is PublicHousingPage, "the menu");
    }
}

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
        Assert.IsType<BoardingOne>(_phone.FirstScreen);

        var home = _phone.ShowTab<HomePageModel>("Home");
        Assert.Equal(new[] { "Home", "Services", "Contacts", "Information", "More" }, _phone.OnMain(() => _phone.Tabs.Children.Select(c => c.Title).ToArray()));
        Assert.NotNull(home.CoreMethods);
        // Home's start-up loading reached the server stand-in: its suburb list was saved.
        _phone.WaitFor(() => File.Exists(Path.Combine(Phone.DataFolder, "contacts.json")), "the emergency contacts saved from the server");
    }
}

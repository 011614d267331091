namespace PublicHousingApp.Pages;

/// <summary>
/// The More tab: a menu of settings and web addresses, shaped like the Services tab.
/// </summary>
public partial class ExtrasPage : ContentPage
{
    public ExtrasPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
    }
}

/*
 * Shows the public housing page with its navigation bar hidden, then sets the height of the first
 * row of grdPublicHousing to suit the platform.
 */
using Microsoft.Maui.Platform;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Controls.UserDialogs.Maui;

namespace PublicHousingApp.Pages;

public partial class PublicHousingPage : ContentPage
{
    public PublicHousingPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        // This must run before grdPublicHousing is used, because it creates the named XAML
        // elements.
        InitializeComponent();

        // The row is 65 units on Android and WinUI and 80 on iOS. Any other platform keeps the
        // height set in XAML.
        if(DeviceInfo.Current.Platform == DevicePlatform.Android)
        {
            this.grdPublicHousing.RowDefinitions[0].Height = 65;
        }
        else if(DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            this.grdPublicHousing.RowDefinitions[0].Height = 80;
        }
        else if(DeviceInfo.Current.Platform == DevicePlatform.WinUI)
        {
            this.grdPublicHousing.RowDefinitions[0].Height = 65;
        }
    }
}

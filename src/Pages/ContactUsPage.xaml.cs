/*
 * Shows the contact page without a navigation bar and sets its grid's first row height by
 * platform: 65 on Android and WinUI, 80 on iOS, otherwise as in the XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;

namespace PublicHousingApp.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactUsPage : ContentPage
	{
		public ContactUsPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			// Must run before the height changes, because it creates grdContactUs from the XAML.
			InitializeComponent();

			if (DeviceInfo.Current.Platform == DevicePlatform.Android)
			{
				grdContactUs.RowDefinitions[0].Height = 65;
			}
			else if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
			{
				grdContactUs.RowDefinitions[0].Height = 80;
			}
			else if (DeviceInfo.Current.Platform == DevicePlatform.WinUI)
			{
				grdContactUs.RowDefinitions[0].Height = 65;
			}
		}

	}



}

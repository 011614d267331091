/*
 * Builds the rental payment details card for the home page in code. A centred grid layers a
 * translucent rounded backdrop under a column of labels bound to the Name, RentalAgreementNumber,
 * Balance and LastRefreshed paths of whatever binding context the returned view receives. The
 * whole card is wrapped in a ScrollView.
 */
using FreshMvvm.Maui;
using PublicHousingApp.PageModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using PublicHousingApp.Interfaces;
using ZXing.Net.Maui;

namespace PublicHousingApp.Pages;

public partial class HomePage : ContentPage
{
    public HomePage(HomePageModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    private sealed partial class RentalDetailsTemplate
    {
        internal object LoadDataTemplate()
        {
            // Exactly one backdrop is visible: the Button on Android and the Frame on other
            // platforms. Both use the same colour, opacity and corner radius.
            var isAndroid = DeviceInfo.Platform == DevicePlatform.Android;

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The Button serves only as a rounded background. InputTransparent stops it from
            // taking taps.
            var background = new Button
            {
                BackgroundColor = Colors.White,
                Opacity = 0.8,
                CornerRadius = 20,
                InputTransparent = true,
                IsVisible = isAndroid
            };
            Grid.SetRow(background, 0);
            grid.Children.Add(background);

            var frame = new Frame
            {
                BackgroundColor = Colors.White,
                Opacity = 0.8,
                CornerRadius = 20f,
                InputTransparent = true,
                IsVisible = !isAndroid
            };
            Grid.SetRow(frame, 0);
            grid.Children.Add(frame);

            var details = new StackLayout
            {
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The backdrops and the details all sit in row 0, so they overlap in one cell.
            Grid.SetRow(details, 0);

            details.Children.Add(new Label { Text = "Rental payment details" });

            var name = new Label
            {
                Margin = new Thickness(0, 15, 0, 15),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            };
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            details.Children.Add(name);

            details.Children.Add(new Label
            {
                Text = "Rental agreement number:",
                FontAttributes = FontAttributes.Bold
            });

            var agreementNumber = new Label { FontAttributes = FontAttributes.None };
            agreementNumber.SetBinding(Label.TextProperty, new Binding("RentalAgreementNumber"));
            details.Children.Add(agreementNumber);

            var weeklyRent = new Label { FontAttributes = FontAttributes.None };
            // The C format uses the current culture's currency symbol, unlike the fixed "$" in the
            // balance formats below.
            weeklyRent.SetBinding(Label.TextProperty, new Binding("Balance.Rent", stringFormat: "Weekly rent: {0:C}"));
            details.Children.Add(weeklyRent);

            details.Children.Add(new Label
            {
                Text = "Balances:",
                FontAttributes = FontAttributes.Bold
            });

            var rentBalance = new Label { FontAttributes = FontAttributes.None };
            // The custom format has three sections: positive, negative and zero. The negative
            // section drops the minus sign, so 12.5 shows "Rent: $12.50", -30 shows "Rent: $30.00
            // Credit" and 0 shows "Rent: Nil".
            rentBalance.SetBinding(Label.TextProperty, new Binding("Balance.RentBalance", stringFormat: "Rent: {0:$0.00;$0.00 Credit;Nil}"));
            details.Children.Add(rentBalance);

            var maintenanceBalance = new Label { FontAttributes = FontAttributes.None };
            maintenanceBalance.SetBinding(Label.TextProperty, new Binding("Balance.MaintenanceBalance", stringFormat: "Maintenance: {0:$0.00;$0.00 Credit;Nil}"));
            details.Children.Add(maintenanceBalance);

            var lastRefreshed = new Label { FontAttributes = FontAttributes.None };
            // No string format is given, so the bound value's default text is shown.
            lastRefreshed.SetBinding(Label.TextProperty, new Binding("LastRefreshed"));
            details.Children.Add(lastRefreshed);

            // Details are added after both backdrops, so they draw on top of them.
            grid.Children.Add(details);

            return new ScrollView { Content = grid };
        }
    }
}

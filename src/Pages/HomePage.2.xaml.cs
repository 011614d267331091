using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PublicHousingApp.PageModels;

namespace PublicHousingApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private void InitializeComponent()
        {
            var detailsButton = new Button();
            detailsButton.SetBinding(IsVisibleProperty, nameof(HomePageModel.HasBarcodeData));
            detailsButton.SetBinding(Button.CommandProperty, nameof(HomePageModel.DetailsCommand));

            var loginButton = new Button();
            loginButton.SetBinding(Button.CommandProperty, nameof(HomePageModel.AddLoginCommand));

            var logoutButton = new Button();
            logoutButton.SetBinding(Button.CommandProperty, nameof(HomePageModel.LogoutCommand));

            var refreshButton = new Button();
            refreshButton.SetBinding(Button.CommandProperty, nameof(HomePageModel.RefreshCommand));

            Content = new VerticalStackLayout
            {
                Children =
                {
                    detailsButton,
                    loginButton,
                    logoutButton,
                    refreshButton
                }
            };
        }
    }
}

/*
 * Sets up the login page so that completing each of the first three entry fields runs the next
 * field's focus command, ending at the date-of-birth field.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PublicHousingApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);                        
            
            // This must run before the commands below are set, because the named fields are only
            // assigned when the XAML loads.
            InitializeComponent();
            
            FirstName.CompletedCommand = new Command(() =>
            {
                Surname.SetFocusCommand.Execute(null);                    
            });
			
            Surname.CompletedCommand = new Command(() =>
            {
                RaNumber.SetFocusCommand.Execute(null);
            });
			
            RaNumber.CompletedCommand = new Command(() =>
            {
                DateOfBirth.SetFocusCommand.Execute(null);
            });
        }
    }
}

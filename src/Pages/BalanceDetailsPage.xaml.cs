/*
 * Code-behind for a page built wholly from compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PublicHousingApp.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BalanceDetailsPage : ContentPage
    {
        public BalanceDetailsPage ()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent ();
        }
    }
}

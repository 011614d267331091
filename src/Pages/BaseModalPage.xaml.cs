/*
 * Base for modal pages that the device back button cannot dismiss.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PublicHousingApp.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BaseModalPage : ContentPage
    {
        public BaseModalPage ()
        {
            InitializeComponent ();
        }

        protected override bool OnBackButtonPressed ()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
    }
}

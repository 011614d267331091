/*
 * Defines a list cell whose layout comes from its compiled XAML markup, loaded as each instance is
 * constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PublicHousingApp.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuCell : ViewCell
    {
        public MenuCell()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that loads this content view's XAML markup through InitializeComponent.
 */
namespace PublicHousingApp.Controls.Cells;

public partial class AddMemberCell : ContentView
{
	public AddMemberCell()
	{
		InitializeComponent();
	}
}

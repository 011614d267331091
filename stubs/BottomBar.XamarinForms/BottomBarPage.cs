// Stand-in for the BottomBar.XamarinForms package, which no registry serves: the bottom tab bar is
// a TabbedPage here.
namespace BottomBar.XamarinForms
{
    public class BottomBarPage : TabbedPage
    {
    }
}

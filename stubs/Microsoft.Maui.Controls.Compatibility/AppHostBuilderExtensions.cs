// Stand-in for the Microsoft.Maui.Controls.Compatibility package, which no registry serves: the app
// only turns it on, and its renderers are Android-only.
namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}

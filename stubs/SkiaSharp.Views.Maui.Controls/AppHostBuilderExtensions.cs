// Stand-in for the SkiaSharp.Views.Maui.Controls package, which no registry serves: the app only
// registers it, and there is no renderer here to register.
namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}

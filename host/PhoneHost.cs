using Microsoft.Maui.Dispatching;

namespace PublicHousingApp.Host;

/// <summary>
/// The phone's stand-in: it installs the main thread and the platform services, starts the app
/// as MauiProgram builds it, creates its window and prints what the window shows.
/// </summary>
public sealed class PhoneHost
{
    PhoneHost(MainLoop mainLoop, MauiApp mauiApp, App app, Window window)
    {
        MainLoop = mainLoop;
        MauiApp = mauiApp;
        App = app;
        Window = window;
    }

    public MainLoop MainLoop { get; }
    public MauiApp MauiApp { get; }
    public App App { get; }
    public Window Window { get; }

    public static PhoneHost Start()
    {
        var mainLoop = new MainLoop();
        DispatcherProvider.SetCurrent(mainLoop);
        PlatformServices.Install(mainLoop);

        return mainLoop.Invoke(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var app = (App)mauiApp.Services.GetRequiredService<IApplication>();
            app.IsAnimationDisabled = true;
            var window = (Window)((IApplication)app).CreateWindow(null);
            Screen.Watch(window);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            return new PhoneHost(mainLoop, mauiApp, app, window);
        });
    }

    /// <summary>
    /// The phone sends the app to sleep, as when the user leaves it.
    /// </summary>
    public void Sleep() => MainLoop.Invoke(() =>
    {
        ((IWindow)Window).Deactivated();
        ((IWindow)Window).Stopped();
    });

    /// <summary>
    /// The user comes back to the app.
    /// </summary>
    public void Resume() => MainLoop.Invoke(() =>
    {
        ((IWindow)Window).Resumed();
        ((IWindow)Window).Activated();
    });
}

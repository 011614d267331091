using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Microsoft.AspNetCore.Builder;
using FreshMvvm.Maui;
using PublicHousingApp.Host;

namespace PublicHousingApp.Tests;

[CollectionDefinition("Phone")]
public class PhoneCollection : ICollectionFixture<Phone>
{
}

/// <summary>
/// A clean phone for the test run: its own app data folder, the server stand-in on a free port
/// of this machine, the console as its screen with answers typed through Input, and the app
/// started by the host.
/// </summary>
public sealed class Phone : IDisposable
{
    public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void UseCleanDataFolder()
    {
        Directory.CreateDirectory(DataFolder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
    }

    public Phone()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        SubmissionsFolder = Path.Combine(DataFolder, "server-submissions");
        Server = SelfServiceServer.Program.Build(new[] { "--urls", url, "--submissions", SubmissionsFolder });
        Server.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("PUBLICHOUSING_SELFSERVICE_URL", url + "/");
        Environment.SetEnvironmentVariable("PUBLICHOUSING_BONDLOAN_URL", url + "/api/SelfService/");

        Console.SetIn(Input);
        Console.SetOut(Output);
        Host = PhoneHost.Start();
        FirstScreen = OnMain(() => Host.Window.Page);
    }

    public WebApplication Server { get; }
    public string SubmissionsFolder { get; }
    public ScriptedInput Input { get; } = new();
    public CapturedOutput Output { get; } = new();
    public PhoneHost Host { get; private set; }

    /// <summary>
    /// What the window showed when the app first started on this clean phone.
    /// </summary>
    public Page FirstScreen { get; }

    /// <summary>
    /// Starts the app again on the same phone, as a second run does.
    /// </summary>
    public void Restart() => Host = PhoneHost.Start();

    public T OnMain<T>(Func<T> func) => Host.MainLoop.Invoke(func);

    public void OnMain(Action action) => Host.MainLoop.Invoke(action);

    /// <summary>
    /// Runs a command as its button or row does.
    /// </summary>
    public void Tap(ICommand command, object parameter = null) => OnMain(() => command.Execute(parameter));

    public void Answer(params string[] lines)
    {
        foreach (var line in lines)
            Input.Lines.Add(line);
    }

    public void WaitFor(Func<bool> condition, string what, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!OnMain(condition))
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException($"Waited for {what}. Output:\n{Output.Since(Math.Max(0, Output.Length - 3000))}");
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Waits until the console shows the text after the mark.
    /// </summary>
    public void WaitForOutput(int mark, string text) => WaitFor(() => Output.Since(mark).Contains(text), $"\"{text}\"");

    public TabbedPage Tabs => OnMain(() => Host.Window.Page as TabbedPage);

    /// <summary>
    /// The page shown on top: the top modal's current page, or the selected tab's current page.
    /// </summary>
    public Page TopPage => OnMain(() =>
    {
        var page = Host.Window.Navigation.ModalStack.LastOrDefault() ?? Host.Window.Page;
        if (page is TabbedPage tabs)
            page = tabs.CurrentPage;
        return page is NavigationPage navigation ? navigation.CurrentPage : page;
    });

    public T TopModel<T>() where T : class => OnMain(() => TopPage.BindingContext as T);

    /// <summary>
    /// Back to the main tabs with nothing pushed, then the tab selected; returns its page model.
    /// </summary>
    public T ShowTab<T>(string title) where T : FreshBasePageModel
    {
        OnMain(() =>
        {
            App.SetMainPage();
            while (Host.Window.Navigation.ModalStack.Count > 0)
                Host.Window.Navigation.PopModalAsync(false);
            var tabs = (TabbedPage)Host.Window.Page;
            foreach (NavigationPage tab in tabs.Children)
                tab.PopToRootAsync(false);
            tabs.CurrentPage = tabs.Children.First(c => c.Title == title);
        });
        return OnMain(() => (T)((NavigationPage)Tabs.CurrentPage).RootPage.BindingContext);
    }

    public void Dispose()
    {
        Server.StopAsync().GetAwaiter().GetResult();
    }
}

/// <summary>
/// Standard input typed by the tests: each line is read once; with none typed within a few
/// seconds the input reads as ended.
/// </summary>
public sealed class ScriptedInput : TextReader
{
    public BlockingCollection<string> Lines { get; } = new();

    public override string ReadLine() => Lines.TryTake(out var line, TimeSpan.FromSeconds(5)) ? line : null;

    public override int Peek() => -1;
}

public sealed class CapturedOutput : TextWriter
{
    readonly StringBuilder _text = new();

    public override Encoding Encoding => Encoding.UTF8;

    public int Length
    {
        get
        {
            lock (_text)
                return _text.Length;
        }
    }

    public string Since(int mark)
    {
        lock (_text)
            return _text.ToString(mark, _text.Length - mark);
    }

    public override void Write(char value)
    {
        lock (_text)
            _text.Append(value);
    }

    public override void Write(string value)
    {
        lock (_text)
            _text.Append(value);
    }
}

// Stand-in for the Microsoft.AppCenter, .Analytics and .Crashes packages, which no registry serves.
// Events and errors print a line each while collection is enabled; SetEnabledAsync switches that,
// and the switch is kept in the app's data folder between starts of the app, as the package keeps it.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static string DisabledFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppCenter.disabled");

        public static bool IsEnabled => !File.Exists(DisabledFile);

        public static Task SetEnabledAsync(bool enabled)
        {
            if (enabled)
                File.Delete(DisabledFile);
            else
                File.WriteAllText(DisabledFile, "");
            return Task.CompletedTask;
        }

        internal static void Print(string line)
        {
            if (IsEnabled)
                Console.WriteLine($"[AppCenter] {line}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Print(properties == null ? $"event {name}" : $"event {name} {string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AppCenter.Print($"error {exception.GetType().Name}: {exception.Message}");
    }
}

using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PublicHousingApp.Host;

/// <summary>
/// The platform services a phone gives the app and Essentials lacks on plain .NET, installed
/// through Essentials' own internal SetDefault/SetCurrent hooks. The app data folder is the user's
/// LocalApplicationData.
/// </summary>
static class PlatformServices
{
    public static string AppDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

    public static void Install(MainLoop mainLoop)
    {
        Hook(typeof(Preferences), "SetDefault", new FilePreferences());
        Hook(typeof(AppInfo), "SetCurrent", new HostAppInfo());
        Hook(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        Hook(typeof(DeviceDisplay), "SetCurrent", new HostDeviceDisplay());
        Hook(typeof(FileSystem), "SetCurrent", new HostFileSystem());
        Hook(typeof(Launcher), "SetDefault", new ConsoleLauncher());
        Hook(typeof(FilePicker), "SetDefault", new ConsolePicker());
        Hook(typeof(MediaPicker), "SetDefault", new ConsolePicker());
        // MainThread learns which thread is main from the loop and runs work there by posting to
        // the loop's queue, without waiting for it.
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, new object[] { (Func<bool>)(() => mainLoop.IsMainThread), (Action<Action>)(action => mainLoop.Post(_ => action(), null)) });
    }

    /// <summary>
    /// Looks up the named non-public static method and calls it with the implementation as its
    /// single argument.
    /// </summary>
    static void Hook(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { implementation });

    /// <summary>
    /// Reads a file path typed on standard input; an empty line or ended input cancels.
    /// </summary>
    static FileResult ReadPath(string what)
    {
        Console.WriteLine($"[Pick] {what}: type a file path (empty to cancel)");
        var path = Console.In.ReadLine()?.Trim();
        // Trimming makes a line of only spaces count as a cancel too.
        return string.IsNullOrEmpty(path) ? null : PickedFile.Create(path);
    }

    /// <summary>
    /// Preferences kept in a JSON file, so they last between runs.
    /// </summary>
    sealed class FilePreferences : IPreferences
    {
        static string FilePath => Path.Combine(AppDataFolder, "preferences.json");
        /// <summary>
        /// One lock serialises each load, change and save, so two threads cannot drop each other's
        /// writes; it guards this instance only.
        /// </summary>
        readonly object _lock = new();

        /// <summary>
        /// Every operation rereads the whole file and writes it all back, so nothing is cached; a
        /// missing file, or one holding JSON null, yields an empty dictionary.
        /// </summary>
        Dictionary<string, JToken> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new()
            : new();

        void Save(Dictionary<string, JToken> values)
        {
            // The folder may not exist on a first run, so it is created before writing.
            Directory.CreateDirectory(AppDataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        /// <summary>
        /// A shared name becomes a prefix: key "Theme" in "user" is stored as "user/Theme", and
        /// with no shared name the bare key is used.
        /// </summary>
        static string Key(string key, string sharedName) => sharedName == null ? key : $"{sharedName}/{key}";

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_lock)
                return Load().ContainsKey(Key(key, sharedName));
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_lock)
            {
                var values = Load();
                values.Remove(Key(key, sharedName));
                Save(values);
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (_lock)
            {
                var values = Load();
                // With no shared name only keys without a slash are cleared; with "user", only
                // keys starting "user/". ToList snapshots the keys so removal does not disturb the
                // enumeration.
                foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                    values.Remove(key);
                Save(values);
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_lock)
            {
                var values = Load();
                // Null is stored as a JSON null token; other values go through JToken.FromObject
                // and come back through ToObject<T> in Get.
                values[Key(key, sharedName)] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(values);
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (_lock)
                return Load().TryGetValue(Key(key, sharedName), out var value) ? value.ToObject<T>() : defaultValue;
        }
    }

    sealed class HostAppInfo : IAppInfo
    {
        static readonly Version AppVersion = typeof(App).Assembly.GetName().Version;

        public string PackageName => "PublicHousingApp";
        public string Name => "Public Housing";
        public string VersionString => AppVersion.ToString(3);
        public Version Version => AppVersion;
        public string BuildString => AppVersion.Revision.ToString();
        public void ShowSettingsUI() => Console.WriteLine("[Settings] app settings");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class HostDeviceInfo : IDeviceInfo
    {
        public string Model => "Console";
        public string Manufacturer => "Host";
        public string Name => Environment.MachineName;
        public string VersionString => Environment.OSVersion.VersionString;
        public Version Version => Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.Unknown;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class HostDeviceDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// A fixed portrait display; since it never changes, the change event keeps no handlers.
        /// </summary>
        public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class HostFileSystem : IFileSystem
    {
        /// <summary>
        /// Each read creates the cache folder if needed and returns its full path.
        /// </summary>
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataFolder, "cache")).FullName;
        public string AppDataDirectory => AppDataFolder;
        /// <summary>
        /// Package files are read from the host's base directory.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>
    /// Opening an address prints it.
    /// </summary>
    sealed class ConsoleLauncher : ILauncher
    {
        /// <summary>
        /// Every address counts as openable, and opening one only prints it and reports success.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"[Open] {uri.OriginalString}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[Open] {request.File.FullPath}");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class ConsolePicker : IFilePicker, IMediaPicker
    {
        /// <summary>
        /// Task.Run keeps the blocking console read off the caller's thread, so a pick awaited on
        /// the main loop does not stall it.
        /// </summary>
        public Task<FileResult> PickAsync(PickOptions options = null) => Task.Run(() => ReadPath("Choose document"));

        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            new[] { await PickAsync(options) }.Where(f => f != null);

        /// <summary>
        /// Capture is reported as supported, and capturing reads a typed path just as picking does.
        /// </summary>
        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.Run(() => ReadPath("Choose photo"));

        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) =>
            new[] { await PickPhotoAsync(options) }.Where(f => f != null).ToList();

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.Run(() => ReadPath("Take photo"));

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.Run(() => ReadPath("Choose video"));

        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) =>
            new[] { await PickVideoAsync(options) }.Where(f => f != null).ToList();

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.Run(() => ReadPath("Take video"));
    }
}

// Stands in for the platform's Essentials: settings, secure storage and folders kept in files under the host's folder,
// the launcher, clipboard, app and device info, and the pickers answered by the typed `pick` line.
using System.Reflection;
using System.Text.Json;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiHost;

internal static class Essentials
{
    public static void Install(string folder)
    {
        var preferences = new HostPreferences(Path.Combine(folder, "preferences.json"));
        var appInfo = new HostAppInfo();
        SetDefault(typeof(Preferences), "SetDefault", preferences);
        SetDefault(typeof(SecureStorage), "SetDefault", new HostSecureStorage(Path.Combine(folder, "securestorage.json")));
        SetDefault(typeof(FileSystem), "SetCurrent", new HostFileSystem(folder));
        SetDefault(typeof(Launcher), "SetDefault", new HostLauncher());
        SetDefault(typeof(Clipboard), "SetDefault", new HostClipboard());
        SetDefault(typeof(AppInfo), "SetCurrent", appInfo);
        SetDefault(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        SetDefault(typeof(FilePicker), "SetDefault", new HostFilePicker());
        // MAUI's own version tracking, over the settings and app info above.
        var tracking = (IVersionTracking)Activator.CreateInstance(
            typeof(IVersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation"),
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { preferences, appInfo }, null);
        tracking.Track();
        SetDefault(typeof(VersionTracking), "SetDefault", tracking);
        FolderPicker.SetDefault(new HostFolderPicker());
    }

    private static void SetDefault(Type type, string setter, object implementation) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });
}

/// <summary>A JSON file of keys and values.</summary>
internal class JsonStore(string file)
{
    protected readonly Dictionary<string, string> Values =
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();

    protected void Save()
    {
        lock (Values)
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
    }
}

internal sealed class HostPreferences(string file) : JsonStore(file), IPreferences
{
    private static string Key(string key, string sharedName) => (sharedName ?? "") + "|" + key;

    public bool ContainsKey(string key, string sharedName = null) => Values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string sharedName = null)
    {
        Values.Remove(Key(key, sharedName));
        Save();
    }

    public void Clear(string sharedName = null)
    {
        foreach (var k in Values.Keys.Where(k => k.StartsWith((sharedName ?? "") + "|")).ToList()) Values.Remove(k);
        Save();
    }

    /// <summary>
    /// Stores any type JSON can serialize, unlike MAUI Preferences, which throws
    /// NotSupportedException for types outside its fixed list.
    /// </summary>
    public void Set<T>(string key, T value, string sharedName = null)
    {
        Values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
        Save();
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        Values.TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json) : defaultValue;
}

/// <summary>
/// Values are kept as plain text in a JSON file, unlike the platform SecureStorage, which keeps
/// them in the system's protected key store.
/// </summary>
internal sealed class HostSecureStorage(string file) : JsonStore(file), ISecureStorage
{
    public Task<string> GetAsync(string key) => Task.FromResult(Values.GetValueOrDefault(key));

    public Task SetAsync(string key, string value)
    {
        Values[key] = value;
        Save();
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        var removed = Values.Remove(key);
        Save();
        return removed;
    }

    public void RemoveAll()
    {
        Values.Clear();
        Save();
    }
}

internal sealed class HostFileSystem(string folder) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;

    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;

    /// <summary>The app package is the program's own output folder.</summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

internal sealed class HostLauncher : ILauncher
{
    /// <summary>
    /// Answers true for every URI, whereas the platform launcher asks the system whether something
    /// can open it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());

    public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);

    public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());

    /// <summary>
    /// Nothing is opened: the target is only recorded in HostPlatform.Opened and printed.
    /// </summary>
    private static Task<bool> Open(string what)
    {
        lock (HostPlatform.Opened) HostPlatform.Opened.Add(what);
        HostPlatform.Print("[open] " + what);
        return Task.FromResult(true);
    }
}

internal sealed class HostClipboard : IClipboard
{
    /// <summary>
    /// The text lives only in this object and never reaches the system clipboard.
    /// </summary>
    private string _text;

    public bool HasText => !string.IsNullOrEmpty(_text);

    public event EventHandler<EventArgs> ClipboardContentChanged;

    public Task SetTextAsync(string text)
    {
        _text = text;
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public Task<string> GetTextAsync() => Task.FromResult(_text);
}

internal sealed class HostAppInfo : IAppInfo
{
    private static readonly AssemblyName App = typeof(RC600_Editor.App).Assembly.GetName();

    public string PackageName => App.Name;
    public string Name => App.Name;
    public string VersionString => Version.ToString(3);
    public Version Version => App.Version;
    public string BuildString => Version.Revision.ToString();
    public void ShowSettingsUI() { }
    /// <summary>
    /// Fixed to dark, whereas MAUI reports the theme the system currently uses.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Dark;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

internal sealed class HostDeviceInfo : IDeviceInfo
{
    public string Model => "MauiHost";
    public string Manufacturer => "";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.Unknown;
    public DeviceIdiom Idiom => DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Virtual;
}

internal sealed class HostFilePicker : IFilePicker
{
    public async Task<FileResult> PickAsync(PickOptions options = null)
    {
        var path = await HostPlatform.Ask(HostPlatform.Picks, "[file picker] " + options?.PickerTitle + " (pick <path>)");
        return string.IsNullOrEmpty(path) ? null : new FileResult(path);
    }

    /// <summary>
    /// Gives at most one file, while the platform picker lets the user choose several.
    /// </summary>
    public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
    {
        var file = await PickAsync(options);
        return file is null ? Array.Empty<FileResult>() : new[] { file };
    }
}

internal sealed class HostFolderPicker : IFolderPicker
{
    public async Task<FolderPickerResult> PickAsync(CancellationToken cancellationToken = default)
    {
        var path = await HostPlatform.Ask(HostPlatform.Picks, "[folder picker] (pick <path>)");
        return string.IsNullOrEmpty(path)
            ? new FolderPickerResult(null, new OperationCanceledException())
            : new FolderPickerResult(new Folder(path, Path.GetFileName(path.TrimEnd('/'))), null);
    }
}

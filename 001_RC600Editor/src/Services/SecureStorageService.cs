using System.Text.Json;
using Microsoft.Maui.Storage;

#if WINDOWS
using System.Runtime.InteropServices;
#endif

namespace RC600_Editor.Services
{
    /// <summary>
    /// Wraps MAUI SecureStorage (which requires package identity on Windows) with an
    /// automatic fallback to a local JSON file store when the app is not packaged.
    /// </summary>
    internal static class SecureStorageService
    {
        private static bool? _secureStorageAvailable;
        private static Dictionary<string, string>? _fileStore;
        private static readonly object _fileLock = new();

#if WINDOWS
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, System.Text.StringBuilder? packageFullName);

        private static bool IsPackaged()
        {
            if (_secureStorageAvailable.HasValue)
                return _secureStorageAvailable.Value;

            _secureStorageAvailable = CheckIsPackaged();
            return _secureStorageAvailable.Value;
        }

        private static bool CheckIsPackaged()
        {
            int length = 0;
            int result = GetCurrentPackageFullName(ref length, null);
            // ERROR_INSUFFICIENT_BUFFER (122) means we ARE packaged.
            // APPMODEL_ERROR_NO_PACKAGE (15700) means unpackaged.
            return result != 15700;
        }
#else
        private static bool IsPackaged() => true;
#endif

        private static string FallbackFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RC-Editor", "securestorage.json");

        private static Dictionary<string, string> LoadFileStore()
        {
            if (_fileStore is not null) return _fileStore;
            lock (_fileLock)
            {
                if (_fileStore is not null) return _fileStore;
                try
                {
                    var path = FallbackFilePath;
                    _fileStore = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? []
                        : [];
                }
                catch (Exception)
                {
                    _fileStore = [];
                }
                return _fileStore;
            }
        }

        private static void SaveFileStore()
        {
            lock (_fileLock)
            {
                try
                {
                    var path = FallbackFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                    File.WriteAllText(path, JsonSerializer.Serialize(_fileStore));
                }
                catch (Exception)
                {
                }
            }
        }

        public static async Task<string?> GetAsync(string key)
        {
            if (IsPackaged())
            {
                try { return await SecureStorage.Default.GetAsync(key); }
                catch (Exception) { /* fall through to file store */ }
            }
            return LoadFileStore().TryGetValue(key, out var v) ? v : null;
        }

        public static async Task SetAsync(string key, string value)
        {
            if (IsPackaged())
            {
                try { await SecureStorage.Default.SetAsync(key, value); return; }
                catch (Exception) { /* fall through to file store */ }
            }
            var store = LoadFileStore();
            store[key] = value;
            SaveFileStore();
            await Task.CompletedTask;
        }

        public static void Remove(string key)
        {
            if (IsPackaged())
            {
                try { SecureStorage.Default.Remove(key); }
                catch (Exception) { /* fall through to file store */ }
            }
            var store = LoadFileStore();
            if (store.Remove(key))
                SaveFileStore();
        }
    }
}

namespace RC600_Editor.Classes;

public static class PathManager
{
    /// <summary>The file the memory manager's ticks and targets are kept in, in the app's data folder.</summary>
    public static string GetMemoryManagerSettingsPath() => Path.Combine(FileSystem.AppDataDirectory, "MemoryManagerSettings.json");
}

using Microsoft.Extensions.Logging;
using RC600_Editor.Services;

namespace RC600_Editor.Classes;

public static class SettingsManager
{
    /// <summary>Writes a debug line to the program's log.</summary>
    public static void DebugLog(string message) => CommonObjectService.CommonLogger.LogDebug(message);
}

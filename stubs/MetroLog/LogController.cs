// Stands in for MetroLog.Maui.LogController: reads the lines that the in-memory logger keeps.
using MetroLog.MicrosoftExtensions;

namespace MetroLog.Maui;

public class LogController
{
    public bool CanGetLogsString => MemoryTarget.Current is not null;

    /// <summary>The kept lines, oldest first.</summary>
    public Task<List<string>> GetLogList() => Task.FromResult(MemoryTarget.Current?.Lines() ?? new List<string>());
}

// Stands in for MetroLog's logger provider and its file and memory targets.
using Microsoft.Extensions.Logging;

namespace MetroLog.MicrosoftExtensions;

/// <summary>
/// Each enabled entry becomes one line of local time, upper-case level, category and message, plus
/// any exception, written to one target: a daily file or a trimmed memory queue.
/// </summary>
internal interface ILogTarget
{
    void Write(string line);
}

internal sealed class LogSink : ILoggerProvider
{
    private readonly LoggerOptions _options;
    private readonly ILogTarget _target;

    public LogSink(LoggerOptions options, ILogTarget target)
    {
        _options = options;
        _target = target;
    }

    public ILogger CreateLogger(string categoryName) => new Logger(this, categoryName);

    public void Dispose() { }

    private sealed class Logger(LogSink sink, string category) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) =>
            logLevel != LogLevel.None && logLevel >= sink._options.MinLevel && logLevel <= sink._options.MaxLevel;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel)) return;
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}|{logLevel.ToString().ToUpperInvariant()}|{category}|{formatter(state, exception)}";
            if (exception is not null) line += " --> " + exception;
            sink._target.Write(line);
        }
    }
}

internal sealed class FileTarget : ILogTarget
{
    private readonly FileLoggerOptions _options;
    private readonly object _lock = new();

    public FileTarget(FileLoggerOptions options)
    {
        _options = options;
        Directory.CreateDirectory(options.FolderPath);
        foreach (var file in Directory.GetFiles(options.FolderPath, "Log - *.log"))
            if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-options.RetainDays))
                File.Delete(file);
    }

    public void Write(string line)
    {
        lock (_lock)
            File.AppendAllText(Path.Combine(_options.FolderPath, $"Log - {DateTime.Now:yyyyMMdd}.log"), line + Environment.NewLine);
    }
}

internal sealed class MemoryTarget : ILogTarget
{
    internal static MemoryTarget Current { get; set; }

    private readonly Queue<string> _lines = new();
    private readonly int _maxLines;

    public MemoryTarget(int maxLines) => _maxLines = maxLines;

    public void Write(string line)
    {
        lock (_lines)
        {
            _lines.Enqueue(line);
            while (_lines.Count > _maxLines) _lines.Dequeue();
        }
    }

    public List<string> Lines()
    {
        lock (_lines) return _lines.ToList();
    }
}

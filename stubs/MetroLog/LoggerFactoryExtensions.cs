// Stands in for MetroLog.MicrosoftExtensions: the ILoggingBuilder extensions that add its file and in-memory loggers.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MetroLog.MicrosoftExtensions;

public class LoggerOptions
{
    public LogLevel MinLevel { get; set; } = LogLevel.Information;
    public LogLevel MaxLevel { get; set; } = LogLevel.Critical;
}

public class FileLoggerOptions : LoggerOptions
{
    public string FolderPath { get; set; }
    public int RetainDays { get; set; } = 30;
}

public class InMemoryLoggerOptions : LoggerOptions
{
    public int MaxLines { get; set; } = 1024;
}

public static class LoggerFactoryExtensions
{
    /// <summary>Writes one file a day into FolderPath and deletes the files older than RetainDays.</summary>
    public static ILoggingBuilder AddStreamingFileLogger(this ILoggingBuilder builder, Action<FileLoggerOptions> configure)
    {
        var options = new FileLoggerOptions();
        configure?.Invoke(options);
        builder.Services.AddSingleton<ILoggerProvider>(new LogSink(options, new FileTarget(options)));
        return builder;
    }

    /// <summary>Keeps the last MaxLines lines in memory, for LogController.</summary>
    public static ILoggingBuilder AddInMemoryLogger(this ILoggingBuilder builder, Action<InMemoryLoggerOptions> configure)
    {
        var options = new InMemoryLoggerOptions();
        configure?.Invoke(options);
        MemoryTarget.Current = new MemoryTarget(options.MaxLines);
        builder.Services.AddSingleton<ILoggerProvider>(new LogSink(options, MemoryTarget.Current));
        return builder;
    }
}

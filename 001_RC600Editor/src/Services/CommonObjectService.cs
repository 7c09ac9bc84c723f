using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using MetroLog.Maui;
using MetroLog.MicrosoftExtensions;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Services;

internal static class CommonObjectService
{
    private static IHardwareConnectionService _hardwareConnectionService;
    private static INotificationService _notificationService;
    private static IActivityIndicatorService _activityIndicatorService;
    private static ILicensingService _licensingService;
    private static IDialogService _dialogService;
    private static IServiceProvider _serviceProvider;

    internal static void Initialize(
        IServiceProvider serviceProvider,
        IHardwareConnectionService hardwareConnectionService,
        INotificationService notificationService,
        IActivityIndicatorService activityIndicatorService,
        ILicensingService licensingService,
        IDialogService dialogService)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        _hardwareConnectionService = hardwareConnectionService ?? throw new ArgumentNullException(nameof(hardwareConnectionService));
        _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        _activityIndicatorService = activityIndicatorService ?? throw new ArgumentNullException(nameof(activityIndicatorService));
        _licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
    }

    private static ILoggerFactory CreateLogger()
    {
        ILoggerFactory loggerFactory = Microsoft.Extensions.Logging.LoggerFactory.Create(builder =>
        {
            builder.AddStreamingFileLogger(options =>
            {
                // Keeps two days of log files in the folder. The in-memory sink below holds at
                // most 1024 lines, and the on-screen log stream reads from it.
                options.RetainDays = 2;
                options.FolderPath = LogFolderPath;
            });
            builder.AddInMemoryLogger(options =>
            {
                options.MaxLines = 1024;
                options.MinLevel = LogLevel.Debug;
                options.MaxLevel = LogLevel.Critical;
            });
        });
        return loggerFactory;
    }

    private static string _hardwareName = "RC-600";

    private static Brush _backgroundBrush;

    internal static Brush BackgroundBrush
    {
        get => _backgroundBrush;
        set
        {
            _backgroundBrush = value;
            // The view model is pushed only when it exists and differs; if it appears later it
            // will not pick up this brush until the property is set again.
            if (ViewModel is not null && ViewModel.BackgroundBrush != _backgroundBrush)
            {
                ViewModel.BackgroundBrush = value;
            }
        }
    }

    public static Color BackgroundColor
    {
        get => _backgroundColor;
        set
        {
            if (_backgroundColor != value)
            {
                _backgroundColor = value;
            }
        }
    }

    private static Color _backgroundColor;

    public static Color BackgroundColorDarker05
    {
        get => _backgroundColorDarker05;
        set
        {
            if (_backgroundColorDarker05 != value)
            {
                _backgroundColorDarker05 = value;
            }
        }
    }

    private static Color _backgroundColorDarker05;

    public static Color BackgroundColorDarker10
    {
        get => _backgroundColorDarker10;
        set
        {
            if (_backgroundColorDarker10 != value)
            {
                _backgroundColorDarker10 = value;
            }
        }
    }

    private static Color _backgroundColorDarker10;

    public static Color BackgroundColorDarker20
    {
        get => _backgroundColorDarker20;
        set
        {
            if (_backgroundColorDarker20 != value)
            {
                _backgroundColorDarker20 = value;
            }
        }
    }

    private static Color _backgroundColorDarker20;

    public static Color BackgroundColorDarker30
    {
        get => _backgroundColorDarker30;
        set
        {
            if (_backgroundColorDarker30 != value)
            {
                _backgroundColorDarker30 = value;
            }
        }
    }

    private static Color _backgroundColorDarker30;

    public static Color BackgroundColorDarker40
    {
        get => _backgroundColorDarker40;
        set
        {
            if (_backgroundColorDarker40 != value)
            {
                _backgroundColorDarker40 = value;
            }
        }
    }

    private static Color _backgroundColorDarker40;

    public static Color BackgroundColorDarker50
    {
        get => _backgroundColorDarker50;
        set
        {
            if (_backgroundColorDarker50 != value)
            {
                _backgroundColorDarker50 = value;
            }
        }
    }

    private static Color _backgroundColorDarker50;

    public static Color BackgroundBrushColor1
    {
        get => _backgroundBrushColor1;
        set
        {
            if (_backgroundBrushColor1 != value)
            {
                _backgroundBrushColor1 = value;
            }
        }
    }

    private static Color _backgroundBrushColor1;

    public static Color BackgroundBrushColor2
    {
        get => _backgroundBrushColor2;
        set
        {
            if (_backgroundBrushColor2 != value)
            {
                _backgroundBrushColor2 = value;
            }
        }
    }

    private static Color _backgroundBrushColor2;

    public static Color BackgroundBrushColor3
    {
        get => _backgroundBrushColor3;
        set
        {
            if (_backgroundBrushColor3 != value)
            {
                _backgroundBrushColor3 = value;
            }
        }
    }

    private static Color _backgroundBrushColor3;


    public static Color PrimaryHighlightColor
    {
        get => _primaryHighlightColor;
        set
        {
            if (_primaryHighlightColor != value)
            {
                _primaryHighlightColor = value;
            }
        }
    }

    private static Color _primaryHighlightColor;

    public static Color LabelTextColor
    {
        get => _labelTextColor;
        set
        {
            if (_labelTextColor != value)
            {
                _labelTextColor = value;
            }
        }
    }

    private static Color _labelTextColor;
    
    private static string _logFolderPath;
        
    /// <summary>
    /// Runs during static initialization and reads LogFolderPath, which falls back to the
    /// cache-directory default.
    /// </summary>
    private static ILoggerFactory _loggerFactory = CreateLogger();
        
    private static readonly LogController _logController = new();

    private static ILogger _commonLogger;

    /// <summary>
    /// Checks repeatedly whether a directory exists, waiting between attempts, so that a
    /// freshly inserted drive has time to become accessible. Returns true as soon as the path is visible.
    /// </summary>
    /// <param name="path">The directory path to check.</param>
    /// <param name="maxRetries">Maximum number of attempts (default 6).</param>
    /// <param name="delayMs">Milliseconds to wait between attempts (default 500).</param>
    public static bool DirectoryExistsWithRetry(string path, int maxRetries = 6, int delayMs = 500)
    {
        if (string.IsNullOrEmpty(path)) return false;
        for (int i = 0; i < maxRetries; i++)
        {
            if (Directory.Exists(path)) return true;
            // No sleep after the last attempt, so with the defaults the longest wait is 5 × 500 ms
            // = 2.5 s across 6 checks, and it blocks the calling thread.
            if (i < maxRetries - 1) Thread.Sleep(delayMs);
        }
        return false;
    }

    /// <summary>
    /// Same as <see cref="DirectoryExistsWithRetry"/> but for files.
    /// </summary>
    public static bool FileExistsWithRetry(string path, int maxRetries = 6, int delayMs = 500)
    {
        if (string.IsNullOrEmpty(path)) return false;
        for (int i = 0; i < maxRetries; i++)
        {
            if (File.Exists(path)) return true;
            if (i < maxRetries - 1) Thread.Sleep(delayMs);
        }
        return false;
    }

    internal static RcDrive ConnectedDrive => _hardwareConnectionService?.ConnectedDrive;

    internal static string GetOsVersion()
    {
        return DeviceInfo.Current.VersionString;
    }

    private static string _previousHardwareName;

    internal static string HardwareName
    {
        get => _hardwareName;
        set
        {
            // Clear shared dictionary caches when changing hardware (e.g., switching between RC-500 and RC-600)
            // Since FactoryDefaultsCache is static and shared,
            // we must clear it when the hardware model changes to prevent stale cross-hardware defaults
            if (_hardwareName != value)
            {
                FactoryDefaultsCache.Clear();
                _factoryMemoryDocument = null;
                _factorySystemDocument = null;
            }
            else if (_previousHardwareName == value)
            {
                // No hardware change, nothing to do
            }
            // The per-model reset XML and node-definition caches are dropped on every set, even
            // when the name is unchanged. The next read then reloads the resource for the new
            // prefix.
            _previousHardwareName = _hardwareName;
            _hardwareName = value;
            _memoryResetXml = null;
            _systemResetXml = null;
            _nodeValueDefinitionsRc0 = null;
            _systemNodeValueDefinitionsRc0 = null;
        }
    }

    private static Dictionary<string, RcValueDef> _rcValueDefs;

    internal static Dictionary<string, RcValueDef> RcValueDefs
    {
        get
        {
            if (_rcValueDefs is not null)
                return _rcValueDefs;

            // The field is assigned before loading, so a second caller during the load sees a
            // partly filled dictionary rather than triggering another load.
            _rcValueDefs = new Dictionary<string, RcValueDef>();

            try
            {
                // Synchronously load from embedded resources to ensure it's ready
                // Added timeout to prevent indefinite blocking during app lifecycle events
                var task = Assembly
                    .GetExecutingAssembly()
                    .ReadResourceAsync("ValueDefinitions.xml");
                // Wait gives up after 5 seconds, but GetResult on the next line still blocks until
                // the read finishes or throws. The timeout only bounds the Wait call, not the
                // whole load.
                task.Wait(TimeSpan.FromSeconds(5));
                var xml = task.ConfigureAwait(false).GetAwaiter().GetResult();
                var rcValueDefsElements = XElement.Parse(xml);
                _rcValueDefs.Clear();

                foreach (var valueDefElement in rcValueDefsElements.Elements())
                {
                    var rcValueDef = new RcValueDef(valueDefElement);
                    // Add throws on a duplicate Name. The catch then replaces the whole dictionary
                    // with an empty one, so one duplicate entry loses every definition.
                    _rcValueDefs.Add(rcValueDef.Name, rcValueDef);
                }
            }
            catch (Exception ex)
            {
                LogError("Failed to load RcValueDefs", ex);
                // On any failure the cache holds an empty dictionary that is non-null, so loading
                // is not retried for the rest of the process.
                _rcValueDefs = new Dictionary<string, RcValueDef>();
            }

            return _rcValueDefs;
        }
    }

    internal static MainViewModel ViewModel { get; set; }

    internal static void CopyDirectory(
        string sourceDir,
        string destinationDir,
        bool recursive,
        bool deleteDestinationFiles)
    {
        // Get information about the source directory
        var dir = new DirectoryInfo(sourceDir);

        // Check if the source directory exists
        if (!dir.Exists)
            throw new DirectoryNotFoundException("Source directory not found: "
                + dir.FullName);

        // Cache directories before we start copying
        DirectoryInfo[] dirs = dir.GetDirectories();

        if (deleteDestinationFiles)
        {
            var destinationDirectory = new DirectoryInfo(destinationDir);

            if (destinationDirectory.Exists)
            {
                destinationDirectory.Delete(true);
            }
        }

        // Create the destination directory
        Directory.CreateDirectory(destinationDir);

        // Get the files in the source directory and copy to the destination directory
        foreach (FileInfo file in dir.GetFiles())
        {
            string targetFilePath = Path.Combine(destinationDir, file.Name);
            file.CopyTo(targetFilePath, true);
        }

        // If recursive then call the method for each subdirectory
        if (recursive)
        {
            foreach (DirectoryInfo subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                CopyDirectory(subDir.FullName, newDestinationDir,
                              true, deleteDestinationFiles);
            }
        }
    }

    private static string _editorFileXml;

    internal static async Task<string> EditorFileXml()
    {
        if (_editorFileXml is not null)
        {
            return _editorFileXml;
        }

        _editorFileXml = await Assembly.GetExecutingAssembly().ReadResourceAsync("EDITOR.RCE");
        return _editorFileXml;
    }

    public static Task<XElement> GetNodeDefinitions(bool isSystemFile)
    {
        if (isSystemFile)
        {
            return SystemNodeValueDefinitionsRc0();
        }

        return NodeValueDefinitionsRc0();
    }

    /// <summary>
    /// Parses a free-form target list (numbers and "a-b" ranges separated by spaces, commas, pipes
    /// or semicolons) into a sorted list of distinct ints.
    /// </summary>
    internal static List<int> GetTargets(string actionTargets)
    {
        var targetList = new List<int>();
        var expandedList = new List<int>();

        if (!string.IsNullOrWhiteSpace(actionTargets))
        {
            // In the event that more than one character is used between target numbers, change all usages
            // of white space, pipe and semicolon into comma.
            actionTargets = actionTargets.Replace(" ", ",").Replace("|", ",").Replace(";", ",").Replace(".", "");

            // Now remove multiple commas, if separators like ", " were used.
            while (actionTargets.IndexOf(",,", StringComparison.Ordinal) > -1)
            {
                actionTargets = actionTargets.Replace(",,", ",");
            }

            // Folds commas next to a dash into the dash, so "3 - 5" becomes "3,-,5" and then "3-5"
            // and is read as one range. A bare "-5" still fails the range test because its dash
            // sits at index 0, and it falls through to the single-number branch.
            actionTargets = actionTargets.Replace(",-", "-").Replace("-,", "-");

            string[] actionTargetSplit = actionTargets.Split(',');

            foreach (string actionTargetRange in actionTargetSplit)
            {
                // Ignore zero length string like ",,"
                if (string.IsNullOrWhiteSpace(actionTargetRange))
                {
                    continue;
                }

                // Support normal range like "3-4"
                if (actionTargetRange.Contains("-")
                    && actionTargetRange.IndexOf("-", StringComparison.Ordinal) > 0
                    && actionTargetRange.IndexOf("-", StringComparison.Ordinal) < actionTargetRange.Length - 1)
                {
                    // Convert.ToInt16 throws FormatException on a non-numeric part and
                    // OverflowException outside -32768..32767; nothing here catches either, so one
                    // bad token fails the whole parse. A part such as "a-b" also throws rather
                    // than being skipped.
                    var fromEvent = Convert.ToInt16(actionTargetRange.Split('-')[0]);
                    var toEvent = Convert.ToInt16(actionTargetRange.Split('-')[1]);
                    // Ranges may be written in either direction: "7-4" expands to 4, 5, 6, 7.
                    int min = Math.Min(fromEvent, toEvent);
                    int max = Math.Max(fromEvent, toEvent);

                    for (int range = min; range <= max; range++)
                    {
                        if (!expandedList.Contains(range))
                        {
                            expandedList.Add(range);
                        }
                    }
                }
                else
                {
                    short target = Convert.ToInt16(actionTargetRange);

                    if (!expandedList.Contains(target))
                    {
                        expandedList.Add(target);
                    }
                }
            }

            // The result is sorted ascending with duplicates removed, whatever the input order.
            // For example, "5, 2-3;3" gives [2, 3, 5]. Null, empty or whitespace input gives an
            // empty list, not an error.
            foreach (int target in expandedList.OrderBy(i => i))
            {
                targetList.Add(target);
            }
        }

        return targetList;
    }

    internal static string LogFolderPath
    {
        get
        {
            _logFolderPath ??= Path.Combine(FileSystem.CacheDirectory, "RcEditorLogs");
            return _logFolderPath;
        }
                
        set
        {
            _logFolderPath = value;
            // Changing the folder rebuilds the factory and the common logger. Loggers already
            // handed out through Logger() keep the old factory, and the old factory is not
            // disposed.
            _loggerFactory = CreateLogger();
            _commonLogger = Logger("CommonLogger");
        }
    }

    internal static ILogger Logger(string categoryName)
    {
        return _loggerFactory.CreateLogger(categoryName);
    }

    internal static ILogger CommonLogger
    {
        get
        {
            _commonLogger ??= Logger("CommonLogger");
            return _commonLogger;
        }
    }

    public static void LogError(string message, Exception ex = null)
    {
        try
        {
            LogMessage(NotifyMessageLevel.Error, message, ex);
        }
        catch (Exception)
        {
        }
    }

    public static void LogWarning(string message, Exception ex = null)
    {
        try
        {
            LogMessage(NotifyMessageLevel.Warning, message, ex);
        }
        catch (Exception)
        {
        }
    }

    public static void LogInformation(string message, Exception ex = null)
    {
        try
        {
            LogMessage(NotifyMessageLevel.Information, message, ex);
        }
        catch (Exception)
        {
        }
    }

    public static void LogMessage(NotifyMessageLevel messageLevel, string message, Exception error = null)
    {
        // The view model may not yet be initialized during early app startup.
        // Skip if it is missing or logging is not enabled.
        var vm = CommonObjectService.ViewModel;
        // With no view model, or logging switched off, nothing is written to disk either; file
        // logging is gated by the same switch.
        if (vm is null || !vm.LoggingEnabled) return;

        if (vm.LoggingEnabled)
        {
            switch (messageLevel)
            {
                case NotifyMessageLevel.Information:
                    CommonLogger.LogInformation(message);
                    break;
                case NotifyMessageLevel.Warning:
                    CommonLogger.LogWarning(message);
                    break;
                case NotifyMessageLevel.Error:
                    CommonLogger.LogError(error, message);
                    break;
                default:
                    break;
            }

            if (_logStreamTimer is null)
            {
                // Created lazily on the first logged message, once an application dispatcher
                // exists. Before then, the ?. calls below make starting the timer a no-op.
                _logStreamTimer = Microsoft.Maui.Controls.Application.Current?.Dispatcher.CreateTimer();
                if (_logStreamTimer is not null)
                {
                    _logStreamTimer.Interval = TimeSpan.FromSeconds(1);
                    _logStreamTimer.Tick += LogStreamTimerOnTick;
                    // Runs one tick at once so the on-screen log fills without waiting a second.
                    LogStreamTimerOnTick(null, null);
                }
            }
        }
            
        // Stopping and then starting restarts the one-second interval, so a burst of messages
        // refreshes the view once, a second after the last message.
        _logStreamTimer?.Stop();
        _logStreamTimer?.Start();
    }

    private static IDispatcherTimer _logStreamTimer;
        
    private static async void LogStreamTimerOnTick(object sender, EventArgs e)
    {
        // Each tick stops the timer, so the view refreshes once per burst of messages rather than
        // every second.
        _logStreamTimer.Stop();
        try
        {
            if (_logController.CanGetLogsString)
            {
                var logList = await _logController.GetLogList();
                // Reversed so the newest log line is shown at the top.
                logList.Reverse();
                var logLines = string.Join(Environment.NewLine, logList);
                ViewModel.LogStreamText = logLines;
            }
            else
            {
                ViewModel.LogStreamText = "You need to add a MemoryTarget to the configuration or use AddInMemoryLogger on the maui app builder to retrieved logs as a string...";
            }
        }
        catch (Exception exception)
        {
            // Failures go to the console rather than the logger, so a failing refresh cannot
            // re-enter LogMessage and restart this timer.
            Console.WriteLine($"CommonObjectService.LogStreamTimerOnTick|ERROR while displaying logs: {exception}");
        }
    }

    private static string _memoryResetXml;

    internal static async Task<string> MemoryResetXml(string hardwareNameOverride = null)
    {
        string resolvedName = hardwareNameOverride ?? HardwareName;

        // A different override model bypasses the cache and reads the resource on every call. This
        // keeps the cached text valid only for the current HardwareName.
        if (hardwareNameOverride is not null && hardwareNameOverride != HardwareName)
        {
            // Any name other than "RC-505MK2" maps to the "600" resources; the other loaders below
            // use the same rule.
            string prefix = hardwareNameOverride == "RC-505MK2" ? "505" : "600";
            return await Assembly.GetExecutingAssembly().ReadResourceAsync(prefix + "MEMORY.RC0");
        }

        if (_memoryResetXml is not null)
        {
            return _memoryResetXml;
        }

        string hardwarePrefix = resolvedName == "RC-505MK2" ? "505" : "600";
        _memoryResetXml = await Assembly.GetExecutingAssembly().ReadResourceAsync(hardwarePrefix + "MEMORY.RC0");
        return _memoryResetXml;
    }

    private static XElement _nodeValueDefinitionsRc0;

    internal static async Task<XElement> NodeValueDefinitionsRc0()
    {
        if (_nodeValueDefinitionsRc0 is not null)
        {
            return _nodeValueDefinitionsRc0;
        }

        string hardwarePrefix = "600";
        if (HardwareName == "RC-505MK2") hardwarePrefix = "505";
        var xmlFrag = await Assembly.GetExecutingAssembly()
            .ReadResourceAsync(hardwarePrefix + "NodeValueDefinitions.RC0");
        _nodeValueDefinitionsRc0 = XElement.Parse(xmlFrag);
        return _nodeValueDefinitionsRc0;
    }

    private static XElement _systemNodeValueDefinitionsRc0;

    internal static async Task<XElement> SystemNodeValueDefinitionsRc0()
    {
        if (_systemNodeValueDefinitionsRc0 is not null)
        {
            return _systemNodeValueDefinitionsRc0;
        }

        string hardwarePrefix = "600";
        if (HardwareName == "RC-505MK2") hardwarePrefix = "505";
        var xmlFrag = await Assembly.GetExecutingAssembly()
            .ReadResourceAsync(hardwarePrefix + "SystemNodeValueDefinitions.RC0");
        _systemNodeValueDefinitionsRc0 = XElement.Parse(xmlFrag);
        return _systemNodeValueDefinitionsRc0;
    }

    private static string _systemResetXml;

    internal static async Task<string> SystemResetXml()
    {
        if (_systemResetXml is not null)
        {
            return _systemResetXml;
        }

        string hardwarePrefix = "600";
        if (HardwareName == "RC-505MK2") hardwarePrefix = "505";
        _systemResetXml = await Assembly.GetExecutingAssembly().ReadResourceAsync(hardwarePrefix + "SYSTEM.RC0");
        return _systemResetXml;
    }

    /// <summary>
    /// Gets the factory default value for a specific node from the hardware reset files.
    /// </summary>
    /// <param name="rootNodeName">Root node name: "mem", "sys", "ifx", "tFx"</param>
    /// <param name="parentNodeName">Parent node name: "u00", "m01", "s00", etc.</param>
    /// <param name="name">Element name within parent node</param>
    /// <returns>The factory default value, or null if not found</returns>
    internal static async Task<int?> GetFactoryDefaultValue(string rootNodeName, string parentNodeName, string name)
    {
        try
        {
            // Build cache key
            var defaultKey = $"{rootNodeName}|{parentNodeName}|{name}";

            // Check cache first
            if (FactoryDefaultsCache.TryGetValue(defaultKey, out var cachedValue))
            {
                return cachedValue;
            }

            // Get the appropriate document (memory or system)
            XDocument document;
            if (rootNodeName.Equals("sys", StringComparison.OrdinalIgnoreCase))
            {
                document = _factorySystemDocument;
                // The reset XML is read outside the lock because an await cannot occur inside a
                // lock block. Only the parse and assignment are serialized, so two callers may
                // both read the resource, but only one document is kept.
                if (document == null)
                {
                    var systemXml = await SystemResetXml();
                    lock (_factoryDocumentLock)
                    {
                        // Double-check after acquiring lock
                        if (_factorySystemDocument == null)
                        {
                            // Clean the XML before parsing
                            var polishedXml = RcFile.TurdPolish(systemXml, true);
                            // Remove XML declaration if present
                            var contentOnly = RemoveXmlDeclaration(polishedXml);
                            // Polished reset files may hold several top-level elements. Wrapping
                            // them in <root> makes a single document root, and
                            // TryGetValueFromDocument requires that "root" name.
                            var wrappedXml = "<root>" + contentOnly + "</root>";
                            _factorySystemDocument = XDocument.Parse(wrappedXml);
                        }
                        document = _factorySystemDocument;
                    }
                }
            }
            else
            {
                document = _factoryMemoryDocument;
                if (document == null)
                {
                    var memoryXml = await MemoryResetXml(null);
                    lock (_factoryDocumentLock)
                    {
                        // Double-check after acquiring lock
                        if (_factoryMemoryDocument == null)
                        {
                            // Clean the XML before parsing
                            var polishedXml = RcFile.TurdPolish(memoryXml, true);
                            // Remove XML declaration if present
                            var contentOnly = RemoveXmlDeclaration(polishedXml);
                            var wrappedXml = "<root>" + contentOnly + "</root>";
                            _factoryMemoryDocument = XDocument.Parse(wrappedXml);
                        }
                        document = _factoryMemoryDocument;
                    }
                }
            }

            // Try to get value from document
            var result = TryGetValueFromDocument(document, rootNodeName, parentNodeName, name);
            // Only values that were found are cached; misses are looked up in the document again
            // on each call.
            if (result is not null)
            {
                FactoryDefaultsCache[defaultKey] = result.Value;
                return result.Value;
            }

            return null;
        }
        catch (Exception ex)
        {
            LogError($"Failed to get factory default for {rootNodeName}|{parentNodeName}|{name}", ex);
            return null;
        }
    }

    /// <summary>
    /// Helper method to extract a value from an XDocument.
    /// </summary>
    private static int? TryGetValueFromDocument(XDocument document, string rootNodeName, string parentNodeName, string name)
    {
        try
        {
            if (document?.Root is null)
                return null;

            if (document.Root.Name != "root")
                return null;

            var database = document.Root.Element("database");
            if (database is null)
                return null;

            // Determine which root section to search
            XElement rootSection;
            // Only "mem", "ifx", "tFx" and "sys" are searched, all compared case-insensitively.
            // Any other root name yields null. For the first three the element is looked up with
            // the caller's exact casing.
            if (rootNodeName.Equals("mem", StringComparison.OrdinalIgnoreCase) ||
                rootNodeName.Equals("ifx", StringComparison.OrdinalIgnoreCase) ||
                rootNodeName.Equals("tFx", StringComparison.OrdinalIgnoreCase))
            {
                rootSection = document.Root?.Element("database")?.Element(rootNodeName);
            }
            else if (rootNodeName.Equals("sys", StringComparison.OrdinalIgnoreCase))
            {
                rootSection = document.Root?.Element("database")?.Element("sys");
            }
            else
            {
                return null;
            }

            if (rootSection is null)
                return null;

            // Find parent node
            var parentNode = rootSection.Element(parentNodeName);
            if (parentNode is null)
                return null;

            // Find child node with name
            var element = parentNode.Element(name);
            if (element is null)
                return null;

            // Parse value as int
            if (int.TryParse(element.Value, out var value))
            {
                return value;
            }

            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Removes XML declaration (&lt;?xml ... ?&gt;) from the beginning of XML content if present.
    /// </summary>
    private static string RemoveXmlDeclaration(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml))
            return xml;

        // Find XML declaration (case-insensitive)
        var startIndex = xml.IndexOf("<?xml", StringComparison.OrdinalIgnoreCase);
        if (startIndex >= 0)
        {
            // Find the closing ?>
            var endIndex = xml.IndexOf("?>", startIndex);
            if (endIndex >= 0)
            {
                // Remove from start of declaration through ?> and any following whitespace
                var afterDeclaration = endIndex + 2;
                // Skip any following whitespace
                while (afterDeclaration < xml.Length && char.IsWhiteSpace(xml[afterDeclaration]))
                {
                    afterDeclaration++;
                }
                return xml.Substring(afterDeclaration);
            }
        }

        return xml;
    }

    internal static List<string> DeleteFiles(string path, string searchPattern)
    {
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
        {
            return [];
        }

        // Matches the pattern in every subdirectory too. Failures are stored in LastException,
        // which also logs them, and the loop continues.
        string[] files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);

        foreach (string fullPathToFileName in files)
        {
            try
            {
                File.Delete(fullPathToFileName);
            }
            catch (IOException ioException)
            {
                LastException = ioException;
            }
            catch (Exception exception)
            {
                LastException = exception;
            }
        }

        // Returns every matched path, including ones whose delete failed.
        return files.ToList();
    }

    /// <summary>
    /// Deletes hidden directories matching the search pattern within the parent folder path.
    /// </summary>
    /// <param name="parentFolderPath">The parent folder path to search within.</param>
    /// <param name="searchPattern">The search pattern to match directory names.</param>
    /// <param name="searchOption">The search option (TopDirectoryOnly or AllDirectories). Defaults to AllDirectories.</param>
    /// <returns>List of deleted directory paths.</returns>
    internal static List<string> DeleteHiddenFolders(string parentFolderPath, string searchPattern, SearchOption searchOption = SearchOption.AllDirectories)
    {
        if (string.IsNullOrWhiteSpace(parentFolderPath) || !Directory.Exists(parentFolderPath))
        {
            return [];
        }

        try
        {
            // Only directories with the Hidden attribute set are removed. If anything throws while
            // enumerating or reading attributes, the method returns an empty list and deletes
            // nothing.
            var deletedDirectories = Directory.GetDirectories(parentFolderPath, searchPattern, searchOption)
                .Where(folderPath => (File.GetAttributes(folderPath) & FileAttributes.Hidden) == FileAttributes.Hidden)
                .ToList();

            foreach (string folderPath in deletedDirectories)
            {
                try
                {
                    Directory.Delete(folderPath, true);
                }
                catch (IOException)
                {
                    // Ignored during cleanup
                }
                catch (Exception)
                {
                    // Ignored during cleanup
                }
            }

            // Lists what was selected for deletion; paths whose delete threw are still included.
            return deletedDirectories;
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// Deletes hidden files in the specified directory.
    /// </summary>
    /// <param name="path">The directory path to search.</param>
    /// <param name="searchPattern">The search pattern to match file names.</param>
    /// <param name="searchOption">The search option (TopDirectoryOnly or AllDirectories). Defaults to AllDirectories.</param>
    /// <returns>List of deleted file paths.</returns>
    internal static List<string> DeleteHiddenFiles(string path, string searchPattern, SearchOption searchOption = SearchOption.AllDirectories)
    {
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
        {
            return [];
        }

        try
        {
            var deletedFiles = Directory.GetFiles(path, searchPattern, searchOption)
                .Where(filePath => (File.GetAttributes(filePath) & FileAttributes.Hidden) == FileAttributes.Hidden)
                .ToList();

            foreach (string filePath in deletedFiles)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException)
                {
                    // Ignored during cleanup
                }
                catch (Exception)
                {
                    // Ignored during cleanup
                }
            }

            // As with folders, this lists the selected hidden files, including any that failed to
            // delete.
            return deletedFiles;
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// Copies corrupt .RC0 files to a quarantine folder under the log folder for diagnostics.
    /// Naming convention: CorruptFiles\{contextHash}_{guid}\file.RC0
    /// </summary>
    /// <param name="sourceDirectory">The source directory where corrupt files were found.</param>
    /// <param name="corruptFiles">The full paths of corrupt .RC0 files to quarantine.</param>
    /// <returns>The path to the quarantine folder, or null if quarantining failed.</returns>
    public static string QuarantineCorruptFiles(string sourceDirectory, params string[] corruptFiles)
    {
        try
        {
            // Use a hash of the sourceDirectory to keep the folder name short.
            var contextHash = sourceDirectory.GetHashCode().ToString("X8");
            var quarantineFolder = Path.Combine(
                LogFolderPath,
                "CorruptFiles",
                $"{contextHash}_{Guid.NewGuid():N}");

            Directory.CreateDirectory(quarantineFolder);

            // Write a context file so the user knows where these came from
            var sourceContextPath = Path.Combine(quarantineFolder, "source.txt");
            File.WriteAllText(sourceContextPath, $"Source directory: {sourceDirectory}{Environment.NewLine}Captured: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");

            var existingFiles = corruptFiles
                .Where(f => !string.IsNullOrWhiteSpace(f) && File.Exists(f))
                .ToList();

            foreach (var file in existingFiles)
            {
                var destPath = Path.Combine(quarantineFolder, Path.GetFileName(file));
                // Files sharing a name from different directories overwrite each other in the
                // single quarantine folder. Paths that are blank or missing are skipped silently.
                File.Copy(file, destPath, overwrite: true);
                LogMessage(NotifyMessageLevel.Information, $"Corrupt file saved to quarantine: {destPath}");
            }

            return quarantineFolder;
        }
        catch (Exception ex)
        {
            LogMessage(NotifyMessageLevel.Error, $"Failed to quarantine corrupt files from '{sourceDirectory}': {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Extracts the memory ID from a .RC0 file name.
    /// Characters 6-8 (zero-indexed) of the name hold the 1-based bank number.
    /// Returns the 0-based memory ID by subtracting 1.
    /// Returns 0 if the bank number cannot be extracted.
    /// </summary>
    /// <param name="fileName">The .RC0 file name (with or without extension) or the file path</param>
    /// <returns>0-based memory ID, or 0 if extraction fails</returns>
    public static int GetMemoryIdFromFileName(string fileName)
    {
        try
        {
            // Extract just the file name without path and extension
            var nameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
            // Needs at least 9 characters so that Substring(6, 3) cannot run past the end. For
            // example, "MEMORY002A" gives "002", so bank 2 becomes id 1.
            if (nameWithoutExt.Length >= 9)
            {
                // Take characters 6-8 (3-char bank number, 1-based), convert to 0-based
                var bankStr = nameWithoutExt.Substring(6, 3);
                if (int.TryParse(bankStr, out int bankNumber))
                {
                    return bankNumber - 1;
                }
            }
        }
        catch
        {
            // Fall through to default
        }
        // 0 is returned both for bank 1 and for any name that cannot be parsed, so callers cannot
        // tell the two apart. A bank "000" gives -1.
        return 0;
    }

    /// <summary>
    /// Ensures the id attribute of an XML fragment matches the memory ID encoded in the target
    /// file name.
    /// </summary>
    /// <param name="xmlFrag">The element XML fragment to patch</param>
    /// <param name="targetFileName">The destination RC0 file name (used to derive the correct memory ID)</param>
    /// <param name="fragmentName">The fragment name (for logging)</param>
    /// <returns>The patched XML fragment, or the original if the ID is already correct or cannot be determined</returns>
    internal static string PatchFragmentId(string xmlFrag, string targetFileName, string fragmentName)
    {
        try
        {
            var correctId = GetMemoryIdFromFileName(targetFileName);
            // Only the -1 from bank "000" reaches this; names that fail to parse come back as 0
            // and get patched to id 0.
            if (correctId < 0) return xmlFrag;

            var element = XElement.Parse(xmlFrag);
            var currentId = element.Attribute("id")?.Value;
            // Compared as text, so an id written as "01" does not match 0 and is rewritten.
            if (currentId == correctId.ToString()) return xmlFrag; // already correct

            element.SetAttributeValue("id", correctId);
            LogMessage(NotifyMessageLevel.Information,
                $"PatchFragmentId: corrected <{fragmentName}> id from '{currentId}' to '{correctId}' for '{Path.GetFileName(targetFileName)}'.");
            // Once patched, the result is re-serialized by XElement, so formatting and entities
            // may differ from the input even though the content is equal.
            return element.ToString();
        }
        catch (Exception ex)
        {
            LogMessage(NotifyMessageLevel.Error, $"PatchFragmentId failed for <{fragmentName}> in '{targetFileName}': {ex.Message}");
            return xmlFrag;
        }
    }

    /// <summary>
    /// Returns the hardware name for the given .RC0 XML content by reading
    /// the name attribute from the &lt;database&gt; element. Returns null if parsing fails.
    /// </summary>
    internal static string GetHardwareNameFromXml(string xml)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;

            var dbElement = XmlHelper.GetFragment(xml, "<database", ">", null);
            if (string.IsNullOrWhiteSpace(dbElement))
                return null;

            // GetFragment's text is expected to end in ">". Replacing it with "/>" turns the
            // opening tag into a self-closing element, so only its attributes are parsed without
            // the body.
            var element = XElement.Parse(dbElement.TrimEnd('>') + "/>");
            return element.Attribute("name")?.Value;
        }
        catch
        {
            return null;
        }
    }

    public static Exception LastException
    {
        get => _lastException;
        set
        {
            // Every non-null assignment is logged. Because LogError swallows its own failures,
            // setting this never throws from logging.
            _lastException = value;
            // Log every exception that is recorded
            if (value is not null)
            {
                LogError("LastException: " + value.Message, value);
            }
        }
    }

    private static Exception _lastException;
    
    private static XDocument _factoryMemoryDocument;
    private static XDocument _factorySystemDocument;
    public static ConcurrentDictionary<string, int> FactoryDefaultsCache = new();
    private static readonly object _factoryDocumentLock = new object();

    public static void SetHoverTooltip(string tooltip)
    {
        if (!string.IsNullOrWhiteSpace(tooltip))
            ViewModel.NotificationMessage = tooltip;
    }

    /// <summary>
    /// Executes the given action on the UI thread, directly if already on it.
    /// </summary>
    public static async Task RunOnUiAsync(Action action)
    {
        // Runs inline on the UI thread, which avoids a dispatcher round trip and cannot deadlock
        // by waiting on itself.
        if (MainThread.IsMainThread)
        {
            action();
            return;
        }
        try
        {
            await MainThread.InvokeOnMainThreadAsync(action);
        }
        catch (InvalidOperationException ex) when (ex.Message.Contains("Unable to find main thread"))
        {
            // Main thread not available; execute synchronously
            action();
        }
    }

    public static T GetService<T>() where T : class
    {
        var service = _serviceProvider?.GetService<T>();
        if (service is not null)
            return service;

        // Throws both before Initialize has run and when the type is not registered.
        throw new InvalidOperationException($"Service {typeof(T).Name} not registered");
    }

    /// <summary>
    /// Determines whether an exception is a benign network error that should not be reported
    /// as a crash. Covers timeouts, cancellations, connection aborts, socket errors and
    /// authentication (SSL handshake) failures.
    /// </summary>
    public static bool IsBenignNetworkException(Exception ex)
    {
        // Unwraps nested AggregateExceptions down to the first inner exception only; other inner
        // exceptions are not examined.
        while (ex is AggregateException agg && agg.InnerException is not null)
        {
            ex = agg.InnerException;
        }

        if (ex is OperationCanceledException or TaskCanceledException)
            return true;

        if (ex is HttpRequestException httpEx)
        {
            if (httpEx.InnerException is not null)
                return IsBenignNetworkException(httpEx.InnerException);

            // Without a status code the request never got a response, so it counts as a network
            // failure; one with a status code falls through and is not benign.
            if (httpEx.StatusCode is null)
                return true;
        }

        if (ex is IOException ioEx)
        {
            if (ioEx.InnerException is not null)
                return IsBenignNetworkException(ioEx.InnerException);

            // Any IOException with no inner exception is treated as benign, including file errors
            // that have nothing to do with the network.
            return true;
        }

        if (ex is SocketException sockEx)
        {
            // ERROR_CONNECTION_ABORTED (995): remote peer aborted without clean FIN (TCP RST)
            if (sockEx.ErrorCode == 995)
                return true;

            // Every SocketException is benign, whatever its error code.
            return true;
        }

        if (ex is AuthenticationException)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deletes the __TEMPSP.BIN file from the WAVE/TEMP subfolder under the given root path.
    /// </summary>
    internal static void DeleteTempSpDotBin(string rootFolderPath)
    {
        try
        {
            var tempFolderPath = Path.Combine(rootFolderPath, "WAVE", "TEMP");
            var tempSpDotBinPath = Path.Combine(tempFolderPath, "__TEMPSP.BIN");
            if (File.Exists(tempSpDotBinPath))
            {
                File.Delete(tempSpDotBinPath);
                var logMessage = "deleted looper temp file:" + tempSpDotBinPath;
                CommonObjectService.LogMessage(NotifyMessageLevel.Information, logMessage);
                return;
            }
        }
        catch
        {
            // File deletion is best-effort; ignore errors
        }
    }
}

/*
 * Represents one connected looper folder. It checks the ROLAND, DATA and WAVE layout, loads the
 * system, editor, rhythm and memory files into RcFile objects, and holds the selection, recents
 * and compare list that the UI binds to. Connect runs the load in order: ValidatePaths sets the
 * folder paths and ValidDirectories, CleanUp and ClearMemoryLocations drop the previous state, and
 * GetMemoryLocations builds files off the UI thread before publishing them to MemoryList and
 * MemoryCollection on the main thread; the folder size is then measured on a worker thread. Paste,
 * replace, reset and reorder rewrite memory XML and WAV files on disk, then swap or move the
 * RcFile entries in MemoryCollection. Property changes are raised on the main thread, and
 * notifications go out through WeakReferenceMessenger, the injected notification service or
 * CommonObjectService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// Which constructor is used matters throughout the class. Without a hardware connection
    /// service, the HardwareName, HardwareRevision and RhythmEditor setters also copy their values
    /// into CommonObjectService.ViewModel. With a service injected, they leave the view model
    /// alone.
    /// </summary>
    public sealed class RcDrive : INotifyPropertyChanged
    {
        #region Properties and Fields
        private string _editorNote;
        private string _hardwareName;
        private string _hardwareRevision;
        private bool _hasEditorFile;
        private bool _hasSystemFile;
        private bool _hasRhythmFile;
        private bool _is505;
        private bool _is600;
        private ObservableCollection<RcFile> _memoryCollection;
        /// <summary>
        /// A single dispatcher timer shared by all delayed notifications. SendNotificationMessage
        /// creates it on demand, and MessageTimerTick sets it back to null after it fires, so the
        /// next delayed message starts a new one.
        /// </summary>
        private IDispatcherTimer _messageTimer;
        private RcFile _selectedMemoryLocation;
        private RcFile _systemFile;
        private readonly INotificationService _notificationService;
        private readonly IHardwareConnectionService _hardwareConnectionService;
        private double _directorySizeInGb;
        private RcRhythmEditor _rhythmEditor;
        private Exception _lastException;
        private string _activeTaskName;

        public List<string> CollapsedSections { get; internal set; } = [];

        /// <summary>
        /// Takes the hardware name and view mode from the shared view model when there is one, and
        /// defaults to "RC-600" and standard view otherwise. The fields are assigned directly, so
        /// no change notifications are raised and nothing is written back to the view model.
        /// </summary>
        public RcDrive()
            :base()
        {
            _hardwareName = CommonObjectService.ViewModel?.HardwareName ?? "RC-600";
            _isTaskView = CommonObjectService.ViewModel?.IsTaskView ?? false;
            _isStandardView = !_isTaskView;
        }

        /// <summary>
        /// Takes the hardware name from the connection service, or "RC-600" if the service is null.
        /// The view-mode fields keep their initial values: standard view on, task view off.
        /// </summary>
        public RcDrive(INotificationService notificationService, IHardwareConnectionService hardwareConnectionService)
        {
            _notificationService = notificationService;
            _hardwareConnectionService = hardwareConnectionService;
            _hardwareName = _hardwareConnectionService?.HardwareName ?? "RC-600";
        }

        /// <summary>
        /// Set by ValidatePaths to RootFolderPath combined with DATA. Memory XML, the rhythm and
        /// editor files and the temporary .tmp copies made during a reorder all live here.
        /// </summary>
        public string DataFolderPath { get; set; }

        /// <summary>Total size of the looper root folder in GiB (1024³ bytes), rounded to 2 decimals.</summary>
        public double DirectorySizeInGb
        {
            get { return _directorySizeInGb; }
            set
            {
                _directorySizeInGb = value;
                OnPropertyChanged(nameof(DirectorySizeInGb));
            }
        }

        public RcEditorFile EditorFile { get; private set; }

        public RcRhythmEditor RhythmEditor
        {
            get { return _rhythmEditor; }
            set
            {
                // Listeners are notified before EnsureInitialized runs. A null editor is stored
                // and announced without being initialized.
                _rhythmEditor = value;
                OnPropertyChanged(nameof(RhythmEditor));
                if (_rhythmEditor != null) _rhythmEditor.EnsureInitialized();
                // The view model is updated only when no hardware connection service was injected,
                // so the view model and this drive share one rhythm editor.
                if (_hardwareConnectionService == null && CommonObjectService.ViewModel != null)
                    CommonObjectService.ViewModel.RhythmEditor = _rhythmEditor;
            }
        }

        public string EditorNote
        {
            get
            {
                // A blank cached note is reloaded from the editor file's "ROOT" entry on every
                // read. GetMemoryLocations clears _editorNote for this reason: the next read picks
                // up the note of the newly opened editor file.
                if (string.IsNullOrWhiteSpace(_editorNote) && EditorFile != null)
                    _editorNote = EditorFile.GetLocationNote("ROOT");
                return _editorNote;
            }
            set
            {
                _editorNote = value;
                // The note is written to the "ROOT" entry only when an editor file is loaded.
                // Otherwise it stays in memory until the next connect clears it.
                if (EditorFile != null)
                    EditorFile.SetLocationNote("ROOT", _editorNote);
                OnPropertyChanged(nameof(EditorNote));
            }
        }

        /// <summary>
        /// Adds up file lengths under path, including subfolders, and returns 0 for an empty or
        /// missing path. An IOException from any file or folder propagates through every recursion
        /// level to the caller. Any other failure counts as 0: for a single file that is just the
        /// file, and for a folder listing it is the whole subtree.
        /// </summary>
        private long GetDirectorySize(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                return 0;

            try
            {
                var files = Directory.GetFiles(path, "*.*");
                long size = 0;

                foreach (var file in files)
                {
                    long len = 0;
                    try
                    {
                        // Files whose names begin with "._" are skipped and add nothing to the
                        // total.
                        if (Path.GetFileName(file).StartsWith("._"))
                            continue;

                        len = new FileInfo(file).Length;
                        // A reported length of 0 is checked again by opening the file with
                        // FileShare.ReadWrite and reading the stream's length. A file that really
                        // is empty still adds 0.
                        if (len == 0)
                        {
                            using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            len = fs.Length;
                        }
                    }
                    catch (IOException)
                    {
                        throw;
                    }
                    catch { }

                    size += len;
                }

                // Each subfolder is measured by the same method, so the rules above apply at every
                // depth.
                foreach (var dir in Directory.GetDirectories(path))
                    size += GetDirectorySize(dir);

                return size;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string HardwareName
        {
            get => _hardwareName;
            set
            {
                // Assigning the current name again does nothing: no event is raised, the view
                // model is not updated and the flags are not recomputed.
                if (_hardwareName != value)
                {
                    _hardwareName = value;
                    OnPropertyChanged(nameof(HardwareName));
                    if (_hardwareConnectionService == null && CommonObjectService.ViewModel != null)
                    {
                        CommonObjectService.ViewModel.HardwareName = value;
                    }
                    // Both flag fields are cleared first and then set by an exact, case-sensitive
                    // match. "RC-505MK2" makes Is505 true, "RC-600" makes Is600 true, and null or
                    // any other name leaves both false. Because the fields are cleared directly,
                    // the Is505 and Is600 setters raise a change only when the new value is true.
                    _is505 = false;
                    _is600 = false;
                    if (_hardwareName != null)
                    {
                        Is505 = _hardwareName == "RC-505MK2";
                        Is600 = _hardwareName == "RC-600";
                    }
                }
            }
        }

        public string HardwareRevision
        {
            get => _hardwareRevision;
            set
            {
                _hardwareRevision = value;
                OnPropertyChanged(nameof(HardwareRevision));
                // The revision setter has no equality guard. Every assignment raises the event
                // and, without a connection service, updates the view model.
                if (_hardwareConnectionService == null && CommonObjectService.ViewModel != null)
                {
                    CommonObjectService.ViewModel.HardwareRevision = value;
                }
            }
        }
        public bool HasEditorFile
        {
            get => _hasEditorFile;
            set
            {
                _hasEditorFile = value;
                OnPropertyChanged(nameof(HasEditorFile));
            }
        }
        public bool HasSystemFile
        {
            get => _hasSystemFile;
            set
            {
                _hasSystemFile = value;
                OnPropertyChanged(nameof(HasSystemFile));
            }
        }
        public bool HasRhythmFile
        {
            get => _hasRhythmFile;
            set
            {
                _hasRhythmFile = value;
                OnPropertyChanged(nameof(HasRhythmFile));
            }
        }
        /// <summary>
        /// Filled from the file version info on each load. HasRhythmFile records whether this path
        /// exists at that moment.
        /// </summary>
        public string RhythmFileName { get; set; }
        /// <summary>
        /// True when <see cref="HardwareName"/> is "RC-505MK2", false otherwise.
        /// </summary>
        public bool Is505
        {
            get => _is505;
            set
            {
                if (_is505 != value)
                {
                    _is505 = value;
                    OnPropertyChanged(nameof(Is505));
                }
            }
        }
        /// <summary>
        /// True when <see cref="HardwareName"/> is "RC-600", false otherwise.
        /// </summary>
        public bool Is600
        {
            get => _is600;
            set
            {
                if (_is600 != value)
                {
                    _is600 = value;
                    OnPropertyChanged(nameof(Is600));
                }
            }
        }
        public Exception LastException
        {
            get { return _lastException; }
            set
            {
                _lastException = value;
                // A non-null exception is also logged at Error level through
                // LogNotificationMessage. Setting null clears it without logging; Connect does
                // this first so that a non-null value afterwards reports a ValidatePaths failure.
                if (_lastException != null)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, _lastException.Message);
                }
            }
        }

        public ObservableCollection<RcFile> MemoryCollection 
        {
            get
            {
                // Created on first read, so callers never receive null even before a connect.
                _memoryCollection ??= new ObservableCollection<RcFile>();
                return _memoryCollection;
            }
            set
            {
                // Assigning the same instance is ignored. Assigning a new instance replaces the
                // bound collection and raises the change.
                if (_memoryCollection == value)
                    return;
                _memoryCollection = value;
                OnPropertyChanged(nameof(MemoryCollection));
            }
        }

        /// <summary>
        /// Holds the same RcFile objects as MemoryCollection. GetMemoryLocations fills it first and
        /// copies it into MemoryCollection, and ReplaceMemory rebuilds it from MemoryCollection
        /// after each swap. GetMemoryByMemoryName and SetSystemPref read this list, not
        /// MemoryCollection.
        /// </summary>
        private ObservableCollection<RcFile> _memoryList = new();
        public ObservableCollection<RcFile> MemoryList
        {
            get => _memoryList;
            set
            {
                _memoryList = value;
                OnPropertyChanged(nameof(MemoryList));
            }
        }

        /// <summary>
        /// Replaced with the loaded rhythm editor's track names on each load that finds a rhythm
        /// file. The view model is given its own copy of the list.
        /// </summary>
        public List<string> UserRhythmPatterns = [];

        public string Name { get; set; }

        public string RootFolderPath { get; set; }

        /// <summary>
        /// Newest selection first. UpdateRecents moves a reselected location to the front, so each
        /// location appears only once, and ClearMemoryLocations empties the list on reconnect.
        /// </summary>
        public ObservableCollection<RcFile> Recents = [];

        /// <summary>
        /// Keyed by system key. The first SetSystemPref call for a key only records it; later calls
        /// also push the value into the loaded memory values.
        /// </summary>
        public Dictionary<string, bool> SystemPrefs = [];

        public RcFile SelectedMemoryLocation
        {
            get => _selectedMemoryLocation;
            set
            {
                // Selecting the current location again does nothing. A null value returns before
                // anything changes, so to clear the selection callers must use
                // SetSelectedMemoryLocation with Guid.Empty.
                if (_selectedMemoryLocation != value)
                {
                    int previousSelectedSectionGroupIndex = -1;
                    int previousSelectedSectionIndex = -1;

                    if (value == null) 
                        return;

                    //Clear last selected item
                    if (_selectedMemoryLocation is { IsSelected: true })
                    {
                        // The outgoing location is deselected and its playback stopped. When
                        // section syncing is on, the positions of its selected section group and
                        // section are saved as indexes, with -1 meaning none, so the same
                        // positions can be reapplied to the new location.
                        _selectedMemoryLocation.IsSelected = false;
                        _selectedMemoryLocation.StopAllWavs();
                        if (GetSyncLocationSections())
                        {
                            if (_selectedMemoryLocation.SelectedSectionGroup != null)
                            {
                                previousSelectedSectionGroupIndex = _selectedMemoryLocation.SectionGroups.IndexOf(_selectedMemoryLocation.SelectedSectionGroup);
                                if (_selectedMemoryLocation.SelectedSectionGroup.SelectedSection != null)
                                    previousSelectedSectionIndex = _selectedMemoryLocation.SelectedSectionGroup.Sections
                                        .IndexOf(_selectedMemoryLocation.SelectedSectionGroup.SelectedSection);
                            }
                        }

                    }

                    // A location that has not started any initialization is built synchronously
                    // here, so its SectionGroups exist before the index restore below.
                    if (value is { IsInitialized: false, IsFullyInitialized: false, IsInitializing: false })
                    {
                        value.BuildStructure();
                    }

                    //Set selected item
                    _selectedMemoryLocation = value;

                    if (_selectedMemoryLocation == null && _memoryCollection.Count > 0)
                    {
                        _selectedMemoryLocation = _memoryCollection[0];
                        if (!_selectedMemoryLocation.IsInitialized && !_selectedMemoryLocation.IsFullyInitialized && !_selectedMemoryLocation.IsInitializing)
                        {
                            _selectedMemoryLocation.BuildStructure();
                        }
                    }

                    if (_selectedMemoryLocation != null)
                    {
                        _selectedMemoryLocation.IsSelected = true;
                        // The flag is copied from the view model's current setting each time a
                        // location is selected, and false is used when there is no view model.
                        _selectedMemoryLocation.HasAssociatedEditorWav = GetHasAssociatedEditorWav();
                    }

                    OnPropertyChanged(nameof(SelectedMemoryLocation));

                    if (_selectedMemoryLocation != null)
                    {
                        if (GetSyncLocationSections() && previousSelectedSectionGroupIndex > -1)
                        {
                            // Saved indexes are reapplied only where they fit. Example: the old
                            // location had group 2 and section 1 selected, and the new one has 3
                            // groups with a single section in group 2. Group 2 is selected, but
                            // section 1 is beyond Count - 1 = 0, so no section is set.
                            if (_selectedMemoryLocation.SectionGroups.Count > previousSelectedSectionGroupIndex)
                            {
                               _selectedMemoryLocation.SelectedSectionGroup = _selectedMemoryLocation.SectionGroups[previousSelectedSectionGroupIndex];
                               if (previousSelectedSectionIndex > -1 && _selectedMemoryLocation.SelectedSectionGroup != null && previousSelectedSectionIndex <= _selectedMemoryLocation.SelectedSectionGroup.Sections.Count - 1)
                                   _selectedMemoryLocation.SelectedSectionGroup.SelectedSection = _selectedMemoryLocation.SelectedSectionGroup.Sections[previousSelectedSectionIndex];
                            }
                        }
                        else
                        {
                            // Without syncing, or when the old location had no selected group, the
                            // new location keeps its own selected group. It falls back to the
                            // first group only when none is selected.
                            if (_selectedMemoryLocation.SelectedSectionGroup == null && _selectedMemoryLocation.SectionGroups.Count > 0)
                                _selectedMemoryLocation.SelectedSectionGroup = _selectedMemoryLocation.SectionGroups[0];
                        }

                        // Messages go out only after the section group is settled, so receivers
                        // see the final state of the selection.
                        FireSelectedMemoryLocationChangedMessages();
                    }
                    // Recents and the editor file's last active memory are updated after every
                    // real selection change.
                    UpdateRecents();
                }
            }
        }

        public RcFile SystemFile
        {
            get => _systemFile;
            set
            {
                _systemFile = value;
                OnPropertyChanged(nameof(SystemFile));
                // Assigning null also clears HasSystemFile. A non-null value does not set it to
                // true, so GetMemoryLocations sets HasSystemFile itself after assigning.
                if (_systemFile == null) HasSystemFile = false;
            }
        }

        /// <summary>
        /// Only ValidatePaths sets this to true, and only after every folder check and the read
        /// probe pass. Connect loads memory locations only when it is true.
        /// </summary>
        public bool ValidDirectories { get; internal set; }

        /// <summary>Set during <see cref="Connect"/> when the mount appears present but looper files cannot be read (ejected edge case).</summary>
        public bool IsZombieMount { get; private set; }

        /// <summary>
        /// Set by ValidatePaths to RootFolderPath combined with WAVE. A missing WAVE folder fails
        /// validation.
        /// </summary>
        public string WaveFolderPath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Decides whether path is a drive or mount root and answers true whenever it cannot tell,
        /// so CleanUp can refuse to delete by wildcard there. On Windows, "E:", "E:\" and "e:/" are
        /// roots by the drive-letter check, and "E:\ROLAND" is not. Null or whitespace input also
        /// counts as a root.
        /// </summary>
        private static bool IsDriveRoot(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return true;

            var trimmed = path.Trim();

            // Windows drive letters.
            if (OperatingSystem.IsWindows())
            {
                if (trimmed.Length is 2 or 3 &&
                    char.IsLetter(trimmed[0]) &&
                    trimmed[1] == ':' &&
                    (trimmed.Length == 2 || trimmed[2] is '\\' or '/'))
                {
                    return true;
                }
            }

            try
            {
                // Trailing separators are trimmed from both the full path and its root before they
                // are compared. On Unix, "/" therefore becomes an empty string and returns true at
                // once; on Windows, "E:\" becomes "E:" and matches its own root, ignoring case.
                var fullPath = Path.GetFullPath(trimmed).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (string.IsNullOrEmpty(fullPath))
                    return true;

                var pathRoot = Path.GetPathRoot(fullPath)?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (!string.IsNullOrEmpty(pathRoot) && string.Equals(fullPath, pathRoot, StringComparison.OrdinalIgnoreCase))
                    return true;

                // macOS/Linux: treat mount points as root-like for safety.
                if (!OperatingSystem.IsWindows())
                {
                    try
                    {
                        // On macOS and Linux, the path is compared exactly, case included, with
                        // each ready drive's root directory. A path equal to any mount point
                        // therefore counts as a root, even if it is not "/". Drives that are not
                        // ready are skipped.
                        foreach (var drive in DriveInfo.GetDrives())
                        {
                            if (!drive.IsReady)
                                continue;
                            var mountName = drive.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            if (!string.IsNullOrEmpty(mountName) && string.Equals(fullPath, mountName, StringComparison.Ordinal))
                                return true;
                        }
                    }
                    catch
                    {
                        // If enumerating drives throws, a path directly under /Volumes with no
                        // further separator, such as "/Volumes/Card", is still treated as a root,
                        // while "/Volumes/Card/ROLAND" is not.
                        if (fullPath.StartsWith("/Volumes/", StringComparison.Ordinal))
                        {
                            var segments = fullPath.Substring("/Volumes/".Length);
                            if (!segments.Contains('/'))
                                return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                // Conservative: treat unknown path format as root-like to avoid destructive wildcard cleanup.
                return true;
            }
        }

        /// <summary>Deletes leftover <c>*.tmp</c> files in the root folder.</summary>
        private void CleanUp()
        {
            // Does nothing when RootFolderPath is unset or missing. Any failure while listing
            // files becomes a Warning log entry and is not thrown.
            if (!string.IsNullOrWhiteSpace(RootFolderPath) && Directory.Exists(RootFolderPath))
            {
                try
                {
                    // Never run wildcard deletes against a drive/mount root path.
                    if (IsDriveRoot(RootFolderPath))
                    {
                        LogNotificationMessage(NotifyMessageLevel.Warning, $"Skipping temporary file cleanup for root drive path: {RootFolderPath}");
                        return;
                    }

                    LogNotificationMessage(NotifyMessageLevel.Information, "Cleaning temporary files in: " + RootFolderPath);
                    // Only files directly in the root folder that match *.tmp are removed;
                    // subfolders are not searched. A file that cannot be deleted is skipped
                    // without any message.
                    var tmpFiles = Directory.GetFiles(RootFolderPath, "*.tmp");
                    foreach (var tmp in tmpFiles)
                    {
                        try { File.Delete(tmp); } catch {}
                    }
                }
                catch (Exception e)
                {
                    LogNotificationMessage(NotifyMessageLevel.Warning, "Failed to clean temporary files", e);
                }
            }
        }

        /// <summary>
        /// Runs entirely on the main thread because it empties bound observable collections. Every
        /// memory file and the system file are unhooked before the collections drop them, and
        /// setting SystemFile to null also resets HasSystemFile. It must finish before
        /// GetMemoryLocations, which adds to MemoryCollection without clearing it first.
        /// </summary>
        private async Task ClearMemoryLocations()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                foreach (var rcFile in MemoryCollection)
                {
                    rcFile.Unhook();
                }

                Recents.Clear();
                MemoryList.Clear();
                MemoryCollection.Clear();
                if (SystemFile != null) SystemFile.Unhook();
                SystemFile = null;
            });
        }

        /// <summary>
        /// Resets the hardware info and validity flags, validates the folder, reloads all memory
        /// data when the folder is valid, updates the set list with the connected path and then
        /// measures the folder size. Failures are stored in LastException, which logs them, instead
        /// of being thrown, and the finally block always hides the activity indicator.
        /// </summary>
        public async Task Connect(string locationPath)
        {
            try
            {
                LastException = null;
                SendNotificationMessage(NotifyMessageLevel.Information, "connecting to... " + locationPath);

                ValidDirectories = false;
                IsZombieMount = false;
                // Setting HardwareName to null clears Is505 and Is600 until SetHardware supplies
                // the detected model.
                HardwareName = null;
                HardwareRevision = null;

                if (!string.IsNullOrEmpty(locationPath))
                {
                    // DirectoryInfo expands the input to a full path, and Name takes its last
                    // segment: "E:\ROLAND" gives Name "ROLAND".
                    var di = new DirectoryInfo(locationPath);

                    Name = di.Name;
                    var path = di.FullName;

                    ValidatePaths(path);

                    // LastException was cleared at the start, so a value here reports a
                    // ValidatePaths failure. The connect stops before the previous memory data is
                    // cleared.
                    if (LastException != null)
                    {
                        CommonObjectService.LogMessage(NotifyMessageLevel.Error, "Failed to connect to drive", LastException);
                        SendNotificationMessage(NotifyMessageLevel.Error, LastException.Message);
                        CommonObjectService.ViewModel.ShowActivityIndicator = false;
                        return;
                    }

                    // CleanUp, clearing and loading run in this order, so leftover temporary files
                    // are gone and the old locations are unhooked before the new ones are built.
                    if (ValidDirectories)
                    {
                        CleanUp();
                        await ClearMemoryLocations();
                        await GetMemoryLocations();
                    }

                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        CommonObjectService.ViewModel?.UpdateSetListConnectedDrive(locationPath);
                    });

                    // Size is computed on a worker thread in binary units (1024³).
                    long dirBytes = 0;
                    try
                    {
                        // An IOException anywhere in the tree abandons the whole measurement, and
                        // the size stays 0.
                        dirBytes = await Task.Run(() => GetDirectorySize(RootFolderPath));
                    }
                    catch (IOException)
                    {
                        // Size stays 0 when the drive cannot be read.
                    }
                    // Example: 1,610,612,736 bytes divided by 1024 three times gives exactly 1.5.
                    // 1,000,000,000 bytes gives 0.9313…, which is stored as 0.93.
                    DirectorySizeInGb = Math.Round(dirBytes / 1024f / 1024f / 1024f, 2);
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            finally
            {
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
            }
        }

        /// <summary>
        /// Sends two messages: a localized status notification built from the trimmed name and the
        /// memory number, and a SelectedMemoryLocationChangedMessage that carries the location to
        /// WeakReferenceMessenger subscribers. It is called only while the selection is non-null,
        /// because it reads the selection's Name.
        /// </summary>
        private void FireSelectedMemoryLocationChangedMessages()
        {
            // Fire a UI notification
            var strNotify = string.Format(LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SELECTED_MEMORY_CHANGED_TO"), _selectedMemoryLocation.Name.Trim(), _selectedMemoryLocation.MemoryNumber);
            SendNotificationMessage(NotifyMessageLevel.Information, strNotify);

            var messagePayload = new SelectedMemoryLocationChangedMessagePayload(_selectedMemoryLocation);
            var message = new SelectedMemoryLocationChangedMessage(messagePayload);
            WeakReferenceMessenger.Default.Send(message);
        }

        /// <summary>
        /// Find a RcFile in the current collection using the memory name e.g. Memory32. Compare is not case sensitive.
        /// </summary>
        /// <param name="memoryName"></param>
        public RcFile GetMemoryByMemoryName(string memoryName) 
        { 
            // Searches MemoryList rather than MemoryCollection, compares using the current
            // culture, and returns null when nothing matches.
            return MemoryList.FirstOrDefault(m=> m.MemoryName.Equals(memoryName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Loads a validated drive. It makes sure an editor file exists, builds the system file,
        /// constructs one RcFile per memory file, publishes them on the main thread, loads the
        /// rhythm file and chooses the initial selection. MemoryCollection should be empty
        /// beforehand, which Connect ensures, because loaded locations are added to it. Any failure
        /// ends as an error notification on the main thread rather than an exception.
        /// </summary>
        private async Task GetMemoryLocations()
        {
            try
            {
                SelectedMemoryLocation = null;
                CommonObjectService.LogMessage(NotifyMessageLevel.Information, "Fetching memory locations...");

                if (!ValidDirectories)
                {
                    CommonObjectService.ViewModel.ShowActivityIndicator = false;
                    return;
                }

                // Given the DATA folder, this supplies the editor, system, rhythm and memory file
                // names, plus the names of any files it flagged as errors.
                RcFileVersionInfo fileVersionInfo = new();
                fileVersionInfo.GetFileVersionInfo(DataFolderPath);

                // Build all RcFile objects on the background thread first.
                // Do NOT add to MemoryCollection here — that would fire INotifyCollectionChanged
                // from a background thread, breaking WinRT XAML binding bounds checks.
                var loadedFiles = new List<RcFile>();

                try
                {
                    // A missing editor file is written from the application's template XML before
                    // RcEditorFile opens it, so HasEditorFile is normally true after this block.
                    if (!fileVersionInfo.HasEditorFile)
                    {
                        CommonObjectService.LogMessage(NotifyMessageLevel.Information, "Creating editor.rce...");
                        var fileLocation = fileVersionInfo.EditorFileName;
                        var xmlString = await CommonObjectService.EditorFileXml();
                        await File.WriteAllTextAsync(fileLocation, xmlString);
                    }

                    // Clearing the cached note and announcing EditorNote makes bindings read the
                    // note again from the newly opened editor file.
                    _editorNote = null;
                    EditorFile = new RcEditorFile(fileVersionInfo.EditorFileName);
                    HasEditorFile = File.Exists(fileVersionInfo.EditorFileName);
                    RhythmFileName = fileVersionInfo.RhythmFileName;
                    HasRhythmFile = File.Exists(RhythmFileName);
                    OnPropertyChanged(nameof(EditorNote));

                    // This one setting decides whether integrity checks run for the system file
                    // and for every memory file built during this load.
                    var performIntegrityChecks = CommonObjectService.ViewModel.OnConnectPerformIntegrityChecks;

                    // Create the system file structure
                    SystemFile = null;
                    // SystemFileName may be null. In that case no system file is built and
                    // HasSystemFile ends up false.
                    if (fileVersionInfo.SystemFileName != null)
                        SystemFile = new RcFile(fileVersionInfo.SystemFileName, this, performIntegrityChecks);
                    HasSystemFile = _systemFile != null;
                    if (HasSystemFile)
                    {
                        await _systemFile.BuildStructureAsync();
                    }

                    // Background: construct RcFile objects. Do NOT touch _memoryList here —
                    // it must remain unchanged until MainThread below so that MoveNext or
                    // XAML bounds-checks never see an intermediate state.
                    foreach (var fileName in fileVersionInfo.MemoryFileNames)
                    {
                        try
                        {
                            // Do NOT build wav names or paths here as wav files may not be fully loaded yet
                            var rcLocation = new RcFile(fileName, this, performIntegrityChecks);
                            // A location whose constructor recorded a LastException is left out,
                            // and a constructor that throws is only logged. Either way, the
                            // remaining files still load.
                            if (rcLocation.LastException == null)
                            {
                                loadedFiles.Add(rcLocation);
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonObjectService.LogMessage(NotifyMessageLevel.Error, $"RcFile ctor threw: {fileName} - {ex}");
                        }
                    }

                    // Update _memoryList and MemoryCollection together on the main thread
                    // in a single invocation, so all subscribers see a fully consistent state.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        _memoryList.Clear();
                        foreach (var rc in loadedFiles)
                            _memoryList.Add(rc);
                    });

                    CommonObjectService.LogMessage(NotifyMessageLevel.Information, $"{_memoryList.Count} memory locations fetched!");

                    // A switch with a single case: MemoryCollection is filled only when at least
                    // one location loaded. An add that throws is logged, and the remaining
                    // locations are still added.
                    switch (_memoryList.Count)
                    {
                        case > 0:
                            await MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                foreach (var rcLocation in _memoryList)

                                {
                                    try
                                    {
                                        MemoryCollection.Add(rcLocation);
                                        if (rcLocation.LastException != null)
                                        {
                                            CommonObjectService.LogMessage(NotifyMessageLevel.Error, $"RcFile failed during MemoryCollection add: {rcLocation.FileName} - {rcLocation.LastException}");
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonObjectService.LogMessage(NotifyMessageLevel.Error, $"RcFile failed during MemoryCollection add: {rcLocation.FileName} - {e}");

                                    }

                                }
                            });
                            break;
                    }

                    try
                    {
                        // The rhythm editor comes from the view model when it has one, or is
                        // otherwise resolved as a service. Any exception during that lookup falls
                        // back to the service. Assigning it runs the RhythmEditor setter, which
                        // initializes the editor.
                        RhythmEditor = CommonObjectService.ViewModel?.RhythmEditor ?? 
                            CommonObjectService.GetService<RcRhythmEditor>();
                    }
                    catch
                    {
                        RhythmEditor = CommonObjectService.GetService<RcRhythmEditor>();
                    }

                    // The rhythm file is loaded only if it existed when checked above. The view
                    // model receives a separate list, so later replacement of UserRhythmPatterns
                    // does not change what the view model holds.
                    if (HasRhythmFile)
                    {
                        await RhythmEditor.Load(fileVersionInfo.RhythmFileName);
                        UserRhythmPatterns = RhythmEditor.TrackNames.ToList();

                        var ratPatterns = new List<string>(UserRhythmPatterns);

                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            CommonObjectService.ViewModel.UserRhythmPatterns = ratPatterns;
                        });

                    }

                    //Sets the initial location to either selected in Editor or the last active memory from system
                    await MainThread.InvokeOnMainThreadAsync(() => SetInitialMemoryLocation());
                }
                finally
                {
                    // The activity indicator is hidden even when a step above throws. The outer
                    // catch then reports that error.
                    CommonObjectService.ViewModel.ShowActivityIndicator = false;
                }

                // Raised once the whole load is finished, so bindings re-read the list after
                // SetInitialMemoryLocation has run.
                OnPropertyChanged(nameof(MemoryList));

                // Flagged file names are matched against both the A and B file names of every
                // loaded location, ignoring case. A flagged file whose location still loaded is
                // therefore not reported.
                if (fileVersionInfo.ErrorFileNames is not null && fileVersionInfo.ErrorFileNames.Any())
                {
                    // Only report error files that did not end up among the loaded files.
                    var loadedFileNames = new HashSet<string>(
                        loadedFiles.SelectMany(f => new[] { f.FileNameA, f.FileNameB })
                                   .Where(n => !string.IsNullOrWhiteSpace(n)),
                        StringComparer.OrdinalIgnoreCase);

                    var stillCorrupt = fileVersionInfo.ErrorFileNames
                        .Where(e => !loadedFileNames.Contains(e))
                        .ToList();

                    if (stillCorrupt.Any())
                    {
                        var message = $"The following memory locations appear to be corrupt, please investigate and replace these files with valid looper XML{Environment.NewLine}{Environment.NewLine}";
                        // Only the file-name part of each path is listed, one per line, in a
                        // single Warning log entry rather than a notification.
                        foreach (var e in stillCorrupt) message += $"{Path.GetFileName(e)}{Environment.NewLine}";
                        CommonObjectService.LogMessage(NotifyMessageLevel.Warning, message);
                    }
                }
            }
            catch (Exception e)
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    CommonObjectService.ViewModel.ShowActivityIndicator = false;
                    SendNotificationMessage(NotifyMessageLevel.Error, e.Message);
                });
            }
        }

        /// <summary>
        /// Runs when the delayed-notification timer fires. It stops the timer, sends the payload it
        /// was created with and drops the timer, so the next delayed message creates a fresh one.
        /// The return value is always null, and the Tick lambda ignores it.
        /// </summary>
        private EventHandler MessageTimerTick(NotificationMessagePayload payload)
        {
            if (_messageTimer == null) return null;
            _messageTimer.Stop();

            WeakReferenceMessenger.Default.Send(new NotificationMessage(payload));

            _messageTimer = null;
            return null;
        }

        public void NotifyStateChanged()
        {
            // OnChange is a parameterless event separate from PropertyChanged. Its handlers run
            // synchronously on the calling thread.
            OnChange?.Invoke();
        }
        public event Action OnChange;

        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // On the main thread the event is raised synchronously. From any other thread it is
            // queued with BeginInvokeOnMainThread, so handlers run after the setter has already
            // returned.
            if (MainThread.IsMainThread)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            else
                MainThread.BeginInvokeOnMainThread(() =>PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)));
        }

        /// <summary>
        /// Writes the memory files listed in clipText over the locations starting at rcFile, after
        /// a yes/no prompt. Errors become an error notification, and ActiveTaskName is cleared on
        /// every exit.
        /// </summary>
        internal async Task PasteLocations(RcFile rcFile, string clipText, string mode = "paste")
        {
            try
            {
                if (string.IsNullOrEmpty(clipText)) return;

                ActiveTaskName = "Writing Memory Locations";
                // Each non-empty line is one source memory file path, and the number of lines
                // picks the prompt. Example: three lines with a target of MEMORY05 produce "Insert
                // these 3 memory locations starting at MEMORY05 : <name>?".
                var fileLocations = clipText.Split('\n').Where(fl => !string.IsNullOrEmpty(fl)).ToList();
                var fCount = fileLocations.Count;
                var targetIndex = MemoryCollection.IndexOf(rcFile);

                // Any mode other than "paste" is called "setlist" in the prompt, and the mode text
                // with "?" added becomes the dialog title.
                var sourcetype = mode == "paste" ? "clipboard" : "setlist";
                var memoryName = rcFile != null ? rcFile.MemoryName + " : " + rcFile.Name.Trim() : "N/A";
                string message;

                if (fCount == 1 && rcFile != null) message = $"Replace {memoryName} with {sourcetype} location: {Path.GetFileName(fileLocations[0])}?";
                else if (fCount > 1 && rcFile != null) message = $"Insert these {fCount} memory locations starting at {memoryName}?";
                else if (fCount == 1 && rcFile == null) message = $"Insert {sourcetype} location: {Path.GetFileName(fileLocations[0])}?";
                else message = $"Insert these {fCount} memory locations?";

                var blnAction = await CommonObjectService.ViewModel.DisplayAlert(mode + "?", message, "yes", "no");

                if (blnAction)
                {
                    foreach (var fileLocation in fileLocations)
                    {
                        CommonObjectService.ViewModel.ShowActivityIndicator = true;
                        // Each existing file replaces the current target, and the target then
                        // moves to the next index. A line whose file does not exist is skipped
                        // without moving the target. Example: 4 files starting at index 97 of a
                        // 99-item collection replace indexes 97 and 98; rcFile then becomes null
                        // and the last two files are not written.
                        if (File.Exists(fileLocation) && rcFile != null)
                        {
                            rcFile = await ReplaceMemory(rcFile, fileLocation, false, true);
                            targetIndex += 1;
                            rcFile = targetIndex <= MemoryCollection.Count - 1 ? MemoryCollection[targetIndex] : null;
                        }
                    }
                }
                else
                {
                    CommonObjectService.ViewModel.ShowActivityIndicator = false;
                }

            }
            catch (Exception e)
            {
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
                SendNotificationMessage(NotifyMessageLevel.Error, "Paste Locations error: " + e.Message, e);
            }
            finally
            {
                ActiveTaskName = null;
            }
        }

        /// <summary>
        /// Moves ml by shiftDirection positions, clamped to the collection. Example: index 0 with
        /// -1 clamps to 0, and the same index means nothing happens. With 99 items, index 97 with
        /// +5 clamps to 98.
        /// </summary>
        internal async Task ReorderMemoryLocation(RcFile ml, int shiftDirection)
        {
            try
            {
                CommonObjectService.ViewModel.ShowActivityIndicator = true;
                var memList = MemoryCollection;

                var currentIndex = memList.IndexOf(ml);
                var targetIndex = currentIndex + shiftDirection;
                targetIndex = Math.Max(0, targetIndex);
                targetIndex = Math.Min(memList.Count - 1, targetIndex);

                if (targetIndex == currentIndex)
                    return;

                var targetMl = memList[targetIndex];
                await ReorderMemoryLocations(ml, targetMl);
            }
            catch (Exception e)
            {
                SendNotificationMessage(NotifyMessageLevel.Error, "Error: " + e.Message);
            }
            finally
            {
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
            }
        }

        /// <summary>
        /// ReorderMemoryLocations sets this to false when it starts and again when it ends.
        /// </summary>
        public bool IsReordering
        {
            get => _isReordering;
            set
            {
                _isReordering = value;
                OnPropertyChanged(nameof(IsReordering));
            }
        }
        private bool _isReordering = false;

        public bool IsStandardView
        {
            get => _isStandardView;
            set
            {
                // IsStandardView and IsTaskView each set the other to the opposite value. The
                // equality checks stop the recursion: IsTaskView = true sets IsStandardView to
                // false, whose setter sets IsTaskView to true again, and that call returns at the
                // guard.
                if (_isStandardView == value) return;
                _isStandardView = value;
                OnPropertyChanged(nameof(IsStandardView));
                IsTaskView = !value;
            }
        }
        private bool _isStandardView = true;

        public bool IsTaskView
        {
            get => _isTaskView;
            set
            {
                if (_isTaskView == value) return;
                _isTaskView = value;
                OnPropertyChanged(nameof(IsTaskView));
                IsStandardView = !value;
                // Only this setter writes the mode to the view model. Setting IsStandardView
                // reaches the view model through this setter.
                CommonObjectService.ViewModel.IsTaskView = IsTaskView;
            }
        }
        private bool _isTaskView = false;
        /// <summary>
        /// Kept per instance, so the second reorder warning dialog appears at most once for the
        /// life of this RcDrive.
        /// </summary>
        private bool _hasShownReorderWarning = false;

        public string ActiveTaskName
        {
            get => _activeTaskName;
            set
            {
                // Mirrored to the view model when there is one, so its task display follows long
                // operations on this drive.
                _activeTaskName = value;
                if (CommonObjectService.ViewModel != null)
                    CommonObjectService.ViewModel.ActiveTaskName = value;
                OnPropertyChanged(nameof(ActiveTaskName));
            }
        }

        /// <summary>
        /// Reorder 2 memory locations. This is the RcFile version paired with drag-drop UI handling in RcMemoryEditor
        /// </summary>
        internal async Task ReorderMemoryLocations(RcFile droppedMemory, RcFile targetMemory)
        {
            ActiveTaskName = null;
            // Stays 0 unless the reorder goes ahead. The finally block shows its summary only for
            // a confirmed move of more than two locations, including one that later fails, because
            // the count is reset only on cancel.
            int affectedMemoryCount = 0;
            try
            {
                ActiveTaskName = "Reordering Memory Locations";
                IsReordering = false;
                // The selection from before the move is captured so it can be reapplied after the
                // collection moves and after each location is rewritten.
                var currentSelected = SelectedMemoryLocation;
                var droppedIndex = MemoryCollection.IndexOf(droppedMemory);
                var targetIndex = MemoryCollection.IndexOf(targetMemory);
                var lowIndex = Math.Min(droppedIndex, targetIndex);
                var highIndex = Math.Max(droppedIndex, targetIndex);
                if (lowIndex == highIndex) return; // Source and Target Location are the same.
                // Both ends are counted, e.g. moving index 3 onto index 7 touches 5 locations. A
                // count above 2 requires confirmation and, once confirmed, makes the finally block
                // show the summary alert.
                affectedMemoryCount = (highIndex - lowIndex) + 1;
                // Large re-order: ask for confirmation. "No" cancels the entire reorder (nothing changed).
                if (affectedMemoryCount > 2)
                {
                    string title = LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TITLE1");
                    string message = string.Format(LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TEXT1"), affectedMemoryCount);
                    var confirm = await CommonObjectService.ViewModel.DisplayAlert(title, message, "Yes", "No");
                    if (!confirm)
                    {
                        CommonObjectService.ViewModel.ShowActivityIndicator = false;
                        affectedMemoryCount = 0;
                        return;
                    }
                    
                    if (!_hasShownReorderWarning)
                    {
                        _hasShownReorderWarning = true;
                        title = LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TITLE2");
                        message = LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TEXT2");
                        await CommonObjectService.ViewModel.DisplayAlert(title, message, "OK");
                    }
                }
                
                // Run the heavy file I/O off-thread to avoid blocking the XAML WinRT event dispatcher.
                // MemoryCollection.Move and SelectedMemoryLocation updates are dispatched back to the main thread.
                await Task.Run(async () =>
                {
                    if (droppedMemory == null || targetMemory == null)
                        return;

                    // Model-only operations on the background thread
                    droppedMemory.DisconnectWavFiles();
                    targetMemory.DisconnectWavFiles();

                    // Update the collection once on the main thread
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        // Move removes the item at droppedIndex and inserts it at targetIndex,
                        // which shifts the items in between by one. Example: moving 2 onto 5 puts
                        // it at 5, and the items that were at 3, 4 and 5 move to 2, 3 and 4. The
                        // editor file receives the same pair of indexes.
                        MemoryCollection.Move(droppedIndex, targetIndex);
                        if (EditorFile != null) EditorFile.MoveLocation(droppedIndex, targetIndex);
                    });

                    // Restore the originally selected memory before any subsequent file ops
                    if (currentSelected != SelectedMemoryLocation)
                        SelectedMemoryLocation = currentSelected;

                    for (var i = lowIndex; i <= highIndex; i++)
                    {
                        // At this point the order of the memory collection has been changed
                        var oldMemoryId = MemoryCollection[i].MemoryId;
                        MemoryCollection[oldMemoryId].DisconnectWavFiles();
                        MemoryCollection[oldMemoryId].GetWavs();

                        // copy the WAV files into a .tmp file. eg: MEMORY111_1.WAV to MEMORY111_1.WAV.tmp
                        foreach (var wavFile in MemoryCollection[oldMemoryId].WavFiles)
                        {
                            if (wavFile.Exists)
                            {
                                if (MemoryCollection[i].WavFiles.Count == 0) MemoryCollection[i].GetWavs();
                                var wavDir = MemoryCollection[i].WavFiles[wavFile.Index].DirectoryName;
                                // The .tmp copy keeps the source wav file name and goes into the
                                // directory of the wav slot with the same Index on the entry at
                                // position i. GetWavs runs first if that entry has no wav list
                                // yet.
                                var tmpWavFile = Path.Combine(wavDir, Path.GetFileName(wavFile.FileLocation) + ".tmp");
                                if (wavFile.FileLocation != null) File.Copy(wavFile.FileLocation, tmpWavFile, true);
                            }
                        }

                        //Copy the memory FileNameA/FileNameB to a temporary file so they don't get confused with the switch back. eg: MEMORY111A.RC0 to MEMORY111A.RC0.tmp
                        var mlName = MemoryCollection[i].MemoryName;
                        // Names the temporary copy after the new position. Example: at i = 4,
                        // MemoryName "MEMORY07" gives newNum "007" and fileNum "005", so
                        // MEMORY007A.RC0 is copied to DATA\MEMORY005A.RC0.tmp. Replace changes
                        // every occurrence of "007" in the file name.
                        var newNum = mlName.Substring(mlName.Length - 2, 2).PadLeft(3, '0');
                        var fileNum = (i + 1).ToString().PadLeft(3, '0');
                        var tmpMemoryFileA = Path.Combine(DataFolderPath, Path.GetFileName(MemoryCollection[i].FileNameA)?.Replace(newNum, fileNum) + ".tmp");
                        var tmpMemoryFileB = Path.Combine(DataFolderPath, Path.GetFileName(MemoryCollection[i].FileNameB)?.Replace(newNum, fileNum) + ".tmp");
                        var memFileName = MemoryCollection[i].FileNameA;
                        if (memFileName != null) File.Copy(memFileName, tmpMemoryFileA, true);
                        memFileName = MemoryCollection[i].FileNameB;
                        if (memFileName != null) File.Copy(memFileName, tmpMemoryFileB, true);
                    }

                    // Second pass. Every final file is written only after all the .tmp copies
                    // exist, so locations can exchange numbers without one rename overwriting a
                    // file that another location still needs.
                    for (var i = lowIndex; i <= highIndex; i++)
                    {
                        MemoryCollection[i].DisconnectWavFiles();

                        var memIdOld = MemoryCollection[i].MemoryId;
                        var wavDirNew = MemoryCollection[i].WavDir;

                        // remove the files in the tmp directories and rename the .tmp files to .WAV
                        for (var j = 1; j <= 6; j++)
                        {
                            // Slot folders are named after the new 1-based position and track, so
                            // i = 4 checks "005_1" through "005_6" under the entry's WavDir.
                            // Missing folders are skipped.
                            var wavFileOld = (i + 1).ToString().PadLeft(3, '0') + $"_{j}";
                            var tmpWavDir = Path.Combine(wavDirNew, wavFileOld);

                            if (!Directory.Exists(tmpWavDir)) continue;

                            var dirInfo = new DirectoryInfo(tmpWavDir);
                            var filesInfo = dirInfo.GetFiles();
                            for (var p = 0; p < filesInfo.Length; p++)
                            {
                                var pChildFile = filesInfo[p];
                                // Existing .wav files are deleted first so the .tmp files can take
                                // their names. Extensions are lowercased, so ".WAV" and ".TMP"
                                // also match.
                                if (pChildFile.Extension.ToLower().Equals(".wav"))
                                    pChildFile.Delete(); //remove existing file, we will save it again later
                            }

                            var childFiles = dirInfo.GetFiles();
                            for (var k = 0; k < childFiles.Length; k++)
                            {
                                var childFile = childFiles[k];
                                if (childFile.Extension.ToLower().Equals(".tmp"))
                                {
                                    var deleteExtWavFile = childFile.FullName;
                                    var wavLocationFile = childFile.FullName[..^4]; //eg: MEMORY002_1_2.WAV.TMP -> MEMORY002_1_2.WAV
                                    childFile.MoveTo(wavLocationFile, true);
                                    File.Delete(deleteExtWavFile);
                                }
                            }
                        }

                        // remove the tmp MEMORYnnnA/B.RC0.tmp files and rename to MEMORYnnnA/B.RC0
                        var memIdStr = (memIdOld + 1).ToString().PadLeft(3, '0');
                        var memFileName = Path.GetFileName(MemoryCollection[i].FileName);
                        var memIdNew = i;
                        var memNameNew = $"MEMORY{i + 1:000}";
                        var memNumStr = (i + 1).ToString().PadLeft(3, '0');

                        if (memFileName != null)
                        {
                            var memFile = Path.Combine(DataFolderPath, memFileName.Replace(memIdStr, memNumStr));
                            var memFileA = Path.Combine(DataFolderPath, memNameNew + "A.RC0");
                            var memFileB = Path.Combine(DataFolderPath, memNameNew + "B.RC0");
                            var tmpMemoryFileA = memFileA + ".tmp";
                            var tmpMemoryFileB = memFileB + ".tmp";

                            if (File.Exists(tmpMemoryFileA))
                            {
                                var memoryAText = File.ReadAllText(tmpMemoryFileA);
                                // Every " id="6"" becomes " id="4"" when the entry with old id 6
                                // lands at index 4. The closing quote keeps id 6 from matching id
                                // 60. The .tmp file is deleted once the final file is written.
                                memoryAText = memoryAText.Replace($" id=\"{memIdOld}\"", $" id=\"{memIdNew}\"");
                                File.WriteAllText(memFileA, memoryAText);
                                File.Delete(tmpMemoryFileA);
                            }

                            if (File.Exists(tmpMemoryFileB))
                            {
                                var memoryBText = File.ReadAllText(tmpMemoryFileB);
                                memoryBText = memoryBText.Replace($" id=\"{memIdOld}\"", $" id=\"{memIdNew}\"");
                                File.WriteAllText(memFileB, memoryBText);
                                File.Delete(tmpMemoryFileB);

                            }

                            // The in-memory names use two digits and the file names three: index 4
                            // gives MemoryNumber "05", MemoryName "MEMORY05" and files
                            // MEMORY005A.RC0 and MEMORY005B.RC0.
                            MemoryCollection[i].MemoryId = memIdNew;
                            MemoryCollection[i].MemoryNumber = $"{i + 1:00}";
                            MemoryCollection[i].MemoryName = $"MEMORY{i + 1:00}";
                            MemoryCollection[i].FileName = memFile;
                            MemoryCollection[i].FileNameA = memFileA;
                            MemoryCollection[i].FileNameB = memFileB;
                        }

                        // The wav list is reloaded from the renamed files, and the saved selection
                        // is reapplied on the main thread after each location.
                        MemoryCollection[i].GetWavs();

                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            if (currentSelected != SelectedMemoryLocation)
                                SelectedMemoryLocation = currentSelected;
                        });
                    }
                }).ContinueWith(t =>
                {
                    // GetResult rethrows any exception from the background work, so a failure
                    // skips the success message and reaches the catch block through the awaited
                    // continuation. The message is 1-based: indexes 2 and 5 read "moved from
                    // memory location 3 to 6".
                    t.GetAwaiter().GetResult();
                    var strMessage = $"{droppedMemory.Name.Trim()} moved from memory location {droppedIndex + 1} to {targetIndex + 1}";
                    SendNotificationMessage(NotifyMessageLevel.Information, strMessage);
                    CommonObjectService.LogMessage(NotifyMessageLevel.Information, strMessage);
                });
            }
            catch (Exception e)
            {
                SendNotificationMessage(NotifyMessageLevel.Error, e.Message);
            }
            finally
            {
                ActiveTaskName = null;
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
                IsReordering = false;
                if (affectedMemoryCount > 2)
                {
                        string title = LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TITLE3");
                        string message = string.Format(LocalizationResourceManager.Instance.GetString("REORDER_MEMORIES_TEXT3"), affectedMemoryCount);
                        await CommonObjectService.ViewModel.DisplayAlert(title, message, "OK");
                }
            }
        }

        /// <summary>
        /// Replaces rcFile's contents with the memory XML at fileLocation and, if asked, imports
        /// that source's wav files. It returns the RcFile that took rcFile's place, the original
        /// rcFile when fileLocation does not exist, or null after an error with LastException set.
        /// </summary>
        internal async Task<RcFile> ReplaceMemory(RcFile rcFile, string fileLocation, bool resetName, bool copyWavFiles)
        {
            try
            {
                ActiveTaskName = "Replacing Memory";
                if (!File.Exists(fileLocation)) return rcFile;
                CommonObjectService.LogMessage(NotifyMessageLevel.Information, $"Replace MemoryLocation called for [{rcFile}] using file [{fileLocation}]");

                var resetXml = await File.ReadAllTextAsync(fileLocation);
                rcFile = ReplaceMemory(rcFile, resetXml, resetName);

                // The import runs on the new RcFile returned by the replacement and uses the
                // source XML's path.
                if (copyWavFiles)
                    await rcFile.ImportWavs(fileLocation);
                
                return rcFile;
            }
            catch (Exception e)
            {
                LastException = e;
                SendNotificationMessage(NotifyMessageLevel.Error, "Error: ResetMemoryLocation: " + e.Message);
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
                return null;
            }
            finally
            {
                ActiveTaskName = null;
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
            }

        }

        /// <summary>
        /// Writes resetXml over rcFile's file but keeps this location's identity: the current
        /// database tag, count and mem id are put into the incoming XML. The rewritten file is
        /// opened as a new RcFile at the same collection index, MemoryList is rebuilt from
        /// MemoryCollection, and the selection moves to the new object if the old one was selected.
        /// Errors are reported, and null is returned.
        /// </summary>
        private RcFile ReplaceMemory(RcFile rcFile, string resetXml, bool resetName)
        {
            try
            {
                // The old object is unhooked, and its index, selection state, file name, id and
                // count are captured before its wav files are deleted.
                rcFile.Unhook();
                var index = _memoryCollection.IndexOf(rcFile);
                var blnCurrent = SelectedMemoryLocation == rcFile;
                var fileName = rcFile.FileName;
                var memoryId = rcFile.MemoryId;
                var count = rcFile.GetFragment("<count>", "</count>");
                rcFile.DeleteWavs();

                // With resetName, the current location's name is reset and that name is written
                // into the incoming XML. Without it, currentName is set to the incoming name, so
                // the name replacement below changes nothing.
                if (resetName) rcFile.ResetName();
                var currentName = rcFile.GetFragment("<NAME>", "</NAME>");
                var resetNameStr = XmlHelper.GetFragment(resetXml, "<NAME>", "</NAME>");
                var currentDatabaseFragment = rcFile.GetFragment("<database ", ">");
                var resetDatabaseFragment = XmlHelper.GetFragment(resetXml, "<database ", ">");
                if (!resetName) currentName = resetNameStr;
                var resetCount = XmlHelper.GetFragment(resetXml, "<count>", "</count>");
                // The id is read from the first "<mem " tag. Example: <mem id="12"> gives "12",
                // which then becomes this location's memoryId. If the XML has no such tag, IndexOf
                // returns -1, Substring throws, and the catch reports the error and returns null.
                var resetIdIndex = resetXml.IndexOf("<mem ", StringComparison.InvariantCultureIgnoreCase);
                var resetIdEnd = resetXml.Substring(resetIdIndex).IndexOf(">", StringComparison.Ordinal) + 1;
                var memResetId = resetXml.Substring(resetIdIndex, resetIdEnd);
                memResetId = memResetId.Replace("<mem id=\"", "").Replace("\"", "").Replace(">", "");

                // Each Replace changes every occurrence of the fragment text in the XML, not only
                // the tag the fragment was read from.
                resetXml = resetXml.Replace(resetDatabaseFragment, currentDatabaseFragment)
                    .Replace(resetNameStr, currentName)
                    .Replace(resetCount, count)
                    .Replace($" id=\"{memResetId}\"", $" id=\"{memoryId}\"");//Put the memory location id back to its previous location
                File.WriteAllText(fileName, resetXml);

                // Integrity checks are always off for the rebuilt file, whatever the connect
                // setting is.
                var newRcFile = new RcFile(fileName, this, false);
                _memoryCollection[index] = newRcFile;
                newRcFile.OnPropertyChanged(nameof(RcFile.StringName));

                _memoryList.Clear();
                foreach (var rc in _memoryCollection)
                {
                    _memoryList.Add(rc);
                }

                if (blnCurrent) SelectedMemoryLocation = newRcFile;
                return newRcFile;
            }
            catch (Exception e)
            {
                SendNotificationMessage(NotifyMessageLevel.Error, "Error: ReplaceMemory: " + e.Message);
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
                return null;
            }
        }

        /// <summary>
        /// Resets one location using the XML from CommonObjectService.MemoryResetXml with resetName
        /// true. The location keeps its file, id, count and database tag. Null input does nothing,
        /// and errors become a notification.
        /// </summary>
        internal async Task ResetMemoryLocation(RcFile rcFile)
        {
            try
            {
                if (rcFile == null)
                    return;

                CommonObjectService.LogMessage(NotifyMessageLevel.Information, $"ResetMemoryLocation called for {rcFile}");

                var resetXml = await CommonObjectService.MemoryResetXml();
                ReplaceMemory(rcFile, resetXml, true);
                rcFile.DeleteWavs();

            }
            catch (Exception e)
            {
                SendNotificationMessage(NotifyMessageLevel.Error, "Error: ResetMemoryLocation: " + e.Message);
                CommonObjectService.ViewModel.ShowActivityIndicator = false;
            }
        }

        /// <summary>
        /// A delay of 0 sends the message at once. Otherwise one shared dispatcher timer is used:
        /// the first delayed call creates it with its own delay and payload, and any later call
        /// before it fires only restarts the countdown. Example: calls at 0 ms and 300 ms with a
        /// 1000 ms delay produce one message, the first payload, at about 1300 ms. Without an
        /// application dispatcher, delayed messages are dropped.
        /// </summary>
        public void SendNotificationMessage(NotifyMessageLevel messageLevel, string message, Exception error = null, int delayTimeMs = 0)
        {
            var messagePayload = new NotificationMessagePayload(messageLevel, message, error);
            if (delayTimeMs == 0)
            {
                WeakReferenceMessenger.Default.Send(new NotificationMessage(messagePayload));
            }
            else
            {
                if (Application.Current is null || Application.Current.Dispatcher is null) 
                    return;

                if (_messageTimer == null)
                {
                    _messageTimer = Application.Current.Dispatcher.CreateTimer();
                    _messageTimer.Interval = TimeSpan.FromMilliseconds(delayTimeMs);
                    _messageTimer.Tick += (sender, args) => MessageTimerTick(messagePayload);
                }

                if (_messageTimer != null)
                {
                    _messageTimer.Stop();
                    _messageTimer.Start();
                }
            }
        }

        public void SetHardware(string hardwareName, string hardwareRevision)
        {
            // The name is set before the revision, so Is505 and Is600 are recomputed and, without
            // a connection service, both values reach the view model.
            HardwareName = hardwareName;
            HardwareRevision = hardwareRevision;
        }

        /// <summary>
        /// Chooses the first selection after a load. It uses index 0 by default, or the last active
        /// memory from the looper's system file or the editor file when the view model options
        /// enable them. Failures are stored in LastException.
        /// </summary>
        private void SetInitialMemoryLocation()
        {
            try
            {
                if (_memoryList?.Count == 0) return;
                var index = 0;

                //Check the lastActive Memory Location from the looper system file or the Editor File
                if (CommonObjectService.ViewModel.OnConnectOpenLooperLastActive)
                    if (HasSystemFile)
                        index =SystemFile.GetRcValue("sys", "SETUP", "A").Value;
                // This check runs after the looper check, so when both options are on and an
                // editor file exists, the editor's value wins. Example: the system file says 7 and
                // the editor says 2, so index 2 is used.
                if (CommonObjectService.ViewModel.OnConnectOpenEditorLastActive)
                {
                    if (HasEditorFile)
                        index = EditorFile.LastActiveMemory;
                }

                // The index is used only when it falls inside MemoryCollection: with 10 locations,
                // 0–9 are selected and 10 leaves the selection unchanged. A negative value passes
                // this test, the indexer throws, and the exception is stored in LastException.
                if (MemoryCollection.Count > 0 && (MemoryCollection.Count >= (index + 1)))
                {
                    var ml = MemoryCollection[index];
                    SelectedMemoryLocation = ml;
                }
            }
            catch (Exception e)
            {
                LastException = e;
            }
        }

        public void SetSelectedMemoryLocation(Guid id)
        {
            // Guid.Empty clears the field directly, with no deselection, event or recents update.
            // An id that matches nothing yields null, which the setter ignores, so the current
            // selection stays.
            if (id.Equals(Guid.Empty)) _selectedMemoryLocation = null;
            else
                SelectedMemoryLocation = MemoryCollection.FirstOrDefault(rcFile => rcFile.Id.Equals(id));
        }

        public void SetSystemPref(string arg, bool blnSystem)
        {
            // The first call for a key only records the value. Later calls also update, on each
            // initialized file in MemoryList, every value whose SystemKey matches ignoring case.
            if (!SystemPrefs.ContainsKey(arg))
            {
                SystemPrefs.Add(arg, blnSystem);
            }
            else
            {
                SystemPrefs[arg] = blnSystem;
                foreach (var f in MemoryList)
                {
                    if (f.IsInitialized)
                    {
                        foreach (var rcValue in f.AllValues)
                        {
                            if (rcValue.SystemKey != null && rcValue.SystemKey.Equals(arg, StringComparison.InvariantCultureIgnoreCase))
                            {
                                rcValue.IsSystemControlled = blnSystem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection to the front of Recents, which has no size limit. The editor file's
        /// last active memory is written only when it differs from the selection's id.
        /// </summary>
        private void UpdateRecents()
        {
            //Add to recents list
            if (_selectedMemoryLocation == null) return;
            if (Recents.Contains(_selectedMemoryLocation)) Recents.Remove(_selectedMemoryLocation);
            Recents.Insert(0, _selectedMemoryLocation);

            if (HasEditorFile && EditorFile.LastActiveMemory != _selectedMemoryLocation.MemoryId)
            {
                EditorFile.LastActiveMemory = _selectedMemoryLocation.MemoryId;
            }
        }

        /// <summary>
        /// Fills in the folder paths and sets ValidDirectories to true only when every check
        /// passes. Each failure stores a message in LastException, logs it and returns with
        /// ValidDirectories false.
        /// </summary>
        public void ValidatePaths(string locationPath)
        {
            ValidDirectories = false;

            if (string.IsNullOrEmpty(locationPath)) return;

            if (!CommonObjectService.DirectoryExistsWithRetry(locationPath, 6, 500))
            {
                LastException = new Exception(locationPath + " directory does not exist!");
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidatePaths failed", LastException);
                return;
            }

            // When locationPath has a DATA folder, it is the root itself; otherwise ROLAND beneath
            // it is used. Example: "E:\ROLAND" with DATA inside stays "E:\ROLAND", while "E:\"
            // becomes "E:\ROLAND".
            var hypotheticalDataPath = Path.Combine(locationPath, "DATA");
            RootFolderPath =
                Directory.Exists(hypotheticalDataPath)
                    ? locationPath //If locationPath is ROLAND or root folder not under ROLAND, that's fine already
                    : Path.Combine(locationPath, "ROLAND"); //If looper mounts under MEDIA eg: Windows 11
            DataFolderPath = Path.Combine(RootFolderPath, "DATA");
            WaveFolderPath = Path.Combine(RootFolderPath, "WAVE");

            // The checks run in the order ROLAND, DATA, WAVE, so the message names the first
            // folder found missing.
            if (!Directory.Exists(RootFolderPath))
            {
                LastException = new Exception("Cannot find the ROLAND directory in the connected folder!");
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidatePaths failed", LastException);
                return;
            }

            if (!Directory.Exists(DataFolderPath))
            {
                LastException = new Exception("Cannot find the DATA directory in the connected folder!");
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidatePaths failed", LastException);
                return;
            }

            if (!Directory.Exists(WaveFolderPath))
            {
                LastException = new Exception("Cannot find the WAVE directory in the connected folder!");
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidatePaths failed", LastException);
                return;
            }

            // Probe actual file access under DATA. Path.Exists / Directory.Exists can return
            // true during a TOC/VFS zombie window while real I/O fails. Block instead of validating ValidDirectories = true.
            try
            {
                var systemProbe = Path.Combine(DataFolderPath, "SYSTEM1.RC0");
                if (File.Exists(systemProbe))
                {
                    using var s = new FileStream(systemProbe, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    s.ReadByte(); // single read = catches stale/EIO handles immediately
                }
                else
                {
                    // SYSTEM1 missing; scan forces real I/O on at least one entry.
                    _ = Directory.EnumerateFileSystemEntries(DataFolderPath).Take(1).ToList();
                }
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception. IsZombieMount lets callers
                // tell this case apart from a missing folder, because both leave ValidDirectories
                // false.
                LastException = new Exception("Drive appears mounted but files are not readable. Eject and reconnect the looper.", ex);
                IsZombieMount = true;
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidatePaths mount probe failed", LastException);
                return;
            }

            ValidDirectories = true;
        }

        #region Compare
        /// <summary>The current list of RcFile memory locations to compare (in order of addition or as set by CompareSetFirst).</summary>
        public List<RcFile> CompareRcFiles
        {
            // Returns the live list, so callers see later additions and removals.
            get { return _compareRcFiles; }
        }
        private List<RcFile> _compareRcFiles = [];

        /// <summary>Add to the compare list and make it the first/base entry.</summary>
        internal void CompareSetFirst(RcFile rcFile)
        {
            // Moving the file to the front keeps it in the list once. The message wording follows
            // the count: 1 gives "1 location", and 3 gives "3 locations".
            if (_compareRcFiles.Contains(rcFile)) _compareRcFiles.Remove(rcFile);
            _compareRcFiles.Insert(0, rcFile);
            var strCountMessage = _compareRcFiles.Count == 1 ? string.Empty : "s";
            SendNotificationMessage(NotifyMessageLevel.Information, $"Compare: [{rcFile.Name}] set first to compare. ({_compareRcFiles.Count} location{strCountMessage} in compare list)");
        }

        /// <summary>Add a memory location to the compare list.</summary>
        internal void CompareAdd(RcFile rcFile)
        {
            // A file already in the list keeps its position. The message is still sent with the
            // unchanged count.
            if (!_compareRcFiles.Contains(rcFile)) _compareRcFiles.Add(rcFile);
            var strCountMessage = _compareRcFiles.Count == 1 ? string.Empty : "s";
            SendNotificationMessage(NotifyMessageLevel.Information, $"Compare: [{rcFile.Name}] added. ({_compareRcFiles.Count} location{strCountMessage} in compare list)");
        }

        /// <summary>Remove a memory location from the compare list.</summary>
        internal void CompareRemove(RcFile rcFile)
        {
            // The message is sent even when the file was not in the list.
            if (_compareRcFiles.Contains(rcFile)) _compareRcFiles.Remove(rcFile);
            var strCountMessage = _compareRcFiles.Count == 1 ? string.Empty : "s";
            SendNotificationMessage(NotifyMessageLevel.Information, $"Compare: [{rcFile.Name}] removed. ({_compareRcFiles.Count} location{strCountMessage} remaining in compare list)");
        }

        /// <summary>Clear all locations from the compare list.</summary>
        internal void CompareClear()
        {
            _compareRcFiles.Clear();
            SendNotificationMessage(NotifyMessageLevel.Information, "Compare: All locations cleared");
        }

        /// <summary>Open the compare view with all currently added memory locations.</summary>
        internal void CompareRun()
        {
            // Generation starts without being awaited, so exceptions from it are not observed
            // here.
            _ = CommonObjectService.ViewModel.GenerateCompareDocumentAsync();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Goes to the injected notification service when there is one, and otherwise to
        /// CommonObjectService's log.
        /// </summary>
        private void LogNotificationMessage(NotifyMessageLevel level, string message, Exception exception = null)
        {
            if (_notificationService != null)
            {
                _notificationService.SendNotificationMessage(level, message, exception);
            }
            else
            {
                CommonObjectService.LogMessage(level, message, exception);
            }
        }

        private string GetHardwareName()
        {
            // Prefers the connection service, then the shared view model, and finally "RC-600".
            // The revision below falls back to an empty string instead.
            return _hardwareConnectionService?.HardwareName
                ?? CommonObjectService.ViewModel?.HardwareName
                ?? "RC-600";
        }

        private string GetHardwareRevision()
        {
            return _hardwareConnectionService?.HardwareRevision
                ?? CommonObjectService.ViewModel?.HardwareRevision
                ?? "";
        }

        private bool GetSyncLocationSections()
        {
            // Both view-model settings read as false when there is no view model.
            return CommonObjectService.ViewModel?.SyncLocationSections ?? false;
        }

        private bool GetHasAssociatedEditorWav()
        {
            return CommonObjectService.ViewModel?.HasAssociatedEditorWav ?? false;
        }
        #endregion
    }
}

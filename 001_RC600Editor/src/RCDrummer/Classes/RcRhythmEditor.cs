/*
 * Edits a rhythm file laid out as a 12-byte header followed by fixed 40184-byte track slots, and
 * shows each named slot as an RcRhythmTrack in an observable list for a MAUI view. Load parses the
 * file into Tracks and TrackNames. Commands built once in Init, reached through EnsureInitialized,
 * edit, reorder, copy, import and export those tracks. Changes reach disk through SaveTrack, which
 * patches one slot in place, or SaveAllTracks, which rewrites the whole file from the list, and
 * any add, remove, move or reset of the list after loading schedules SaveAllTracks behind a
 * 1.5-second debounce timer. The class also picks and connects a MIDI output device for playback,
 * follows the hardware service to allow copying the file to or from a connected looper drive, and
 * opens the drum pad window.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Timers;

using Microsoft.Maui.Dispatching;

using RC600_Editor.Classes;
using RC600_Editor.Dialogs;
using RC600_Editor.RCDrummer.Views;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Classes
{
    /// <summary>
    /// The static layout values describe a 12-byte file header and track slots of 40184 bytes each.
    /// Each slot begins with a 12-byte name and has a 186-byte (180 + 6) track header, which leaves
    /// 39998 bytes of event data per slot. Slot i therefore starts at byte 12 + i × 40184, and a
    /// file with three slots is 12 + 3 × 40184 = 120564 bytes long.
    /// </summary>
    public class RcRhythmEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// Rhythm file header size in bytes
        /// </summary>
        public static readonly int rhythmFileHeaderSize = 12;

        /// <summary>
        /// Total size of track including track header
        /// </summary>
        public static readonly int rhythmFileTrackSize = 40184;

        /// <summary>
        /// Custom track name length
        /// </summary>
        public static readonly int rhythmFileTrackNameSize = 12;

        /// <summary>
        /// Track header length
        /// </summary>
        public static readonly int rhythmFileTrackHeaderSize = 180 + 6;

        /// <summary>
        /// size of track data block containinng track events
        /// </summary>
        public static readonly int rhythmFileTrackMidiDataSize = rhythmFileTrackSize - rhythmFileTrackHeaderSize;

        /// <summary>
        /// Default Rhythm Files Ticks Per Beat value
        /// </summary>
        public static readonly int rhythmFileTicksPerBeat = 96;

        /// <summary>
        /// Resolves the four services from CommonObjectService and hands them to the main
        /// constructor. Construction starts nothing: timers, event hooks and commands are created
        /// only by EnsureInitialized.
        /// </summary>
        public RcRhythmEditor() : this(
            CommonObjectService.GetService<INotificationService>(),
            CommonObjectService.GetService<IHardwareConnectionService>(),
            CommonObjectService.GetService<ILicensingService>(),
            CommonObjectService.GetService<IMidiDeviceService>()) { }

        /// <summary>
        /// Every service is required, and a null argument throws ArgumentNullException at
        /// construction instead of failing later inside a command or timer tick.
        /// </summary>
        public RcRhythmEditor(INotificationService notificationService, IHardwareConnectionService hardwareConnectionService, ILicensingService licensingService, IMidiDeviceService midiDeviceService)
        {
            _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _midiDeviceService = midiDeviceService ?? throw new ArgumentNullException(nameof(midiDeviceService));
            _hardwareConnectionService = hardwareConnectionService ?? throw new ArgumentNullException(nameof(hardwareConnectionService));
            _licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
        }

        /// <summary>
        /// Holds the most recent exception caught by the load, save, delete, track-name and
        /// MIDI-stop paths, which record it here instead of rethrowing or notifying. The setter
        /// raises no change notification, so bindings never see a new value.
        /// </summary>
        private Exception _lastException;
        public Exception LastException
        {
            get => _lastException;
            set
            {
                _lastException = value;
            }
        }

        /// <summary>
        /// Lock object for the double-checked initialization in EnsureInitialized.
        /// </summary>
        private readonly object _initLock = new();
        private readonly INotificationService _notificationService;
        private readonly IHardwareConnectionService _hardwareConnectionService;
        private readonly ILicensingService _licensingService;
        private readonly IMidiDeviceService _midiDeviceService;
        /// <summary>
        /// Set only after Init returns, so an Init that throws leaves it false and the next
        /// EnsureInitialized call runs Init again.
        /// </summary>
        private bool _didInit;
        /// <summary>
        /// Hard limit on tracks. NewTrack refuses to add beyond it, and SaveAllTracks always writes
        /// exactly this many slots and leaves out any list entries past it.
        /// </summary>
        private int maxTrackCount = 50;
        private int maxUsableTrackCount = 50;

#pragma warning disable
        /// <summary>
        /// All commands stay null until Init runs. AddTrackCommands copies these same instances
        /// onto each track it is given, so track-level views and the editor share one command
        /// object per action.
        /// </summary>
        public ICommand BrowseCommand { get; private set; }
        public ICommand ShowFileInfoCommand { get; private set; }
        public ICommand NewTrackCommand { get; private set; }
        public ICommand ImportMidiCommand { get; private set; }
        public ICommand ExportMidiCommand { get; private set; }
        public ICommand ExportMidiPartCommand { get; private set; }
        public ICommand DeleteTrackCommand { get; private set; }
        public ICommand CopyTrackCommand { get; private set; }
        public ICommand RenameTrackCommand { get; private set; }
        /// <summary>
        /// Typed as a concrete Command so that CopyTrackCommand can call ChangeCanExecute on it
        /// once clipboard bytes exist.
        /// </summary>
        public Microsoft.Maui.Controls.Command<RcRhythmTrack> PasteTrackCommand { get; private set; }
        public ICommand ShiftTrackUpCommand { get; private set; }
        public ICommand ShiftTrackDownCommand { get; private set; }
        public ICommand SaveTrackCommand { get; private set; }
        public ICommand SaveAllCommand { get; private set; }
        /// <summary>
        /// Concrete types so callers can re-query them. Their CanExecute is always true, and the
        /// drive check happens inside SyncPull and SyncPush through CanSync.
        /// </summary>
        public Microsoft.Maui.Controls.Command SyncPullCommand { get; private set; }
        public Microsoft.Maui.Controls.Command SyncPushCommand { get; private set; }
        public ICommand PlaySelectedTrackCommand { get; private set; }

#pragma warning restore

        /// <summary>
        /// Clipboard holding one full serialized track taken from GetNewByteData. It stays null
        /// until the first copy, which keeps PasteTrackCommand disabled.
        /// </summary>
        byte[] copyTrackBytes;

        /// <summary>
        /// Drops the loaded file, the header and all tracks, and marks the editor unloaded.
        /// </summary>
        public void Disconnect()
        {
            // The file name is cleared first because Tracks.Clear raises a Reset while
            // IsInitialized may still be true. That schedules a debounced SaveAllTracks, and when
            // it fires 1.5 s later it finds no file name and returns without writing.
            RhythmFileName = null;
            Tracks.Clear();
            TrackNames.Clear();
            HeaderData = null;
            SelectedTrack = null;
            IsLoaded = false;
            IsInitialized = false;
        }

        /// <summary>
        /// The unlocked test skips the lock on every call after the first. The second test inside
        /// the lock stops a thread that waited behind the first caller from running Init a second
        /// time.
        /// </summary>
        public void EnsureInitialized()
        {
            if (_didInit)
                return;
            lock (_initLock)
            {
                if (_didInit)
                    return;
                Init();
                _didInit = true;
            }
        }

        private void Init()
        {
            // Hooked here as well as in the Tracks setter because the initial collection comes
            // from the field initializer, and the setter never ran for it.
            _tracks.CollectionChanged += Tracks_CollectionChanged;
            CanSync = _hardwareConnectionService.SyncToLooperDriveAvailable;
            // Runs before any command exists. Selecting a device here reaches the null-conditional
            // ChangeCanExecute calls in SelectedRhythmMidiDevice while PlaySelectedTrackCommand is
            // still null, which those calls tolerate.
            InitializeMidiDevices();

            // Keeps CanSync in step with the hardware service. The update runs on a thread-pool
            // task, and FireAndForgetSafeAsync gets no error handler.
            _hardwareConnectionService.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IHardwareConnectionService.SyncToLooperDriveAvailable))
                {
                    Task.Run(() => { CanSync = _hardwareConnectionService.SyncToLooperDriveAvailable; }).FireAndForgetSafeAsync(null);
                }
            };

            // periodically check for a connected hardware looper
            var hardwareCheckTimer = Application.Current?.Dispatcher.CreateTimer();
            // When there is no current Application there is no dispatcher, and no hardware polling
            // takes place.
            if (hardwareCheckTimer != null)
            {
                hardwareCheckTimer.Interval = TimeSpan.FromSeconds(5);
                // Polls every five seconds on the dispatcher. Exceptions from the check are
                // swallowed, so none ever escapes this async handler.
                hardwareCheckTimer.Tick += async (s, e) =>
                {
                    try
                    {
                        await _hardwareConnectionService.CheckForHardwareLooperAsync();
                    }
                    catch (Exception)
                    {
                    }
                };
                hardwareCheckTimer.Start();
            }

            // Browsing runs on a thread-pool task. Any exception that escapes BrowseForFile is
            // shown to the user as an error notification.
            BrowseCommand = new Command(
                () => Task.Run(() => BrowseForFile()).FireAndForgetSafeAsync(ex => _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message, ex)),
                () => true);
            // Enabled only while a file name is set and that file exists. The RhythmFileName
            // setter re-queries this command.
            ShowFileInfoCommand = new Command(ShowFileInfo, () => !string.IsNullOrWhiteSpace(RhythmFileName) && File.Exists(RhythmFileName));
            SaveAllCommand = new Command(SaveAllTracks, () => true);
            // An explicit save passes warn: true, so it is blocked in demo mode and asks for
            // confirmation first.
            SaveTrackCommand = new Command<RcRhythmTrack>(track => SaveTrack(track, true), track => track != null);
            NewTrackCommand = new Command(NewTrack, () => true);
            DeleteTrackCommand = new Command<RcRhythmTrack>(track => DeleteTrack(track), track => track != null);
            ShiftTrackUpCommand = new Command<RcRhythmTrack>(track =>
            {
                // Ignores tracks that are no longer in the list. Index 0 has nothing above it and
                // stays put.
                if (track != null && Tracks.Contains(track))
                {
                    int index = Tracks.IndexOf(track);
                    if (index > 0)
                    {
                        // Move raises a Move change, which schedules the debounced full save.
                        // UpdateTrackNames then renumbers by position, so moving index 2 to index
                        // 1 swaps track numbers 3 and 2.
                        Tracks.Move(index, index - 1);
                        UpdateTrackNames();
                    }
                }
            }, track => track != null);
            ShiftTrackDownCommand = new Command<RcRhythmTrack>(track =>
            {
                if (track != null && Tracks.Contains(track))
                {
                    int index = Tracks.IndexOf(track);
                    // The last track has nothing below it. In a list of five, index 4 stays where
                    // it is.
                    if (index < Tracks.Count - 1)
                    {
                        Tracks.Move(index, index + 1);
                        UpdateTrackNames();
                    }
                }
            }, track => track != null);
            CopyTrackCommand = new Command<RcRhythmTrack>(track =>
            {
                if (track != null)
                {
                    // Snapshot of the track's current edits, taken whether or not the track has
                    // been saved.
                    copyTrackBytes = track.GetNewByteData();
                    // Paste's CanExecute tests copyTrackBytes, so it has to be re-queried once
                    // bytes exist.
                    PasteTrackCommand.ChangeCanExecute();
                }
            }, track => track != null);
            PasteTrackCommand = new Command<RcRhythmTrack>(track =>
            {
                if (track != null && copyTrackBytes != null && copyTrackBytes.Length != 0)
                {
                    // The pasted copy replaces the target at the same position rather than being
                    // inserted. That raises a Replace change, which Tracks_CollectionChanged
                    // ignores, so the paste is not written until the track is saved.
                    int index = Tracks.IndexOf(track);
                    var pastedTrack = new RcRhythmTrack(copyTrackBytes);
                    AddTrackCommands(pastedTrack);
                    // Marked dirty so that a later save serializes it through GetNewByteData.
                    pastedTrack.IsDirty = true;
                    Tracks[index] = pastedTrack;
                    SelectedTrack = Tracks[index];
                    // Gives the new instance the target's track number and puts the pasted name
                    // into the name list.
                    UpdateTrackNames();
                }
            }, track => track != null && copyTrackBytes != null);
            RenameTrackCommand = new Command<RcRhythmTrack>(track => RenameTrack(track), track => track != null);
            // Enabled only when a track and one of its parts are selected.
            ExportMidiPartCommand = new Command(ExportMidiPart, () => SelectedTrack != null && SelectedTrack.SelectedTrackPart != null);
            SyncPullCommand = new Command(SyncPull, () => true);
            SyncPushCommand = new Command(SyncPush, () => true);
            PlaySelectedTrackCommand = new Command(() =>
            {
                Console.WriteLine("*** UI COMMAND: PlaySelectedTrackCommand EXECUTED ***");
                Console.WriteLine("*** DEBUG: Play command is definitely being called! ***");
                // Playback runs off the UI thread. PlaySelectedTrack reports its own failures, and
                // anything that still escapes is only written to the console.
                Task.Run(async () =>
                {
                    try
                    {
                        await PlaySelectedTrack();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"*** UI COMMAND: Command execution failed: {ex.Message} ***");
                    }
                });
            }, () =>
            {
                // Needs both a track and a connected device. Both of those property setters call
                // ChangeCanExecute on this command.
                bool canExecute = SelectedTrack != null && SelectedRhythmMidiDevice != null;
                Console.WriteLine($"*** CANEXECUTE: Command can execute = {canExecute} ***");
                return canExecute;
            });
            // Import runs on a thread-pool task. Exceptions that escape ImportMidi become error
            // notifications.
            ImportMidiCommand = new Command(
                () => Task.Run(() => ImportMidi()).FireAndForgetSafeAsync(ex => _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message, ex)),
                () => true);
            // Runs the async void ExportMidi directly on the calling thread.
            ExportMidiCommand = new Command(() => ExportMidi(), () => true);
        }

        private RcRhythmTrack _selectedTrack;
        public RcRhythmTrack SelectedTrack
        {
            get => _selectedTrack;
            set
            {
                try
                {
                    // Null is ignored, so this property cannot clear the selection. The finally
                    // block still runs and stops MIDI output even for a null or unchanged value.
                    if (value == null)
                        return;
                    // True only while nothing has ever been selected, since null assignments are
                    // ignored. That very first selection sends no notification.
                    bool org = _selectedTrack == null;
                    if (_selectedTrack != value)
                    {
                        // Pending note edits belong to the outgoing track, so they are committed
                        // before the field switches to the new one.
                        _selectedTrack?.CommitPartEdits();  // finish any pending notes edit before changing tracks
                        _selectedTrack = value;
                        OnPropertyChanged(nameof(SelectedTrack));

                        try { WindowsMidiHelper.OnTrackSoundFontChangedAsync(_selectedTrack); } catch { }
                        // A track with no selected part gets its first part. A track with no parts
                        // throws here, and the catch below reports the error.
                        if (_selectedTrack != null && _selectedTrack.SelectedTrackPart == null)
                            _selectedTrack.SelectedTrackPart = _selectedTrack.TrackParts[0];
                        if (_selectedTrack != null && _selectedTrack.SelectedTrackPart != null)
                        {
                            // Refreshes the new track's details and its part commands only once a
                            // part is guaranteed.
                            _selectedTrack.UpdateTrackDetails();
                            _selectedTrack.SelectedTrackPart.UpdateCommandsNotifyCanExecute();
                        }

                        ((Command)PlaySelectedTrackCommand)?.ChangeCanExecute();
                        ((Command)ExportMidiCommand)?.ChangeCanExecute();
                        if (!org)
                            _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, $"Selected Track: {_selectedTrack}");
                    }
                }
                catch (Exception ex)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message);
                }
                finally
                {
                    // Any assignment, including a rejected null, stops current MIDI output.
                    // StopMidi itself never throws.
                    StopMidi();
                }
            }
        }

        /// <summary>
        /// Wraps the helper's stop call and keeps any failure in LastException instead of letting
        /// it escape the setter.
        /// </summary>
        private void StopMidi()
        {
            try
            {
                WindowsMidiHelper.StopMidi();
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        private string _headerText;
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        /// <summary>
        /// The 12 raw header bytes of the loaded file. Bytes 8 to 11 hold the byte length of the
        /// track area, which UpdateTrackCountInHeader recomputes before each full save.
        /// </summary>
        public byte[] HeaderData { get; set; }

        /// <summary>
        /// Trimmed track names in list order, rebuilt by Load and UpdateTrackNames.
        /// </summary>
        private ObservableCollection<string> _trackNames = new();
        public ObservableCollection<string> TrackNames
        {
            get => _trackNames;
            set
            {
                _trackNames = value;
                OnPropertyChanged(nameof(TrackNames));
            }
        }

        private ObservableCollection<RcRhythmTrack> _tracks = new();
        public ObservableCollection<RcRhythmTrack> Tracks
        {
            get => _tracks;
            set
            {
                // Assigning the same instance does nothing. A new collection takes over the
                // CollectionChanged handler from the old one, so debounced saving follows
                // whichever collection is current.
                if (_tracks != value)
                {
                    if (_tracks is not null)
                        _tracks.CollectionChanged -= Tracks_CollectionChanged;
                    _tracks = value;
                    if (_tracks is not null)
                        _tracks.CollectionChanged += Tracks_CollectionChanged;
                    OnPropertyChanged(nameof(Tracks));
                }
            }
        }
        /// <summary>
        /// Filled by InitializeMidiDevices from the device service.
        /// </summary>
        ObservableCollection<MidiDeviceInfo> _availableMidiDevices = new();
        public ObservableCollection<MidiDeviceInfo> AvailableMidiDevices
        {
            get => _availableMidiDevices;
            set
            {
                _availableMidiDevices = value;
                OnPropertyChanged(nameof(AvailableMidiDevices));
            }
        }

        private MidiDeviceInfo _selectedRhythmMidiDevice;
        public MidiDeviceInfo SelectedRhythmMidiDevice
        {
            get => _selectedRhythmMidiDevice;
            // The setter connects synchronously and keeps the value only when validation and
            // connection succeed. Otherwise it reverts to null and raises a change so the bound
            // picker drops the choice.
            set
            {
                _selectedRhythmMidiDevice = value;
                if (value != null)
                {
                    // Validate device selection
                    if ((value.DeviceId == -1 || !value.IsAvailable) && !value.IsInternal)
                    {
                        // An internal device is accepted even with DeviceId -1 or when it is not
                        // marked available. Any other device needs both a real id and
                        // availability.
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning,
                            $"Cannot select '{value.Name}' - device not available");
                        _selectedRhythmMidiDevice = null;
                        OnPropertyChanged(nameof(SelectedRhythmMidiDevice));
                        return;
                    }

                    // The service stores the device only after WindowsMidiHelper connects. On failure the
                    // selection is reverted to null.
                    bool success = WindowsMidiHelper.SetRhythmMidiDeviceAsync(value.DeviceId).GetAwaiter().GetResult();
                    // The asynchronous connect is waited on with GetAwaiter().GetResult(), so the
                    // assigning thread is blocked until the connection attempt ends.
                    if (success)
                    {
                        // Device now saved automatically by service
                        _midiDeviceService.SetSelectedRhythmDevice(value);
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Information,
                            $"Connected to MIDI device '{value.Name}'");
                    }
                    else
                    {
                        // Connection failed, revert selection and notify user
                        var errorMsg = WindowsMidiHelper.LastException?.Message ?? "Unknown error";
                        // The helper's error text is matched for "already in use" to give a
                        // specific message. Other failures show the helper's message, or "Unknown
                        // error" when it recorded none.
                        if (errorMsg.Contains("already in use"))
                        {
                            _notificationService.SendNotificationMessage(NotifyMessageLevel.Error,
                                $"Cannot connect to '{value.Name}' - device is already in use by another application");
                        }
                        else
                        {
                            _notificationService.SendNotificationMessage(NotifyMessageLevel.Error,
                                $"Failed to connect to MIDI device '{value.Name}': {errorMsg}");
                        }
                        // Reverting to null plus a change notification puts the picker back to no
                        // selection.
                        _selectedRhythmMidiDevice = null;
                        OnPropertyChanged(nameof(SelectedRhythmMidiDevice));
                        return;
                    }
                }

                ((Command)PlaySelectedTrackCommand)?.ChangeCanExecute();
                // Reached after a successful connection or for null. Null skips validation and
                // connection and only refreshes the command and bindings.
                OnPropertyChanged(nameof(SelectedRhythmMidiDevice));

                // Update show sound fonts property for all tracks based on selected device
                if (_selectedRhythmMidiDevice != null)
                {
                    // Sound font options are shown only for an internal device. With null, the
                    // tracks keep whatever setting they had.
                    foreach (RcRhythmTrack track in Tracks)
                    {
                        track.ShowSoundFonts = _selectedRhythmMidiDevice.IsInternal;
                    }
                }
            }
        }

        /// <summary>
        /// SaveAllTracks runs 1500 ms after the last qualifying collection change.
        /// </summary>
        private readonly TimeSpan _debounceDelay = TimeSpan.FromMilliseconds(1500);
        private System.Timers.Timer? _saveDebounceTimer;

        private void Tracks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Load keeps IsInitialized false while it clears and fills the list, so reading a file
            // never writes it back.
            if (!IsInitialized)
                return;

            // Replace, which paste uses, is not in this list and causes no write.
            if (e.Action is NotifyCollectionChangedAction.Add
                or NotifyCollectionChangedAction.Remove
                or NotifyCollectionChangedAction.Move
                or NotifyCollectionChangedAction.Reset)
            {
                DebounceSaveAllTracks();
            }
        }

        /// <summary>
        /// Each call throws away the pending timer and starts a new one-shot timer. A burst such as
        /// three deletions within a second therefore produces one save, 1.5 s after the last
        /// change.
        /// </summary>
        private void DebounceSaveAllTracks()
        {
            _saveDebounceTimer?.Stop();
            _saveDebounceTimer?.Dispose();

            _saveDebounceTimer = new System.Timers.Timer(_debounceDelay.TotalMilliseconds);
            // Elapsed runs on a thread-pool thread. It clears the field and hands SaveAllTracks to
            // the UI dispatcher, which is where the observable collections get touched.
            _saveDebounceTimer.Elapsed += (s, e) =>
            {
                _saveDebounceTimer.Stop();
                _saveDebounceTimer.Dispose();
                _saveDebounceTimer = null;
                Application.Current?.Dispatcher.Dispatch(SaveAllTracks);
            };
            // Fires once per start. A later change creates a new timer instead of reusing this
            // one.
            _saveDebounceTimer.AutoReset = false;
            _saveDebounceTimer.Start();
        }

        private bool _isLoaded;
        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                _isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        private bool _isInitialized;
        public bool IsInitialized
        {
            get => _isInitialized;
            set
            {
                _isInitialized = value;
                OnPropertyChanged(nameof(IsInitialized));
            }
        }

        public bool IsDemoMode
        {
            // A missing shared view model counts as demo mode. Assigning the property only raises
            // a change notification so bindings read it again.
            get => CommonObjectService.ViewModel?.IsDemoMode ?? true;
            set => OnPropertyChanged(nameof(IsDemoMode));
        }

        private string _rhythmFileName;
        public string RhythmFileName
        {
            get => _rhythmFileName;
            set
            {
                _rhythmFileName = value;
                // Also re-queries ShowFileInfoCommand, whose availability depends on this name.
                OnPropertyChanged(nameof(RhythmFileName));
                ((Command)ShowFileInfoCommand)?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Everything runs on the main thread: reset state, choose the file, parse header and
        /// slots, correct the header count, then select the first track. Exceptions land in
        /// LastException and leave IsLoaded false; a file shorter than 12 bytes fails this way at
        /// the header copy.
        /// </summary>
        public async Task Load(string rhythmFile = null)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // Clearing IsInitialized before the Clear and the Adds below keeps
                    // Tracks_CollectionChanged from scheduling a save during loading.
                    IsLoaded = false;
                    IsInitialized = false;
                    TrackNames.Clear();
                    Tracks.Clear();
                    // With no argument, the connected drive's rhythm file is used when it has one.
                    // Otherwise the previous RhythmFileName is kept and reloaded.
                    if (string.IsNullOrWhiteSpace(rhythmFile) && _hardwareConnectionService.ConnectedDrive.HasRhythmFile)
                    {
                        RhythmFileName = _hardwareConnectionService.ConnectedDrive.RhythmFileName;
                    }
                    else if (!string.IsNullOrWhiteSpace(rhythmFile))
                    {
                        RhythmFileName = rhythmFile;
                    }
                    // A missing or unnamed file returns with empty lists and IsLoaded false.
                    if (string.IsNullOrWhiteSpace(RhythmFileName) || !File.Exists(RhythmFileName))
                    {
                        return;
                    }

                    // success, file exists, load track headers and data and set up editor track data
                    // note: track data is a value pair of track header and data together that can be copied and saved separately
                    byte[] rhythmFileData = File.ReadAllBytes(RhythmFileName);
                    // A zero-length file is recorded as an error, and nothing else changes.
                    if (rhythmFileData.Length == 0)
                    {
                        LastException = new Exception("rhythm.rc0 file is empty?");
                        return;
                    }

                    HeaderData = new byte[rhythmFileHeaderSize];
                    Array.Copy(rhythmFileData, 0, HeaderData, 0, rhythmFileHeaderSize);
                    // Written to the backing field, so no HeaderText change notification is raised
                    // here.
                    _headerText = Encoding.ASCII.GetString(HeaderData);
                    _headerText = Regex.Replace(_headerText, @"[^\u0020-\u007E]", ""); // remove non-printable characters
                    // From here on, rhythmFileData holds only the track area, so slot i starts at
                    // i × 40184.
                    rhythmFileData = rhythmFileData.Skip(rhythmFileHeaderSize).ToArray();

                    // A trailing partial slot counts as a track. For example, 100000 bytes of
                    // track data gives ceiling(100000 / 40184) = 3 slots.
                    int totalTracks = (int)Math.Ceiling((double)rhythmFileData.Length / (double)rhythmFileTrackSize);

                    // Load track data
                    for (int i = 0; i < totalTracks; i++)
                    {
                        int startIndex = i * rhythmFileTrackSize;
                        // Despite its name, length is the slot's end index clipped to the data.
                        // For slot 2 of that example it is min(120552, 100000) = 100000, so 100000
                        // − 80368 = 19632 bytes are taken.
                        int length = Math.Min(startIndex + rhythmFileTrackSize, rhythmFileData.Length);

                        byte[] thisTrackData = rhythmFileData.Skip(startIndex).Take(length - startIndex).ToArray();

                        if (thisTrackData.Length < rhythmFileTrackSize)
                        {
                            // A short last slot is zero-padded to 40184 bytes, so every track
                            // object receives a full-size block.
                            Array.Resize(ref thisTrackData, rhythmFileTrackSize);
                        }
                        byte[] nameData = new byte[rhythmFileTrackNameSize];
                        Array.Copy(thisTrackData, 0, nameData, 0, rhythmFileTrackNameSize);
                        string name = Encoding.ASCII.GetString(nameData);
                        name = Regex.Replace(name, @"[^\u0020-\u007E]", ""); // remove non-printable characters
                        // A slot whose name is empty after stripping non-printable bytes is
                        // skipped. The zero-filled slots that SaveAllTracks writes past the last
                        // track are skipped this way, and after any skip the slot index i no
                        // longer matches the list position.
                        if (string.IsNullOrWhiteSpace(name))
                            continue;

                        TrackNames.Add(name.Trim());
                        var track = new RcRhythmTrack(thisTrackData);
                        AddTrackCommands(track);
                        // TrackNo is the position in the list, which differs from the slot number
                        // once any slot was skipped.
                        track.TrackNo = Tracks.Count + 1; // set track number to 1 based index
                        Tracks.Add(track);
                        track.IsInitialized = true;
                        track.IsDirty = false; // don't fire any onpropertychanged events as track.IsDirty = true will
                        // The track sets SaveRequired itself after parsing its bytes. Such a track
                        // is marked dirty and written back at once, without a confirmation or
                        // demo-mode check.
                        if (track.SaveRequired)
                        {
                            track.SaveRequired = false;
                            track.IsDirty = true;
                            // SaveTrack takes its file offset from TrackNo, so it is pointed at
                            // the slot this track was read from for this write.
                            int listTrackNo = track.TrackNo;
                            // SaveTrack reads TrackNo before its first await, so restoring the
                            // list number right after the call is enough. If slot 2 was blank,
                            // slot 3 (i = 2) is list track 2 but is written at offset 12 + 2 ×
                            // 40184 = 80380.
                            track.TrackNo = i + 1;
                            SaveTrack(track, warn: false);
                            track.TrackNo = listTrackNo;
                        }
                    }

                    // The header's length field is compared with the tracks actually parsed. A
                    // header holding 0 with three tracks parsed gets 120552 written into bytes 8
                    // to 11.
                    int headerTrackCount = ReadTrackCountFromHeader(HeaderData);
                    if (headerTrackCount != Tracks.Count)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, $"Rhythm file header track count ({headerTrackCount}) does not match actual track count ({Tracks.Count}). Applying correct value.");
                        UpdateTrackCountInHeader();
                        // Only the 12 header bytes are rewritten on disk, and the track slots stay
                        // as they are.
                        WriteHeaderToRhythmFile(RhythmFileName, HeaderData);
                    }

                    // The first track is selected while IsInitialized is still false, then the
                    // editor is marked ready.
                    if (Tracks.Any()) SelectedTrack = Tracks[0];
                    IsInitialized = true;
                    IsLoaded = true;
                }
                catch (Exception e)
                {
                    LastException = e;
                }
            });
        }

        /// <summary>
        /// Reads bytes 8 to 11 as an Int32 in the machine's byte order and turns that byte length
        /// into a slot count. 120552 gives 3, while 0, any negative value or a non-multiple such as
        /// 120553 gives 0.
        /// </summary>
        public static int ReadTrackCountFromHeader(byte[] headerData)
        {
            if (headerData == null || headerData.Length < rhythmFileHeaderSize)
                throw new ArgumentException("Header data must be at least 12 bytes.");

            // Read the array size from the header
            int arraySize = BitConverter.ToInt32(headerData, 8); // Offset 8 is the begginning of the 4byte int at the end of the 12 byte header

            // Determine the track count by checking if it's a multiple of rhythmFileTrackSize
            if (arraySize <= 0 || arraySize % rhythmFileTrackSize != 0)
                return 0;

            return arraySize / rhythmFileTrackSize; // Each track is the size of rhythmFileTrackSize
        }
        /// <summary>
        /// Writes Tracks.Count × 40184 into bytes 8 to 11 as little-endian, so five tracks store
        /// 200920. HeaderData must already hold 12 bytes, or the block copy throws.
        /// </summary>
        private void UpdateTrackCountInHeader()
        {
            int headerTrackCount = Tracks.Count * rhythmFileTrackSize;
            var valueBytes = BitConverter.GetBytes(headerTrackCount);
            if (!BitConverter.IsLittleEndian) Array.Reverse(valueBytes); // stored as little-endian
            Buffer.BlockCopy(valueBytes, 0, HeaderData, 8, 4);
        }


        /// <summary>
        /// Overwrites only the first 12 bytes of an existing file. FileMode.Open throws when the
        /// file is missing, FileShare.None fails while another handle has it open, and the rest of
        /// the file is left untouched.
        /// </summary>
        public static void WriteHeaderToRhythmFile(string rhythmFileName, byte[] headerData)
        {
            if (headerData == null || headerData.Length != rhythmFileHeaderSize)
                throw new ArgumentException("Header data must be exactly 12 bytes.");

            using (var fs = new FileStream(rhythmFileName, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                fs.Seek(0, SeekOrigin.Begin); // Seek to the beginning of the file
                fs.Write(headerData, 0, headerData.Length); // Write the header
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the track from the list. The Remove change triggers
        /// the debounced full save, which renumbers and rewrites every slot. Nothing happens unless
        /// a loaded file exists.
        /// </summary>
        private async void DeleteTrack(RcRhythmTrack track)
        {
            if (track == null || string.IsNullOrWhiteSpace(RhythmFileName) || !File.Exists(RhythmFileName))
                return;
            try
            {
                bool blnConfirm = await DialogService.DisplayAlert(
                    LocalizationResourceManager.Instance.GetString("GENERAL_TERM_AREYOUSURE"),
                    string.Format(LocalizationResourceManager.Instance.GetString("DRUMPAD_DELETE_DESCRIPTION"), track.TrackNo, track.TrackName.Trim()),
                    LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"),
                    LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));
                if (!blnConfirm)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Delete cancelled");
                    return;
                }

                if (track != null && Tracks.Contains(track))
                {
                    int currentIndex = Tracks.IndexOf(track);
                    Tracks.Remove(track);
                    track = null;
                    if (Tracks.Count > 0)
                    {
                        // The selection keeps its position, or moves to the new last track:
                        // deleting index 4 of 5 selects index 3. When the list becomes empty, no
                        // assignment happens and the previous selection object stays in place.
                        currentIndex = Math.Min(currentIndex, Tracks.Count - 1);
                        SelectedTrack = Tracks[currentIndex];
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        private async void NewTrack()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // At 50 tracks nothing is added and only an error is shown.
                if (Tracks.Count >= maxTrackCount)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, "Maximum number of tracks reached.");
                }
                else
                {
                    if (Tracks.Count >= maxUsableTrackCount)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, $"WARNING: Your looper will only allow you to select from the first {maxUsableTrackCount} tracks.");
                    }
                    RcRhythmTrack track;
                    if (SelectedTrack != null)
                    {
                        // The new track starts from the selected track's TrackData, so it copies
                        // that pattern. Without a selection, default data is used.
                        track = new RcRhythmTrack(SelectedTrack.TrackData); // copy data from currently selected track
                    }
                    else
                    {
                        track = new RcRhythmTrack(); // new track with default data
                    }

                    // Numbered after the last track. The Add below schedules the debounced full
                    // save, which writes it into the next slot.
                    track.TrackNo = Tracks.Count + 1; // set track number to 1 based index
                    track.TrackName = $"New Track {track.TrackNo}";
                    AddTrackCommands(track);
                    // Dirty so that the full save serializes it through GetNewByteData.
                    track.IsDirty = true; // mark track as dirty since it is new

                    Tracks.Add(track);

                    // Selecting it commits edits on the previous track and stops playback through
                    // the SelectedTrack setter.
                    SelectedTrack = track;
                }
            });
        }

        /// <summary>
        /// Called for loaded, new, pasted and imported tracks, so track-level views bind the
        /// editor's shared command instances and the current CanSync value.
        /// </summary>
        private void AddTrackCommands(RcRhythmTrack track)
        {
            track.NewTrackCommand = NewTrackCommand;
            track.ImportMidiCommand = ImportMidiCommand;
            track.ExportMidiCommand = ExportMidiCommand;
            track.ExportMidiPartCommand = ExportMidiPartCommand;
            track.SaveTrackCommand = SaveTrackCommand;
            track.DeleteTrackCommand = DeleteTrackCommand;
            track.CopyTrackCommand = CopyTrackCommand;
            track.PasteTrackCommand = PasteTrackCommand;
            track.RenameTrackCommand = RenameTrackCommand;
            track.ShiftTrackUpCommand = ShiftTrackUpCommand;
            track.ShiftTrackDownCommand = ShiftTrackDownCommand;
            track.SyncPullCommand = SyncPullCommand;
            track.SyncPushCommand = SyncPushCommand;
            track.CanSync = CanSync;
        }

        /// <summary>
        /// Asks for a new name (at most the 12 characters a slot holds); the track is written with
        /// the next save.
        /// </summary>
        private async void RenameTrack(RcRhythmTrack track)
        {
            // The prompt shows the current number and trimmed name, and caps input at 12
            // characters.
            var name = await DialogService.DisplayPromptAsync(
                LocalizationResourceManager.Instance.GetString("DRUMPAD_RENAME_TRACK"), $"{track.TrackNo}) {track.TrackName.Trim()}",
                maxLength: rhythmFileTrackNameSize, initialValue: track.TrackName.Trim());
            // A cancelled or blank answer leaves the name unchanged.
            if (string.IsNullOrWhiteSpace(name))
                return;
            // Longer input is cut to 12 characters, so a 15-character name keeps its first 12.
            track.TrackName = name.Length > rhythmFileTrackNameSize ? name[..rhythmFileTrackNameSize] : name;
            // Refreshes the name list and the view model's pattern names. The slot bytes change
            // only when the track is saved.
            await UpdateTrackNames();
        }

        public async void ExportMidiPart()
        {
            // Works on the current selection and its selected part, and returns quietly when
            // either is missing.
            var track = SelectedTrack;
            if (track == null)
                return;

            var part = track.SelectedTrackPart;
            if (part is null)
                return;

            var pickedFolder = await DialogService.PickFolder();
            if (string.IsNullOrWhiteSpace(pickedFolder))
                return;

            // The part is identified by its index in its own track's part list. The file goes to
            // the picked folder, and cancelling the picker does nothing.
            await part.Track.GenerateMidiFile(pickedFolder, part.Track.TrackParts.IndexOf(part));
        }
        private async void ExportMidi()
        {
            var track = SelectedTrack;
            if (track == null)
                return;

            // Exports the whole selected track with GenerateMidiFile's default arguments. Nothing
            // happens without a selection.
            await track.GenerateMidiFile();
        }

        private async Task ImportMidi()
        {
            string prompt = LocalizationResourceManager.Instance.GetString("DRUMPAD_BROWSE_MIDI_DESCRIPTION");
            var midiFile = await DialogService.ShowMidiFilePickerAsync(prompt);
            // A cancelled picker or a missing file ends the import silently.
            if (!string.IsNullOrWhiteSpace(midiFile) && File.Exists(midiFile))
            {
                // Test file access permissions
                try
                {
                    // Opening the file for reading first turns a permission failure into a clear
                    // message. Other exceptions escape to the command's error notification.
                    using (var fileStream = new FileStream(midiFile, FileMode.Open, FileAccess.Read))
                    {
                        // File is accessible
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Error,
                        "You do not have permission to read this MIDI file.");
                    return;
                }

                await ImportMidiFile(midiFile);
            }
        }

        private async Task ImportMidiFile(string fileName)
        {
            RcRhythmTrack newTrack = null;
            // Parsing runs on the thread pool. A null result means the file could not be turned
            // into a track.
            await Task.Run(() =>
            {
                newTrack = RcMidiFileGenerator.ImportMidiTrack(fileName);
            });
            if (newTrack is null)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, "Failed to import MIDI file.");
                return;
            }
            // UI thread
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // The list is changed on the main thread. The Add schedules the debounced full
                // save, which writes the imported track into the next slot.
                AddTrackCommands(newTrack);
                newTrack.TrackNo = Tracks.Count + 1; // set track number to 1 based index
                newTrack.IsDirty = true; // mark track as dirty since it is imported
                Tracks.Add(newTrack);
                SelectedTrack = Tracks.Last();
            });
        }

        private void SyncPull()
        {
            // Without a drive this does nothing and gives no feedback. The inner method repeats
            // the check with a warning for other callers.
            if (CanSync)
            {
                SyncPullRhythmFile(RhythmFileName);
            }
        }

        private void SyncPush()
        {
            if (CanSync)
            {
                SyncPushRhythmFile(RhythmFileName);
            }
        }

        /// <summary>
        /// Copies the looper drive's DATA/RHYTHM.RC0 over a local file. When no target name is
        /// known it asks for a folder, and afterwards it reloads the editor from the copy.
        /// </summary>
        internal async void SyncPullRhythmFile(string rhythmFileName)
        {
            try
            {
                if (!CanSync)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "Sync Pull requires a connected Looper Drive!");
                    return;
                }
                // The source path is built from the drive's folder location with fixed DATA and
                // RHYTHM.RC0 components.
                var sourceRhythmFileName = Path.Combine(_hardwareConnectionService.LooperDriveFolderLocation, "DATA", "RHYTHM.RC0");
                if (!File.Exists(sourceRhythmFileName))
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "Source Rhythm file not found! Sync Pull cancelled");
                    return;
                }

                if (string.IsNullOrEmpty(rhythmFileName))
                {
                    var prompt = LocalizationResourceManager.Instance.GetString("DRUMPAD_BROWSE_DESCRIPTION");
                    var targetDirectory = await DialogService.PickFolder(prompt);

                    if (!string.IsNullOrWhiteSpace(targetDirectory) && Directory.Exists(targetDirectory))
                    {
                        // The local copy keeps the drive's file name inside the chosen folder.
                        rhythmFileName = Path.Combine(targetDirectory, "RHYTHM.RC0");
                    }
                }
                if (string.IsNullOrEmpty(rhythmFileName))
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Pull requires either a target RHYTHM.RC0 or a target directory");
                    return;
                }

                // Confirmation is asked only when an existing file would be overwritten.
                if (File.Exists(rhythmFileName))
                {
                    var blnResult = await DialogService.DisplayAlert("Are you sure?", $"This will overwrite all tracks in:{rhythmFileName}. Please Confirm SyncPull",
                            LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));
                    if (!blnResult)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Pull cancelled");
                        return;
                    }
                }
                // The paths are compared as exact strings, including case and separators.
                if (rhythmFileName == sourceRhythmFileName)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "Destination Rhythm file must be different than the source! Sync Pull cancelled");
                    return;
                }

                File.Copy(sourceRhythmFileName, rhythmFileName, true);

                // The editor then shows the copied file, and RhythmFileName points at it.
                await Load(rhythmFileName);

                _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Pull complete");
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, $"Sync Pull Rhythm file error: {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Copies the local file over the drive's DATA/RHYTHM.RC0 and does not reload. A missing
        /// source skips the confirmation, then File.Copy throws and the error is reported.
        /// </summary>
        internal async void SyncPushRhythmFile(string sourceRhythmFileName)
        {
            try
            {
                if (!CanSync)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "Sync Push requires a connected Looper Drive!");
                    return;
                }
                var destinationRhythmFileName = Path.Combine(_hardwareConnectionService.LooperDriveFolderLocation, "DATA", "RHYTHM.RC0");

                if (string.IsNullOrEmpty(sourceRhythmFileName))
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Push requires a source RHYTHM.RC0");
                    return;
                }

                if (File.Exists(sourceRhythmFileName))
                {
                    var blnResult = await DialogService.DisplayAlert("Are you sure?", $"This will overwrite all custom drum tracks on your Looper. Please Confirm SyncPush",
                            LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));
                    if (!blnResult)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Push cancelled");
                        return;
                    }
                }
                // Checked after confirmation and compared as exact strings.
                if (sourceRhythmFileName == destinationRhythmFileName)
                {
                    _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "Source Rhythm file must be different than the destination! Sync Push cancelled");
                    return;
                }

                File.Copy(sourceRhythmFileName, destinationRhythmFileName, true);

                _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Sync Push complete");
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, $"Sync Push Rhythm file error: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Patches one slot in place: it reads the whole file, copies the track's bytes over slot
        /// TrackNo and writes the file back. With warn false, as Load uses it, the demo-mode check
        /// and the confirmation are skipped. Exceptions, including a failed range check, go to
        /// LastException.
        /// </summary>
        public async void SaveTrack(RcRhythmTrack track, bool warn = true)
        {
            if (track == null || string.IsNullOrWhiteSpace(RhythmFileName) || !File.Exists(RhythmFileName))
                return;

            try
            {
                if (warn)
                {
                    bool isDemoMode = CommonObjectService.ViewModel?.IsDemoMode ?? true;
                    if (isDemoMode)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, "Demo mode: Saving tracks is disabled.");
                        return;
                    }

                    var blnResult = await DialogService.DisplayAlert(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_AREYOUSURE"),
                        string.Format(LocalizationResourceManager.Instance.GetString("DRUMPAD_SAVE_DESCRIPTION"), track.TrackNo, track.TrackName.Trim()),
                        LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));
                    if (!blnResult)
                    {
                        _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Save cancelled");
                        return;
                    }
                }

                // A dirty track is serialized again, while a clean one writes back its
                // OriginalTrackData unchanged.
                if (track.IsDirty)
                    track.TrackData = track.GetNewByteData();
                else
                    track.TrackData = track.OriginalTrackData; // no changes, just save original data

                int trackIndex = track.TrackNo - 1; // Assuming TrackNo is 1-based
                // TrackNo 1 gives offset 12, and TrackNo 3 gives 12 + 2 × 40184 = 80380.
                int offset = rhythmFileHeaderSize + (rhythmFileTrackSize * trackIndex);

                byte[] fullFile = File.ReadAllBytes(RhythmFileName);

                // Validate the range
                if (offset + track.TrackData.Length > fullFile.Length)
                {
                    // A slot past the end of the file is refused rather than growing the file.
                    // TrackNo 4 in a three-slot file needs 120564 + 40184 = 160748 bytes, but the
                    // file has only 120564.
                    throw new InvalidOperationException("Track offset exceeds file size.");
                }

                // Overwrite the section containing RcRhythmTrack.TrackData
                Array.Copy(track.TrackData, 0, fullFile, offset, track.TrackData.Length);

                File.WriteAllBytes(RhythmFileName, fullFile);

                // After the file is written, the track is told it was saved and the names are
                // refreshed.
                track.OnSaved();

                await UpdateTrackNames();
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }


        /// <summary>
        /// Rewrites the whole file from the list without confirmation or demo-mode check, and it is
        /// what the debounce timer runs. Dirty tracks are serialized first on the calling thread,
        /// then a background task assembles and writes the file.
        /// </summary>
        public async void SaveAllTracks()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(RhythmFileName) || !File.Exists(RhythmFileName))
                    return;

                // A changed track is written as it stands now.
                foreach (var track in Tracks.Take(maxTrackCount).Where(t => t.IsDirty))
                {
                    track.TrackData = track.GetNewByteData();
                    track.OnSaved();
                }

                await Task.Run(() =>
                {
                    // Always 12 + 50 × 40184 = 2,009,212 bytes, whatever the track count. Unused
                    // slots stay zero, and Load skips them.
                    int fileSize = rhythmFileHeaderSize + (RcRhythmEditor.rhythmFileTrackSize * maxTrackCount);
                    // Resizing the empty array simply yields a zero-filled buffer of that size.
                    byte[] fullFile = Array.Empty<byte>();
                    if (fullFile.Length < fileSize)
                        Array.Resize(ref fullFile, fileSize);


                    // The header records Tracks.Count × 40184 even though zero slots follow up to
                    // the fixed file size.
                    UpdateTrackCountInHeader();
                    // Copy header
                    if (HeaderData != null && HeaderData.Length == rhythmFileHeaderSize)
                        Array.Copy(HeaderData, 0, fullFile, 0, rhythmFileHeaderSize);

                    // Copy track data
                    for (int trackIndex = 0; trackIndex < Tracks.Count; trackIndex++)
                    {
                        // List entries beyond maxTrackCount are not written.
                        if (trackIndex >= maxTrackCount)
                            break;

                        RcRhythmTrack track = Tracks[trackIndex];
                        // Slot order follows list order, and each track is renumbered to its slot.
                        track.TrackNo = trackIndex + 1; // Ensure track number is 1-based
                        byte[] trackBytes = track.OriginalTrackData;

                        // A block that is not exactly 40184 bytes aborts the save before anything
                        // is written, and the exception ends in LastException.
                        if (trackBytes is null || trackBytes.Length != rhythmFileTrackSize)
                            throw new InvalidOperationException($"Track {track.TrackName} does not match expected size.");

                        int offset = rhythmFileHeaderSize + (trackIndex * rhythmFileTrackSize);
                        Array.Copy(trackBytes, 0, fullFile, offset, trackBytes.Length);
                    }

                    File.WriteAllBytes(RhythmFileName, fullFile);

                    // Not awaited, so the background task finishes without waiting for the pattern
                    // refresh.
                    UpdateTrackNames();
                });
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }
        /// <summary>
        /// Renumbers tracks to their list positions, rebuilds TrackNames, and pushes CanSync to
        /// each track. It then publishes the names to the shared view model and asks the selected
        /// memory location to refresh its user rhythm patterns. An empty list clears TrackNames and
        /// returns before the view model is touched, and a missing view model throws inside the try
        /// and ends in LastException.
        /// </summary>
        public async Task UpdateTrackNames()
        {
            TrackNames.Clear();
            if (Tracks is null || Tracks.Count == 0)
                return;

            for (int i = 0; i < Tracks.Count; i++)
            {
                var track = Tracks[i];
                track.TrackNo = i + 1; // Ensure track number is 1-based
                TrackNames.Add(track.TrackName.Trim());
                track.CanSync = _canSync;
            }

            try
            {
                // sync view model with latest track names and refresh commands (single source of truth - UserRhythmPatterns notifies UI)
                CommonObjectService.ViewModel.UserRhythmPatterns = TrackNames.ToList();
                // Without a connected drive or a selected memory location, only the view model
                // gets the new names.
                RcFile rcFile = CommonObjectService.ConnectedDrive?.SelectedMemoryLocation;
                if (rcFile != null)
                {
                    await rcFile.RefreshUserRhythmPatterns();
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        private async Task BrowseForFile()
        {
            string prompt = LocalizationResourceManager.Instance.GetString("DRUMPAD_BROWSE_DESCRIPTION");
            var rhythmFile = await DialogService.ShowRc0FilePickerAsync(prompt);
            // Only a picked file that exists is loaded. Cancelling leaves the current file and
            // tracks as they are.
            if (!string.IsNullOrWhiteSpace(rhythmFile) && File.Exists(rhythmFile))
            {

                await Load(rhythmFile);
            }
        }

        private async void ShowFileInfo()
        {
            // A missing file gives a warning instead of a dialog.
            if (string.IsNullOrWhiteSpace(RhythmFileName) || !File.Exists(RhythmFileName))
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "No rhythm file is currently loaded.");
                return;
            }

            try
            {
                var fileInfo = new FileInfo(RhythmFileName);
                var fileSizeBytes = fileInfo.Length;
                // Bytes to megabytes with two decimals: the full 2,009,212-byte file shows as 1.92
                // MB.
                var fileSizeMB = Math.Round(fileSizeBytes / (1024.0 * 1024.0), 2);
                var fileName = Path.GetFileName(RhythmFileName);
                var location = Path.GetDirectoryName(RhythmFileName);
                // Last write time in local time.
                var lastModified = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                var dialogContent = new VerticalStackLayout
                {
                    Padding = new Thickness(20),
                    Spacing = 12
                };

                // File Name
                dialogContent.Add(new Label
                {
                    Text = $"File: {fileName}",
                    TextColor = Colors.GhostWhite,
                    FontFamily = "Roboto-Regular",
                    FontSize = 14
                });

                // Location
                dialogContent.Add(new Label
                {
                    Text = "Location:",
                    TextColor = Colors.GhostWhite,
                    FontFamily = "Roboto-Regular",
                    FontSize = 14
                });
                // The location is shown in a read-only Entry, and its negative top margin pulls it
                // 8 units up toward its label.
                dialogContent.Add(new Entry
                {
                    Text = location,
                    IsReadOnly = true,
                    FontFamily = "Roboto-Regular",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#49454E"),
                    BackgroundColor = Color.FromArgb("#F5F5F5"),
                    Margin = new Thickness(0, -8, 0, 0)
                });

                // File Size
                dialogContent.Add(new Label
                {
                    Text = $"Size: {fileSizeMB} MB",
                    TextColor = Colors.GhostWhite,
                    FontFamily = "Roboto-Regular",
                    FontSize = 14
                });

                // Track Count
                dialogContent.Add(new Label
                {
                    Text = $"Tracks: {Tracks.Count}",
                    TextColor = Colors.GhostWhite,
                    FontFamily = "Roboto-Regular",
                    FontSize = 14
                });

                // Last Modified
                dialogContent.Add(new Label
                {
                    Text = $"Last Modified: {lastModified}",
                    TextColor = Colors.GhostWhite,
                    FontFamily = "Roboto-Regular",
                    FontSize = 14
                });

                var popup = new ContentDialog
                {
                    ShowFooter = true,
                    ShowAcceptButton = false,
                    ShowDeclineButton = true,
                    DeclineButtonText = "Close",
                    WidthRequest = 500,
                    HeightRequest = 300,
                    HeaderTitle = "Rhythm File Information",
                    DialogContent = dialogContent
                };

                await DialogService.ShowPopupAsync(popup);
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, $"Error showing file info: {ex.Message}");
            }
        }

        /// <summary>
        /// Created once on first use and reused after it is closed.
        /// </summary>
        Window drumPadWindow;
        /// <summary>
        /// Builds the drum pad window on first use, bound to the shared view model. The same
        /// instance is opened again if it is not open, then brought to the front.
        /// </summary>
        public void ShowDrumPad()
        {
            if (drumPadWindow == null)
            {
                drumPadWindow = new Window
                {
                    Page = new ContentPage
                    {
                        Content = new DrumPadPage(CommonObjectService.GetService<IDialogService>()),
                    }
                };

                // Set Title/BindingContext AFTER the Page has been initialized, so they can be bubbled up from the Page element below the Window.
                drumPadWindow.Page.BindingContext = CommonObjectService.ViewModel;
                // The window takes its title from the page, which is only available once the page
                // exists.
                drumPadWindow.Title = drumPadWindow.Page.Title; // Platform-Sepcific Window products use the title on the window element
            }

            // A window that was closed is reopened from the same instance.
            if (Application.Current?.Windows.Contains(drumPadWindow) != true)
                Application.Current?.OpenWindow(drumPadWindow);
            Application.Current?.ActivateWindow(drumPadWindow);
        }

        /// <summary>
        /// Closes the window if it is open and keeps the instance for the next ShowDrumPad.
        /// </summary>
        public void CloseDrumPad()
        {
            if (drumPadWindow == null)
                return;
            if (Application.Current?.Windows.Contains(drumPadWindow) == true)
                Application.Current?.CloseWindow(drumPadWindow);
        }

        /// <summary>
        /// Static, so a copied part and a copied note selection are shared by every editor instance
        /// and every track.
        /// </summary>
        public static RcRhythmTrackPart CopiedTrackPart { get; set; }

        public static List<RcMidiNote> CopiedPartBeatSelection { get; set; } = new List<RcMidiNote>();

        private bool _canSync;
        public bool CanSync
        {
            get => _canSync;
            set
            {
                // Only real changes propagate. Tracks added later pick up the value through
                // AddTrackCommands and UpdateTrackNames.
                if (_canSync != value)
                {
                    _canSync = value;
                    foreach (var track in Tracks)
                    {
                        track.CanSync = _canSync;
                    }
                    OnPropertyChanged(nameof(CanSync));
                }
            }
        }

        /// <summary>
        /// Device choice order is: the saved device by name and id, then the saved name with any
        /// id, then the first RC device, then the first device. Assigning the choice connects to it
        /// through the property setter, which may revert it to null. Exceptions from the service
        /// become a warning.
        /// </summary>
        private void InitializeMidiDevices()
        {
            try
            {
                var availableDevices = _midiDeviceService.GetAvailableOutputDevices();
                AvailableMidiDevices.Clear();

                // Add devices if available
                if (availableDevices != null && availableDevices.Count > 0)
                {
                    foreach (var device in availableDevices)
                    {
                        AvailableMidiDevices.Add(device);
                    }
                }

                // Always refresh the UI after clearing 
                OnPropertyChanged(nameof(AvailableMidiDevices));

                // Load saved device from service
                var savedDevice = _midiDeviceService.GetSelectedRhythmDevice();

                // Stays null when no device is listed, and then no selection is made.
                MidiDeviceInfo? deviceToSelect = null;

                if (savedDevice != null)
                {
                    // First, try exact name + ID match (highest priority for system devices)
                    deviceToSelect = AvailableMidiDevices.FirstOrDefault(d =>
                        d.Name.Equals(savedDevice.Name, StringComparison.OrdinalIgnoreCase) &&
                        d.DeviceId == savedDevice.DeviceId);

                    // A device matched by name only covers the same device appearing under a
                    // different id.
                    if (deviceToSelect == null)
                    {
                        // Try to find by name only (device might have moved to different ID)
                        deviceToSelect = AvailableMidiDevices.FirstOrDefault(d =>
                            d.Name.Equals(savedDevice.Name, StringComparison.OrdinalIgnoreCase));
                    }
                }

                // If no saved device found or device not available, use fallback logic
                if (deviceToSelect == null && AvailableMidiDevices.Any())
                {
                    deviceToSelect = AvailableMidiDevices.FirstOrDefault(d => d.IsRcDevice); // Prefer RC device
                    if (deviceToSelect == null)
                    {
                        // The Any() test above guarantees First() finds an element.
                        deviceToSelect = AvailableMidiDevices.First(); // Use first available
                    }
                }

                // Set the selected device - no need to set IsSelected as it's calculated from equality
                if (deviceToSelect != null)
                {
                    SelectedRhythmMidiDevice = deviceToSelect;
                }
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, $"Could not initialize MIDI devices: {ex.Message}");
            }
        }

        /// <summary>
        /// Stores a record with DeviceId -1 as the saved rhythm device. The current
        /// SelectedRhythmMidiDevice is left as it is, and errors from the service are ignored.
        /// </summary>
        public void ClearSavedMidiDevice()
        {
            try
            {
                var emptyDevice = new MidiDeviceInfo
                {
                    DeviceId = -1,
                    Name = string.Empty,
                    IsRcDevice = false
                };
                _midiDeviceService.SetSelectedRhythmDevice(emptyDevice);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clearing first uses the setter's null path, which skips validation and connection. The
        /// device list is then rebuilt, and a device is chosen and connected again.
        /// </summary>
        public void RefreshMidiDevices()
        {
            try
            {
                // Clear current selection to allow refresh
                SelectedRhythmMidiDevice = null;

                // Force re-initialization of MIDI devices
                InitializeMidiDevices();

                // The count includes every listed device, available or not.
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Information,
                    $"MIDI device list refreshed - found {AvailableMidiDevices.Count} devices");
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning,
                    $"Error refreshing MIDI devices: {ex.Message}");
            }
        }

        private async Task PlaySelectedTrack()
        {
            // Checked again because the command's CanExecute may be stale when the background task
            // starts.
            if (SelectedTrack == null)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "No rhythm track selected");
                return;
            }

            if (SelectedRhythmMidiDevice == null)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Warning, "No MIDI device selected");
                return;
            }

            try
            {
                Console.WriteLine($"*** PLAY TRACK: Playing '{SelectedTrack.TrackName}' to '{SelectedRhythmMidiDevice.Name}' ***");
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, $"Playing '{SelectedTrack.TrackName}' to '{SelectedRhythmMidiDevice.Name}'");
                // Awaited, so the completion notice appears only after playback finishes.
                await WindowsMidiHelper.PlayRhythmAsync(SelectedTrack);
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Information, "Playback completed");
            }
            catch (Exception ex)
            {
                _notificationService.SendNotificationMessage(NotifyMessageLevel.Error, $"Error playing rhythm track: {ex.Message}");
            }
        }

#pragma warning disable
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when none is passed, though the setters here
        /// pass nameof explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
#pragma warning restore
    }
}

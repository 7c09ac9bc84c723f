/*
 * Holds one connected folder and scans the machine's drives for a looper folder, raising events as
 * either changes. ConnectAsync drops any earlier drive and connects a new RcDrive. It keeps the
 * drive only if the connect threw no exception and found valid directories, then rescans for the
 * looper so that sync availability reflects the new connection. The scan runs on a worker thread
 * and sets the looper location and the sync flag. The sync methods read that flag and return
 * without doing anything unless it is set and a drive is connected.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RC600_Editor.Classes;

namespace RC600_Editor.Services;

/// <summary>
/// Holds the connected folder (an RcDrive) and finds the looper among the machine's drives: a
/// drive whose ROLAND folder holds DATA and WAVE. Sync to and from the looper is available when
/// one is found and it is not the folder that is connected.
/// </summary>
public class HardwareConnectionService : IHardwareConnectionService
{
    private readonly INotificationService _notificationService;
    private RcDrive _connectedDrive;
    private bool _syncToLooperDriveAvailable;
    private string _looperDriveFolderLocation;

    public HardwareConnectionService(INotificationService notificationService)
    {
        _notificationService = notificationService;
    }

    public RcDrive ConnectedDrive
    {
        get => _connectedDrive;
        private set { _connectedDrive = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsConnected)); }
    }

    public bool IsConnected => _connectedDrive?.ValidDirectories == true;
    public string HardwareName => _connectedDrive?.HardwareName;
    public string HardwareRevision => _connectedDrive?.HardwareRevision;

    public bool SyncToLooperDriveAvailable
    {
        get => _syncToLooperDriveAvailable;
        private set { _syncToLooperDriveAvailable = value; OnPropertyChanged(); }
    }

    /// <summary>The looper's ROLAND folder, which holds DATA and WAVE.</summary>
    public string LooperDriveFolderLocation
    {
        get => _looperDriveFolderLocation;
        private set { _looperDriveFolderLocation = value; OnPropertyChanged(); }
    }

    public event EventHandler<bool> ConnectionChanged;
    public event EventHandler<string> HardwareNameChanged;
    public event EventHandler<bool> HardwareDetectionChanged;
    public event PropertyChangedEventHandler PropertyChanged;

    public async Task<bool> ConnectAsync(string location)
    {
        await DisconnectAsync();
        var drive = new RcDrive(_notificationService, this);
        // The drive becomes ConnectedDrive before it connects, so listeners see it while it loads;
        // a failed connect resets it to null below.
        ConnectedDrive = drive;
        await drive.Connect(location);
        // Both conditions are needed: a drive that threw, or that lacks the expected directories,
        // counts as not connected.
        var connected = drive.LastException == null && drive.ValidDirectories;
        if (!connected) ConnectedDrive = null;
        // Name and revision come from the drive, so they are announced only after Connect has run.
        OnPropertyChanged(nameof(ConnectedDrive));
        OnPropertyChanged(nameof(IsConnected));
        OnPropertyChanged(nameof(HardwareName));
        OnPropertyChanged(nameof(HardwareRevision));
        ConnectionChanged?.Invoke(this, connected);
        HardwareNameChanged?.Invoke(this, HardwareName);
        // The rescan follows the connect, so connecting to the looper's own folder turns sync off.
        await CheckForHardwareLooperAsync();
        return connected;
    }

    /// <summary>Connects to the looper found among the drives, if there is one.</summary>
    public async Task ConnectHardwareAsync()
    {
        await CheckForHardwareLooperAsync();
        if (!string.IsNullOrEmpty(LooperDriveFolderLocation))
            await ConnectAsync(LooperDriveFolderLocation);
    }

    public Task DisconnectAsync()
    {
        // With nothing connected, no ConnectionChanged event is raised.
        if (_connectedDrive == null) return Task.CompletedTask;
        // Each memory file lets go of its wav files before the drive is dropped.
        foreach (var rcFile in _connectedDrive.MemoryCollection)
            rcFile.DisconnectWavFiles();
        ConnectedDrive = null;
        ConnectionChanged?.Invoke(this, false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The whole scan runs on a worker thread, so the property changes and HardwareDetectionChanged
    /// are raised from that thread.
    /// </summary>
    public Task CheckForHardwareLooperAsync() => Task.Run(() =>
    {
        string found = null;
        foreach (var drive in DriveInfo.GetDrives())
        {
            try
            {
                // Drives that are not ready are skipped; the first ready drive with both folders
                // wins.
                if (!drive.IsReady) continue;
                var roland = Path.Combine(drive.RootDirectory.FullName, "ROLAND");
                if (Directory.Exists(Path.Combine(roland, "DATA")) && Directory.Exists(Path.Combine(roland, "WAVE")))
                {
                    found = roland;
                    break;
                }
            }
            catch (Exception)
            {
                // a drive that cannot be read is no looper
            }
        }
        var connectedRoot = _connectedDrive?.RootFolderPath;
        // Paths are normalised, then compared ordinally. For example, with E:\ROLAND both found
        // and connected, sync is unavailable; a difference only in letter case counts as a
        // different folder.
        var available = found != null && (connectedRoot == null ||
            !string.Equals(Path.GetFullPath(found), Path.GetFullPath(connectedRoot), StringComparison.Ordinal));
        // The change test runs before the setters overwrite the old values, so the event fires
        // only on a real change; its argument tells whether a looper was found, not whether sync
        // is available.
        var changed = available != SyncToLooperDriveAvailable || found != LooperDriveFolderLocation;
        LooperDriveFolderLocation = found;
        SyncToLooperDriveAvailable = available;
        if (changed) HardwareDetectionChanged?.Invoke(this, found != null);
    });

    /// <summary>Pushes the system file and every memory to the looper.</summary>
    public async Task SyncToLooperAsync()
    {
        // Without an available looper or a connected drive, the push silently does nothing.
        if (!SyncToLooperDriveAvailable || _connectedDrive == null) return;
        if (_connectedDrive.SystemFile != null) await _connectedDrive.SystemFile.SyncPush();
        // Iterating a copied list keeps the loop independent of changes to the collection during
        // the awaits.
        foreach (var rcFile in _connectedDrive.MemoryCollection.ToList())
            await rcFile.SyncPush();
    }

    /// <summary>Pulls the system file and every memory from the looper.</summary>
    public async Task SyncFromLooperAsync()
    {
        if (!SyncToLooperDriveAvailable || _connectedDrive == null) return;
        if (_connectedDrive.SystemFile != null) await _connectedDrive.SystemFile.SyncPull();
        foreach (var rcFile in _connectedDrive.MemoryCollection.ToList())
            await rcFile.SyncPull();
    }

    private void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

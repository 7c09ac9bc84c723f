/*
 * Declares the contract for a hardware connection. Read-only properties expose the connected
 * drive, connection state, hardware name, revision and sync availability. Events report changes to
 * connection, name and detection, and async operations connect, disconnect, detect hardware and
 * sync in each direction.
 */
using System.ComponentModel;
using RC600_Editor.Classes;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Because it extends INotifyPropertyChanged, implementers can raise PropertyChanged alongside
    /// the dedicated events.
    /// </summary>
    public interface IHardwareConnectionService : INotifyPropertyChanged
    {
        RcDrive ConnectedDrive { get; }
        bool IsConnected { get; }
        string HardwareName { get; }
        string HardwareRevision { get; }
        bool SyncToLooperDriveAvailable { get; }
        string LooperDriveFolderLocation { get; }

        event EventHandler<bool> ConnectionChanged;
        event EventHandler<string> HardwareNameChanged;
        event EventHandler<bool> HardwareDetectionChanged;

        Task<bool> ConnectAsync(string location);
        Task ConnectHardwareAsync();
        Task DisconnectAsync();
        Task CheckForHardwareLooperAsync();
        Task SyncToLooperAsync();
        Task SyncFromLooperAsync();
    }
}

// Stands in for Windows.Devices.Enumeration: the list of the machine's MIDI output ports.
namespace Windows.Devices.Enumeration;

public class DeviceInformation
{
    public string Id { get; init; }
    public string Name { get; init; }
    public bool IsEnabled { get; init; } = true;

    /// <summary>The devices that the selector names: here the MIDI output ports.</summary>
    public static Task<DeviceInformationCollection> FindAllAsync(string selector) =>
        Task.FromResult(new DeviceInformationCollection(
            selector == Midi.MidiOutPort.GetDeviceSelector() ? Midi.MidiOutPort.Ports : new List<DeviceInformation>()));
}

public class DeviceInformationCollection : List<DeviceInformation>
{
    public DeviceInformationCollection(IEnumerable<DeviceInformation> items) : base(items) { }
}

public static class AsyncOperationExtensions
{
    /// <summary>The platform's operations are turned into tasks this way; here they are tasks already.</summary>
    public static Task<T> AsTask<T>(this Task<T> operation) => operation;
}

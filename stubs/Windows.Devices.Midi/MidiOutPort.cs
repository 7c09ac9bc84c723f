// Stands in for Windows.Devices.Midi: one output port named like the looper, which keeps what it is sent.
using Windows.Devices.Enumeration;

namespace Windows.Devices.Midi;

public interface IMidiMessage
{
    byte[] RawData { get; }
}

public interface IMidiOutPort : IDisposable
{
    void SendMessage(IMidiMessage message);
}

public class MidiOutPort : IMidiOutPort
{
    internal static readonly List<DeviceInformation> Ports = new()
    {
        new DeviceInformation { Id = "MIDI\\OUT\\RC-600", Name = "RC-600" },
    };

    /// <summary>Every message sent to a port, in order.</summary>
    public static List<IMidiMessage> Sent { get; } = new();

    public string DeviceId { get; private init; }

    public static string GetDeviceSelector() => "System.Devices.InterfaceClassGuid:=\"MidiOut\"";

    public static Task<IMidiOutPort> FromIdAsync(string deviceId) =>
        Task.FromResult<IMidiOutPort>(Ports.Any(p => p.Id == deviceId) ? new MidiOutPort { DeviceId = deviceId } : null);

    public void SendMessage(IMidiMessage message)
    {
        // Messages are only appended to the shared Sent list, under its lock, and never reach a
        // device as with the platform port.
        lock (Sent) Sent.Add(message);
    }

    /// <summary>
    /// Dispose does nothing here, while the platform port releases its device.
    /// </summary>
    public void Dispose() { }
}

public class MidiNoteOnMessage : IMidiMessage
{
    public MidiNoteOnMessage(byte channel, byte note, byte velocity) => RawData = new[] { (byte)(0x90 | channel), note, velocity };
    public byte[] RawData { get; }
}

public class MidiNoteOffMessage : IMidiMessage
{
    public MidiNoteOffMessage(byte channel, byte note, byte velocity) => RawData = new[] { (byte)(0x80 | channel), note, velocity };
    public byte[] RawData { get; }
}

public class MidiControlChangeMessage : IMidiMessage
{
    public MidiControlChangeMessage(byte channel, byte controller, byte controlValue) => RawData = new[] { (byte)(0xB0 | channel), controller, controlValue };
    public byte[] RawData { get; }
}

public class MidiProgramChangeMessage : IMidiMessage
{
    public MidiProgramChangeMessage(byte channel, byte program) => RawData = new[] { (byte)(0xC0 | channel), program };
    public byte[] RawData { get; }
}

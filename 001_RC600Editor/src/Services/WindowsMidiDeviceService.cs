using Windows.Devices.Enumeration;
using Windows.Devices.Midi;

namespace RC600_Editor.Services;

/// <summary>
/// The machine's MIDI output ports, numbered as MidiHelper opens them (their index in the port
/// list), and the devices chosen for the rhythm and as preferred, kept in the MIDI settings file
/// as "id|name".
/// </summary>
public class WindowsMidiDeviceService
{
    public IEnumerable<MidiDeviceInfo> GetAvailableOutputDevices()
    {
        var ports = DeviceInformation.FindAllAsync(MidiOutPort.GetDeviceSelector()).AsTask().Result;
        return ports.Select((port, index) => new MidiDeviceInfo
        {
            DeviceId = index,
            Name = port.Name?.Trim() ?? string.Empty,
            IsRcDevice = MidiDeviceService.IsRcDevice(port.Name),
            IsAvailable = port.IsEnabled,
        }).ToList();
    }

    public MidiDeviceInfo GetPreferredDevice() => Load(MidiDeviceService.PreferredDeviceKey);

    public void SetPreferredDevice(MidiDeviceInfo device) => Save(MidiDeviceService.PreferredDeviceKey, device);

    public MidiDeviceInfo GetSelectedRhythmDevice() => Load(MidiDeviceService.RhythmDeviceKey);

    public void SetSelectedRhythmDevice(MidiDeviceInfo device) => Save(MidiDeviceService.RhythmDeviceKey, device);

    private static void Save(string key, MidiDeviceInfo device) =>
        MidiDeviceService.SetSetting(key, device == null ? string.Empty : $"{device.DeviceId}|{device.Name}");

    private static MidiDeviceInfo Load(string key)
    {
        var parts = MidiDeviceService.GetSetting(key).Split('|', 2);
        if (parts.Length != 2 || !int.TryParse(parts[0], out var id)) return null;
        return new MidiDeviceInfo
        {
            DeviceId = id,
            Name = parts[1],
            IsInternal = id == -999,
            IsRcDevice = MidiDeviceService.IsRcDevice(parts[1]),
        };
    }
}

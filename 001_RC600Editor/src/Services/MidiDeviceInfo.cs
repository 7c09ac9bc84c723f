namespace RC600_Editor.Services;

/// <summary>A MIDI output the rhythm can play on: a port, or the internal synthesizer (-999).</summary>
public class MidiDeviceInfo
{
    public int DeviceId { get; set; } = -1;
    public string Name { get; set; }
    public string Manufacturer { get; set; }
    public bool IsRcDevice { get; set; }
    public bool IsAvailable { get; set; }
    public bool IsInternal { get; set; }
    public object Capabilities { get; set; }

    public override string ToString() => Name;
}

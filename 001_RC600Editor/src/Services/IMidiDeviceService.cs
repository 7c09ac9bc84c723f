using NAudio.Midi;
using System.Collections.Generic;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Lists and remembers MIDI output devices, including the one used for rhythm.
    /// </summary>
    public interface IMidiDeviceService
    {
        /// <summary>
        /// The result depends on ShowOnlyRcDevices, so toggling it changes what this returns.
        /// </summary>
        List<MidiDeviceInfo> GetAvailableOutputDevices();

        /// <summary>
        /// When true, only return devices that appear to be RC devices.
        /// Can be set to false to show all MIDI devices.
        /// </summary>
        bool ShowOnlyRcDevices { get; set; }

        /// <summary>
        /// Kept separate from the rhythm device selection, so the two can name different outputs.
        /// </summary>
        MidiDeviceInfo GetPreferredDevice();

        void SetPreferredDevice(MidiDeviceInfo device);

        /// <summary>
        /// Gets the currently selected rhythm device.
        /// </summary>
        MidiDeviceInfo GetSelectedRhythmDevice();

        /// <summary>
        /// Sets the selected rhythm device.
        /// </summary>
        void SetSelectedRhythmDevice(MidiDeviceInfo device);
    }
}

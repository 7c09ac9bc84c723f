using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.Midi;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// Holds a single shared MIDI output port for drum playback. Failures set LastException and
    /// IsAvailable instead of throwing.
    /// </summary>
    public static class WindowsMidiHelper
    {
        private static IMidiOutPort? rhythmMidiOutPort;
        private static DeviceInformation? currentDeviceInfo;
        private static DateTime _lastDeviceValidation = DateTime.MinValue;
        /// <summary>
        /// Limits how often the device list is re-enumerated during sends to once per five seconds.
        /// </summary>
        private static readonly TimeSpan _deviceValidationInterval = TimeSpan.FromSeconds(5);

        // Public properties
        public static string DeviceName { get; private set; } = string.Empty;
        /// <summary>
        /// DeviceId is an index into the enumerated output ports, not a system device id. The value
        /// -1 means no device.
        /// </summary>
        public static int DeviceId { get; private set; } = -1;
        public static bool IsAvailable { get; private set; } = false;
        public static Exception? LastException { get; set; } = null;

        /// <summary>
        /// The device id of the internal synthesizer, which plays through the sound card instead of
        /// a port.
        /// </summary>
        private const int InternalDeviceId = -999;
        private static MeltySynthMidiService? _synth;

        /// <summary>
        /// Set by StopMidi; playback on the port ends once it reads true here.
        /// </summary>
        private static bool stop;

        /// <summary>
        /// Told the internal synthesizer's play position while it plays.
        /// </summary>
        public static IPlayHeadReceiver? PlayHeadReceiver { get; set; }

        /// <summary>
        /// Sets the MIDI device for drum rhythm playback
        /// </summary>
        public static async Task<bool> SetRhythmMidiDeviceAsync(int deviceId)
        {
            try
            {
                // Dispose any existing device first to prevent device conflicts
                if (rhythmMidiOutPort != null)
                {
                    // Only one port is kept open at a time. The previous port is closed before the
                    // device list is enumerated again.
                    DisconnectDevice();
                }

                if (deviceId == InternalDeviceId)
                {
                    _synth ??= new MeltySynthMidiService();
                    DeviceId = deviceId;
                    DeviceName = "Internal";
                    IsAvailable = await _synth.InitializeAsync().ConfigureAwait(false);
                    if (!IsAvailable) LastException = _synth.LastException;
                    return IsAvailable;
                }

                // Get device information
                string deviceSelector = MidiOutPort.GetDeviceSelector();
                var deviceInfoCollection = await DeviceInformation.FindAllAsync(deviceSelector);

                // Validate device ID is within range
                if (deviceId < 0 || deviceId >= deviceInfoCollection.Count)
                {
                    LastException = new ArgumentOutOfRangeException(nameof(deviceId),
                        $"Device ID {deviceId} is out of range (0-{deviceInfoCollection.Count - 1})");
                    return false;
                }

                string deviceName;

                // currentDeviceInfo is set before the port is opened. If opening fails, it stays
                // set while IsAvailable is false.
                currentDeviceInfo = deviceInfoCollection[deviceId];
                deviceName = currentDeviceInfo.Name?.Trim() ?? "Unknown Device";

                try
                {
                    // Get the MIDI output port from the device information
                    rhythmMidiOutPort = await MidiOutPort.FromIdAsync(currentDeviceInfo.Id);

                    if (rhythmMidiOutPort == null)
                    {
                        LastException = new InvalidOperationException($"Could not create MIDI output port for device '{deviceName}'");
                        IsAvailable = false;
                        return false;
                    }

                    DeviceId = deviceId;
                    IsAvailable = true;
                    DeviceName = deviceName;

                    // Send initial setup messages (optional - some devices may not respond)
                    try
                    {
                        // Reset all controllers on the drum channel
                        var resetMessage = CreateControlChangeMessage(0x79, 0x00, (byte)MidiChannel); // Reset All Controllers
                        rhythmMidiOutPort.SendMessage(resetMessage);
                    }
                    catch
                    {
                        // Some devices might not support this initialization, but that's OK
                        // The device might still work for drum playback
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    LastException = new InvalidOperationException($"Failed to open Windows MIDI device '{deviceName}': {ex.Message}", ex);
                    IsAvailable = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                IsAvailable = false;
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// Validates device availability with periodic checks
        /// </summary>
        private static bool IsDeviceReady()
        {
            try
            {
                // A device is ready only after a successful SetRhythmMidiDeviceAsync that has not
                // since been disconnected.
                if (rhythmMidiOutPort == null || !IsAvailable || currentDeviceInfo == null)
                {
                    return false;
                }

                // Basic device state check
                if (!currentDeviceInfo.IsEnabled)
                {
                    IsAvailable = false;
                    return false;
                }

                var now = DateTime.UtcNow;
                // The first check always runs, because _lastDeviceValidation starts at MinValue.
                if (now - _lastDeviceValidation > _deviceValidationInterval)
                {
                    _lastDeviceValidation = now;
                    if (!ValidateDeviceIdentity())
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                IsAvailable = false;
                return false;
            }
        }

        /// <summary>
        /// Validate device identity using device selector
        /// </summary>
        private static bool ValidateDeviceIdentity()
        {
            try
            {
                string deviceSelector = MidiOutPort.GetDeviceSelector();
                // This blocks the calling thread until enumeration finishes, because it is called
                // from synchronous code.
                var deviceInfoCollection = DeviceInformation.FindAllAsync(deviceSelector).AsTask().Result;

                // Check if the stored device ID is still valid
                if (DeviceId < 0 || DeviceId >= deviceInfoCollection.Count)
                {
                    IsAvailable = false;
                    return false;
                }

                var currentDevice = deviceInfoCollection[DeviceId];
                string currentName = currentDevice.Name?.Trim() ?? "";

                // Validate name matches
                if (!currentName.Equals(DeviceName, StringComparison.OrdinalIgnoreCase))
                {
                    IsAvailable = false;
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                IsAvailable = false;
                return false;
            }
        }

        /// <summary>
        /// Asynchronously plays drum rhythm notes. Reads notes from the rhythmTrack.
        /// </summary>
        public static async Task PlayRhythmAsync(RcRhythmTrack rhythmTrack)
        {
            stop = false;
            if (rhythmTrack != null && IsAvailable && DeviceId == InternalDeviceId)
            {
                await _synth.PlayRhythmAsync(rhythmTrack);
                return;
            }

            if (rhythmTrack == null || !IsAvailable || rhythmMidiOutPort == null)
            {
                return;
            }

            try
            {
                // The parts' edits are taken into their notes before they play.
                rhythmTrack.CommitPartEdits();
                if (rhythmTrack.TrackParts != null && rhythmTrack.TrackParts.Any())
                {
                    // Send a drum volume control message before playing, default to 90
                    await SendMidiMessageAsync(CreateControlChangeMessage(7, 90, (byte)MidiChannel));

                    foreach (var drumTrackPart in rhythmTrack.TrackParts)
                    {
                        if (drumTrackPart.Notes == null) continue;

                        foreach (var note in drumTrackPart.Notes)
                        {
                            if (stop) return;
                            try
                            {
                                // Send the notes using SendMidiMessageAsync
                                await SendMidiMessageAsync(CreateNoteOnMessage((byte)note.Note, (byte)note.Velocity, (byte)MidiChannel));
                                await Task.Delay(note.Duration);
                                // If IsDeviceReady fails partway through a note, the note-off is
                                // skipped and the note can hang until StopMidi runs.
                                await SendMidiMessageAsync(CreateNoteOffMessage((byte)note.Note, (byte)note.Velocity, (byte)MidiChannel));
                            }
                            catch
                            {
                                // Ignore device errors during playback
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// A track's sound font is loaded into the internal synthesizer when that plays the rhythm.
        /// </summary>
        public static Task OnTrackSoundFontChangedAsync(RcRhythmTrack rhythmTrack) =>
            DeviceId == InternalDeviceId && _synth != null ? _synth.PrepareSoundFontAsync(rhythmTrack) : Task.CompletedTask;

        /// <summary>
        /// Sounds one drum note on the chosen output for a short while.
        /// </summary>
        public static async Task PlayNoteAsync(int note, int velocity)
        {
            if (!IsAvailable) return;
            if (DeviceId == InternalDeviceId)
            {
                _synth.NoteOn(MidiChannel - 1, note, velocity);
                await Task.Delay(200);
                _synth.NoteOff(MidiChannel - 1, note);
                return;
            }
            await SendMidiMessageAsync(CreateNoteOnMessage((byte)note, (byte)velocity, (byte)MidiChannel));
            await Task.Delay(200);
            await SendMidiMessageAsync(CreateNoteOffMessage((byte)note, (byte)velocity, (byte)MidiChannel));
        }

        /// <summary>
        /// Send MIDI message
        /// </summary>
        public static async Task SendMidiMessageAsync(IMidiMessage message)
        {
            if (!IsDeviceReady())
            {
                return;
            }

            try
            {
                rhythmMidiOutPort.SendMessage(message);
                // Adds a short pause of at least 1 ms after every message, which paces bursts of
                // sends.
                await Task.Delay(1);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// Create Note On message for drum hits
        /// Per spec: velocity 0-127, note 0-127
        /// </summary>
        public static MidiNoteOnMessage CreateNoteOnMessage(byte note, byte velocity, byte channel)
        {
            // The channel is 1-based, 1 to 16, and is converted to the 0-based wire value. Channel
            // 10 becomes 9. A channel of 0 wraps around to 255.
            return new MidiNoteOnMessage((byte)(channel - 1), note, velocity);
        }

        /// <summary>
        /// Create Note Off message for drum hits
        /// Per spec: velocity 0-127, note 0-127
        /// </summary>
        public static MidiNoteOffMessage CreateNoteOffMessage(byte note, byte velocity, byte channel)
        {
            return new MidiNoteOffMessage((byte)(channel - 1), note, velocity);
        }

        /// <summary>
        /// Create Control Change message for drum control
        /// Per spec: controller value 0-127
        /// </summary>
        public static MidiControlChangeMessage CreateControlChangeMessage(byte controller, byte value, byte channel)
        {
            return new MidiControlChangeMessage((byte)(channel - 1), controller, value);
        }

        /// <summary>
        /// Stop all MIDI playback
        /// </summary>
        public static void StopMidi()
        {
            stop = true;
            _synth?.StopAllNotes();
            try
            {
                if (IsDeviceReady())
                {
                    // Send All Notes Off on the current drum channel
                    var allNotesOff = CreateControlChangeMessage(0x7B, 0x00, (byte)MidiChannel); // All Notes Off
                    // Controller 0x7B is All Notes Off. It silences any notes still sounding on
                    // the current channel.
                    rhythmMidiOutPort.SendMessage(allNotesOff);
                }
            }
            catch
            {
                // Ignore device errors
            }
        }

        /// <summary>
        /// Properly disconnect and cleanup Windows MIDI device
        /// </summary>
        public static void DisconnectDevice()
        {
            try
            {
                if (rhythmMidiOutPort != null)
                {
                    // Send All Notes Off before disposing
                    try
                    {
                        // All Notes Off is sent only if the device still validates. The port is
                        // disposed either way.
                        if (IsDeviceReady())
                        {
                            var allNotesOff = CreateControlChangeMessage(0x7B, 0x00, (byte)MidiChannel); // All Notes Off
                            rhythmMidiOutPort.SendMessage(allNotesOff);
                        }
                    }
                    catch { /* Ignore errors during shutdown */ }

                    // Dispose the MIDI output port
                    rhythmMidiOutPort.Dispose();
                    rhythmMidiOutPort = null;
                }

                // Reset all state
                IsAvailable = false;
                DeviceName = string.Empty;
                DeviceId = -1;
                currentDeviceInfo = null;
            }
            catch
            {
                // Ignore cleanup errors
            }
        }

        /// <summary>
        /// The channel is 1-based. Channel 10 is the General MIDI percussion channel.
        /// </summary>
        public static int MidiChannel { get; set; } = 10;
    }
}

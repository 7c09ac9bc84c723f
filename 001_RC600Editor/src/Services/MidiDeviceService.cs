/*
 * Builds the list of MIDI output choices: a fixed internal entry followed by the hardware devices
 * reported by a WindowsMidiDeviceService instance, which also handles every get and set of the
 * preferred and rhythm devices. Static helpers check whether a device index can be opened, match
 * product names against RC model strings, and keep key=value settings in a text file in the app
 * data directory. Each GetSetting reads that file again from disk, and each SetSetting rewrites
 * the whole file. Read failures give an empty string, and write failures are ignored.
 */
using System.Runtime.InteropServices;
using NAudio.Midi;

namespace RC600_Editor.Services
{
    /// <summary>
    /// MIDI device service.
    /// Delegates hardware device handling to the Windows (NAudio) implementation.
    /// </summary>
    public class MidiDeviceService : IMidiDeviceService
    {
        /// <summary>
        /// Device enumeration and all preference persistence go to this one instance, which is
        /// created along with the service.
        /// </summary>
        private readonly WindowsMidiDeviceService _windowsService = new WindowsMidiDeviceService();

        public bool ShowOnlyRcDevices { get; set; } = true;

        // Keys for persistent storage
        internal const string PreferredDeviceKey = "PreferredMidiDevice";
        /// <summary>
        /// These keys form the left-hand side of the "key=value" lines that GetSetting and
        /// SetSetting handle.
        /// </summary>
        internal const string RhythmDeviceKey = "RhythmMidiDevice";

        public List<MidiDeviceInfo> GetAvailableOutputDevices()
        {
            // The internal entry is added before any hardware device, so it is always first in the
            // result, even when no hardware is found.
            var devices = new List<MidiDeviceInfo>();

            // Always add Internal Synth as first option
            devices.Add(new MidiDeviceInfo
            {
                DeviceId = -999,
                Name = "Internal",
                Manufacturer = "RC600 Editor",
                IsRcDevice = false,
                IsAvailable = true,
                IsInternal = true,
                Capabilities = null
            });

            // Add hardware devices
            // Delegate to sub-service
            devices.AddRange(_windowsService.GetAvailableOutputDevices());

            return devices;
        }

        private static bool TestDeviceAvailability(int deviceId, string deviceName)
        {
            try
            {
                // Indexes outside 0 to NumberOfDevices-1 are rejected before any open is tried:
                // with 2 devices, ids 0 and 1 pass, while 2 or -999 return false.
                if (deviceId < 0 || deviceId >= MidiOut.NumberOfDevices)
                {
                    return false;
                }

                MidiOut? testOut = null;
                try
                {
                    // Availability is tested by actually opening the device. Success returns true,
                    // and the finally block closes the device at once so the port is not left
                    // held.
                    testOut = new MidiOut(deviceId);
                    return true;
                }
                finally
                {
                    try
                    {
                        testOut?.Dispose();
                    }
                    catch (Exception)
                    {
                        // Ignore dispose errors
                    }
                }
            }
            catch (NAudio.MmException ex)
            {
                var reason = ex.Result switch
                {
                    NAudio.MmResult.AlreadyAllocated => "in use",
                    NAudio.MmResult.BadDeviceId => "invalid device ID",
                    NAudio.MmResult.NoDriver => "no driver",
                    NAudio.MmResult.UnspecifiedError => "device error",
                    _ => $"error ({ex.Result})"
                };
                // Every failure to open, such as a device already in use, comes back as false
                // rather than an exception.
                return false;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
            catch (COMException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get last used preferred device.
        /// </summary>
        public MidiDeviceInfo? GetPreferredDevice()
        {
            return _windowsService.GetPreferredDevice();
        }

        /// <summary>
        /// Save preferred device (used when Auto-identify is enabled).
        /// </summary>
        public void SetPreferredDevice(MidiDeviceInfo device)
        {
            _windowsService.SetPreferredDevice(device);
        }

        /// <summary>
        /// Get selected rhythm device.
        /// </summary>
        public MidiDeviceInfo? GetSelectedRhythmDevice()
        {
            return _windowsService.GetSelectedRhythmDevice();
        }

        /// <summary>
        /// Save selected rhythm device.
        /// </summary>
        public void SetSelectedRhythmDevice(MidiDeviceInfo device)
        {
            _windowsService.SetSelectedRhythmDevice(device);
        }

        internal static bool IsRcDevice(string productName)
        {
            if (string.IsNullOrWhiteSpace(productName)) return false;

            // Matching ignores case and works by substring, so a name like "my rc-600 port 1"
            // matches, and any name containing "RC-505" also covers "RC-505MK2".
            var upperName = productName.ToUpperInvariant();
            return upperName.Contains("RC-505MK2") ||
                   upperName.Contains("RC-600") ||
                   upperName.Contains("RC-505") ||
                   upperName.Contains("RC-600");
        }

        // Simple settings persistence using text files
        private static readonly string SettingsPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "midi_settings.txt");

        internal static string GetSetting(string key)
        {
            try
            {
                if (!File.Exists(SettingsPath))
                {
                    return string.Empty;
                }

                var lines = File.ReadAllLines(SettingsPath);
                // The first line that starts with "key=" wins. The value is everything after that
                // prefix, so it may itself contain "=". A missing file, a missing key or a read
                // error gives an empty string.
                var line = lines.FirstOrDefault(l => l.StartsWith(key + "="));
                return line?.Substring((key + "=").Length) ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        internal static void SetSetting(string key, string value)
        {
            try
            {
                var settings = new Dictionary<string, string>();

                // Load existing settings
                if (File.Exists(SettingsPath))
                {
                    var lines = File.ReadAllLines(SettingsPath);
                    foreach (var line in lines)
                    {
                        if (line.Contains('='))
                        {
                            // Splitting at the first "=" only keeps values that contain "=" whole.
                            // Lines with no "=" are dropped when the file is rewritten, and a
                            // later duplicate key replaces an earlier one.
                            var parts = line.Split('=', 2);
                            if (parts.Length == 2)
                                settings[parts[0]] = parts[1];
                        }
                    }
                }

                // Update setting
                settings[key] = value;

                // Save back
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
                // The file is rebuilt from the dictionary, so every call costs a full read and a
                // full write, and the line order follows the dictionary's enumeration.
                var lines2 = settings.Select(kvp => $"{kvp.Key}={kvp.Value}").ToArray();
                File.WriteAllLines(SettingsPath, lines2);
            }
            catch (Exception)
            {
                // Ignore settings save failures
            }
        }
    }
}

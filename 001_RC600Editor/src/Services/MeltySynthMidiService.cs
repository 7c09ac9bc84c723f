using MeltySynth;
using NAudio.Midi;
using NAudio.Wave;
using RC600_Editor.RCDrummer.Classes;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Maui.Storage;

namespace RC600_Editor.Services
{
    /// <summary>
    /// MeltySynth-based MIDI audio service for .NET MAUI.
    /// Uses MeltySynth for real-time SoundFont synthesis.
    /// Integrates with existing RC600_Editor MIDI infrastructure.
    /// </summary>
    public class MeltySynthMidiService : IDisposable
    {
        // MeltySynth components
        private Synthesizer? _synthesizer;
        private WaveOutEvent? _waveOut;
        private SynthesizerAudioProvider? _audioProvider;
        private byte[]? _currentSoundFontBytes; // Keep a copy for comparison

        private bool _isDisposed = false;

        // State flags
        private bool _isInitialized = false;
        private string _currentSoundFontName = "default";
        private string _currentSoundFontSource = "resources";

        /// <summary>
        /// Serializes synthesizer calls from the scheduling loop and the direct note methods with
        /// the synthesizer swap.
        /// </summary>
        private readonly object _synthLock = new();
        public bool IsInitialized => _isInitialized;

        // Audio output configuration
        public int OutputLatencyMs { get; set; } = 50;
        public int OutputBuffers { get; set; } = 2;

        /// <summary>
        /// Additional visual latency offset (in ms) to compensate for audio pipeline delay.
        /// Applied to the playhead position so it aligns with what the user hears.
        /// If 0, defaults to OutputLatencyMs * (OutputBuffers - 1) on next playback.
        /// </summary>
        public int PlayheadLatencyCompensationMs { get; set; } = 0;

        /// <summary>
        /// Once a positive value is stored, later changes to OutputLatencyMs or OutputBuffers are
        /// ignored. Example: 50 ms with 2 buffers gives 50 ms, 3 buffers give 100 ms, and 1 buffer
        /// still gives 50 ms.
        /// </summary>
        private void EnsurePlayheadLatencyCompensation()
        {
            if (PlayheadLatencyCompensationMs > 0) return;
            // WaveOutEvent pipeline: with BufferCount N, NAudio pre-fills N-1 source buffers
            // before starting playback. Each source buffer holds OutputLatencyMs worth of audio.
            int buffers = Math.Max(1, OutputBuffers);
            PlayheadLatencyCompensationMs = OutputLatencyMs * Math.Max(1, buffers - 1);
        }

        /// <summary>
        /// Last exception that occurred during an operation.
        /// </summary>
        public Exception? LastException { get; private set; }

        /// <summary>
        /// Initializes the MeltySynth synthesizer with the default SoundFont
        /// and prepares for real-time MIDI playback.
        /// </summary>
        /// <returns>True if initialization was successful, false otherwise</returns>
        public async Task<bool> InitializeAsync()
        {
            var sfBytes = await LoadSoundFontFromResourcesAsync().ConfigureAwait(false);
            return await InitializeWithSoundFontBytesAsync(sfBytes, "default", "resources", false).ConfigureAwait(false);
        }

        /// <summary>
        /// This never throws; errors go to LastException or end the call silently. On every early
        /// return, the SoundFont already loaded stays in use.
        /// </summary>
        private async Task EnsureSoundFontAsync(RcRhythmTrack? rhythmTrack)
        {
            try
            {
                if (rhythmTrack == null) return;

                var requestedName = rhythmTrack.SoundFont ?? "default";
                if (string.IsNullOrWhiteSpace(requestedName)) requestedName = "default";

                string sourceDescriptor = "resources";
                byte[]? newBytes = null;

                if (requestedName.Equals("default", StringComparison.OrdinalIgnoreCase))
                {
                    // Default SoundFont: only reload if we switched away from default
                    if (_currentSoundFontName != "default")
                    {
                        newBytes = await LoadSoundFontFromResourcesAsync();
                        sourceDescriptor = "resources";
                    }
                }
                else
                {
                    string? location;
                    if (rhythmTrack.SoundFontLocations != null && rhythmTrack.SoundFontLocations.TryGetValue(requestedName, out location))
                    {
                        // A blank location or "resources" selects the embedded SoundFont; any
                        // other value is treated as a file path.
                        if (!string.IsNullOrWhiteSpace(location) && !location.Equals("resources", StringComparison.OrdinalIgnoreCase))
                        {
                            sourceDescriptor = location;
                            if (!File.Exists(location))
                            {
                                // File not found: fallback to whatever is loaded
                                return;
                            }

                            try
                            {
                                newBytes = await File.ReadAllBytesAsync(location);
                            }
                            catch (Exception ioEx)
                            {
                                System.Diagnostics.Debug.WriteLine($"[OSMD][Audio] Failed to load SF2 file '{location}': {ioEx.Message}");
                                return;
                            }
                        }
                        else
                        {
                            // Resource-based SoundFont
                            if (_currentSoundFontName != requestedName || _currentSoundFontSource != "resources")
                                newBytes = await LoadSoundFontFromResourcesAsync();
                        }
                    }
                    else
                    {
                        // No location info: fallback to whatever is loaded rather than throwing away useful playback
                        return;
                    }
                }

                if (newBytes == null || newBytes.Length == 0)
                {
                    return;
                }

                // If bytes are identical to the current synthesizer's bytes, skip reinit
                if (_currentSoundFontBytes != null && _currentSoundFontBytes.Length == newBytes.Length)
                {
                    bool identical = true;
                    // compare in chunks to limit allocations
                    for (int i = 0; i < newBytes.Length; i += 4096)
                    {
                        int span = Math.Min(4096, newBytes.Length - i);
                        if (!newBytes.AsSpan(i, span).SequenceEqual(_currentSoundFontBytes.AsSpan(i, span)))
                        {
                            identical = false;
                            break;
                        }
                    }

                    if (identical)
                    {
                        return; // nothing to change
                    }
                }

                // Re-create synthesizer (the caller will await this task)
                await InitializeWithSoundFontBytesAsync(newBytes, requestedName, sourceDescriptor, reuseWaveOut: true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LastException = ex;
                System.Diagnostics.Debug.WriteLine($"[OSMD][Audio] EnsureSoundFontAsync error: {ex.Message}\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Public method to proactively load/initialize a SoundFont for a given RcRhythmTrack.
        /// This method will load and initialize the synthesizer as needed, but will
        /// NOT start playback - audio playback must be explicitly requested via PlayRhythmAsync.
        /// </summary>
        public Task PrepareSoundFontAsync(RcRhythmTrack? rhythmTrack) => EnsureSoundFontAsync(rhythmTrack);

        /// <summary>
        /// Initializes the synthesizer with the provided SoundFont bytes
        /// </summary>
        private Task<bool> InitializeWithSoundFontBytesAsync(byte[]? soundFontData, string logicalName, string sourceDescriptor, bool reuseWaveOut = false)
        {
            // Do the heavy work on a background thread
            return Task.Run(() =>
            {
                try
                {
                    if (soundFontData == null || soundFontData.Length == 0)
                    {
                        LastException = new FileNotFoundException("SoundFont data is null or empty");
                        return false;
                    }

                    // Parsing happens outside the lock, so note calls are not blocked while a
                    // large SoundFont is read.
                    using var soundFontStream = new MemoryStream(soundFontData);
                    var soundFont = new SoundFont(soundFontStream);

                    // Create the synthesizer
                    var synth = new Synthesizer(soundFont, 44100);

                    // Cross-assign & start audio output
                    lock (_synthLock)
                    {
                        // The new provider is wired to the output before the old one is disposed;
                        // a disposed provider's Read returns 0.
                        var newProvider = new SynthesizerAudioProvider(synth, _synthLock);
                        // A fresh device is opened on first use or when reuse is not requested. A
                        // reused WaveOutEvent keeps its original latency and buffer count.
                        if (!reuseWaveOut || _waveOut is null)
                        {
                            _waveOut?.Stop();
                            _waveOut?.Dispose();
                            _waveOut = new WaveOutEvent
                            {
                                DesiredLatency = OutputLatencyMs,
                                NumberOfBuffers = OutputBuffers
                            };
                            EnsurePlayheadLatencyCompensation();
                            _waveOut.Init(newProvider);
                            _waveOut.Play();
                        }
                        else
                        {
                            // Reuse existing WaveOutEvent to avoid re-acquiring the audio device
                            _waveOut.Stop();
                            _waveOut.Init(newProvider);
                            _waveOut.Play();
                        }

                        _audioProvider?.Dispose();
                        _audioProvider = newProvider;

                        // The name, source and bytes fields change only after output is running on
                        // the new provider. An exception before this point leaves them as they
                        // were.
                        _synthesizer = synth;
                        _currentSoundFontName = logicalName;
                        _currentSoundFontSource = sourceDescriptor;
                        _currentSoundFontBytes = soundFontData;
                        _isInitialized = true;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LastException = ex;
                    // With reuseWaveOut, the device and synthesizer fields are kept; otherwise
                    // everything is released and IsInitialized becomes false.
                    if (!reuseWaveOut) Cleanup();
                    return false;
                }
            });
        }

        /// <summary>
        /// Force-reloads the MeltySynth synthesizer and SoundFont,
        /// replacing any previous instances or SoundFont files.
        /// </summary>
        public async Task<bool> ReloadAsync()
        {
            Cleanup();
            return await InitializeAsync();
        }


        /// <summary>
        /// Returns null instead of throwing when no source yields data. Resource names are tried in
        /// the listed order and the first one present wins. The app package file default.sf2 is
        /// used only when none match.
        /// </summary>
        private async Task<byte[]?> LoadSoundFontFromResourcesAsync()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();

                // Get the resource name - MAUI converts "Resources/Raw/default.sf2" to "Resources.Raw.default.sf2"
                var resourceName = "RC600_Editor.default.sf2"; // Default fallback

                // Check all available resource names to find the right one
                var resourceNames = assembly.GetManifestResourceNames();

                // Try multiple possible resource names
                var possibleNames = new[]
                {
                    "RC600_Editor.Resources.Raw.default.sf2",
                    "RC600_Editor.default.sf2",
                    "default.sf2"
                };

                Stream? foundStream = null;
                foreach (var name in possibleNames)
                {
                    if (resourceNames.Contains(name))
                    {
                        resourceName = name;
                        foundStream = assembly.GetManifestResourceStream(resourceName);
                        break;
                    }
                }

                if (foundStream == null)
                {
                    // Try MAUI FileSystem as fallback
                    try
                    {
                        using var directStream = await FileSystem.OpenAppPackageFileAsync("default.sf2").ConfigureAwait(false);
                        using var memStream = new MemoryStream();
                        await directStream.CopyToAsync(memStream).ConfigureAwait(false);
                        return memStream.ToArray();
                    }
                    catch (Exception ex)
                    {
                        return null; // Both methods failed
                    }
                }

                using (foundStream)
                {
                    using var memoryStream = new MemoryStream();
                    await foundStream.CopyToAsync(memoryStream).ConfigureAwait(false);
                    var soundFontBytes = memoryStream.ToArray();
                    return soundFontBytes;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Plays MIDI data from an RcRhythmTrack
        /// </summary>
        public async Task PlayRhythmAsync(RcRhythmTrack rhythmTrack)
        {
            if (!_isInitialized)
            {
                // The built-in SoundFont is loaded first, and EnsureSoundFontAsync may then
                // replace it with the track's own.
                var initialized = await InitializeAsync();
                if (!initialized)
                {
                    return;
                }
            }

            if (rhythmTrack == null)
            {
                return;
            }

            // Ensure the correct SoundFont for this track is loaded/parsed before generating MIDI stream
            await EnsureSoundFontAsync(rhythmTrack);

            // Convert to MIDI stream and then to MidiFile
            try
            {
                using var midiStream = rhythmTrack.ConvertToMidiStream(0);

                if (midiStream == null || midiStream.Length == 0)
                {
                    return;
                }

                // MidiFile reads from the stream's current position, so the stream is rewound
                // first.
                midiStream.Position = 0;
                var midiFile = new NAudio.Midi.MidiFile(midiStream, false);

                var trackCount = midiFile.Events?.Count() ?? 0;

                // This await lasts until the stop flag is set.
                await PlayMidiFileAsync(midiFile);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// Plays a MIDI file using MeltySynth synthesis
        /// </summary>
        public async Task PlayMidiFileAsync(NAudio.Midi.MidiFile midiFile)
        {
            EnsurePlayheadLatencyCompensation();

            // Build a list of all events with absolute tick times for scheduling
            int tempo = 500000; // default 120 BPM (microseconds per quarter note)
            int ticksPerQN = midiFile.DeltaTicksPerQuarterNote;

            var eventQueue = new System.Collections.Generic.List<(long timeMs, MidiEvent midiEvent)>();
            foreach (var track in midiFile.Events)
            {
                long absTicks = 0;
                foreach (var evt in track)
                {
                    absTicks += evt.DeltaTime;
                    eventQueue.Add((absTicks, evt));
                    // Tempo events can be on any track, update as we go
                    if (evt is TempoEvent tempoEvt)
                        tempo = tempoEvt.MicrosecondsPerQuarterNote;
                }
            }

            // The timeMs slot holds absolute ticks, not milliseconds. List.Sort is unstable, so
            // events sharing a tick may not keep their track order.
            eventQueue.Sort((a, b) => a.timeMs.CompareTo(b.timeMs));

            // Calculate loop length (max tick of any note event)
            var noteEvents = eventQueue.Where(e => e.midiEvent is NoteOnEvent || e.midiEvent is NoteEvent).ToList();
            // Only note events are scheduled, so tempo, control and patch events are dropped here.
            // A file with no notes returns before any playback or playhead update.
            if (noteEvents.Count == 0) return;

            // One tempo applies to the whole loop: the last TempoEvent met while walking the
            // tracks in order, or 500000 µs if there is none. Example: 500000 µs at 480 ticks per
            // quarter note gives 500000 / 480000 ≈ 1.0417 ms per tick.
            double msPerTick = tempo / (1000.0 * ticksPerQN);

            // NoteOnEvent derives from NoteEvent, so note-offs count too, and the loop ends at the
            // last note-on or note-off.
            long loopLengthTicks = noteEvents.Max(e => e.timeMs);

            // Use reflection to find the static 'stop' field in WindowsMidiHelper for looping
            var stopField = typeof(RC600_Editor.Classes.WindowsMidiHelper).GetField("stop", BindingFlags.Static | BindingFlags.NonPublic);

            // Get playhead receiver if available
            var playHeadProp = typeof(RC600_Editor.Classes.WindowsMidiHelper).GetProperty("PlayHeadReceiver", BindingFlags.Static | BindingFlags.Public);
            
            var stopwatch = Stopwatch.StartNew();
            long loopStartMs = 0;
            int nextEventIndex = 0;
            var playHeadReceiver = playHeadProp?.GetValue(null);
            var onPlayHeadUpdate = playHeadReceiver?.GetType().GetMethod("OnPlayHeadUpdate");

            // Background task to update playhead position
            async Task UpdatePlayHeadLoop()
            {
                try
                {
                    while (stopField != null && !(stopField.GetValue(null) is bool stop && stop))
                    {
                        long elapsedMs = stopwatch.ElapsedMilliseconds;
                        long loopElapsedMs = elapsedMs - loopStartMs;
                        // This is the position within the loop before latency correction. It is
                        // zero when the loop has no length, which also keeps % away from a zero
                        // divisor.
                        long rawTicks = loopLengthTicks > 0 ? (long)(loopElapsedMs / msPerTick) % loopLengthTicks : 0;
                        // Example: 50 ms of compensation at 1.0417 ms per tick is 48 ticks, so a
                        // raw position of 1000 is shown as 952.
                        long compensationTicks = (long)(PlayheadLatencyCompensationMs / msPerTick);
                        long playbackTicks = rawTicks - compensationTicks;
                        // Positions before the compensation are clamped to 0 rather than wrapped
                        // to the end of the previous pass. The playhead therefore rests at the
                        // start for the first compensationTicks of every pass.
                        long loopTickPosition = loopLengthTicks > 0
                            ? (playbackTicks < 0 ? 0 : playbackTicks % loopLengthTicks)
                            : 0;
                        onPlayHeadUpdate?.Invoke(playHeadReceiver, new object[] { loopTickPosition });
                        // This gives about 60 updates per second, invoked on a thread-pool thread,
                        // not the UI thread.
                        await Task.Delay(16).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            // Fire-and-forget: it ends on its own once the stop flag is set, and any exception,
            // including one from the receiver, ends it silently.
            _ = Task.Run(UpdatePlayHeadLoop);

            // If the stop field cannot be found by reflection, this condition is false at once and
            // the method returns without playing anything. Otherwise it runs until WindowsMidiHelper's
            // stop flag is true, so an awaiting caller does not complete before then.
            while (stopField != null && !(stopField.GetValue(null) is bool stop && stop))
            {
                // At the start of every loop and before first note, send -1 to clear old playhead position
                if (nextEventIndex == 0)
                    onPlayHeadUpdate?.Invoke(playHeadReceiver, new object[] { -1 });

                long elapsedMs = stopwatch.ElapsedMilliseconds;
                long loopElapsedMs = elapsedMs - loopStartMs;
                // Unlike the playhead position, this value is neither wrapped nor
                // latency-compensated; it is compared directly with event ticks.
                long loopTickPosition = (long)(loopElapsedMs / msPerTick);

                // Play all events up to the current point in the loop
                while (nextEventIndex < noteEvents.Count && noteEvents[nextEventIndex].timeMs <= loopTickPosition)
                {
                    this.ProcessMidiEvent(noteEvents[nextEventIndex].midiEvent);
                    nextEventIndex++;
                }

                // Loop back to start once all events have been played
                if (nextEventIndex >= noteEvents.Count)
                {
                    // The next pass is timed from the moment the last event was processed, so
                    // tick-0 events of the next pass fire right after the last event of this one.
                    loopStartMs = stopwatch.ElapsedMilliseconds;
                    nextEventIndex = 0;
                    continue;
                }

                long nextEventTimeMs = noteEvents[nextEventIndex].timeMs;
                long nextEventRealTimeMs = loopStartMs + (long)(nextEventTimeMs * msPerTick);
                long msToNextEvent = nextEventRealTimeMs - stopwatch.ElapsedMilliseconds;

                // Wait until next event (at most 50ms), or just yield when it is close
                if (msToNextEvent > 2)
                {
                    // The 50 ms cap bounds how long a stop request waits to be noticed. Within 2
                    // ms the loop yields instead, because Task.Delay's timer resolution is coarser
                    // than that.
                    await Task.Delay((int)Math.Min(msToNextEvent, 50)).ConfigureAwait(false);
                }
                else
                {
                    await Task.Yield();
                }
            }
            return;
        }

        /// <summary>
        /// Processes a single MIDI event
        /// </summary>
        private void ProcessMidiEvent(MidiEvent midiEvent)
        {
            if (_synthesizer == null) return;

            try
            {
                lock (_synthLock)
                {
                    switch (midiEvent)
                    {
                        case NoteOnEvent noteOn:
                            if (noteOn.Velocity > 0)
                            {
                                if (noteOn.Channel <= 16)
                                    _synthesizer.NoteOn(noteOn.Channel - 1, noteOn.NoteNumber, noteOn.Velocity);
                            }
                            else
                            {
                                // NoteOn with velocity 0 is equivalent to NoteOff
                                if (noteOn.Channel <= 16)
                                    _synthesizer.NoteOff(noteOn.Channel - 1, noteOn.NoteNumber);
                            }
                            break;

                        case NoteEvent noteEvent:
                            if (noteEvent.CommandCode == MidiCommandCode.NoteOff)
                            {
                                if (noteEvent.Channel <= 16)
                                    _synthesizer.NoteOff(noteEvent.Channel - 1, noteEvent.NoteNumber);
                            }
                            break;

                        // 176 is the MIDI control-change status (0xB0) and 192 the program-change
                        // status (0xC0); the synthesizer takes the channel apart, counted from 0.
                        case ControlChangeEvent controlChange:
                            // Handle CC messages (volume, pan, etc.)
                            if (controlChange.Channel <= 16)
                                _synthesizer.ProcessMidiMessage(controlChange.Channel - 1, 176, (int)controlChange.Controller, controlChange.ControllerValue);
                            break;

                        case PatchChangeEvent patchChange:
                            // Handle program changes
                            if (patchChange.Channel <= 16)
                                _synthesizer.ProcessMidiMessage(patchChange.Channel - 1, 192, patchChange.Patch, 0);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Send a Note On message directly to the synthesizer
        /// </summary>
        public void NoteOn(int channel, int note, int velocity)
        {
            // Channel, note and velocity are passed to MeltySynth without range checks.
            if (_synthesizer == null) return;

            lock (_synthLock)
            {
                _synthesizer.NoteOn(channel, note, velocity);
            }
        }

        /// <summary>
        /// Send a Note Off message directly to the synthesizer
        /// </summary>
        public void NoteOff(int channel, int note)
        {
            if (_synthesizer == null) return;

            lock (_synthLock)
            {
                _synthesizer.NoteOff(channel, note);
            }
        }

        /// <summary>
        /// Stops all notes (panic).
        /// </summary>
        public void StopAllNotes()
        {
            if (!_isInitialized || _synthesizer == null) return;

            try
            {
                lock (_synthLock)
                {
                    for (int channel = 0; channel < 16; channel++)
                    {
                        // Controller 123 is MIDI All Notes Off, sent here on all 16 channels.
                        _synthesizer.ProcessMidiMessage(channel, 176, 123, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Ignore errors when stopping all notes
            }
        }

        /// <summary>
        /// Cleans up synthesizer resources
        /// </summary>
        private void Cleanup()
        {
            // Only the output, provider and synthesizer are released; the last SoundFont name,
            // source and bytes stay in place.
            try
            {
                _waveOut?.Stop();
                _waveOut?.Dispose();
                _waveOut = null;

                _audioProvider?.Dispose();
                _audioProvider = null;

                _synthesizer = null;

                _isInitialized = false;
            }
            catch (Exception ex)
            {
                // Ignore cleanup errors
            }
        }

        /// <summary>
        /// Disposes all resources
        /// </summary>
        public void Dispose()
        {
            // Repeated calls are ignored.
            if (!_isDisposed)
            {
                Cleanup();
                _isDisposed = true;
            }
        }
    }

    /// <summary>
    /// NAudio IWaveProvider that bridges MeltySynth Synthesizer to NAudio's audio system.
    /// </summary>
    public class SynthesizerAudioProvider : IWaveProvider, IDisposable
    {
        private readonly Synthesizer _synthesizer;
        private readonly WaveFormat _waveFormat;
        private readonly object _renderLock = new();
        private bool _disposed = false;

        /// <summary>
        /// Gets the WaveFormat for this provider (32-bit stereo float at the synthesizer's sample rate)
        /// </summary>
        public WaveFormat WaveFormat => _waveFormat;

        /// <summary>
        /// Temporary buffers for left and right samples
        /// </summary>
        private float[] _left = System.Array.Empty<float>();
        private float[] _right = System.Array.Empty<float>();

        public SynthesizerAudioProvider(Synthesizer synthesizer)
        {
            _synthesizer = synthesizer ?? throw new ArgumentNullException(nameof(synthesizer));
            // The format follows the synthesizer's sample rate, which this service creates at
            // 44100.
            _waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(synthesizer.SampleRate, 2);
        }

        internal SynthesizerAudioProvider(Synthesizer synthesizer, object renderLock) : this(synthesizer)
        {
            _renderLock = renderLock ?? throw new ArgumentNullException(nameof(renderLock));
        }

        /// <summary>
        /// Reads audio data from MeltySynth and converts it to the format expected by NAudio.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (_disposed) return 0;

            // The count is floored to whole stereo frames. Example: 3528 bytes is 441 frames, 10
            // ms at 44100 Hz. Bytes past the last full frame are left unwritten and not reported.
            int samplePairs = count / (sizeof(float) * 2); // 8 bytes per sample pair
            if (samplePairs <= 0) return 0;

            // Scratch arrays grow to the largest request seen and are then reused, so steady-state
            // reads allocate nothing.
            if (_left.Length < samplePairs) _left = new float[samplePairs];
            if (_right.Length < samplePairs) _right = new float[samplePairs];

            lock (_renderLock)
            {
                _synthesizer.Render(_left.AsSpan(0, samplePairs), _right.AsSpan(0, samplePairs));
            }

            // IMPORTANT: NAudio expects interleaved [L0,R0,L1,R1,...] 32‑bit float
            var dst = buffer.AsSpan(offset, samplePairs * 8);
            var dstFloats = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, float>(dst);

            for (int i = 0, k = 0; i < samplePairs; i++)
            {
                // Samples are clamped to float full scale, so loud mixes clip here instead of
                // passing values beyond ±1 to the device.
                dstFloats[k++] = Math.Clamp(_left[i], -1f, 1f);
                dstFloats[k++] = Math.Clamp(_right[i], -1f, 1f);
            }

            return samplePairs * 8;
        }

        public void Dispose()
        {
            // This only makes later Read calls return 0; the synthesizer itself is left alone.
            _disposed = true;
        }
    }
}

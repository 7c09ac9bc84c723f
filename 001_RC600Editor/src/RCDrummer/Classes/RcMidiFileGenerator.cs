using NAudio.Midi;
using NAudio.Utils;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RC600_Editor.RCDrummer.Classes
{
    /// <summary>
    /// Reads rhythm parts from MIDI files into the device track layout and writes parts back out as
    /// format-1 MIDI files or streams at 96 ticks per quarter note.
    /// </summary>
    public class RcMidiFileGenerator
    {
        /// <summary>
        /// One-based channel number, so 10 becomes status nibble 9 in the program-change byte. Note
        /// on and off events ignore this value and always use channel 10.
        /// </summary>
        public static int MidiChannel { get; set; } = 10;

        /// <summary>
        /// Calculates the number of ticks per bar.
        /// </summary>
        /// <param name="numerator">Time signature numerator (e.g., 4 in 4/4).</param>
        /// <param name="denominator">Time signature denominator (e.g., 4 in 4/4, 8 in 6/8).</param>
        /// <param name="tpqn">Ticks per quarter note (default: 96).</param>
        /// <returns>Number of ticks per bar.</returns>
        public static int CalculateTicksPerBar(int numerator, int denominator, int tpqn = 96)
        {
            // The name says eighth, but this is the length of one denominator unit. Example: tpqn
            // 96 gives 96 in 4/4 and 48 in 6/8, so bars are 384 and 288 ticks. Integer division
            // truncates when the denominator does not divide 384.
            int ticksPerEighth = tpqn * 4 / denominator;
            return numerator * ticksPerEighth;
        }

        /* MIDI FILE STRUCTURE: 
            * Header Chunk
                1. "MThd" (4 bytes) - File identifier
                2. Chunk length (4 bytes) - Always 0x00000006
                3. Format type (2 bytes) - 0 or 1
                    Type 0: All data in a single track
                    Type 1: Multiple tracks, meant for simultaneous playback
                4. Number of tracks (2 bytes)
                5. Time division (2 bytes) - Ticks per quarter note or frames per second

            * Track Chunks (repeated for each track)
                6. "MTrk" (4 bytes) - Track identifier
                7. Chunk length (4 bytes)
                8. Track events (variable length)

            * Track Events (repeated for each event in the track)
                9. Delta time (variable-length quantity) - Ticks since the last event
                10. Event type (1 byte) - Status byte for the MIDI event
                11. Event data (variable length) - Optional data for the event, based on type

            To generate a MIDI file with the basic structure:
                Write the header chunk with format type, number of tracks, and time division
                For each track, write a track chunk with appropriate length and events
                Each track chunk should start with "MTrk" followed by the chunk length
                Track events include delta time, event type, and event data
                Meta events (like tempo and time signature) should come at the start of the main track (track 0)
            
            MIDI Timing:
                PlayPosition: position of a note in number of ticks (96 ticks per quarter note - 384 ticks per bar in 4/4 time)
                Delta Time: The time between events in the notes (note duration). Stored as variable-length quantity before each MIDI event
                Tick: Smallest unit of time in MIDI file. Determines the resolution of the timing information
                          
        ============= MIDI Standard =================
        https://github.com/naudio/NAudio/blob/master/NAudio.Core/Midi/MidiFile.cs
        */

        /// <summary>
        /// Write Header Chunk
        /// </summary>
        public static void WriteMidiHeader(BinaryWriter writer, int numberOfTracks)
        {
            // Every chunk size and count in a MIDI file is big-endian. The bytes are written one
            // at a time, so the result does not depend on the byte order of BinaryWriter.
            writer.Write(new byte[] { 0x4D, 0x54, 0x68, 0x64 }); // "MThd"
            writer.Write(new byte[] { 0x00, 0x00, 0x00, 0x06 }); // Chunk length
            writer.Write(new byte[] { 0x00, 0x01 }); // Format type (1)
            // Only the low 16 bits of the count are kept, so callers must pass fewer than 65536
            // tracks.
            writer.Write((byte)((numberOfTracks >> 8) & 0xFF)); // Number of tracks (high byte)
            writer.Write((byte)(numberOfTracks & 0xFF));       // Number of tracks (low byte)
            // Must match the 96-tick grid that WriteMidiTrack uses for delta times, or playback
            // speed will be off.
            writer.Write(new byte[] { 0x00, 0x60 }); // Time division: PPQN 96 (0x0060)
        }

        /// <summary>
        /// Imports a rhythm track from a MIDI file and returns a RcRhythmTrack object. Allows import of MIDI files from other software.
        /// Tries to support Roland's Variations by extracting its bar offset number.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>RCRhythmTrack</returns>
        public static RcRhythmTrack ImportMidiTrack(string fileName)
        {
            var midiFile = new MidiFile(fileName, false);
            int rcTPQN = RcRhythmEditor.rhythmFileTicksPerBeat;
            int midiTPQN = midiFile.DeltaTicksPerQuarterNote;
            
            // Ratio of source ticks to device ticks. Dividing by it rescales positions. Example: a
            // 480 TPQN file gives 5.0, so tick 1920 becomes 384, the start of bar 2 in 4/4.
            double tickConversion = (double)midiTPQN / rcTPQN;

            var tempoEvent = midiFile.Events
                .SelectMany(t => t)
                .OfType<TempoEvent>()
                .FirstOrDefault();

            // Fallback BPM when the file has no usable tempo. A non-finite or non-positive tempo
            // also falls back here, so the int cast never sees NaN.
            int maxTempo = 98;
            int tempo = (int)(tempoEvent != null && double.IsFinite(tempoEvent.Tempo) && tempoEvent.Tempo > 0
                ? tempoEvent.Tempo
                : maxTempo);

            var timeSignatureEvent = midiFile.Events
                .SelectMany(t => t)
                .OfType<TimeSignatureEvent>()
                .FirstOrDefault();

            int timeSignatureNumerator = timeSignatureEvent?.Numerator ?? 4;
            // MIDI stores the denominator as a power of two, so 2 becomes 4 and 3 becomes 8. When
            // there is no event the default is 2, which gives 4/4.
            int timeSignatureDenominator = (int)Math.Pow(2, timeSignatureEvent?.Denominator ?? 2);
            // Uses the denominator-scaled bar length, so 6/8 gives 288 ticks, matching export.
            int ticksPerBar = CalculateTicksPerBar(timeSignatureNumerator, timeSignatureDenominator, rcTPQN);

            // The default note duration if EndPosition is not available
            int defaultNoteDuration = 4;

            // Extract note data into a List of RcMIDINote objects
            List<RcMidiNote> midiNotes = [];

            foreach (var track in midiFile.Events)
            {
                foreach (var midiEvent in track)
                {
                    // NAudio channels are one-based, so 10 is the GM drum channel. Velocity 0 is
                    // excluded because note-on with velocity 0 acts as a note-off.
                    if (midiEvent is NoteOnEvent noteOnEvent &&
                        noteOnEvent.Channel == 10 && // MIDI channel 10 for drum tracks only
                        noteOnEvent.NoteNumber > 0 &&
                        noteOnEvent.Velocity > 0)
                    {
                        long playPosition = (long)(noteOnEvent.AbsoluteTime / tickConversion); // this must be in the max PPQN 96

                        // Use EndPosition if available, otherwise use default duration
                        int noteLength = noteOnEvent.OffEvent != null
                            ? (int)noteOnEvent.NoteLength
                            : defaultNoteDuration;

                        // Durations are floored at 4 device ticks so that very short source notes
                        // do not round down to 0.
                        int duration = (int)Math.Max(noteLength / tickConversion, defaultNoteDuration); // this must be in the max PPQN 96

                        midiNotes.Add(new RcMidiNote(
                            (byte)noteOnEvent.NoteNumber,
                            (byte)noteOnEvent.Velocity,
                            duration,
                            playPosition,
                            1, // Placeholder for BarNumber
                            1, // Placeholder for BeatNumber
                            0  // Placeholder for BeatTicks
                        ));
                    }
                }
            }

            // If there are no valid drum notes, try to load any note as a fallback
            if (midiNotes.Count == 0)
            {
                // The fallback takes notes only from the first track that yields any, so notes
                // from several instruments are not merged.
                CommonObjectService.LogWarning("Midi file does not contain any notes on Channel 10...attempting to load non-channel10 notes");

                foreach (var track in midiFile.Events)
                {
                    if (midiNotes.Count > 0) break;
                    foreach (var midiEvent in track)
                    {
                        if (midiEvent is NoteOnEvent noteOnEvent &&
                            noteOnEvent.NoteNumber > 0 &&
                            noteOnEvent.Velocity > 0)
                        {
                            long playPosition = (long)(noteOnEvent.AbsoluteTime / tickConversion); // this must be in the max PPQN 96

                            // Use endPosition if available, otherwise use default duration
                            int noteLength = noteOnEvent.OffEvent != null
                                ? (int)noteOnEvent.NoteLength
                                : defaultNoteDuration;

                            // Unlike the channel-10 path, there is no minimum here. This does not
                            // change the result, because durations are reassigned after sorting.
                            int duration = (int)(noteLength / tickConversion); // this must be in the max PPQN 96

                            midiNotes.Add(new RcMidiNote(
                                (byte)noteOnEvent.NoteNumber,
                                (byte)noteOnEvent.Velocity,
                                duration,
                                playPosition,
                                1, // Placeholder for barNumber
                                1, // Placeholder for beatNumber
                                0  // Placeholder for beatTicks
                            ));
                        }
                    }
                }
            }

            // If there are no valid notes, the file cannot be imported
            if (midiNotes.Count == 0)
                throw new Exception("No valid notes found in MIDI file.");

            // Sort notes by their playPosition and Note number
            midiNotes = [.. midiNotes
                .OrderBy(n => n.PlayPosition)
                .ThenBy(n => n.Note)];

            // assign durations to notes. Note: This fixes any overlap in notes when converting other MIDI format files
            for (int i = 0; i < midiNotes.Count - 1; i++)
                midiNotes[i].Duration = (int)(midiNotes[i + 1].PlayPosition - midiNotes[i].PlayPosition);

            // The last note has no successor, so it gets one bar of the file's time signature.
            // This sets totalTicks and lastBar.
            midiNotes[^1].Duration = ticksPerBar;

            long totalTicks = midiNotes[^1].PlayPosition + midiNotes[^1].Duration;
            int totalBars = (int)Math.Ceiling((double)totalTicks / ticksPerBar);

            // Determine if odd or even is needed based on the contents of the first bar. 
            // If a record 1 bar and playback 1 bar track is missing fwd(up to max 3rd unique notes in bar 1), the track is played back on odd. 
            int uniqueNotesInFirstBar =
                midiNotes
                .Where(n => n.PlayPosition < ticksPerBar) // Notes in the first bar
                .Select(n => n.Note)
                .Distinct()
                .Count();

            // Fix for off by one errors. Typically default to 1 if note count is less than 3
            int grooveCount = uniqueNotesInFirstBar < 3 ? 1 : 0;

            // Determine the last bar containing notes
            long lastTick = midiNotes.Max(n => n.PlayPosition + n.Duration);
            // Floor counts complete bars before lastTick. Because the last note lasts a whole bar,
            // this is at least 1 once notes exist.
            int lastBar = (int)Math.Floor((double)lastTick / ticksPerBar);

            // List to store bar data using tuples
            List<(int StartBar, int BarCount)> barData = [];

            bool isRoland = false;
            // Only a ten-track file whose second track starts with a "Vari-A" text event is
            // treated as this layout. Otherwise a generic bar layout is used.
            if (midiFile.Tracks == 10)
            {
                // check if file is a Roland Variation
                var textEvent = midiFile.Events[1]
                    .OfType<TextEvent>()
                    .FirstOrDefault();

                if (textEvent?.Text is string s &&
                    s.StartsWith("Vari-A", StringComparison.OrdinalIgnoreCase))
                    isRoland = true;
            }

            if (isRoland)
            {
                for (int track = 0; track < midiFile.Tracks; track++)
                {
                    var events = midiFile.Events[track];
                    int currentTick = 0;
                    int firstDrumNoteTick = int.MaxValue;
                    int lastDrumNoteTick = 0;

                    foreach (var midiEvent in events)
                    {
                        // Converts the running tick from accumulated deltas, so rounding adds up
                        // per event. The result may differ slightly from the AbsoluteTime-based
                        // positions above.
                        currentTick += (int)(midiEvent.DeltaTime / tickConversion);

                        if (midiEvent is NoteOnEvent noteOn && noteOn.Velocity > 0)
                        {
                            if (midiEvent.Channel == 10)
                            {
                                firstDrumNoteTick = Math.Min(firstDrumNoteTick, currentTick);
                                lastDrumNoteTick = Math.Max(lastDrumNoteTick, currentTick);
                            }
                        }
                    }

                    // Tracks with no drum note-ons add no entry, so later parts move up into the
                    // ten slots.
                    if (firstDrumNoteTick == int.MaxValue || lastDrumNoteTick < firstDrumNoteTick)
                        continue;

                    // Zero-based bar indices. Example: notes at ticks 400 to 1100 with 384 per bar
                    // give startBar 1, endBar 2 and barCount 2.
                    int startBar = firstDrumNoteTick / ticksPerBar;
                    int endBar = lastDrumNoteTick / ticksPerBar;
                    int barCount = endBar - startBar + 1;

                    barData.Add((startBar, barCount));
                }
            }
            else
            {
                // Start with an entry covering all bars
                barData.Add((0, lastBar));

                // Calculate 'Note Count' to trim when calculating if even or odd is needed
                int absoluteOffset = Math.Max(lastBar - grooveCount, 1);
                // Keep absoluteOffset within the loop of shown parts; it is never read after this.
                absoluteOffset = Math.Max(absoluteOffset, 1); // Ensure at least 1 bar

                // add parts 1 - 4, each followed by a single bar entry
                for (int i = 0; i < 4; i++)
                {
                    // Each of the four parts covers every bar from 0, followed by a one-bar entry.
                    // Together with the first entry and the extended entry this fills all ten part
                    // slots.
                    barData.Add((0, lastBar));
                    barData.Add((0, 1));
                }

                // Add the extended bar info
                barData.Add((Math.Max(0, lastBar - 1), 1));
            }

            // Fill the header
            byte[] headerBytes = new byte[RcRhythmEditor.rhythmFileTrackHeaderSize]; // 22 bytes + 160 (10x16) Part data

            // Track Name: ASCII, pad to 12 bytes
            byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(Path.GetFileNameWithoutExtension(fileName));
            // Names longer than 12 bytes are truncated. Characters outside ASCII become '?'.
            Array.Copy(nameBytes, 0, headerBytes, 0, Math.Min(12, nameBytes.Length));

            // Volume: Unknown (0), Tempo: 16-bit little-endian, TimeSigupper/lower
            BitConverter.GetBytes((short)0).CopyTo(headerBytes, 16);
            // Header integers are little-endian on the usual platforms because BitConverter
            // follows the machine byte order.
            BitConverter.GetBytes((short)tempo).CopyTo(headerBytes, 18);
            BitConverter.GetBytes((short)timeSignatureNumerator).CopyTo(headerBytes, 20);
            // This two-byte write starts at offset 21, so its low byte overwrites the high byte of
            // the numerator written at 20.
            BitConverter.GetBytes((short)timeSignatureDenominator).CopyTo(headerBytes, 21);

            // Write 10 part-info entries
            for (int i = 0; i < 10; i++)
            {
                // The 22-byte fixed header is followed by ten 16-byte part records. Example: part
                // 3 starts at 22 + 48 = 70.
                int offset = 22 + (i * 16);
                (int StartBar, int BarCount) = (i < barData.Count) ? barData[i] : (0, 1);

                // StartBar & BarCount
                BitConverter.GetBytes((short)StartBar).CopyTo(headerBytes, offset + 2);
                BitConverter.GetBytes((short)BarCount).CopyTo(headerBytes, offset + 4);

                // No Reverb
                headerBytes[offset + 14] = 0xE6;
                // Every part record ends with these same two bytes.
                headerBytes[offset + 15] = 0x01;
            }

            // MIDI Data: Convert notes to bytes
            var flatNotes = midiNotes.SelectMany(n => n.ToByteArray()).ToArray();

            // Each note takes 4 bytes, so the limit in notes is rhythmFileTrackMidiDataSize / 4.
            if (flatNotes.Length > RcRhythmEditor.rhythmFileTrackMidiDataSize)
                throw new Exception("MIDI data exceeds track size limit.");

            // Combine everything
            byte[] trackData = new byte[RcRhythmEditor.rhythmFileTrackSize];
            Array.Copy(headerBytes, 0, trackData, 0, headerBytes.Length);
            // The remaining bytes after the notes stay zero, filling the fixed track size.
            Array.Copy(flatNotes, 0, trackData, headerBytes.Length, flatNotes.Length);

            // Create and return RcRhythmTrack
            var rhythmTrack = new RcRhythmTrack(trackData, -1) { };
            // Index -1 means the track is not yet tied to a slot.
            return rhythmTrack;
        }

        /// <summary>
        /// Write MTrk Chunk
        /// </summary>
        public static void WriteMidiTrack(BinaryWriter writer, RcRhythmTrackPart trackPart, int offsetBars = 0)
        {
            // Uses the denominator-scaled bar length, so the bar offsets in multi-part output
            // follow the real time signature.
            int ticksPerBar = CalculateTicksPerBar(trackPart.TimeSignatureBeats, trackPart.TimeSignatureBar, RcRhythmEditor.rhythmFileTicksPerBeat);

            // Apply offset for cumulative bar positions
            long offsetTicks = offsetBars * ticksPerBar;

            writer.Write(new byte[] { 0x4D, 0x54, 0x72, 0x6B }); // "MTrk"

            // Placeholder for track length (to be updated at the end of writing this chunk)
            long trackLengthPosition = writer.BaseStream.Position;
            // The length is unknown until every event is written, so four bytes are reserved here
            // and filled in afterwards by seeking back.
            writer.Write(new byte[] { 0x00, 0x00, 0x00, 0x00 }); // Track length to update later

            // playback will be at every 96 ticks of a 'QUARTER NOTE TIMING' MIDI ruler.

            // Write Track Name (inside meta event 0x03)
            WriteTrackName(writer, trackPart.PartName);

            // Write Tempo
            double tempo = trackPart.PlayTempo > 0 ? trackPart.PlayTempo : trackPart.Tempo;
            WriteTempoEvent(writer, tempo);

            // Write Time Signature
            WriteTimeSignatureEvent(writer, trackPart.TimeSignatureBeats, trackPart.TimeSignatureBar);

            // Find Notes of the selected EditPart
            var notesToOutput = trackPart.EditNotes.Count > 0 ? trackPart.EditNotes : trackPart.Notes;

            // A range selection takes priority over the notes chosen above it.
            if (trackPart.HasRangeSelection)
                notesToOutput = trackPart.FetchRange();

            int ticksPerSlot = trackPart.TicksPerSlot;

            // The first note-on carries the bar offset plus the note's own position. Every later
            // delta is relative to the previous event.
            if (notesToOutput.Count > 0)
            {
                // Fix for Import zero-offset MIDI tracks. 
                if (notesToOutput[0].PlayPosition > 0) offsetTicks += notesToOutput[0].PlayPosition;
            }

            foreach (RcMidiNote note in notesToOutput)
            {
                // Note on
                WriteNoteOnEvent(writer, offsetTicks, (byte)note.Note, (byte)note.Velocity);
                // Notes are written strictly one after another. Each note-off delta is its
                // duration and the next note-on delta is 0, so overlapping or simultaneous notes
                // play one after the other.
                offsetTicks = 0;

                // Note Off
                WriteNoteOffEvent(writer, note.Duration, (byte)note.Note);
            }

            // End of track marker
            writer.Write((byte)0x00);
            // The end-of-track meta event with delta 0. Players need it to end the chunk
            // correctly.
            writer.Write(new byte[] { 0xFF, 0x2F, 0x00 });

            // Calculate track length (excluding the 4 bytes for the length field itself)
            long trackEndPosition = writer.BaseStream.Position;
            // The chunk length does not include the 4-byte length field itself.
            int trackLength = (int)(trackEndPosition - trackLengthPosition - 4);

            // Save current position and update track length
            writer.Seek((int)trackLengthPosition, SeekOrigin.Begin);
            byte[] trackLengthBytes = BitConverter.GetBytes(trackLength);
            // BitConverter gives the machine byte order, and reversing it gives big-endian on
            // little-endian hosts.
            Array.Reverse(trackLengthBytes); // Convert to big-endian
            writer.Write(trackLengthBytes);
            // Return to end of stream
            writer.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Write Program Change Event
        /// </summary>
        public static void WriteProgramChangeEvent(BinaryWriter writer, int deltaTime, int programNumber)
        {
            WriteVariableLengthValue(writer, deltaTime);
            // The mask keeps the status byte in 0xC0 to 0xCF only when MidiChannel is between 1
            // and 16.
            writer.Write((byte)((0xC0 | (MidiChannel - 1)) & 0xFF)); // Byte to specify Program Change message and channel (1-16)
            writer.Write((byte)programNumber);
        }

        /// <summary>
        /// Write Tempo Event
        /// Format: Delta-time, FF 51 03, tt tt tt
        /// Sets the tempo in microseconds per quarter note (6 x 10^7 / tempo in BPM)
        /// </summary>
        public static void WriteTempoEvent(BinaryWriter writer, double bpm)
        {
            // Example: 120 BPM gives 500000 microseconds per quarter note. A bpm of 0 would make
            // the cast overflow, so callers need a positive tempo.
            int tempo = (int)(60000000 / bpm); // Microseconds per quarter note
            writer.Write((byte)0); // Delta time
            writer.Write((byte)0xFF);
            writer.Write((byte)0x51); // Set Tempo
            writer.Write((byte)0x03);
            byte[] tempoBytes = BitConverter.GetBytes(tempo);
            Array.Reverse(tempoBytes); // Convert to big-endian
            // Skips the top byte and writes the three lower big-endian bytes that the meta event
            // allows. Values from 2^24 upward, under about 3.6 BPM, lose their high bits.
            writer.Write(tempoBytes, 1, 3); // Remove the most significant byte (6 x 10^7)
        }

        /// <summary>
        /// Write Time Signature Event
        /// Delta-time, FF 58 04 nn dd cc bb
        /// Sets a time signature (nn = numerator, dd=log2(denominator), cc = number of MIDI clocks in a metronome click, bb = numbers of 1/32 notes in a standard MIDI quarter note (24 MIDI clocks))
        /// None of these are necessary for default click rate of 1 quarter note, but some other file formats require it and this does no harm.
        /// </summary>
        public static void WriteTimeSignatureEvent(BinaryWriter writer, int numerator, int denominator)
        {
            // The denominator must be a power of two, since Log2 is truncated to an int.
            int denominatorLog2 = (int)Math.Log2(denominator);
            writer.Write((byte)0);
            writer.Write((byte)0xFF);
            writer.Write((byte)0x58); // Time Signature
            writer.Write((byte)0x04);
            writer.Write((byte)numerator); // Numerator
            writer.Write((byte)denominatorLog2); // Denominator
            // 24 clocks is one metronome click per quarter note.
            writer.Write((byte)24); // MIDI clocks per metronome click
            writer.Write((byte)8); // 1/32 notes per quarter note
        }

        /// <summary>
        /// Write Track Name event
        /// delta-time, FF 03 len text
        /// </summary>
        public static void WriteTrackName(BinaryWriter writer, string trackName)
        {
            writer.Write((byte)0x00);
            writer.Write(new byte[] { 0xFF, 0x03 });
            byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(trackName);
            // The length is stored as one byte, so names longer than 255 bytes produce a wrong
            // length. Characters outside ASCII are written as '?'.
            writer.Write((byte)nameBytes.Length); // Track name length
            writer.Write(nameBytes);
        }

        /// <summary>
        /// Write NOTE ON event
        /// delta-time, n1, nn, v1, vv
        /// CC represents channel numbers 0000 thru 1111 which correspond to MIDI Channels 1 thru 16 (Drum Channel = 9)
        /// Delta-time is length between notes.
        /// </summary>
        public static void WriteNoteOnEvent(BinaryWriter writer, long deltaTime, byte note, byte velocity)
        {
            WriteVariableLengthValue(writer, deltaTime);

            // Use the fixed value: Channel 10
            writer.Write((byte)0x99); // Byte to specify Note On message - Always channel 10
            // 0x99 is Note On on channel 10, because the channel nibble 9 is zero-based.
            writer.Write(note); // Note number
            writer.Write(velocity); // Velocity
        }

        /// <summary>
        /// Writes a NOTE OFF event (MIDI) to stop a note.
        /// </summary>
        public static void WriteNoteOffEvent(BinaryWriter writer, long deltaTime, byte note)
        {
            WriteVariableLengthValue(writer, deltaTime);
            
            // Use the fixed value: Channel 10
            writer.Write((byte)0x89); // Byte to specify Note Off message - Always channel 10
            writer.Write(note);                 // Note number
            writer.Write((byte)0);              // Note-off velocity (usually 0)
        }

        /// <summary>
        /// Writes a variable-length value in MIDI format. Used for Delta Timing values.
        /// The highest bit in each byte signifies whether more bytes follow in the variable length value.
        /// </summary>
        public static void WriteVariableLengthValue(BinaryWriter writer, long value)
        {
            // Values are cut to int, and a 32-bit buffer holds at most 4 encoded bytes, so deltas
            // must be below 2^28.
            int ivalue = (int)value;
            int buffer = ivalue & 0x7F;
            while ((ivalue >>= 7) > 0)
            {
                // Builds groups in reverse order, with the continuation bit on every group except
                // the lowest. Example: 200 encodes as 0x81 0x48.
                buffer <<= 8;
                buffer |= ((ivalue & 0x7F) | 0x80);
            }
            // Writes bytes from the most significant group first and stops at the first byte
            // without the 0x80 flag.
            while (true)
            {
                writer.Write((byte)(buffer & 0xff));
                if ((buffer & 0x80) != 0)
                    buffer >>= 8;
                else
                    break;
            }
        }

        /// <summary>
        /// Generate and save full RC-600 vari-style MIDI file.
        /// Saves to disk.
        /// </summary>
        public static void GenerateMidiFile(List<RcRhythmTrackPart> trackParts, string filePath)
        {
            if (trackParts == null || trackParts.Count == 0)
                return;

            using BinaryWriter writer = new(File.Open(filePath, FileMode.Create));

            // Write Header
            WriteMidiHeader(writer, trackParts.Count);

            // Write MIDI data for each track
            int offsetBars = 0;
            foreach (RcRhythmTrackPart trackPart in trackParts)
            {
                // Selection would make WriteMidiTrack export only the selected range, so it is
                // cleared first. This changes the caller's parts.
                trackPart.DeselectBeats(); // deselect for next part in file
                WriteMidiTrack(writer, trackPart, offsetBars);
                // The next part's first note-on is delayed by this running bar total. Each track
                // is still written as its own chunk from tick 0.
                offsetBars += trackPart.Bars;
            }
        }

        /// <summary>
        /// Generate full RC-600 vari-style MIDI file (only used for quick processing of one editors MIDI data during playback)
        /// </summary>
        public static MemoryStream GeneratePartMidiStream(RcRhythmTrackPart trackPart, int tempo = 0)
        {
            if (trackPart == null)
                return null;

            MemoryStream midiStream = new MemoryStream();

            // leaveOpen is true so the stream can be returned after the writer is disposed.
            using (BinaryWriter writer = new BinaryWriter(midiStream, System.Text.Encoding.Default, true))
            {
                // Write Header
                WriteMidiHeader(writer, 1);

                // Write MIDI data for each track
                WriteMidiTrack(writer, trackPart);
            }

            // Rewinds the stream so readers start at the header instead of the end.
            midiStream.Position = 0; // Reset stream position for reading
            return midiStream;
        }

        /// <summary>
        /// Generate full RC-600 vari-style MIDI file (only used for quick processing of one editors MIDI data during playback)
        /// </summary>
        public static MemoryStream GenerateTrackMidiStream(List<RcRhythmTrackPart> trackParts, int tempo = 0)
        {
            if (trackParts == null || trackParts.Count == 0)
                return null;

            MemoryStream midiStream = new MemoryStream();

            using (BinaryWriter writer = new BinaryWriter(midiStream, System.Text.Encoding.Default, true))
            {
                // Write Header
                WriteMidiHeader(writer, trackParts.Count);

                // Write MIDI data for each track
                int offsetBars = 0;
                foreach (RcRhythmTrackPart trackPart in trackParts)
                {
                    trackPart.DeselectBeats(); // deselect for next part in file
                    WriteMidiTrack(writer, trackPart, offsetBars);
                    offsetBars += trackPart.Bars;
                }
            }

            midiStream.Position = 0; // Reset stream position for reading
            return midiStream;
        }
    }
}

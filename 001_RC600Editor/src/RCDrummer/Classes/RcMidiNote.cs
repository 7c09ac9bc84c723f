/*
 * Holds one drum note: its pitch, velocity, length and tick position, plus its bar, beat and
 * tick-within-beat placement. Each property setter raises PropertyChanged. The groove offset
 * setters shift position or velocity reversibly: each first takes back the offset it applied
 * before, then applies the new one. ToByteArray packs the note into the 4-byte form that the
 * rhythm-track data uses.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RC600_Editor.RCDrummer.Classes
{
    public class RcMidiNote : INotifyPropertyChanged
    {
        int note;
        long playPosition;

        int velocity;
        int duration;

        int barNumber;
        int beatNumber;
        int beatTicks;

        bool _isSelected;

        /// <summary>
        /// Groove state. _grooveVelocityApplied holds the velocity change actually made after
        /// clamping, which can be less than _grooveVelocityOffset.
        /// </summary>
        int _grooveTicksOffset;
        int _grooveVelocityOffset;
        int _grooveVelocityApplied;

        /// <summary>
        /// Setting through the properties clamps velocity to 0..127. Duration is stored as an
        /// absolute value, so -5 becomes 5.
        /// </summary>
        public RcMidiNote(int note, int velocity, int duration, long playPosition, int barNumber, int beatNumber, int beatTicks)
        {
            Note = note;
            Velocity = velocity;
            Duration = Math.Abs(duration);
            PlayPosition = playPosition;
            BarNumber = barNumber;
            BeatNumber = beatNumber;
            BeatTicks = beatTicks;
        }

        /// <summary>
        /// The groove fields are set directly, so position and velocity are not shifted here. The
        /// given offsets count as already applied, and a later setter call will subtract them.
        /// </summary>
        public RcMidiNote(int note, int velocity, int duration, long playPosition, int barNumber, int beatNumber, int beatTicks, int grooveTicksOffset, int grooveVelocityOffset)
        {
            Note = note;
            Velocity = velocity;
            Duration = Math.Abs(duration);
            PlayPosition = playPosition;
            BarNumber = barNumber;
            BeatNumber = beatNumber;
            BeatTicks = beatTicks;
            _grooveTicksOffset = grooveTicksOffset;
            _grooveVelocityOffset = grooveVelocityOffset;
            _grooveVelocityApplied = grooveVelocityOffset;
        }

        /// <summary>
        /// Layout is note, velocity, then a 16-bit little-endian duration. For example, Duration
        /// 384 (0x0180) gives bytes 0x80, 0x01. Values that do not fit their byte or ushort are
        /// truncated.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] result = new byte[4];
            result[0] = (byte)Note;
            result[1] = (byte)Velocity;
            ushort duration = (ushort)Duration;
            result[2] = (byte)(duration & 0xFF);
            result[3] = (byte)((duration >> 8) & 0xFF);
            return result;
        }

        public string InstrumentName
        {
            get
            {
                // A lookup miss falls back to a label such as "Note 36".
                if (RcRhythmTrack.StaticNoteInstruments.TryGetValue(Note, out string instrument))
                    return instrument;

                return $"Note {Note}";
            }
        }

        public int Note
        {
            get => note;
            set
            {
                note = value;
                OnPropertyChanged(nameof(Note));
            }
        }

        public long PlayPosition
        {
            get => playPosition;
            set
            {
                playPosition = value;
                OnPropertyChanged(nameof(PlayPosition));
            }
        }

        public int Velocity
        {
            get => velocity;
            set
            {
                // An out-of-range value is clamped rather than rejected. For example, 140 is
                // stored as 127.
                velocity = Math.Clamp(value, 0, 127);
                OnPropertyChanged(nameof(Velocity));
            }
        }

        public int Duration
        {
            get => duration;
            set
            {
                duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        public int BarNumber
        {
            get => barNumber;
            set
            {
                barNumber = value;
                OnPropertyChanged(nameof(BarNumber));
            }
        }

        public int BeatNumber
        {
            get => beatNumber;
            set
            {
                beatNumber = value;
                OnPropertyChanged(nameof(BeatNumber));
            }
        }

        public int BeatTicks
        {
            get => beatTicks;
            set
            {
                beatTicks = value;
                OnPropertyChanged(nameof(BeatTicks));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public int GrooveTicksOffset // Store the offset of tick shift of the drum note, caused by the groove.
        {
            get => _grooveTicksOffset;
            set
            {
                // Revert the current offset to restore the original tick position
                if (_grooveTicksOffset != 0)
                {
                    // The old offset is taken off the backing fields, which raises no
                    // notification. The property setters below then raise the change once for the
                    // final value. Example: with offset 5 and beatTicks 105, setting 3 gives 105 -
                    // 5 + 3 = 103.
                    this.beatTicks -= _grooveTicksOffset;
                    this.playPosition -= _grooveTicksOffset;
                }

                // Update the groove tick offset
                _grooveTicksOffset = value;
                OnPropertyChanged(nameof(GrooveTicksOffset));

                // Apply the new offset
                this.BeatTicks += _grooveTicksOffset;
                this.PlayPosition += _grooveTicksOffset;
            }
        }

        public int GrooveVelocityOffset
        {
            get => _grooveVelocityOffset;
            set
            {
                /* Remove the existing Velocity offset. This only required to be done if the value is non-zero (after the original value has been changed) */
                if (_grooveVelocityApplied != 0)
                {
                    // The removal uses the change actually applied after clamping, so the base
                    // velocity comes back exactly.
                    this.velocity -= _grooveVelocityApplied;
                }

                // Update the Groove Velocity offset
                _grooveVelocityOffset = value;
                OnPropertyChanged(nameof(GrooveVelocityOffset));

                // Apply new velocity offset
                int baseVelocity = this.velocity;
                // This clamps to 1..127, so a groove offset never silences the note. The setter
                // alone allows 0. Example: velocity 120 with offset +10 becomes 127, and 7 is
                // recorded as applied. Setting the offset back to 0 then restores 127 - 7 = 120.
                this.Velocity = Math.Clamp(this.velocity + _grooveVelocityOffset, 1, 127);
                _grooveVelocityApplied = this.velocity - baseVelocity;
            }
        }

        public override string ToString()
        {
            return $"N:{this.Note}, V:{this.Velocity}, D:{this.Duration}, PlayPosition: {this.PlayPosition}, Bar: {this.BarNumber}, Beat: {this.BeatNumber}, BeatTicks: {this.BeatTicks}";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public RcMidiNote Clone()
        {
            // Create a new instance with the same values
            RcMidiNote clone = new RcMidiNote(
                note: this.Note,
                velocity: this.Velocity,
                duration: this.Duration,
                playPosition: this.PlayPosition,
                barNumber: this.BarNumber,
                beatNumber: this.BeatNumber,
                beatTicks: this.BeatTicks,
                grooveTicksOffset: this.GrooveTicksOffset,
                grooveVelocityOffset: this.GrooveVelocityOffset
            );
            // The constructor sets the applied amount equal to the offset. Copying the real
            // clamped amount lets a later offset change restore the clone's base velocity exactly.
            clone._grooveVelocityApplied = this._grooveVelocityApplied;

            return clone;
        }

        internal int TotalBeatNumber(int timeSignatureBeats)
        {
            // Bar and beat are 1-based. For example, bar 2, beat 3 in a 4-beat bar gives (2 - 1) *
            // 4 + 3 = 7.
            return (this.BarNumber - 1) * timeSignatureBeats + this.BeatNumber;
        }
    }
}

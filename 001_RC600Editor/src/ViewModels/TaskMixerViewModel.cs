/*
 * Reads the mixer, per-track and EQ parameters out of the inherited Memory object and exposes each
 * one as a read-only RcValue property that raises a change notification. PopulateValues is where
 * every value arrives: it looks each parameter up by the "mem" prefix, a section name and a key
 * letter, then assigns it through a private setter, and each setter calls OnPropertyChanged for
 * its own property name. The private fields only hold the references the properties hand out, and
 * nothing but the setters writes them. Track 6 values are fetched only when Memory reports a track
 * count of 6; otherwise they are set to null, and HasSixTrack tells bound views which case
 * applies. ClearValues is overridden with an empty body, so this class keeps its values until the
 * next PopulateValues run.
 */
using RC600_Editor.Classes;

namespace RC600_Editor.ViewModels
{
    /// <summary>
    /// Derives from TaskSectionViewModelBase and takes Memory and OnPropertyChanged from it, since
    /// neither is declared here. It overrides the PopulateValues and ClearValues hooks. Every
    /// RcValue property has a private setter, so code outside this class can read the references
    /// but never replace them. A reader always gets the reference that PopulateValues assigned
    /// last, or null before the first run.
    /// </summary>
    public class TaskMixerViewModel : TaskSectionViewModelBase
    {
        /// <summary>
        /// Backing fields for the input levels. PopulateValues writes each of them only through its
        /// matching property. Assigning one of these fields directly would skip OnPropertyChanged,
        /// and bound views would keep showing the old reference until something else raises the
        /// notification.
        /// </summary>
        private RcValue _inputsMic1LevelRcValue;
        private RcValue _inputsMic2LevelRcValue;
        private RcValue _inputsInst1LeftLevelRcValue;
        private RcValue _inputsInst1RightLevelRcValue;
        private RcValue _inputsInst2LeftLevelRcValue;
        private RcValue _inputsInst2RightLevelRcValue;
        /// <summary>
        /// Mute fields live in the same MIXER section as the levels. PopulateValues reads them
        /// interleaved with the levels: Mic1 level is key A and Mic1 mute is key B, Mic2 takes C
        /// and D, and so on through L. Each mute is a separate RcValue reference, not a part of the
        /// level entry.
        /// </summary>
        private RcValue _inputsMic1MuteRcValue;
        private RcValue _inputsMic2MuteRcValue;
        private RcValue _inputsInst1LeftMuteRcValue;
        private RcValue _inputsInst1RightMuteRcValue;
        private RcValue _inputsInst2LeftMuteRcValue;
        private RcValue _inputsInst2RightMuteRcValue;
        /// <summary>
        /// Output level fields for the main and two sub outputs, each split into left and right.
        /// They map to MIXER keys O through T in that pair order: main left O, main right P, sub 1
        /// left Q, sub 1 right R, sub 2 left S, sub 2 right T.
        /// </summary>
        private RcValue _outMainLeftLevelRcValue;
        private RcValue _outMainRightLevelRcValue;
        private RcValue _outSub1LeftLevelRcValue;
        private RcValue _outSub1RightLevelRcValue;
        private RcValue _outSub2LeftLevelRcValue;
        private RcValue _outSub2RightLevelRcValue;
        /// <summary>
        /// Loop and rhythm levels come from MIXER keys M and N, which lie between the last input
        /// key L and the first output key O. The phones and master levels use U and V, after the
        /// sub outputs.
        /// </summary>
        private RcValue _outLoopLevelRcValue;
        private RcValue _outRhythmLevelRcValue;
        private RcValue _outPhonesLevelRcValue;
        private RcValue _outMasterLevelRcValue;
        /// <summary>
        /// Per-track level fields. Each track has its own section, TRACK1 to TRACK6, and key D
        /// holds the level in every one of them. The track 6 field holds null whenever Memory does
        /// not report exactly six tracks, so code reading it must allow for null.
        /// </summary>
        private RcValue _tracksTrack1LevelRcValue;
        private RcValue _tracksTrack2LevelRcValue;
        private RcValue _tracksTrack3LevelRcValue;
        private RcValue _tracksTrack4LevelRcValue;
        private RcValue _tracksTrack5LevelRcValue;
        private RcValue _tracksTrack6LevelRcValue;
        /// <summary>
        /// Per-track pan fields, read from key C of the same TRACKn section as the level. As with
        /// the levels, the track 6 pan field is null unless HasSixTrack is true after the latest
        /// PopulateValues run.
        /// </summary>
        private RcValue _tracksTrack1PanRcValue;
        private RcValue _tracksTrack2PanRcValue;
        private RcValue _tracksTrack3PanRcValue;
        private RcValue _tracksTrack4PanRcValue;
        private RcValue _tracksTrack5PanRcValue;
        private RcValue _tracksTrack6PanRcValue;
        /// <summary>
        /// EQ fields come in blocks of twelve per channel. Each block follows the order of keys A
        /// to L in its section: gain switch, low gain, high gain, low-mid frequency, Q and gain,
        /// high-mid frequency, Q and gain, then cut level, cut low and cut high. This Mic1 block
        /// maps to section EQ_MIC1.
        /// </summary>
        private RcValue _inputsEqMic1GainSwitch;
        private RcValue _inputsEqMic1GainLo;
        private RcValue _inputsEqMic1GainHi;
        /// <summary>
        /// The field names spell LowMid, but the matching properties spell LoMid. Only the property
        /// name reaches OnPropertyChanged through nameof, so views must bind to the LoMid spelling.
        /// A field rename alone never changes what bindings see.
        /// </summary>
        private RcValue _inputsEqMic1LowMidFreq;
        private RcValue _inputsEqMic1LowMidQ;
        private RcValue _inputsEqMic1LowMidGain;
        private RcValue _inputsEqMic1HiMidFreq;
        private RcValue _inputsEqMic1HiMidQ;
        private RcValue _inputsEqMic1HiMidGain;
        private RcValue _inputsEqMic1CutLevel;
        private RcValue _inputsEqMic1CutLo;
        private RcValue _inputsEqMic1CutHi;
        /// <summary>
        /// Mic2 EQ block with the same twelve-entry layout as Mic1, mapped to section EQ_MIC2 keys
        /// A to L in field order.
        /// </summary>
        private RcValue _inputsEqMic2GainSwitch;
        private RcValue _inputsEqMic2GainLo;
        private RcValue _inputsEqMic2GainHi;
        private RcValue _inputsEqMic2LowMidFreq;
        private RcValue _inputsEqMic2LowMidQ;
        private RcValue _inputsEqMic2LowMidGain;
        private RcValue _inputsEqMic2HiMidFreq;
        private RcValue _inputsEqMic2HiMidQ;
        private RcValue _inputsEqMic2HiMidGain;
        private RcValue _inputsEqMic2CutLevel;
        private RcValue _inputsEqMic2CutLo;
        private RcValue _inputsEqMic2CutHi;
        /// <summary>
        /// Left channel of instrument input 1, mapped to EQ_INST1L. The right channel has its own
        /// block and section below, so left and right EQ settings are stored and edited
        /// independently.
        /// </summary>
        private RcValue _inputsEqInst1LGainSwitch;
        private RcValue _inputsEqInst1LGainLo;
        private RcValue _inputsEqInst1LGainHi;
        private RcValue _inputsEqInst1LLowMidFreq;
        private RcValue _inputsEqInst1LLowMidQ;
        private RcValue _inputsEqInst1LLowMidGain;
        private RcValue _inputsEqInst1LHiMidFreq;
        private RcValue _inputsEqInst1LHiMidQ;
        private RcValue _inputsEqInst1LHiMidGain;
        private RcValue _inputsEqInst1LCutLevel;
        private RcValue _inputsEqInst1LCutLo;
        private RcValue _inputsEqInst1LCutHi;
        /// <summary>
        /// Right channel of instrument input 1, mapped to EQ_INST1R keys A to L in the usual
        /// twelve-entry order.
        /// </summary>
        private RcValue _inputsEqInst1RGainSwitch;
        private RcValue _inputsEqInst1RGainLo;
        private RcValue _inputsEqInst1RGainHi;
        private RcValue _inputsEqInst1RLowMidFreq;
        private RcValue _inputsEqInst1RLowMidQ;
        private RcValue _inputsEqInst1RLowMidGain;
        private RcValue _inputsEqInst1RHiMidFreq;
        private RcValue _inputsEqInst1RHiMidQ;
        private RcValue _inputsEqInst1RHiMidGain;
        private RcValue _inputsEqInst1RCutLevel;
        private RcValue _inputsEqInst1RCutLo;
        private RcValue _inputsEqInst1RCutHi;
        /// <summary>
        /// Left channel of instrument input 2, mapped to section EQ_INST2L with the same key order.
        /// </summary>
        private RcValue _inputsEqInst2LGainSwitch;
        private RcValue _inputsEqInst2LGainLo;
        private RcValue _inputsEqInst2LGainHi;
        private RcValue _inputsEqInst2LLowMidFreq;
        private RcValue _inputsEqInst2LLowMidQ;
        private RcValue _inputsEqInst2LLowMidGain;
        private RcValue _inputsEqInst2LHiMidFreq;
        private RcValue _inputsEqInst2LHiMidQ;
        private RcValue _inputsEqInst2LHiMidGain;
        private RcValue _inputsEqInst2LCutLevel;
        private RcValue _inputsEqInst2LCutLo;
        private RcValue _inputsEqInst2LCutHi;
        /// <summary>
        /// Right channel of instrument input 2, mapped to section EQ_INST2R; this is the last input
        /// EQ block before the output EQ blocks start.
        /// </summary>
        private RcValue _inputsEqInst2RGainSwitch;
        private RcValue _inputsEqInst2RGainLo;
        private RcValue _inputsEqInst2RGainHi;
        private RcValue _inputsEqInst2RLowMidFreq;
        private RcValue _inputsEqInst2RLowMidQ;
        private RcValue _inputsEqInst2RLowMidGain;
        private RcValue _inputsEqInst2RHiMidFreq;
        private RcValue _inputsEqInst2RHiMidQ;
        private RcValue _inputsEqInst2RHiMidGain;
        private RcValue _inputsEqInst2RCutLevel;
        private RcValue _inputsEqInst2RCutLo;
        private RcValue _inputsEqInst2RCutHi;
        /// <summary>
        /// Output EQ blocks start here. They use the same twelve-entry layout as the input blocks,
        /// with one section per side: EQ_MAINOUTL for this left main output block.
        /// </summary>
        private RcValue _outputsEqMainOutLGainSwitch;
        private RcValue _outputsEqMainOutLGainLo;
        private RcValue _outputsEqMainOutLGainHi;
        /// <summary>
        /// The same LowMid versus LoMid spelling split applies to every output EQ block;
        /// notifications and bindings use the property spelling, for example
        /// OutputsEqMainOutLLoMidFreq.
        /// </summary>
        private RcValue _outputsEqMainOutLLowMidFreq;
        private RcValue _outputsEqMainOutLLowMidQ;
        private RcValue _outputsEqMainOutLLowMidGain;
        private RcValue _outputsEqMainOutLHiMidFreq;
        private RcValue _outputsEqMainOutLHiMidQ;
        private RcValue _outputsEqMainOutLHiMidGain;
        private RcValue _outputsEqMainOutLCutLevel;
        private RcValue _outputsEqMainOutLCutLo;
        private RcValue _outputsEqMainOutLCutHi;
        /// <summary>
        /// Right side of the main output EQ, section EQ_MAINOUTR.
        /// </summary>
        private RcValue _outputsEqMainOutRGainSwitch;
        private RcValue _outputsEqMainOutRGainLo;
        private RcValue _outputsEqMainOutRGainHi;
        private RcValue _outputsEqMainOutRLowMidFreq;
        private RcValue _outputsEqMainOutRLowMidQ;
        private RcValue _outputsEqMainOutRLowMidGain;
        private RcValue _outputsEqMainOutRHiMidFreq;
        private RcValue _outputsEqMainOutRHiMidQ;
        private RcValue _outputsEqMainOutRHiMidGain;
        private RcValue _outputsEqMainOutRCutLevel;
        private RcValue _outputsEqMainOutRCutLo;
        private RcValue _outputsEqMainOutRCutHi;
        /// <summary>
        /// Sub output 1 left EQ, section EQ_SUBOUT1L, keys A to L in field order.
        /// </summary>
        private RcValue _outputsEqSubOut1LGainSwitch;
        private RcValue _outputsEqSubOut1LGainLo;
        private RcValue _outputsEqSubOut1LGainHi;
        private RcValue _outputsEqSubOut1LLowMidFreq;
        private RcValue _outputsEqSubOut1LLowMidQ;
        private RcValue _outputsEqSubOut1LLowMidGain;
        private RcValue _outputsEqSubOut1LHiMidFreq;
        private RcValue _outputsEqSubOut1LHiMidQ;
        private RcValue _outputsEqSubOut1LHiMidGain;
        private RcValue _outputsEqSubOut1LCutLevel;
        private RcValue _outputsEqSubOut1LCutLo;
        private RcValue _outputsEqSubOut1LCutHi;
        /// <summary>
        /// Sub output 1 right EQ, section EQ_SUBOUT1R.
        /// </summary>
        private RcValue _outputsEqSubOut1RGainSwitch;
        private RcValue _outputsEqSubOut1RGainLo;
        private RcValue _outputsEqSubOut1RGainHi;
        private RcValue _outputsEqSubOut1RLowMidFreq;
        private RcValue _outputsEqSubOut1RLowMidQ;
        private RcValue _outputsEqSubOut1RLowMidGain;
        private RcValue _outputsEqSubOut1RHiMidFreq;
        private RcValue _outputsEqSubOut1RHiMidQ;
        private RcValue _outputsEqSubOut1RHiMidGain;
        private RcValue _outputsEqSubOut1RCutLevel;
        private RcValue _outputsEqSubOut1RCutLo;
        private RcValue _outputsEqSubOut1RCutHi;
        /// <summary>
        /// Sub output 2 left EQ, section EQ_SUBOUT2L.
        /// </summary>
        private RcValue _outputsEqSubOut2LGainSwitch;
        private RcValue _outputsEqSubOut2LGainLo;
        private RcValue _outputsEqSubOut2LGainHi;
        private RcValue _outputsEqSubOut2LLowMidFreq;
        private RcValue _outputsEqSubOut2LLowMidQ;
        private RcValue _outputsEqSubOut2LLowMidGain;
        private RcValue _outputsEqSubOut2LHiMidFreq;
        private RcValue _outputsEqSubOut2LHiMidQ;
        private RcValue _outputsEqSubOut2LHiMidGain;
        private RcValue _outputsEqSubOut2LCutLevel;
        private RcValue _outputsEqSubOut2LCutLo;
        private RcValue _outputsEqSubOut2LCutHi;
        /// <summary>
        /// Sub output 2 right EQ, section EQ_SUBOUT2R; this is the last of the eleven EQ blocks
        /// that PopulateValues fills.
        /// </summary>
        private RcValue _outputsEqSubOut2RGainSwitch;
        private RcValue _outputsEqSubOut2RGainLo;
        private RcValue _outputsEqSubOut2RGainHi;
        private RcValue _outputsEqSubOut2RLowMidFreq;
        private RcValue _outputsEqSubOut2RLowMidQ;
        private RcValue _outputsEqSubOut2RLowMidGain;
        private RcValue _outputsEqSubOut2RHiMidFreq;
        private RcValue _outputsEqSubOut2RHiMidQ;
        private RcValue _outputsEqSubOut2RHiMidGain;
        private RcValue _outputsEqSubOut2RCutLevel;
        private RcValue _outputsEqSubOut2RCutLo;
        private RcValue _outputsEqSubOut2RCutHi;

        /// <summary>
        /// Every RcValue property below follows one pattern: a getter that returns the field, and a
        /// private setter that stores the new reference and then raises OnPropertyChanged with
        /// nameof the property. The setter has no equality check, so each PopulateValues run raises
        /// a notification for every property it assigns, even when the assigned reference is the
        /// one already held.
        /// </summary>
        public RcValue InputsMic1LevelRcValue
        {
            get => _inputsMic1LevelRcValue;
            private set
            {
                // The field is written before the notification, so a listener that reads the
                // property inside its change handler already sees the new reference. Swapping
                // these two lines would hand that listener the previous value.
                _inputsMic1LevelRcValue = value;
                // nameof ties the notified string to the property name at compile time. Renaming
                // the property updates the notification with it, while a hand-typed string would
                // stop matching bindings without any compiler error.
                OnPropertyChanged(nameof(InputsMic1LevelRcValue));
            }
        }
        public RcValue InputsMic2LevelRcValue
        {
            get => _inputsMic2LevelRcValue;
            private set
            {
                _inputsMic2LevelRcValue = value;
                OnPropertyChanged(nameof(InputsMic2LevelRcValue));
            }
        }
        /// <summary>
        /// Instrument 1 left level, filled from MIXER key E. Like every other input level, it is
        /// replaced as a whole reference on each PopulateValues run rather than updated in place by
        /// this class.
        /// </summary>
        public RcValue InputsInst1LeftLevelRcValue
        {
            get => _inputsInst1LeftLevelRcValue;
            private set
            {
                _inputsInst1LeftLevelRcValue = value;
                OnPropertyChanged(nameof(InputsInst1LeftLevelRcValue));
            }
        }
        public RcValue InputsInst1RightLevelRcValue
        {
            get => _inputsInst1RightLevelRcValue;
            private set
            {
                _inputsInst1RightLevelRcValue = value;
                OnPropertyChanged(nameof(InputsInst1RightLevelRcValue));
            }
        }
        public RcValue InputsInst2LeftLevelRcValue
        {
            get => _inputsInst2LeftLevelRcValue;
            private set
            {
                _inputsInst2LeftLevelRcValue = value;
                OnPropertyChanged(nameof(InputsInst2LeftLevelRcValue));
            }
        }
        /// <summary>
        /// Instrument 2 right level, MIXER key K, the last input level key; its mute follows at L.
        /// </summary>
        public RcValue InputsInst2RightLevelRcValue
        {
            get => _inputsInst2RightLevelRcValue;
            private set
            {
                _inputsInst2RightLevelRcValue = value;
                OnPropertyChanged(nameof(InputsInst2RightLevelRcValue));
            }
        }

        public RcValue InputsMic1MuteRcValue
        {
            get => _inputsMic1MuteRcValue;
            private set
            {
                _inputsMic1MuteRcValue = value;
                OnPropertyChanged(nameof(InputsMic1MuteRcValue));
            }
        }
        public RcValue InputsMic2MuteRcValue
        {
            get => _inputsMic2MuteRcValue;
            private set
            {
                _inputsMic2MuteRcValue = value;
                OnPropertyChanged(nameof(InputsMic2MuteRcValue));
            }
        }
        /// <summary>
        /// Instrument 1 left mute, MIXER key F, paired with the level at E.
        /// </summary>
        public RcValue InputsInst1LeftMuteRcValue
        {
            get => _inputsInst1LeftMuteRcValue;
            private set
            {
                _inputsInst1LeftMuteRcValue = value;
                OnPropertyChanged(nameof(InputsInst1LeftMuteRcValue));
            }
        }
        public RcValue InputsInst1RightMuteRcValue
        {
            get => _inputsInst1RightMuteRcValue;
            private set
            {
                _inputsInst1RightMuteRcValue = value;
                OnPropertyChanged(nameof(InputsInst1RightMuteRcValue));
            }
        }
        public RcValue InputsInst2LeftMuteRcValue
        {
            get => _inputsInst2LeftMuteRcValue;
            private set
            {
                _inputsInst2LeftMuteRcValue = value;
                OnPropertyChanged(nameof(InputsInst2LeftMuteRcValue));
            }
        }
        public RcValue InputsInst2RightMuteRcValue
        {
            get => _inputsInst2RightMuteRcValue;
            private set
            {
                _inputsInst2RightMuteRcValue = value;
                OnPropertyChanged(nameof(InputsInst2RightMuteRcValue));
            }
        }

        /// <summary>
        /// Output level properties. Main and sub outputs come as left and right pairs from keys O
        /// to T, so the right side of each pair is always the key after its left side.
        /// </summary>
        public RcValue OutMainLeftLevelRcValue
        {
            get => _outMainLeftLevelRcValue;
            private set
            {
                _outMainLeftLevelRcValue = value;
                OnPropertyChanged(nameof(OutMainLeftLevelRcValue));
            }
        }
        public RcValue OutMainRightLevelRcValue
        {
            get => _outMainRightLevelRcValue;
            private set
            {
                _outMainRightLevelRcValue = value;
                OnPropertyChanged(nameof(OutMainRightLevelRcValue));
            }
        }
        public RcValue OutSub1LeftLevelRcValue
        {
            get => _outSub1LeftLevelRcValue;
            private set
            {
                _outSub1LeftLevelRcValue = value;
                OnPropertyChanged(nameof(OutSub1LeftLevelRcValue));
            }
        }
        public RcValue OutSub1RightLevelRcValue
        {
            get => _outSub1RightLevelRcValue;
            private set
            {
                _outSub1RightLevelRcValue = value;
                OnPropertyChanged(nameof(OutSub1RightLevelRcValue));
            }
        }
        public RcValue OutSub2LeftLevelRcValue
        {
            get => _outSub2LeftLevelRcValue;
            private set
            {
                _outSub2LeftLevelRcValue = value;
                OnPropertyChanged(nameof(OutSub2LeftLevelRcValue));
            }
        }
        public RcValue OutSub2RightLevelRcValue
        {
            get => _outSub2RightLevelRcValue;
            private set
            {
                _outSub2RightLevelRcValue = value;
                OnPropertyChanged(nameof(OutSub2RightLevelRcValue));
            }
        }
        /// <summary>
        /// Loop level, MIXER key M. PopulateValues assigns it after master, which only changes the
        /// order of notifications, not the value.
        /// </summary>
        public RcValue OutLoopLevelRcValue
        {
            get => _outLoopLevelRcValue;
            private set
            {
                _outLoopLevelRcValue = value;
                OnPropertyChanged(nameof(OutLoopLevelRcValue));
            }
        }
        /// <summary>
        /// Rhythm level, MIXER key N, the key right before the first main output key O.
        /// </summary>
        public RcValue OutRhythmLevelRcValue
        {
            get => _outRhythmLevelRcValue;
            private set
            {
                _outRhythmLevelRcValue = value;
                OnPropertyChanged(nameof(OutRhythmLevelRcValue));
            }
        }
        /// <summary>
        /// Phones level, MIXER key U, read after the sub outputs.
        /// </summary>
        public RcValue OutPhonesLevelRcValue
        {
            get => _outPhonesLevelRcValue;
            private set
            {
                _outPhonesLevelRcValue = value;
                OnPropertyChanged(nameof(OutPhonesLevelRcValue));
            }
        }
        /// <summary>
        /// Master level, MIXER key V, the highest MIXER key that PopulateValues reads.
        /// </summary>
        public RcValue OutMasterLevelRcValue
        {
            get => _outMasterLevelRcValue;
            private set
            {
                _outMasterLevelRcValue = value;
                OnPropertyChanged(nameof(OutMasterLevelRcValue));
            }
        }

        /// <summary>
        /// Track level properties, key D of sections TRACK1 to TRACK6. Tracks 1 to 5 are assigned
        /// on every PopulateValues run whatever the track count.
        /// </summary>
        public RcValue TracksTrack1LevelRcValue
        {
            get => _tracksTrack1LevelRcValue;
            private set
            {
                _tracksTrack1LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack1LevelRcValue));
            }
        }
        public RcValue TracksTrack2LevelRcValue
        {
            get => _tracksTrack2LevelRcValue;
            private set
            {
                _tracksTrack2LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack2LevelRcValue));
            }
        }
        public RcValue TracksTrack3LevelRcValue
        {
            get => _tracksTrack3LevelRcValue;
            private set
            {
                _tracksTrack3LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack3LevelRcValue));
            }
        }
        public RcValue TracksTrack4LevelRcValue
        {
            get => _tracksTrack4LevelRcValue;
            private set
            {
                _tracksTrack4LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack4LevelRcValue));
            }
        }
        public RcValue TracksTrack5LevelRcValue
        {
            get => _tracksTrack5LevelRcValue;
            private set
            {
                _tracksTrack5LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack5LevelRcValue));
            }
        }
        /// <summary>
        /// Track 6 level is the only level property that PopulateValues sets to null on purpose. It
        /// holds TRACK6 key D when HasSixTrack is true and null otherwise, so a control bound to it
        /// must accept a null source.
        /// </summary>
        public RcValue TracksTrack6LevelRcValue
        {
            get => _tracksTrack6LevelRcValue;
            private set
            {
                _tracksTrack6LevelRcValue = value;
                OnPropertyChanged(nameof(TracksTrack6LevelRcValue));
            }
        }
        /// <summary>
        /// Track pan properties, key C of each TRACKn section, the key right before the matching
        /// level.
        /// </summary>
        public RcValue TracksTrack1PanRcValue
        {
            get => _tracksTrack1PanRcValue;
            private set
            {
                _tracksTrack1PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack1PanRcValue));
            }
        }
        public RcValue TracksTrack2PanRcValue
        {
            get => _tracksTrack2PanRcValue;
            private set
            {
                _tracksTrack2PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack2PanRcValue));
            }
        }
        public RcValue TracksTrack3PanRcValue
        {
            get => _tracksTrack3PanRcValue;
            private set
            {
                _tracksTrack3PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack3PanRcValue));
            }
        }
        public RcValue TracksTrack4PanRcValue
        {
            get => _tracksTrack4PanRcValue;
            private set
            {
                _tracksTrack4PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack4PanRcValue));
            }
        }
        public RcValue TracksTrack5PanRcValue
        {
            get => _tracksTrack5PanRcValue;
            private set
            {
                _tracksTrack5PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack5PanRcValue));
            }
        }
        /// <summary>
        /// Track 6 pan follows the same null rule as the track 6 level. Both are set in the same
        /// branch of PopulateValues, so they are either both filled or both null after a run.
        /// </summary>
        public RcValue TracksTrack6PanRcValue
        {
            get => _tracksTrack6PanRcValue;
            private set
            {
                _tracksTrack6PanRcValue = value;
                OnPropertyChanged(nameof(TracksTrack6PanRcValue));
            }
        }

        /// <summary>
        /// Tells views whether the track 6 properties carry values. Its backing field is declared
        /// at the end of the class and starts false, so it reads false until PopulateValues first
        /// runs. The property name says Track and the field says Tracks; the notification uses the
        /// property name.
        /// </summary>
        public bool HasSixTrack
        {
            get => _hasSixTracks;
            private set
            {
                _hasSixTracks = value;
                OnPropertyChanged(nameof(HasSixTrack));
            }
        }

        /// <summary>
        /// First of the twelve EQ properties for Mic1. Each channel group lists its properties in
        /// the same order as its section keys A to L, so each property can be checked against its
        /// lookup line in PopulateValues by position.
        /// </summary>
        public RcValue InputsEqMic1GainSwitch
        {
            get => _inputsEqMic1GainSwitch;
            private set
            {
                _inputsEqMic1GainSwitch = value;
                OnPropertyChanged(nameof(InputsEqMic1GainSwitch));
            }
        }
        public RcValue InputsEqMic1GainLo
        {
            get => _inputsEqMic1GainLo;
            private set
            {
                _inputsEqMic1GainLo = value;
                OnPropertyChanged(nameof(InputsEqMic1GainLo));
            }
        }
        public RcValue InputsEqMic1GainHi
        {
            get => _inputsEqMic1GainHi;
            private set
            {
                _inputsEqMic1GainHi = value;
                OnPropertyChanged(nameof(InputsEqMic1GainHi));
            }
        }
        /// <summary>
        /// A LoMid property over a LowMid field. nameof produces InputsEqMic1LoMidFreq, which is
        /// the name views bind to. When editing one of these properties, keep the getter, the
        /// setter and the nameof pointing at the same field and property pair.
        /// </summary>
        public RcValue InputsEqMic1LoMidFreq
        {
            get => _inputsEqMic1LowMidFreq;
            private set
            {
                _inputsEqMic1LowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqMic1LoMidFreq));
            }
        }
        public RcValue InputsEqMic1LoMidQ
        {
            get => _inputsEqMic1LowMidQ;
            private set
            {
                _inputsEqMic1LowMidQ = value;
                OnPropertyChanged(nameof(InputsEqMic1LoMidQ));
            }
        }
        public RcValue InputsEqMic1LoMidGain
        {
            get => _inputsEqMic1LowMidGain;
            private set
            {
                _inputsEqMic1LowMidGain = value;
                OnPropertyChanged(nameof(InputsEqMic1LoMidGain));
            }
        }
        public RcValue InputsEqMic1HiMidFreq
        {
            get => _inputsEqMic1HiMidFreq;
            private set
            {
                _inputsEqMic1HiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqMic1HiMidFreq));
            }
        }
        public RcValue InputsEqMic1HiMidQ
        {
            get => _inputsEqMic1HiMidQ;
            private set
            {
                _inputsEqMic1HiMidQ = value;
                OnPropertyChanged(nameof(InputsEqMic1HiMidQ));
            }
        }
        public RcValue InputsEqMic1HiMidGain
        {
            get => _inputsEqMic1HiMidGain;
            private set
            {
                _inputsEqMic1HiMidGain = value;
                OnPropertyChanged(nameof(InputsEqMic1HiMidGain));
            }
        }
        /// <summary>
        /// Cut entries are the last three keys of each EQ section: J for cut level, K for cut low,
        /// L for cut high.
        /// </summary>
        public RcValue InputsEqMic1CutLevel
        {
            get => _inputsEqMic1CutLevel;
            private set
            {
                _inputsEqMic1CutLevel = value;
                OnPropertyChanged(nameof(InputsEqMic1CutLevel));
            }
        }
        public RcValue InputsEqMic1CutLo
        {
            get => _inputsEqMic1CutLo;
            private set
            {
                _inputsEqMic1CutLo = value;
                OnPropertyChanged(nameof(InputsEqMic1CutLo));
            }
        }
        public RcValue InputsEqMic1CutHi
        {
            get => _inputsEqMic1CutHi;
            private set
            {
                _inputsEqMic1CutHi = value;
                OnPropertyChanged(nameof(InputsEqMic1CutHi));
            }
        }
        /// <summary>
        /// Mic2 EQ properties, same order and keys as Mic1 but read from section EQ_MIC2.
        /// </summary>
        public RcValue InputsEqMic2GainSwitch
        {
            get => _inputsEqMic2GainSwitch;
            private set
            {
                _inputsEqMic2GainSwitch = value;
                OnPropertyChanged(nameof(InputsEqMic2GainSwitch));
            }
        }
        public RcValue InputsEqMic2GainLo
        {
            get => _inputsEqMic2GainLo;
            private set
            {
                _inputsEqMic2GainLo = value;
                OnPropertyChanged(nameof(InputsEqMic2GainLo));
            }
        }
        public RcValue InputsEqMic2GainHi
        {
            get => _inputsEqMic2GainHi;
            private set
            {
                _inputsEqMic2GainHi = value;
                OnPropertyChanged(nameof(InputsEqMic2GainHi));
            }
        }
        public RcValue InputsEqMic2LoMidFreq
        {
            get => _inputsEqMic2LowMidFreq;
            private set
            {
                _inputsEqMic2LowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqMic2LoMidFreq));
            }
        }
        public RcValue InputsEqMic2LoMidQ
        {
            get => _inputsEqMic2LowMidQ;
            private set
            {
                _inputsEqMic2LowMidQ = value;
                OnPropertyChanged(nameof(InputsEqMic2LoMidQ));
            }
        }
        public RcValue InputsEqMic2LoMidGain
        {
            get => _inputsEqMic2LowMidGain;
            private set
            {
                _inputsEqMic2LowMidGain = value;
                OnPropertyChanged(nameof(InputsEqMic2LoMidGain));
            }
        }
        public RcValue InputsEqMic2HiMidFreq
        {
            get => _inputsEqMic2HiMidFreq;
            private set
            {
                _inputsEqMic2HiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqMic2HiMidFreq));
            }
        }
        public RcValue InputsEqMic2HiMidQ
        {
            get => _inputsEqMic2HiMidQ;
            private set
            {
                _inputsEqMic2HiMidQ = value;
                OnPropertyChanged(nameof(InputsEqMic2HiMidQ));
            }
        }
        public RcValue InputsEqMic2HiMidGain
        {
            get => _inputsEqMic2HiMidGain;
            private set
            {
                _inputsEqMic2HiMidGain = value;
                OnPropertyChanged(nameof(InputsEqMic2HiMidGain));
            }
        }
        public RcValue InputsEqMic2CutLevel
        {
            get => _inputsEqMic2CutLevel;
            private set
            {
                _inputsEqMic2CutLevel = value;
                OnPropertyChanged(nameof(InputsEqMic2CutLevel));
            }
        }
        public RcValue InputsEqMic2CutLo
        {
            get => _inputsEqMic2CutLo;
            private set
            {
                _inputsEqMic2CutLo = value;
                OnPropertyChanged(nameof(InputsEqMic2CutLo));
            }
        }
        public RcValue InputsEqMic2CutHi
        {
            get => _inputsEqMic2CutHi;
            private set
            {
                _inputsEqMic2CutHi = value;
                OnPropertyChanged(nameof(InputsEqMic2CutHi));
            }
        }
        /// <summary>
        /// Instrument 1 left EQ properties, section EQ_INST1L. Left and right instrument channels
        /// each have a full set of twelve properties.
        /// </summary>
        public RcValue InputsEqInst1LGainSwitch
        {
            get => _inputsEqInst1LGainSwitch;
            private set
            {
                _inputsEqInst1LGainSwitch = value;
                OnPropertyChanged(nameof(InputsEqInst1LGainSwitch));
            }
        }
        public RcValue InputsEqInst1LGainLo
        {
            get => _inputsEqInst1LGainLo;
            private set
            {
                _inputsEqInst1LGainLo = value;
                OnPropertyChanged(nameof(InputsEqInst1LGainLo));
            }
        }
        public RcValue InputsEqInst1LGainHi
        {
            get => _inputsEqInst1LGainHi;
            private set
            {
                _inputsEqInst1LGainHi = value;
                OnPropertyChanged(nameof(InputsEqInst1LGainHi));
            }
        }
        public RcValue InputsEqInst1LLoMidFreq
        {
            get => _inputsEqInst1LLowMidFreq;
            private set
            {
                _inputsEqInst1LLowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst1LLoMidFreq));
            }
        }
        public RcValue InputsEqInst1LLoMidQ
        {
            get => _inputsEqInst1LLowMidQ;
            private set
            {
                _inputsEqInst1LLowMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst1LLoMidQ));
            }
        }
        public RcValue InputsEqInst1LLoMidGain
        {
            get => _inputsEqInst1LLowMidGain;
            private set
            {
                _inputsEqInst1LLowMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst1LLoMidGain));
            }
        }
        public RcValue InputsEqInst1LHiMidFreq
        {
            get => _inputsEqInst1LHiMidFreq;
            private set
            {
                _inputsEqInst1LHiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst1LHiMidFreq));
            }
        }
        public RcValue InputsEqInst1LHiMidQ
        {
            get => _inputsEqInst1LHiMidQ;
            private set
            {
                _inputsEqInst1LHiMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst1LHiMidQ));
            }
        }
        public RcValue InputsEqInst1LHiMidGain
        {
            get => _inputsEqInst1LHiMidGain;
            private set
            {
                _inputsEqInst1LHiMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst1LHiMidGain));
            }
        }
        public RcValue InputsEqInst1LCutLevel
        {
            get => _inputsEqInst1LCutLevel;
            private set
            {
                _inputsEqInst1LCutLevel = value;
                OnPropertyChanged(nameof(InputsEqInst1LCutLevel));
            }
        }
        public RcValue InputsEqInst1LCutLo
        {
            get => _inputsEqInst1LCutLo;
            private set
            {
                _inputsEqInst1LCutLo = value;
                OnPropertyChanged(nameof(InputsEqInst1LCutLo));
            }
        }
        public RcValue InputsEqInst1LCutHi
        {
            get => _inputsEqInst1LCutHi;
            private set
            {
                _inputsEqInst1LCutHi = value;
                OnPropertyChanged(nameof(InputsEqInst1LCutHi));
            }
        }
        /// <summary>
        /// Instrument 1 right EQ properties, section EQ_INST1R.
        /// </summary>
        public RcValue InputsEqInst1RGainSwitch
        {
            get => _inputsEqInst1RGainSwitch;
            private set
            {
                _inputsEqInst1RGainSwitch = value;
                OnPropertyChanged(nameof(InputsEqInst1RGainSwitch));
            }
        }
        public RcValue InputsEqInst1RGainLo
        {
            get => _inputsEqInst1RGainLo;
            private set
            {
                _inputsEqInst1RGainLo = value;
                OnPropertyChanged(nameof(InputsEqInst1RGainLo));
            }
        }
        public RcValue InputsEqInst1RGainHi
        {
            get => _inputsEqInst1RGainHi;
            private set
            {
                _inputsEqInst1RGainHi = value;
                OnPropertyChanged(nameof(InputsEqInst1RGainHi));
            }
        }
        public RcValue InputsEqInst1RLoMidFreq
        {
            get => _inputsEqInst1RLowMidFreq;
            private set
            {
                _inputsEqInst1RLowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst1RLoMidFreq));
            }
        }
        public RcValue InputsEqInst1RLoMidQ
        {
            get => _inputsEqInst1RLowMidQ;
            private set
            {
                _inputsEqInst1RLowMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst1RLoMidQ));
            }
        }
        public RcValue InputsEqInst1RLoMidGain
        {
            get => _inputsEqInst1RLowMidGain;
            private set
            {
                _inputsEqInst1RLowMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst1RLoMidGain));
            }
        }
        public RcValue InputsEqInst1RHiMidFreq
        {
            get => _inputsEqInst1RHiMidFreq;
            private set
            {
                _inputsEqInst1RHiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst1RHiMidFreq));
            }
        }
        public RcValue InputsEqInst1RHiMidQ
        {
            get => _inputsEqInst1RHiMidQ;
            private set
            {
                _inputsEqInst1RHiMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst1RHiMidQ));
            }
        }
        public RcValue InputsEqInst1RHiMidGain
        {
            get => _inputsEqInst1RHiMidGain;
            private set
            {
                _inputsEqInst1RHiMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst1RHiMidGain));
            }
        }
        public RcValue InputsEqInst1RCutLevel
        {
            get => _inputsEqInst1RCutLevel;
            private set
            {
                _inputsEqInst1RCutLevel = value;
                OnPropertyChanged(nameof(InputsEqInst1RCutLevel));
            }
        }
        public RcValue InputsEqInst1RCutLo
        {
            get => _inputsEqInst1RCutLo;
            private set
            {
                _inputsEqInst1RCutLo = value;
                OnPropertyChanged(nameof(InputsEqInst1RCutLo));
            }
        }
        public RcValue InputsEqInst1RCutHi
        {
            get => _inputsEqInst1RCutHi;
            private set
            {
                _inputsEqInst1RCutHi = value;
                OnPropertyChanged(nameof(InputsEqInst1RCutHi));
            }
        }
        /// <summary>
        /// Instrument 2 left EQ properties, section EQ_INST2L.
        /// </summary>
        public RcValue InputsEqInst2LGainSwitch
        {
            get => _inputsEqInst2LGainSwitch;
            private set
            {
                _inputsEqInst2LGainSwitch = value;
                OnPropertyChanged(nameof(InputsEqInst2LGainSwitch));
            }
        }
        public RcValue InputsEqInst2LGainLo
        {
            get => _inputsEqInst2LGainLo;
            private set
            {
                _inputsEqInst2LGainLo = value;
                OnPropertyChanged(nameof(InputsEqInst2LGainLo));
            }
        }
        public RcValue InputsEqInst2LGainHi
        {
            get => _inputsEqInst2LGainHi;
            private set
            {
                _inputsEqInst2LGainHi = value;
                OnPropertyChanged(nameof(InputsEqInst2LGainHi));
            }
        }
        public RcValue InputsEqInst2LLoMidFreq
        {
            get => _inputsEqInst2LLowMidFreq;
            private set
            {
                _inputsEqInst2LLowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst2LLoMidFreq));
            }
        }
        public RcValue InputsEqInst2LLoMidQ
        {
            get => _inputsEqInst2LLowMidQ;
            private set
            {
                _inputsEqInst2LLowMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst2LLoMidQ));
            }
        }
        public RcValue InputsEqInst2LLoMidGain
        {
            get => _inputsEqInst2LLowMidGain;
            private set
            {
                _inputsEqInst2LLowMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst2LLoMidGain));
            }
        }
        public RcValue InputsEqInst2LHiMidFreq
        {
            get => _inputsEqInst2LHiMidFreq;
            private set
            {
                _inputsEqInst2LHiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst2LHiMidFreq));
            }
        }
        public RcValue InputsEqInst2LHiMidQ
        {
            get => _inputsEqInst2LHiMidQ;
            private set
            {
                _inputsEqInst2LHiMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst2LHiMidQ));
            }
        }
        public RcValue InputsEqInst2LHiMidGain
        {
            get => _inputsEqInst2LHiMidGain;
            private set
            {
                _inputsEqInst2LHiMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst2LHiMidGain));
            }
        }
        public RcValue InputsEqInst2LCutLevel
        {
            get => _inputsEqInst2LCutLevel;
            private set
            {
                _inputsEqInst2LCutLevel = value;
                OnPropertyChanged(nameof(InputsEqInst2LCutLevel));
            }
        }
        public RcValue InputsEqInst2LCutLo
        {
            get => _inputsEqInst2LCutLo;
            private set
            {
                _inputsEqInst2LCutLo = value;
                OnPropertyChanged(nameof(InputsEqInst2LCutLo));
            }
        }
        public RcValue InputsEqInst2LCutHi
        {
            get => _inputsEqInst2LCutHi;
            private set
            {
                _inputsEqInst2LCutHi = value;
                OnPropertyChanged(nameof(InputsEqInst2LCutHi));
            }
        }
        /// <summary>
        /// Instrument 2 right EQ properties, section EQ_INST2R, the last input channel.
        /// </summary>
        public RcValue InputsEqInst2RGainSwitch
        {
            get => _inputsEqInst2RGainSwitch;
            private set
            {
                _inputsEqInst2RGainSwitch = value;
                OnPropertyChanged(nameof(InputsEqInst2RGainSwitch));
            }
        }
        public RcValue InputsEqInst2RGainLo
        {
            get => _inputsEqInst2RGainLo;
            private set
            {
                _inputsEqInst2RGainLo = value;
                OnPropertyChanged(nameof(InputsEqInst2RGainLo));
            }
        }
        public RcValue InputsEqInst2RGainHi
        {
            get => _inputsEqInst2RGainHi;
            private set
            {
                _inputsEqInst2RGainHi = value;
                OnPropertyChanged(nameof(InputsEqInst2RGainHi));
            }
        }
        public RcValue InputsEqInst2RLoMidFreq
        {
            get => _inputsEqInst2RLowMidFreq;
            private set
            {
                _inputsEqInst2RLowMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst2RLoMidFreq));
            }
        }
        public RcValue InputsEqInst2RLoMidQ
        {
            get => _inputsEqInst2RLowMidQ;
            private set
            {
                _inputsEqInst2RLowMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst2RLoMidQ));
            }
        }
        public RcValue InputsEqInst2RLoMidGain
        {
            get => _inputsEqInst2RLowMidGain;
            private set
            {
                _inputsEqInst2RLowMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst2RLoMidGain));
            }
        }
        public RcValue InputsEqInst2RHiMidFreq
        {
            get => _inputsEqInst2RHiMidFreq;
            private set
            {
                _inputsEqInst2RHiMidFreq = value;
                OnPropertyChanged(nameof(InputsEqInst2RHiMidFreq));
            }
        }
        public RcValue InputsEqInst2RHiMidQ
        {
            get => _inputsEqInst2RHiMidQ;
            private set
            {
                _inputsEqInst2RHiMidQ = value;
                OnPropertyChanged(nameof(InputsEqInst2RHiMidQ));
            }
        }
        public RcValue InputsEqInst2RHiMidGain
        {
            get => _inputsEqInst2RHiMidGain;
            private set
            {
                _inputsEqInst2RHiMidGain = value;
                OnPropertyChanged(nameof(InputsEqInst2RHiMidGain));
            }
        }
        public RcValue InputsEqInst2RCutLevel
        {
            get => _inputsEqInst2RCutLevel;
            private set
            {
                _inputsEqInst2RCutLevel = value;
                OnPropertyChanged(nameof(InputsEqInst2RCutLevel));
            }
        }
        public RcValue InputsEqInst2RCutLo
        {
            get => _inputsEqInst2RCutLo;
            private set
            {
                _inputsEqInst2RCutLo = value;
                OnPropertyChanged(nameof(InputsEqInst2RCutLo));
            }
        }
        public RcValue InputsEqInst2RCutHi
        {
            get => _inputsEqInst2RCutHi;
            private set
            {
                _inputsEqInst2RCutHi = value;
                OnPropertyChanged(nameof(InputsEqInst2RCutHi));
            }
        }
        /// <summary>
        /// Output EQ properties begin here, with the same twelve-entry layout per side; this group
        /// reads section EQ_MAINOUTL.
        /// </summary>
        public RcValue OutputsEqMainOutLGainSwitch
        {
            get => _outputsEqMainOutLGainSwitch;
            private set
            {
                _outputsEqMainOutLGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLGainSwitch));
            }
        }
        public RcValue OutputsEqMainOutLGainLo
        {
            get => _outputsEqMainOutLGainLo;
            private set
            {
                _outputsEqMainOutLGainLo = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLGainLo));
            }
        }
        public RcValue OutputsEqMainOutLGainHi
        {
            get => _outputsEqMainOutLGainHi;
            private set
            {
                _outputsEqMainOutLGainHi = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLGainHi));
            }
        }
        /// <summary>
        /// Output LoMid properties use the same spelling split as the input ones: the property says
        /// LoMid, the field says LowMid, and only the property name is notified.
        /// </summary>
        public RcValue OutputsEqMainOutLLoMidFreq
        {
            get => _outputsEqMainOutLLowMidFreq;
            private set
            {
                _outputsEqMainOutLLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLLoMidFreq));
            }
        }
        public RcValue OutputsEqMainOutLLoMidQ
        {
            get => _outputsEqMainOutLLowMidQ;
            private set
            {
                _outputsEqMainOutLLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLLoMidQ));
            }
        }
        public RcValue OutputsEqMainOutLLoMidGain
        {
            get => _outputsEqMainOutLLowMidGain;
            private set
            {
                _outputsEqMainOutLLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLLoMidGain));
            }
        }
        public RcValue OutputsEqMainOutLHiMidFreq
        {
            get => _outputsEqMainOutLHiMidFreq;
            private set
            {
                _outputsEqMainOutLHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLHiMidFreq));
            }
        }
        public RcValue OutputsEqMainOutLHiMidQ
        {
            get => _outputsEqMainOutLHiMidQ;
            private set
            {
                _outputsEqMainOutLHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLHiMidQ));
            }
        }
        public RcValue OutputsEqMainOutLHiMidGain
        {
            get => _outputsEqMainOutLHiMidGain;
            private set
            {
                _outputsEqMainOutLHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLHiMidGain));
            }
        }
        public RcValue OutputsEqMainOutLCutLevel
        {
            get => _outputsEqMainOutLCutLevel;
            private set
            {
                _outputsEqMainOutLCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLCutLevel));
            }
        }
        public RcValue OutputsEqMainOutLCutLo
        {
            get => _outputsEqMainOutLCutLo;
            private set
            {
                _outputsEqMainOutLCutLo = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLCutLo));
            }
        }
        public RcValue OutputsEqMainOutLCutHi
        {
            get => _outputsEqMainOutLCutHi;
            private set
            {
                _outputsEqMainOutLCutHi = value;
                OnPropertyChanged(nameof(OutputsEqMainOutLCutHi));
            }
        }
        /// <summary>
        /// Main output right EQ properties, section EQ_MAINOUTR.
        /// </summary>
        public RcValue OutputsEqMainOutRGainSwitch
        {
            get => _outputsEqMainOutRGainSwitch;
            private set
            {
                _outputsEqMainOutRGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRGainSwitch));
            }
        }
        public RcValue OutputsEqMainOutRGainLo
        {
            get => _outputsEqMainOutRGainLo;
            private set
            {
                _outputsEqMainOutRGainLo = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRGainLo));
            }
        }
        public RcValue OutputsEqMainOutRGainHi
        {
            get => _outputsEqMainOutRGainHi;
            private set
            {
                _outputsEqMainOutRGainHi = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRGainHi));
            }
        }
        public RcValue OutputsEqMainOutRLoMidFreq
        {
            get => _outputsEqMainOutRLowMidFreq;
            private set
            {
                _outputsEqMainOutRLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRLoMidFreq));
            }
        }
        public RcValue OutputsEqMainOutRLoMidQ
        {
            get => _outputsEqMainOutRLowMidQ;
            private set
            {
                _outputsEqMainOutRLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRLoMidQ));
            }
        }
        public RcValue OutputsEqMainOutRLoMidGain
        {
            get => _outputsEqMainOutRLowMidGain;
            private set
            {
                _outputsEqMainOutRLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRLoMidGain));
            }
        }
        public RcValue OutputsEqMainOutRHiMidFreq
        {
            get => _outputsEqMainOutRHiMidFreq;
            private set
            {
                _outputsEqMainOutRHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRHiMidFreq));
            }
        }
        public RcValue OutputsEqMainOutRHiMidQ
        {
            get => _outputsEqMainOutRHiMidQ;
            private set
            {
                _outputsEqMainOutRHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRHiMidQ));
            }
        }
        public RcValue OutputsEqMainOutRHiMidGain
        {
            get => _outputsEqMainOutRHiMidGain;
            private set
            {
                _outputsEqMainOutRHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRHiMidGain));
            }
        }
        public RcValue OutputsEqMainOutRCutLevel
        {
            get => _outputsEqMainOutRCutLevel;
            private set
            {
                _outputsEqMainOutRCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRCutLevel));
            }
        }
        public RcValue OutputsEqMainOutRCutLo
        {
            get => _outputsEqMainOutRCutLo;
            private set
            {
                _outputsEqMainOutRCutLo = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRCutLo));
            }
        }
        public RcValue OutputsEqMainOutRCutHi
        {
            get => _outputsEqMainOutRCutHi;
            private set
            {
                _outputsEqMainOutRCutHi = value;
                OnPropertyChanged(nameof(OutputsEqMainOutRCutHi));
            }
        }
        /// <summary>
        /// Sub output 1 left EQ properties, section EQ_SUBOUT1L.
        /// </summary>
        public RcValue OutputsEqSubOut1LGainSwitch
        {
            get => _outputsEqSubOut1LGainSwitch;
            private set
            {
                _outputsEqSubOut1LGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LGainSwitch));
            }
        }
        public RcValue OutputsEqSubOut1LGainLo
        {
            get => _outputsEqSubOut1LGainLo;
            private set
            {
                _outputsEqSubOut1LGainLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LGainLo));
            }
        }
        public RcValue OutputsEqSubOut1LGainHi
        {
            get => _outputsEqSubOut1LGainHi;
            private set
            {
                _outputsEqSubOut1LGainHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LGainHi));
            }
        }
        public RcValue OutputsEqSubOut1LLoMidFreq
        {
            get => _outputsEqSubOut1LLowMidFreq;
            private set
            {
                _outputsEqSubOut1LLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LLoMidFreq));
            }
        }
        public RcValue OutputsEqSubOut1LLoMidQ
        {
            get => _outputsEqSubOut1LLowMidQ;
            private set
            {
                _outputsEqSubOut1LLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LLoMidQ));
            }
        }
        public RcValue OutputsEqSubOut1LLoMidGain
        {
            get => _outputsEqSubOut1LLowMidGain;
            private set
            {
                _outputsEqSubOut1LLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LLoMidGain));
            }
        }
        public RcValue OutputsEqSubOut1LHiMidFreq
        {
            get => _outputsEqSubOut1LHiMidFreq;
            private set
            {
                _outputsEqSubOut1LHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LHiMidFreq));
            }
        }
        public RcValue OutputsEqSubOut1LHiMidQ
        {
            get => _outputsEqSubOut1LHiMidQ;
            private set
            {
                _outputsEqSubOut1LHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LHiMidQ));
            }
        }
        public RcValue OutputsEqSubOut1LHiMidGain
        {
            get => _outputsEqSubOut1LHiMidGain;
            private set
            {
                _outputsEqSubOut1LHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LHiMidGain));
            }
        }
        public RcValue OutputsEqSubOut1LCutLevel
        {
            get => _outputsEqSubOut1LCutLevel;
            private set
            {
                _outputsEqSubOut1LCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LCutLevel));
            }
        }
        public RcValue OutputsEqSubOut1LCutLo
        {
            get => _outputsEqSubOut1LCutLo;
            private set
            {
                _outputsEqSubOut1LCutLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LCutLo));
            }
        }
        public RcValue OutputsEqSubOut1LCutHi
        {
            get => _outputsEqSubOut1LCutHi;
            private set
            {
                _outputsEqSubOut1LCutHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1LCutHi));
            }
        }
        /// <summary>
        /// Sub output 1 right EQ properties, section EQ_SUBOUT1R.
        /// </summary>
        public RcValue OutputsEqSubOut1RGainSwitch
        {
            get => _outputsEqSubOut1RGainSwitch;
            private set
            {
                _outputsEqSubOut1RGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RGainSwitch));
            }
        }
        public RcValue OutputsEqSubOut1RGainLo
        {
            get => _outputsEqSubOut1RGainLo;
            private set
            {
                _outputsEqSubOut1RGainLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RGainLo));
            }
        }
        public RcValue OutputsEqSubOut1RGainHi
        {
            get => _outputsEqSubOut1RGainHi;
            private set
            {
                _outputsEqSubOut1RGainHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RGainHi));
            }
        }
        public RcValue OutputsEqSubOut1RLoMidFreq
        {
            get => _outputsEqSubOut1RLowMidFreq;
            private set
            {
                _outputsEqSubOut1RLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RLoMidFreq));
            }
        }
        public RcValue OutputsEqSubOut1RLoMidQ
        {
            get => _outputsEqSubOut1RLowMidQ;
            private set
            {
                _outputsEqSubOut1RLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RLoMidQ));
            }
        }
        public RcValue OutputsEqSubOut1RLoMidGain
        {
            get => _outputsEqSubOut1RLowMidGain;
            private set
            {
                _outputsEqSubOut1RLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RLoMidGain));
            }
        }
        public RcValue OutputsEqSubOut1RHiMidFreq
        {
            get => _outputsEqSubOut1RHiMidFreq;
            private set
            {
                _outputsEqSubOut1RHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RHiMidFreq));
            }
        }
        public RcValue OutputsEqSubOut1RHiMidQ
        {
            get => _outputsEqSubOut1RHiMidQ;
            private set
            {
                _outputsEqSubOut1RHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RHiMidQ));
            }
        }
        public RcValue OutputsEqSubOut1RHiMidGain
        {
            get => _outputsEqSubOut1RHiMidGain;
            private set
            {
                _outputsEqSubOut1RHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RHiMidGain));
            }
        }
        public RcValue OutputsEqSubOut1RCutLevel
        {
            get => _outputsEqSubOut1RCutLevel;
            private set
            {
                _outputsEqSubOut1RCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RCutLevel));
            }
        }
        public RcValue OutputsEqSubOut1RCutLo
        {
            get => _outputsEqSubOut1RCutLo;
            private set
            {
                _outputsEqSubOut1RCutLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RCutLo));
            }
        }
        public RcValue OutputsEqSubOut1RCutHi
        {
            get => _outputsEqSubOut1RCutHi;
            private set
            {
                _outputsEqSubOut1RCutHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut1RCutHi));
            }
        }
        /// <summary>
        /// Sub output 2 left EQ properties, section EQ_SUBOUT2L.
        /// </summary>
        public RcValue OutputsEqSubOut2LGainSwitch
        {
            get => _outputsEqSubOut2LGainSwitch;
            private set
            {
                _outputsEqSubOut2LGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LGainSwitch));
            }
        }
        public RcValue OutputsEqSubOut2LGainLo
        {
            get => _outputsEqSubOut2LGainLo;
            private set
            {
                _outputsEqSubOut2LGainLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LGainLo));
            }
        }
        public RcValue OutputsEqSubOut2LGainHi
        {
            get => _outputsEqSubOut2LGainHi;
            private set
            {
                _outputsEqSubOut2LGainHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LGainHi));
            }
        }
        public RcValue OutputsEqSubOut2LLoMidFreq
        {
            get => _outputsEqSubOut2LLowMidFreq;
            private set
            {
                _outputsEqSubOut2LLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LLoMidFreq));
            }
        }
        public RcValue OutputsEqSubOut2LLoMidQ
        {
            get => _outputsEqSubOut2LLowMidQ;
            private set
            {
                _outputsEqSubOut2LLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LLoMidQ));
            }
        }
        public RcValue OutputsEqSubOut2LLoMidGain
        {
            get => _outputsEqSubOut2LLowMidGain;
            private set
            {
                _outputsEqSubOut2LLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LLoMidGain));
            }
        }
        public RcValue OutputsEqSubOut2LHiMidFreq
        {
            get => _outputsEqSubOut2LHiMidFreq;
            private set
            {
                _outputsEqSubOut2LHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LHiMidFreq));
            }
        }
        public RcValue OutputsEqSubOut2LHiMidQ
        {
            get => _outputsEqSubOut2LHiMidQ;
            private set
            {
                _outputsEqSubOut2LHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LHiMidQ));
            }
        }
        public RcValue OutputsEqSubOut2LHiMidGain
        {
            get => _outputsEqSubOut2LHiMidGain;
            private set
            {
                _outputsEqSubOut2LHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LHiMidGain));
            }
        }
        public RcValue OutputsEqSubOut2LCutLevel
        {
            get => _outputsEqSubOut2LCutLevel;
            private set
            {
                _outputsEqSubOut2LCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LCutLevel));
            }
        }
        public RcValue OutputsEqSubOut2LCutLo
        {
            get => _outputsEqSubOut2LCutLo;
            private set
            {
                _outputsEqSubOut2LCutLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LCutLo));
            }
        }
        public RcValue OutputsEqSubOut2LCutHi
        {
            get => _outputsEqSubOut2LCutHi;
            private set
            {
                _outputsEqSubOut2LCutHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2LCutHi));
            }
        }
        /// <summary>
        /// Sub output 2 right EQ properties, section EQ_SUBOUT2R, the final EQ group.
        /// </summary>
        public RcValue OutputsEqSubOut2RGainSwitch
        {
            get => _outputsEqSubOut2RGainSwitch;
            private set
            {
                _outputsEqSubOut2RGainSwitch = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RGainSwitch));
            }
        }
        public RcValue OutputsEqSubOut2RGainLo
        {
            get => _outputsEqSubOut2RGainLo;
            private set
            {
                _outputsEqSubOut2RGainLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RGainLo));
            }
        }
        public RcValue OutputsEqSubOut2RGainHi
        {
            get => _outputsEqSubOut2RGainHi;
            private set
            {
                _outputsEqSubOut2RGainHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RGainHi));
            }
        }
        public RcValue OutputsEqSubOut2RLoMidFreq
        {
            get => _outputsEqSubOut2RLowMidFreq;
            private set
            {
                _outputsEqSubOut2RLowMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RLoMidFreq));
            }
        }
        public RcValue OutputsEqSubOut2RLoMidQ
        {
            get => _outputsEqSubOut2RLowMidQ;
            private set
            {
                _outputsEqSubOut2RLowMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RLoMidQ));
            }
        }
        public RcValue OutputsEqSubOut2RLoMidGain
        {
            get => _outputsEqSubOut2RLowMidGain;
            private set
            {
                _outputsEqSubOut2RLowMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RLoMidGain));
            }
        }
        public RcValue OutputsEqSubOut2RHiMidFreq
        {
            get => _outputsEqSubOut2RHiMidFreq;
            private set
            {
                _outputsEqSubOut2RHiMidFreq = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RHiMidFreq));
            }
        }
        public RcValue OutputsEqSubOut2RHiMidQ
        {
            get => _outputsEqSubOut2RHiMidQ;
            private set
            {
                _outputsEqSubOut2RHiMidQ = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RHiMidQ));
            }
        }
        public RcValue OutputsEqSubOut2RHiMidGain
        {
            get => _outputsEqSubOut2RHiMidGain;
            private set
            {
                _outputsEqSubOut2RHiMidGain = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RHiMidGain));
            }
        }
        public RcValue OutputsEqSubOut2RCutLevel
        {
            get => _outputsEqSubOut2RCutLevel;
            private set
            {
                _outputsEqSubOut2RCutLevel = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RCutLevel));
            }
        }
        public RcValue OutputsEqSubOut2RCutLo
        {
            get => _outputsEqSubOut2RCutLo;
            private set
            {
                _outputsEqSubOut2RCutLo = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RCutLo));
            }
        }
        public RcValue OutputsEqSubOut2RCutHi
        {
            get => _outputsEqSubOut2RCutHi;
            private set
            {
                _outputsEqSubOut2RCutHi = value;
                OnPropertyChanged(nameof(OutputsEqSubOut2RCutHi));
            }
        }

        /// <summary>
        /// Pulls every parameter from Memory and assigns it through the property setters, which
        /// raises one change notification per property. Each lookup uses Memory?., so if Memory is
        /// null every property becomes null without an exception, and HasSixTrack becomes false
        /// because a null result compared with 6 is false. The lookups do not depend on each other,
        /// so their order only sets the order of notifications. The one order that matters is that
        /// HasSixTrack is set before the track 6 branch reads it.
        /// </summary>
        protected override void PopulateValues()
        {
            InputsMic1LevelRcValue = Memory?.GetRcValue("mem", "MIXER", "A");
            InputsMic1MuteRcValue = Memory?.GetRcValue("mem", "MIXER", "B");
            InputsMic2LevelRcValue = Memory?.GetRcValue("mem", "MIXER", "C");
            InputsMic2MuteRcValue = Memory?.GetRcValue("mem", "MIXER", "D");
            InputsInst1LeftLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "E");
            InputsInst1LeftMuteRcValue = Memory?.GetRcValue("mem", "MIXER", "F");
            InputsInst1RightLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "G");
            InputsInst1RightMuteRcValue = Memory?.GetRcValue("mem", "MIXER", "H");
            InputsInst2LeftLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "I");
            InputsInst2LeftMuteRcValue = Memory?.GetRcValue("mem", "MIXER", "J");
            InputsInst2RightLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "K");
            InputsInst2RightMuteRcValue = Memory?.GetRcValue("mem", "MIXER", "L");
            // Outputs continue at O, with main, sub 1 and sub 2 taking O to T as left and right
            // pairs, then phones at U and master at V.
            OutMainLeftLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "O");
            OutMainRightLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "P");
            OutSub1LeftLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "Q");
            OutSub1RightLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "R");
            OutSub2LeftLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "S");
            OutSub2RightLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "T");
            OutPhonesLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "U");
            OutMasterLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "V");
            // Loop and rhythm read keys M and N, which fall between the inputs and the outputs in
            // key order even though they are assigned last here.
            OutLoopLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "M");
            OutRhythmLevelRcValue = Memory?.GetRcValue("mem", "MIXER", "N");
            // Tracks 1 to 5 are read on every run, each from its own TRACK section with pan at C
            // and level at D. Track 6 is left to the guarded block at the end of the method, so
            // that a memory with fewer tracks never gets a TRACK6 lookup.
            TracksTrack1PanRcValue = Memory?.GetRcValue("mem", "TRACK1", "C");
            TracksTrack1LevelRcValue = Memory?.GetRcValue("mem", "TRACK1", "D");
            TracksTrack2PanRcValue = Memory?.GetRcValue("mem", "TRACK2", "C");
            TracksTrack2LevelRcValue = Memory?.GetRcValue("mem", "TRACK2", "D");
            TracksTrack3PanRcValue = Memory?.GetRcValue("mem", "TRACK3", "C");
            TracksTrack3LevelRcValue = Memory?.GetRcValue("mem", "TRACK3", "D");
            TracksTrack4PanRcValue = Memory?.GetRcValue("mem", "TRACK4", "C");
            TracksTrack4LevelRcValue = Memory?.GetRcValue("mem", "TRACK4", "D");
            TracksTrack5PanRcValue = Memory?.GetRcValue("mem", "TRACK5", "C");
            TracksTrack5LevelRcValue = Memory?.GetRcValue("mem", "TRACK5", "D");
            // Mic1 EQ, section EQ_MIC1: keys A to L fill the twelve properties in declaration
            // order, from gain switch to cut high.
            InputsEqMic1GainSwitch = Memory?.GetRcValue("mem", "EQ_MIC1", "A");
            InputsEqMic1GainLo = Memory?.GetRcValue("mem", "EQ_MIC1", "B");
            InputsEqMic1GainHi = Memory?.GetRcValue("mem", "EQ_MIC1", "C");
            InputsEqMic1LoMidFreq = Memory?.GetRcValue("mem", "EQ_MIC1", "D");
            InputsEqMic1LoMidQ = Memory?.GetRcValue("mem", "EQ_MIC1", "E");
            InputsEqMic1LoMidGain = Memory?.GetRcValue("mem", "EQ_MIC1", "F");
            InputsEqMic1HiMidFreq = Memory?.GetRcValue("mem", "EQ_MIC1", "G");
            InputsEqMic1HiMidQ = Memory?.GetRcValue("mem", "EQ_MIC1", "H");
            InputsEqMic1HiMidGain = Memory?.GetRcValue("mem", "EQ_MIC1", "I");
            InputsEqMic1CutLevel = Memory?.GetRcValue("mem", "EQ_MIC1", "J");
            InputsEqMic1CutLo = Memory?.GetRcValue("mem", "EQ_MIC1", "K");
            InputsEqMic1CutHi = Memory?.GetRcValue("mem", "EQ_MIC1", "L");
            // Mic2 EQ, section EQ_MIC2, with the same A to L mapping.
            InputsEqMic2GainSwitch = Memory?.GetRcValue("mem", "EQ_MIC2", "A");
            InputsEqMic2GainLo = Memory?.GetRcValue("mem", "EQ_MIC2", "B");
            InputsEqMic2GainHi = Memory?.GetRcValue("mem", "EQ_MIC2", "C");
            InputsEqMic2LoMidFreq = Memory?.GetRcValue("mem", "EQ_MIC2", "D");
            InputsEqMic2LoMidQ = Memory?.GetRcValue("mem", "EQ_MIC2", "E");
            InputsEqMic2LoMidGain = Memory?.GetRcValue("mem", "EQ_MIC2", "F");
            InputsEqMic2HiMidFreq = Memory?.GetRcValue("mem", "EQ_MIC2", "G");
            InputsEqMic2HiMidQ = Memory?.GetRcValue("mem", "EQ_MIC2", "H");
            InputsEqMic2HiMidGain = Memory?.GetRcValue("mem", "EQ_MIC2", "I");
            InputsEqMic2CutLevel = Memory?.GetRcValue("mem", "EQ_MIC2", "J");
            InputsEqMic2CutLo = Memory?.GetRcValue("mem", "EQ_MIC2", "K");
            InputsEqMic2CutHi = Memory?.GetRcValue("mem", "EQ_MIC2", "L");

            // Instrument 1 left EQ, section EQ_INST1L.
            InputsEqInst1LGainSwitch = Memory?.GetRcValue("mem", "EQ_INST1L", "A");
            InputsEqInst1LGainLo = Memory?.GetRcValue("mem", "EQ_INST1L", "B");
            InputsEqInst1LGainHi = Memory?.GetRcValue("mem", "EQ_INST1L", "C");
            InputsEqInst1LLoMidFreq = Memory?.GetRcValue("mem", "EQ_INST1L", "D");
            InputsEqInst1LLoMidQ = Memory?.GetRcValue("mem", "EQ_INST1L", "E");
            InputsEqInst1LLoMidGain = Memory?.GetRcValue("mem", "EQ_INST1L", "F");
            InputsEqInst1LHiMidFreq = Memory?.GetRcValue("mem", "EQ_INST1L", "G");
            InputsEqInst1LHiMidQ = Memory?.GetRcValue("mem", "EQ_INST1L", "H");
            InputsEqInst1LHiMidGain = Memory?.GetRcValue("mem", "EQ_INST1L", "I");
            InputsEqInst1LCutLevel = Memory?.GetRcValue("mem", "EQ_INST1L", "J");
            InputsEqInst1LCutLo = Memory?.GetRcValue("mem", "EQ_INST1L", "K");
            InputsEqInst1LCutHi = Memory?.GetRcValue("mem", "EQ_INST1L", "L");

            // Instrument 1 right EQ, section EQ_INST1R.
            InputsEqInst1RGainSwitch = Memory?.GetRcValue("mem", "EQ_INST1R", "A");
            InputsEqInst1RGainLo = Memory?.GetRcValue("mem", "EQ_INST1R", "B");
            InputsEqInst1RGainHi = Memory?.GetRcValue("mem", "EQ_INST1R", "C");
            InputsEqInst1RLoMidFreq = Memory?.GetRcValue("mem", "EQ_INST1R", "D");
            InputsEqInst1RLoMidQ = Memory?.GetRcValue("mem", "EQ_INST1R", "E");
            InputsEqInst1RLoMidGain = Memory?.GetRcValue("mem", "EQ_INST1R", "F");
            InputsEqInst1RHiMidFreq = Memory?.GetRcValue("mem", "EQ_INST1R", "G");
            InputsEqInst1RHiMidQ = Memory?.GetRcValue("mem", "EQ_INST1R", "H");
            InputsEqInst1RHiMidGain = Memory?.GetRcValue("mem", "EQ_INST1R", "I");
            InputsEqInst1RCutLevel = Memory?.GetRcValue("mem", "EQ_INST1R", "J");
            InputsEqInst1RCutLo = Memory?.GetRcValue("mem", "EQ_INST1R", "K");
            InputsEqInst1RCutHi = Memory?.GetRcValue("mem", "EQ_INST1R", "L");

            // Instrument 2 left EQ, section EQ_INST2L.
            InputsEqInst2LGainSwitch = Memory?.GetRcValue("mem", "EQ_INST2L", "A");
            InputsEqInst2LGainLo = Memory?.GetRcValue("mem", "EQ_INST2L", "B");
            InputsEqInst2LGainHi = Memory?.GetRcValue("mem", "EQ_INST2L", "C");
            InputsEqInst2LLoMidFreq = Memory?.GetRcValue("mem", "EQ_INST2L", "D");
            InputsEqInst2LLoMidQ = Memory?.GetRcValue("mem", "EQ_INST2L", "E");
            InputsEqInst2LLoMidGain = Memory?.GetRcValue("mem", "EQ_INST2L", "F");
            InputsEqInst2LHiMidFreq = Memory?.GetRcValue("mem", "EQ_INST2L", "G");
            InputsEqInst2LHiMidQ = Memory?.GetRcValue("mem", "EQ_INST2L", "H");
            InputsEqInst2LHiMidGain = Memory?.GetRcValue("mem", "EQ_INST2L", "I");
            InputsEqInst2LCutLevel = Memory?.GetRcValue("mem", "EQ_INST2L", "J");
            InputsEqInst2LCutLo = Memory?.GetRcValue("mem", "EQ_INST2L", "K");
            InputsEqInst2LCutHi = Memory?.GetRcValue("mem", "EQ_INST2L", "L");

            // Instrument 2 right EQ, section EQ_INST2R.
            InputsEqInst2RGainSwitch = Memory?.GetRcValue("mem", "EQ_INST2R", "A");
            InputsEqInst2RGainLo = Memory?.GetRcValue("mem", "EQ_INST2R", "B");
            InputsEqInst2RGainHi = Memory?.GetRcValue("mem", "EQ_INST2R", "C");
            InputsEqInst2RLoMidFreq = Memory?.GetRcValue("mem", "EQ_INST2R", "D");
            InputsEqInst2RLoMidQ = Memory?.GetRcValue("mem", "EQ_INST2R", "E");
            InputsEqInst2RLoMidGain = Memory?.GetRcValue("mem", "EQ_INST2R", "F");
            InputsEqInst2RHiMidFreq = Memory?.GetRcValue("mem", "EQ_INST2R", "G");
            InputsEqInst2RHiMidQ = Memory?.GetRcValue("mem", "EQ_INST2R", "H");
            InputsEqInst2RHiMidGain = Memory?.GetRcValue("mem", "EQ_INST2R", "I");
            InputsEqInst2RCutLevel = Memory?.GetRcValue("mem", "EQ_INST2R", "J");
            InputsEqInst2RCutLo = Memory?.GetRcValue("mem", "EQ_INST2R", "K");
            InputsEqInst2RCutHi = Memory?.GetRcValue("mem", "EQ_INST2R", "L");

            // Main output left EQ, section EQ_MAINOUTL; the output sections use the same key
            // letters as the input sections.
            OutputsEqMainOutLGainSwitch = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "A");
            OutputsEqMainOutLGainLo = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "B");
            OutputsEqMainOutLGainHi = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "C");
            OutputsEqMainOutLLoMidFreq = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "D");
            OutputsEqMainOutLLoMidQ = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "E");
            OutputsEqMainOutLLoMidGain = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "F");
            OutputsEqMainOutLHiMidFreq = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "G");
            OutputsEqMainOutLHiMidQ = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "H");
            OutputsEqMainOutLHiMidGain = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "I");
            OutputsEqMainOutLCutLevel = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "J");
            OutputsEqMainOutLCutLo = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "K");
            OutputsEqMainOutLCutHi = Memory?.GetRcValue("mem", "EQ_MAINOUTL", "L");

            // Main output right EQ, section EQ_MAINOUTR.
            OutputsEqMainOutRGainSwitch = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "A");
            OutputsEqMainOutRGainLo = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "B");
            OutputsEqMainOutRGainHi = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "C");
            OutputsEqMainOutRLoMidFreq = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "D");
            OutputsEqMainOutRLoMidQ = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "E");
            OutputsEqMainOutRLoMidGain = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "F");
            OutputsEqMainOutRHiMidFreq = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "G");
            OutputsEqMainOutRHiMidQ = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "H");
            OutputsEqMainOutRHiMidGain = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "I");
            OutputsEqMainOutRCutLevel = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "J");
            OutputsEqMainOutRCutLo = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "K");
            OutputsEqMainOutRCutHi = Memory?.GetRcValue("mem", "EQ_MAINOUTR", "L");

            // Sub output 1 left EQ, section EQ_SUBOUT1L.
            OutputsEqSubOut1LGainSwitch = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "A");
            OutputsEqSubOut1LGainLo = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "B");
            OutputsEqSubOut1LGainHi = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "C");
            OutputsEqSubOut1LLoMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "D");
            OutputsEqSubOut1LLoMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "E");
            OutputsEqSubOut1LLoMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "F");
            OutputsEqSubOut1LHiMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "G");
            OutputsEqSubOut1LHiMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "H");
            OutputsEqSubOut1LHiMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "I");
            OutputsEqSubOut1LCutLevel = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "J");
            OutputsEqSubOut1LCutLo = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "K");
            OutputsEqSubOut1LCutHi = Memory?.GetRcValue("mem", "EQ_SUBOUT1L", "L");

            // Sub output 1 right EQ, section EQ_SUBOUT1R.
            OutputsEqSubOut1RGainSwitch = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "A");
            OutputsEqSubOut1RGainLo = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "B");
            OutputsEqSubOut1RGainHi = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "C");
            OutputsEqSubOut1RLoMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "D");
            OutputsEqSubOut1RLoMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "E");
            OutputsEqSubOut1RLoMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "F");
            OutputsEqSubOut1RHiMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "G");
            OutputsEqSubOut1RHiMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "H");
            OutputsEqSubOut1RHiMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "I");
            OutputsEqSubOut1RCutLevel = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "J");
            OutputsEqSubOut1RCutLo = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "K");
            OutputsEqSubOut1RCutHi = Memory?.GetRcValue("mem", "EQ_SUBOUT1R", "L");

            // Sub output 2 left EQ, section EQ_SUBOUT2L.
            OutputsEqSubOut2LGainSwitch = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "A");
            OutputsEqSubOut2LGainLo = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "B");
            OutputsEqSubOut2LGainHi = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "C");
            OutputsEqSubOut2LLoMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "D");
            OutputsEqSubOut2LLoMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "E");
            OutputsEqSubOut2LLoMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "F");
            OutputsEqSubOut2LHiMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "G");
            OutputsEqSubOut2LHiMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "H");
            OutputsEqSubOut2LHiMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "I");
            OutputsEqSubOut2LCutLevel = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "J");
            OutputsEqSubOut2LCutLo = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "K");
            OutputsEqSubOut2LCutHi = Memory?.GetRcValue("mem", "EQ_SUBOUT2L", "L");

            // Sub output 2 right EQ, section EQ_SUBOUT2R, the last EQ section read.
            OutputsEqSubOut2RGainSwitch = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "A");
            OutputsEqSubOut2RGainLo = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "B");
            OutputsEqSubOut2RGainHi = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "C");
            OutputsEqSubOut2RLoMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "D");
            OutputsEqSubOut2RLoMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "E");
            OutputsEqSubOut2RLoMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "F");
            OutputsEqSubOut2RHiMidFreq = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "G");
            OutputsEqSubOut2RHiMidQ = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "H");
            OutputsEqSubOut2RHiMidGain = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "I");
            OutputsEqSubOut2RCutLevel = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "J");
            OutputsEqSubOut2RCutLo = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "K");
            OutputsEqSubOut2RCutHi = Memory?.GetRcValue("mem", "EQ_SUBOUT2R", "L");

            // The test is false both when TrackCount holds any other number and when Memory is
            // null, because the null-conditional result is then null. For example, TrackCount 5
            // gives false and the else branch clears track 6, while TrackCount 6 gives true and
            // track 6 is fetched. The flag's notification fires before either track 6 property
            // changes, so a listener reacting to it still sees the previous track 6 references.
            HasSixTrack = Memory?.TrackCount == 6;
            // Reads back the property just set, so the branch follows exactly the flag that views
            // see.
            if (HasSixTrack)
            {
                // TRACK6 uses the same layout as the other tracks: pan at key C, level at key D.
                TracksTrack6PanRcValue = Memory?.GetRcValue("mem", "TRACK6", "C");
                TracksTrack6LevelRcValue = Memory?.GetRcValue("mem", "TRACK6", "D");
            }
            else
            {
                // Explicit nulls replace any track 6 values left from an earlier run with a
                // six-track memory. Without them, switching to a memory with fewer tracks would
                // keep showing the old sixth track's pan and level.
                TracksTrack6PanRcValue = null;
                TracksTrack6LevelRcValue = null;
            }
        }

        /// <summary>
        /// Empty override: it neither changes a property nor raises a notification, so the
        /// references from the last PopulateValues run stay in place.
        /// </summary>
        protected override void ClearValues()
        {
        }

        /// <summary>
        /// Backing store for HasSixTrack, declared apart from the other fields. The explicit false
        /// is the same as the default for bool, so the flag reads false until PopulateValues first
        /// assigns it.
        /// </summary>
        private bool _hasSixTracks = false;
    }
}

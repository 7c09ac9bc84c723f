/*
 * Models one drum-instrument row of a rhythm track part: a set of MIDI notes that share one note
 * number, plus the row's velocity, groove level, mute/solo, visibility and metronome state, and
 * the commands the row's UI binds to. Edits follow a common path. The row changes its notes, marks
 * the owning part dirty only once `Part.IsInitialized` is set, and calls
 * `Part.InvalidateMidiCache` so the merged MIDI is rebuilt. Note objects are tracked through
 * `CollectionChanged` and per-note `PropertyChanged` subscriptions, so edits made directly on a
 * note also reach the part. Changing the instrument can cascade to every matching row in all parts
 * of the track after a confirmation dialog; `IsInstrumentChangeCascade` keeps those follow-on
 * writes from prompting again.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using RC600_Editor.RCDrummer.Views;
using Command = Microsoft.Maui.Controls.Command;
using System.Linq;
using RC600_Editor.Classes;
using RC600_Editor.Services;

using Microsoft.Maui.Graphics;

namespace RC600_Editor.RCDrummer.Classes
{
    /// <summary>
    /// Raises its own change notifications by hand, naming each derived property (for example
    /// `CategoryBrush` or `GrooveLevelText`) next to the field it depends on, so bound views
    /// refresh.
    /// </summary>
    public class RcInstrumentRow : INotifyPropertyChanged
    {
        private RcRhythmTrackPart _part;
        // Track which track this row belongs to
        public RcRhythmTrackPart Part
        {
            get => _part;
            set
            {
                // There is no equality check, so assigning the same part still raises a
                // notification.
                _part = value;
                OnPropertyChanged(nameof(Part));
            }
        }

        // Instruments proxy (delegates to the parent track)
        public ObservableCollection<RcDrumInstrument> Instruments => _part?.Track.Instruments;

        // Category color of the row's instrument note.
        public Color CategoryColor => DrumCategoryHelper.GetColorForNote(InstrumentNote);

        /// <summary>
        /// A new brush is built on every read, derived from the current note's category colour.
        /// </summary>
        public Microsoft.Maui.Controls.Brush CategoryBrush => new Microsoft.Maui.Controls.SolidColorBrush(CategoryColor);

        /// <summary>
        /// Ranges over 0..3; `Groove` cycles through these values and `GrooveUpdated` applies them
        /// to the notes.
        /// </summary>
        private int _grooveLevel = 0;
        private bool _hasLowGroove = false;
        private bool _hasMediumGroove = false;
        private bool _hasHighGroove = false;
        private int _instrumentNote = 0;
        /// <summary>
        /// `InstrumentUpdated` only offers the track-wide replace when this is above 0. The first
        /// assignment moves the initial note 0 into this field, so setting the row up never
        /// prompts.
        /// </summary>
        private int _instrumentNotePrevious = -1;  // -1 = unset, any other value = the previous note
        /// <summary>
        /// A stored 0 makes the `Velocity` getter adopt the first note's velocity instead.
        /// </summary>
        private int _velocity = 96;
        private bool _editMode = false;

        // Set to true while a cascade write is in progress so that the cascade
        // does not re-trigger itself when we update other rows programmatically.
        public bool IsInstrumentChangeCascade { get; set; } = false;

        /// <summary>
        /// `IsMetronome` and `IsNotMetronome` are kept as complements by their setters, so the
        /// defaults here must disagree.
        /// </summary>
        private bool _isMetronome = false;
        private bool _isVisible = false;
        private bool _isNotMetronome = true;
        /// <summary>
        /// Replacing this collection must go through the `Notes` setter, which moves the
        /// subscriptions to the new collection.
        /// </summary>
        private ObservableCollection<RcMidiNote> _notes = new ObservableCollection<RcMidiNote>();

        public RcInstrumentRow(RcRhythmTrackPart part)
        {
            Part = part;
            // Raised after `Part` is assigned because `Instruments` reads through the part's
            // track.
            OnPropertyChanged(nameof(Instruments));
            TapCommand = new Command(async () => await PlayNote());
            RemoveCommand = new Command(RemoveRow);
            ClearCommand = new Command(ClearRow);
            CopyCommand = new Command(CopyRow);
            PasteCommand = new Command(PasteRow);
            ReloadCommand = new Command(ReloadRow);
            QuantizeCommand = new Command(QuantizeRow);
            GrooveCommand = new Command(Groove);
            // Hooks the initial collection. Notes added later are wired to `Note_PropertyChanged`
            // by the handler itself.
            _notes.CollectionChanged += OnNotesCollectionChanged;
        }

        // Swing/Groove
        private async void QuantizeRow(object obj)
        {
            // The notes are snapped first, then the part's edit notes and beat rows are rebuilt,
            // so the grid shows the new positions.
            await Quantize();
            await Part.RefreshEditNotes();
            await Part.RebuildBeatRowsAsync();
        }

        public async Task Quantize()
        {
            // A row with no part has no tick grid, so nothing is done.
            if (Part == null)
                return;

            if (Part.IsInitialized)
                Part.IsDirty = true;

            int ticksPerSlot = Part.TicksPerSlot;
            // Guards the division below; a slot size of 0 or less leaves every note unchanged.
            if (ticksPerSlot <= 0)
                return;

            int ticksPerBeat = Part.TicksPerBeat;
            int ticksPerBar = Part.TicksPerBar;
            int maxTicks = Part.Bars * ticksPerBar;

            // Both bounds are inclusive. Without a range selection the whole track is covered,
            // from tick 0 to the last tick.
            int tickFrom = Part.HasRangeSelection ? Part.PlayRangeStart : 0;
            int tickTo = Part.HasRangeSelection ? Part.PlayRangeEnd : maxTicks - 1;

            foreach (var note in Notes)
            {
                int originalPos = (int)note.PlayPosition;

                // Only quantize notes that fall within the selected play range.
                if (originalPos < tickFrom || originalPos > tickTo)
                    continue;

                // Snap to nearest slot boundary.
                int quantizedPos = (int)Math.Round(originalPos / (double)ticksPerSlot) * ticksPerSlot;
                // `Math.Round` rounds halves to even. With 12 ticks per slot, 17 → 1.42 → 12, 18 →
                // 1.5 → 24 and 30 → 2.5 → 24.
                if (quantizedPos < 0) quantizedPos = 0;
                // Keeps a note that rounds past the end inside the track. With 4 bars of 96 ticks,
                // `maxTicks` is 384, and a note at 380 rounds to 384 and is clamped to 383.
                if (quantizedPos >= maxTicks) quantizedPos = maxTicks - 1;

                note.PlayPosition = quantizedPos;

                // Recompute location metadata from quantized position.
                int barIndex = quantizedPos / ticksPerBar;
                // With 96 ticks per bar and 24 per beat, position 156 gives bar index 1, 60 ticks
                // into the bar, beat index 2 and 12 beat ticks, stored below as bar 2, beat 3.
                int withinBar = quantizedPos % ticksPerBar;
                int beatIndex = withinBar / ticksPerBeat;       // 0..3
                int beatTicks = withinBar % ticksPerBeat;       // ticks within the beat

                note.BarNumber = barIndex + 1;
                note.BeatNumber = beatIndex + 1;                // UI expects 1..4
                note.BeatTicks = beatTicks;
            }

            // `Notes` is raised even though the collection object is unchanged, so bindings
            // re-read the edited positions.
            OnPropertyChanged(nameof(Notes));
            OnPropertyChanged(nameof(HasNotes));
            if (Part.IsInitialized)
                Part.MarkDirtyFromUi();
            // The cache is invalidated even before initialization, because positions changed
            // whether or not the edit counts as dirty.
            Part.InvalidateMidiCache();
        }

        // Handle collection changes
        private void OnNotesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unsubscribe from old items
            if (e.OldItems != null)
            {
                // Notes leaving the collection are unhooked so their later edits no longer reach
                // this row's part.
                foreach (RcMidiNote oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= Note_PropertyChanged;
                }
            }

            // Subscribe to new items
            if (e.NewItems != null)
            {
                foreach (RcMidiNote newItem in e.NewItems)
                {
                    newItem.PropertyChanged += Note_PropertyChanged;
                }
            }

            // Changes made while the part is still loading do not mark it dirty.
            if (Part != null && Part.IsInitialized)
                Part.IsDirty = true;

            Part?.InvalidateMidiCache();

            OnPropertyChanged(nameof(HasNotes));
            OnPropertyChanged(nameof(Notes));
        }

        // Handle property changes on individual notes
        private void Note_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notes may be edited before the row is attached to a part; those edits are simply
            // ignored here.
            if (Part == null)
                return;

            // Any change to a note on this row affects the merged MIDI
            Part.InvalidateMidiCache();

            if (Part.IsInitialized)
                Part.IsDirty = true;
        }

        /// <summary>
        /// Each press moves the level up one step: 0 → 1 → 2 → 3 → 0.
        /// </summary>
        private async void Groove(object obj)
        {
            // Calculate target level: 0→1, 1→2, 2→3, 3→0
            int targetGrooveLevel = _grooveLevel + 1;
            if (targetGrooveLevel > 3)
                targetGrooveLevel = 0;

            // Apply groove
            await GrooveUpdated(targetGrooveLevel);
        }

        /// <summary>
        /// Only `GrooveUpdated` changes the notes. This setter just records the level and sets at
        /// most one of the three level flags: none for 0 and exactly one for 1..3.
        /// </summary>
        public int GrooveLevel
        {
            get => _grooveLevel;
            set
            {
                if (_grooveLevel != value)
                {
                    _grooveLevel = value;
                    OnPropertyChanged(nameof(GrooveLevel));
                    OnPropertyChanged(nameof(GrooveLevelText));
                    OnPropertyChanged(nameof(HasGroove));
                    HasLowGroove = _grooveLevel == 1;
                    HasMediumGroove = _grooveLevel == 2;
                    HasHighGroove = _grooveLevel == 3;
                }

            }
        }

        public string GrooveLevelText
        {
            get
            {
                // Levels outside 0..3 are not produced by `Groove`, but they still get a label.
                return _grooveLevel switch
                {
                    0 => "No Groove",
                    1 => "Low Groove",
                    2 => "Medium Groove",
                    3 => "High Groove",
                    _ => "Unknown Groove"
                };
            }
        }

        public bool HasGroove => _grooveLevel > 0;
        public bool HasLowGroove
        {
            get { return _hasLowGroove; }
            set { if (_hasLowGroove != value) { _hasLowGroove = value; OnPropertyChanged(nameof(HasLowGroove)); } }
        }
        public bool HasMediumGroove
        {
            get { return _hasMediumGroove; }
            set { if (_hasMediumGroove != value) { _hasMediumGroove = value; OnPropertyChanged(nameof(HasMediumGroove)); } }
        }
        public bool HasHighGroove
        {
            get { return _hasHighGroove; }
            set { if (_hasHighGroove != value) { _hasHighGroove = value; OnPropertyChanged(nameof(HasHighGroove)); } }
        }

        /// <summary>
        /// Reloading is handled entirely by the owning part, which receives this row.
        /// </summary>
        private void ReloadRow()
        {
            _part.ReloadRow(this);
        }

        public async Task PlayNote()
        {
            // Metronome rows never trigger a preview sound.
            if (IsMetronome) return;
            await RcRhythmTrackPart.PlayNote(InstrumentNote, Velocity);
        }

        public string InstrumentName => GetNoteInstrumentName(InstrumentNote);

        string GetNoteInstrumentName(int instrumentNote)
        {
            // Looks the note up in the shared name table; unmapped numbers fall back to a generic
            // "Note n" label.
            if (RcRhythmTrack.StaticNoteInstruments.TryGetValue(instrumentNote, out var name))
                return name;

            return $"Note {instrumentNote}";
        }
        public int InstrumentNote
        {
            get
            {
                // Metronome rows always report note 0, whatever is stored.
                if (IsMetronome) return 0;
                return _instrumentNote;
            }
            set
            {
                // -1 is treated as "no selection" and ignored, and metronome rows cannot change
                // their note.
                if (value == -1)
                    return;

                if (IsMetronome)
                    return;

                if (_instrumentNote != value)
                {
                    // The old note is saved before it is overwritten; the cascade in
                    // `InstrumentUpdated` matches rows against it.
                    _instrumentNotePrevious = _instrumentNote;
                    _instrumentNote = value;
                    OnPropertyChanged(nameof(InstrumentNote));
                    OnPropertyChanged(nameof(CategoryColor));
                    OnPropertyChanged(nameof(CategoryBrush));
                    OnPropertyChanged(nameof(InstrumentName));
                    // Runs as async void. It rewrites the notes at once, but the confirmation
                    // dialog finishes after this setter has returned.
                    InstrumentUpdated();
                }
            }
        }

        public int Velocity
        {
            get
            {
                // The getter lazily fills a velocity of 0 from the first note. It raises no
                // notification and does not call `VelocityUpdated`.
                if ( _velocity == 0 && Notes.Any())
                {
                    _velocity = Notes.First().Velocity;
                }
                return _velocity;
            }
            set
            {
                if (_velocity != value)
                {
                    _velocity = value;
                    OnPropertyChanged(nameof(Velocity));
                    // Pushes the new velocity onto every note in the row.
                    VelocityUpdated();
                }
            }
        }

        private bool _mute = false;
        public bool Mute
        {
            get { return _mute; }
            set
            {
                if (_mute != value)
                {
                    _mute = value;
                    // Mute and solo exclude each other. Setting `Mute` true clears `Solo`, whose
                    // setter sees `_mute && _solo` as false and stops there.
                    if (_mute && _solo) Solo = false;
                    OnPropertyChanged(nameof(Mute));
                    // Mute state changes which rows are merged into the MIDI, so the cache is
                    // dropped.
                    Part?.InvalidateMidiCache();
                }
            }
        }

        private bool _solo = false;
        public bool Solo
        {
            get { return _solo; }
            set
            {
                if (_solo != value)
                {
                    _solo = value;
                    // Mirrors the rule in `Mute`: turning solo on clears mute.
                    if (_mute && _solo) Mute = false;
                    OnPropertyChanged(nameof(Solo));
                    Part?.InvalidateMidiCache();
                }
            }
        }

        public bool EditMode
        {
            get => _editMode;
            set
            {
                // There is no equality check, so every assignment notifies.
                _editMode = value;
                OnPropertyChanged(nameof(EditMode));
            }
        }

        private async Task GrooveUpdated(int targetGrooveLevel)
        {
            if (Part.IsInitialized)
                Part.IsDirty = true;

            int ticksPerSlot = Part.TicksPerSlot;

            // Groove should shift notes around the grid, even when they're spread across the whole track.
            foreach (var note in Notes)
            {
                // The note's stored groove tick offset is subtracted from its beat ticks before
                // dividing by the slot size. Odd slot indices within a beat are treated as
                // offbeats.
                int localSlot = (note.BeatTicks - note.GrooveTicksOffset) / ticksPerSlot;
                bool isOffbeat = (localSlot % 2) == 1;

                // Offbeat notes get a new groove; on-beat notes are reset.
                if (isOffbeat)
                {
                    // Offbeat notes always get a fresh velocity offset, even when their timing is
                    // left alone below.
                    note.GrooveVelocityOffset = CalculateVelocitySwing(targetGrooveLevel);

                    // Keep timing shifts probabilistic
                    if (ShouldApplySwing(targetGrooveLevel) || targetGrooveLevel == 0)
                        note.GrooveTicksOffset = CalculateSwingTicks(targetGrooveLevel);

                    // Keep notes in range if you're near ends
                    if (note.PlayPosition >= Part.Bars * Part.TicksPerBar)
                        note.PlayPosition = (Part.Bars * Part.TicksPerBar) - 1;
                }
                else
                {
                    // On-beat notes lose any groove, whatever the target level.
                    note.GrooveTicksOffset = 0;
                    note.GrooveVelocityOffset = 0;
                }
            }

            // Update the groove level
            GrooveLevel = targetGrooveLevel;

            // Raised by hand because only properties of the notes changed, not the collection
            // itself.
            OnPropertyChanged(nameof(Notes));

            // The timing positions just changed (notes moved), so the merged
            // MIDI needs rebuilding.
            Part?.InvalidateMidiCache();
        }

        private bool ShouldApplySwing(int targetGrooveLevel)
        {
            // Level 0 = 0% chance, Level 1 = 75% chance, Level 2 = 85% chance, Level 3 = 100% chance
            double probability = targetGrooveLevel switch
            {
                0 => 0.0,  // 0% chance for no groove
                1 => 0.75,  // 75% chance for low groove
                2 => 0.85,  // 85% chance for medium groove
                3 => 1.00,  // 100% chance for high groove
                _ => 0.0
            };

            // `NextDouble` returns a value in [0, 1), so level 3 (1.0) always swings and level 0
            // (0.0) never does.
            return Random.Shared.NextDouble() < probability;
        }
        private int CalculateSwingTicks(int targetGrooveLevel)
        {
            // Nothing swung at Level 0 — notes stay at their original
            // quantized grid position instead of being tugged sideways.
            if (targetGrooveLevel == 0)
                return 0;

            // baseShift = the constant push applied to every swung hit.
            // wobbleRange = max random tick swing applied on top, per note.
            int baseShift = targetGrooveLevel switch
            {
                1 => 2,
                2 => 3,
                3 => 5,
                _ => 0
            };

            // The upper bound passed to `Random.Next` is exclusive, hence the `+ 1` below. Level 3
            // therefore yields 5 + (-2..2), or 3..7 ticks, and level 1 yields 1..3 ticks.
            int wobbleRange = targetGrooveLevel switch
            {
                1 => 1,   // ±1 tick of natural-feeling jitter
                2 => 1,   // ±1
                3 => 2,   // ±2
                _ => 0
            };

            int signedWobble = Random.Shared.Next(-wobbleRange, wobbleRange + 1);
            return baseShift + signedWobble;
        }

        private int CalculateVelocitySwing(int targetGrooveLevel)
        {
            // Two-sided velocity swing: positive values shade a swung hit UP
            // (louder), negative values shade it DOWN (softer).
            if (targetGrooveLevel == 0)
                return 0;

            // Level 2, for example, draws uniformly from -7..7. Each of the 7 positive values is
            // flipped with probability 0.7, so a positive result comes out only about 7/15 × 0.3 ≈
            // 14% of the time.
            var swingRange = targetGrooveLevel switch
            {
                1 => 4,   // ±4 velocity for low groove
                2 => 7,   // ±7 velocity for medium groove
                3 => 10,  // ±10 velocity for high groove
                _ => 0
            };

            // Random in [-swingRange, +swingRange]
            int swing = Random.Shared.Next(-swingRange, swingRange + 1);

            // Bias downward: most positive swings are flipped, so swung hits
            // tend to be softer than the downbeat.
            if (swing > 0 && Random.Shared.NextDouble() < 0.7)
                swing = -swing;

            // Returns an offset, not an absolute velocity.
            return swing;
        }
        /// <summary>
        /// Every note in the row takes the row's velocity, replacing any per-note values.
        /// </summary>
        private void VelocityUpdated()
        {
            if (Part.IsInitialized)
                Part.IsDirty = true;

            foreach (var note in Notes)
            {
                note.Velocity = Velocity;
            }

            // Velocities changed, so rebuild the merged MIDI.
            Part?.InvalidateMidiCache();
        }

        /// <summary>
        /// Runs as async void from the `InstrumentNote` setter. Exceptions here are not seen by the
        /// caller.
        /// </summary>
        private async void InstrumentUpdated()
        {
            if (Part.IsInitialized)
                Part.IsDirty = true;

            foreach (var note in Notes)
            {
                // Uses the field, not the property, so the value written is the stored note
                // number.
                note.Note = _instrumentNote;
            }

            // The note number changed on our own row and we need that reflected in the
            // merged MIDI now because the dialog that asks about the other rows
            // is async — rebuild immediately rather than waiting on the user's answer.
            Part?.InvalidateMidiCache();

            // Rows written by the cascade have `IsInstrumentChangeCascade` set. They still rewrite
            // their own notes above but skip the prompt, so a confirmed change asks only once.
            if (Part.IsInitialized && !IsInstrumentChangeCascade)
            {
                // Skips the first assignment (previous of 0 or -1) and any assignment that leaves
                // the note unchanged.
                if (_instrumentNotePrevious > 0 && _instrumentNotePrevious != _instrumentNote)
                {
                    var trackName = Part.Track.TrackName;
                    var previousDrumName = GetNoteInstrumentName(_instrumentNotePrevious);
                    var newDrumName = GetNoteInstrumentName(InstrumentNote);

                    // Confirmation dialog
                    var message = $"Replace every {previousDrumName} with {newDrumName} in track {trackName}?";
                    var blnConfirm = await RC600_Editor.Services.CommonObjectService.ViewModel.DisplayAlert("Change All Instruments?",
                        message,
                        LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"),
                        LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));

                    if (blnConfirm)
                    {
                        // Change all rows in the track
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            foreach (var part in Part.Track.TrackParts)
                            {
                                // This is how we get the later parts that weren't shown as part of
                                // the initialization process
                                if (part != null && (part.BeatRows.Count == 0 || part.EditNotes.Count == 0))
                                {
                                    await part.RebuildBeatRowsAsync();
                                }
                                foreach (var row in part.BeatRows)
                                {
                                    // Only rows still on the old note match. This row already
                                    // holds the new note, so it is not visited again.
                                    if (row.InstrumentNote == _instrumentNotePrevious)
                                    {
                                        // The flag is set only around the write and cleared right
                                        // after, so later user edits to that row prompt normally.
                                        row.IsInstrumentChangeCascade = true;
                                        row.InstrumentNote = InstrumentNote;
                                        row.IsInstrumentChangeCascade = false;
                                    }
                                }
                            }
                        });
                    }
                }
            }
        }

        public bool IsMetronome
        {
            get { return _isMetronome; }
            set
            {
                // The equality guard stops the mutual recursion with `IsNotMetronome`. Setting
                // true updates the partner to false, which sets this back to true, finds it equal
                // and returns.
                if (_isMetronome == value)
                    return;

                _isMetronome = value;
                IsNotMetronome = !value;
                OnPropertyChanged(nameof(IsMetronome));
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                    // Visibility feeds the merged MIDI, so changing it drops the cache.
                    Part?.InvalidateMidiCache();
                }
            }
        }

        /// <summary>
        /// Inverse view of `IsMetronome`, kept for bindings that need the opposite value.
        /// </summary>
        public bool IsNotMetronome
        {
            get { return _isNotMetronome; }
            set
            {
                if (_isNotMetronome == value)
                    return;

                _isNotMetronome = value;
                IsMetronome = !value;
                OnPropertyChanged(nameof(IsNotMetronome));
            }
        }

        /// <summary>
        /// Reads the field directly and assumes the collection is not null.
        /// </summary>
        public bool HasNotes => _notes.Any();

        // Notes for this instrument
        public ObservableCollection<RcMidiNote> Notes
        {
            get { return _notes; }
            set
            {
                // Unhooks the old collection and each old note before swapping, so the discarded
                // notes no longer reach this row or its part.
                if (_notes != null)
                {
                    _notes.CollectionChanged -= OnNotesCollectionChanged;
                    foreach (var oldNote in _notes)
                        oldNote.PropertyChanged -= Note_PropertyChanged;
                }
                _notes = value;
                if (_notes != null)
                {
                    // Notes already in the new collection are hooked directly, because adding a
                    // collection raises no `CollectionChanged` for its existing items.
                    _notes.CollectionChanged += OnNotesCollectionChanged;
                    foreach (var newNote in _notes)
                        newNote.PropertyChanged += Note_PropertyChanged;
                }
                OnPropertyChanged(nameof(Notes));
            }
        }

        public void ClearRow()
        {
            // The notes collection is bound to the UI, so clearing is marshalled to the main
            // thread when called from elsewhere.
            if (MainThread.IsMainThread)
                ClearRowUI();
            else
                MainThread.BeginInvokeOnMainThread(ClearRowUI);
        }

        private void ClearRowUI()
        {
            // The collection raises its own change event here, and the explicit notifications
            // below follow it.
            Notes.Clear();
            if (Part.IsInitialized)
                Part.IsDirty = true;
            OnPropertyChanged(nameof(HasNotes));
            OnPropertyChanged(nameof(Notes));
            Part?.InvalidateMidiCache();
        }

        /// <summary>
        /// Removal is handled by a static method on the part type, which receives this row.
        /// </summary>
        public async void RemoveRow()
        {
            await RcRhythmTrackPart.RemoveBeatRow(this);
        }

        public void CopyRow()
        {
            // The clipboard belongs to the part and is emptied first, so copying an empty row
            // clears it.
            Part.CopyNotes.Clear();
            foreach (var note in Notes)
            {
                // Clones are stored so that later edits to this row do not change what is pasted.
                Part.CopyNotes.Add(note.Clone());
            }
        }

        public void PasteRow()
        {
            if (Part.CopyNotes.Count == 0)
                return; // Nothing to paste

            // Check for multiple instruments in CopyNotes
            var instrumentCount = Part.CopyNotes.Select(n => n.Note).Distinct().Count();
            if (instrumentCount > 1)
            {
                DialogService.DisplayAlert("Paste Error", "Cannot paste notes with multiple instruments. Please copy notes with a single instrument.", "OK");
                return;
            }

            foreach (var note in Part.CopyNotes)
            {
                // Each paste clones again, so the same clipboard can be pasted repeatedly without
                // sharing note objects.
                var pasteNote = note.Clone();
                // The pasted note takes this row's note number, so copying from one row and
                // pasting into another re-voices the hits.
                pasteNote.Note = InstrumentNote; // Assign the current row's instrument
                // Each add runs `OnNotesCollectionChanged`, which hooks the note and marks the
                // part dirty once it is initialized.
                Notes.Add(pasteNote);
            }
            Part?.InvalidateMidiCache();
        }

        // Commands
        public ICommand CopyCommand { get => _copyCommand; set { _copyCommand = value; OnPropertyChanged(nameof(CopyCommand)); } }
        /// <summary>
        /// The command properties can be replaced after construction, and each replacement notifies
        /// bound controls.
        /// </summary>
        public ICommand PasteCommand { get => _pasteCommand; set { _pasteCommand = value; OnPropertyChanged(nameof(PasteCommand)); } }
        public ICommand RemoveCommand { get => _removeCommand; set { _removeCommand = value; OnPropertyChanged(nameof(RemoveCommand)); } }
        public ICommand GrooveCommand { get => _grooveCommand; set { _grooveCommand = value; OnPropertyChanged(nameof(GrooveCommand)); } }
        public ICommand ClearCommand { get => _clearCommand; set { _clearCommand = value; OnPropertyChanged(nameof(ClearCommand)); } }
        public ICommand ReloadCommand { get => _reloadCommand; set { _reloadCommand = value; OnPropertyChanged(nameof(ReloadCommand)); } }
        public ICommand TapCommand { get => _tapCommand; set { _tapCommand = value; OnPropertyChanged(nameof(TapCommand)); } }
        public ICommand QuantizeCommand { get => _quantizeCommand; set { _quantizeCommand = value; OnPropertyChanged(nameof(QuantizeCommand)); } }

        private ICommand _copyCommand;
        private ICommand _pasteCommand;
        private ICommand _removeCommand;
        private ICommand _grooveCommand;
        private ICommand _clearCommand;
        private ICommand _reloadCommand;
        private ICommand _tapCommand;
        private ICommand _quantizeCommand;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// `CallerMemberName` fills in the calling property's name when no name is passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Produces a short label containing the row's note number.
            return $"BeatRow:{InstrumentNote}";
        }
    }
}

using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.RCDrummer.Classes;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Views
{
    public class DrumTrackView : ContentView
    {
        private readonly GraphicsView _gfx;
        private readonly DrumTrackDrawable _drawable;
        private readonly GraphicsView _overlayGfx;
        private readonly PlaybackLineDrawable _overlayDrawable;
        private int MaxBitmapSize = 16384;

        public DrumTrackView()
        {
            _drawable = new DrumTrackDrawable();
            _gfx = new GraphicsView { Drawable = _drawable };

            _overlayDrawable = new PlaybackLineDrawable();
            _overlayGfx = new GraphicsView 
            { 
                Drawable = _overlayDrawable, 
                InputTransparent = true, 
                Background = Brush.Transparent,
                IsVisible = false
            };

            var grid = new Grid();
            grid.Add(_gfx);
            grid.Add(_overlayGfx);

            Content = grid;

            Notes.CollectionChanged += Notes_CollectionChanged;

            _gfx.StartInteraction += OnStartInteraction;
            _gfx.DragInteraction += OnDragInteraction;
            _gfx.EndInteraction += OnEndInteraction;

            HandlerChanged += (_, _) => UpdateSize();
            HeightRequest = NoteHeight + 8;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!IsPlayHeadView)
                UpdateSize();
        }

        RcMidiNote? _activeNote;
        bool _isDragging;
        bool _isHeaderDragging;
        double _headerDragStartX;
        int _headerDragStartBar;
        int _headerClickBeat;
        double _viewHeight;

        /// <summary>
        /// Handles a press. In the header it records the start of a possible bar-scroll drag and
        /// the beat under the finger; in a track lane it adds, removes or selects a note at once.
        /// </summary>
        private void OnStartInteraction(object? sender, TouchEventArgs e)
        {
            var p = e.Touches[0];

            // A play-head view never edits, so it is excluded here as well as in the track branch.
            if (IsHeader && !IsPlayHeadView)
            {
                // Header: start potential drag for bar scroll, or record click position
                if (GridMode?.TimeSignatureInfo == null) return;
                // Bar and beat numbers here are 1-based, while pixel positions start at the left
                // edge of the first bar in the window.
                int beatsPerBar = GridMode.TimeSignatureInfo.BeatsPerBar;
                _isHeaderDragging = true;
                _headerDragStartX = p.X;
                // The drag is measured from this bar, not from the current one, so rounding never
                // builds up over many move events.
                _headerDragStartBar = BarWindowFrom;
                // Clicked beat is applied on EndInteraction if there was no significant movement
                double beatWidth = BarWidth / beatsPerBar;
                int beatInBar = (int)(p.X / beatWidth);
                // Example: BarWidth 384 and 4 beats per bar give beatWidth 96. A press at X 200
                // gives beatInBar 2, and with BarWindowFrom 3 the beat is (3 - 1) * 4 + 2 + 1 =
                // 11.
                _headerClickBeat = (BarWindowFrom - 1) * beatsPerBar + beatInBar + 1;
            }
            else
            {
                // Track: add/toggle note only if not header, not playhead, and NoteValue != 0
                if (IsPlayHeadView || NoteValue == 0) return;
                // The height is cached at press time because the drag handler works out velocity
                // from this value.
                _viewHeight = _gfx.Height;
                // The note is placed or picked before dragging is enabled, so that in edit mode
                // the drag handler can already see _activeNote.
                AddOrToggleNote(p.X, p.Y);
                _isDragging = true;
            }
        }

        // ===============================
        // Drag (bar scrolling / velocity editing)
        // ===============================
        private void OnDragInteraction(object? sender, TouchEventArgs e)
        {
            var p = e.Touches[0];

            if (_isHeaderDragging)
            {
                double dx = p.X - _headerDragStartX;
                // Dragging left moves the window to later bars, hence the sign change. Example: dx
                // -400 with BarWidth 384 gives round(1.04) = 1, so one bar later.
                int deltaBars = (int)Math.Round(-dx / BarWidth);
                // The window may not start past the point where MaxRenderBars bars still reach the
                // end. Example: 20 bars with 16 rendered gives maxFrom 5. With fewer bars than
                // that the window stays at 1.
                int maxFrom = Math.Max(1, NumberOfBars - MaxRenderBars + 1);
                int newFrom = Math.Clamp(_headerDragStartBar + deltaBars, 1, maxFrom);

                // The check skips setting BarWindowFrom again when the value has not changed,
                // since every change redraws.
                if (newFrom != BarWindowFrom)
                    BarWindowFrom = newFrom;
                return;
            }

            if (IsPlayHeadView) return;
            // Velocity changes only in edit mode and only for a note picked on press. A press on
            // empty space in edit mode picks nothing, so the drag does nothing.
            if (!_isDragging || !EditMode || _activeNote == null) return;

            // The top of the view is full strength and the bottom is zero. Points outside the view
            // are clamped.
            double velocity = Math.Clamp(1.0 - (p.Y / _viewHeight), 0.0, 1.0);
            // This maps to the 0..127 range with truncation. Example: a press at half height gives
            // 0.5 * 127 = 63.5, stored as 63.
            _activeNote.Velocity = (int)(velocity * 127);

            // The part is marked dirty on every move so the change is saved.
            if (BindingContext is RcRhythmTrackPart track)
                track.MarkDirtyFromUi();

            Redraw();
        }

        // ===============================
        // End (mode‑based)
        // ===============================
        private void OnEndInteraction(object? sender, TouchEventArgs e)
        {
            if (_isHeaderDragging)
            {
                var p = e.Touches[0];
                double dx = p.X - _headerDragStartX;
                // The 5-pixel threshold keeps small finger jitter from turning a click into a
                // scroll.
                if (Math.Abs(dx) < 5)
                {
                    // No significant movement = click, toggle beat selection
                    ToggleBeatSelection(_headerClickBeat);
                }
            }
            // All press state is cleared no matter which branch ran, so the next press starts
            // fresh.
            _isDragging = false;
            _isHeaderDragging = false;
            _activeNote = null;
        }


        /// <summary>
        /// Converts a pixel position to a snapped tick. Outside edit mode it removes the hit found
        /// there or adds a new one. In edit mode it only picks the hit for velocity dragging.
        /// </summary>
        private void AddOrToggleNote(float pixelX, float pixelY)
        {
            if (GridMode?.TimeSignatureInfo == null) return;

            int ticksPerBeat = GridMode.TicksPerBeat;
            int beatsPerBar = GridMode.TimeSignatureInfo.BeatsPerBar;
            int totalBars = MaxRenderBars;
            int totalTicks = ticksPerBeat * beatsPerBar * totalBars;

            // With no ticks, beats or bars the grid has no slots, so the press is ignored.
            if (totalTicks <= 0) return;

            // This is the pixel width of one tick within a bar.
            double tickW = BarWidth / (ticksPerBeat * beatsPerBar);
            int slotsPerBeat = GridMode.TicksPerSlot;
            int clickedTick = (int)Math.Round(pixelX / tickW);
            // The position snaps down to the start of its slot. Example: 96 ticks per beat and 4
            // beats at BarWidth 384 give tickW 1. With TicksPerSlot 24, X 50 gives tick 50 and
            // then slot start 48.
            int slotStartTick = (clickedTick / slotsPerBeat) * slotsPerBeat;

            // Offset by BarWindowFrom - 1 bar so note lands in the visible bar
            int barStartTick = (BarWindowFrom - 1) * beatsPerBar * ticksPerBeat;
            int finalTick = barStartTick + slotStartTick;

            // Continuing: bar 432 / 384 + 1 = 2, tickInBar 48, beat 1, tick 48. Bar and beat are
            // 1-based and tick is 0-based.
            int bar = finalTick / (ticksPerBeat * beatsPerBar) + 1;
            int tickInBar = finalTick % (ticksPerBeat * beatsPerBar);
            int beat = tickInBar / ticksPerBeat + 1;
            int tick = tickInBar % ticksPerBeat;

            float stepWidth = (float)(tickW * slotsPerBeat);
            // This hit box assumes notes are drawn in a strip NoteHeight tall at the bottom of the
            // view.
            float noteY = (float)(_viewHeight - NoteHeight);

            // An exact match at the snapped tick comes first, so a hit placed on the grid is
            // always found even if the box test would miss it.
            var note = Notes
                .FirstOrDefault(n =>
                    n.Note == NoteValue &&
                    n.PlayPosition == finalTick);

            if (note == null)
            {
                // Otherwise this falls back to a hit whose drawn box contains the press, which
                // also catches hits that sit off the slot grid. The earliest one wins.
                note = Notes
                    .Where(n => n.Note == NoteValue)
                    .Where(n =>
                    {
                        float x0 = (float)((n.PlayPosition - barStartTick) * tickW);
                        return pixelX >= x0 &&
                               pixelX <= x0 + stepWidth &&
                               pixelY >= noteY &&
                               pixelY <= noteY + NoteHeight;
                    })
                    .OrderBy(n => n.PlayPosition)
                    .FirstOrDefault();
            }

            if (!EditMode)
            {
                // Only hits of this lane's NoteValue are ever removed or added, so other
                // instruments in the shared collection are left alone.
                if (note != null)
                    Notes.Remove(note);
                else
                    Notes.Add(new RcMidiNote(NoteValue, Velocity, 1, finalTick, bar, beat, tick));

                Redraw();
                
                // Mark track as dirty to ensure changes are saved
                if (BindingContext is RcRhythmTrackPart track)
                    track.MarkDirtyFromUi();
            }
            else
            {
                // In edit mode nothing is added or removed. A press on empty space clears the
                // selection by setting null.
                _activeNote = note;
                SelectedNote = note;
            }
        }

        /// <summary>
        /// Updates the part's beat range, where 0/0 means nothing is selected. A click outside the
        /// range grows it, a click on a one-beat range clears it, a click on an edge shrinks it by
        /// one beat, and a click inside starts a new one-beat range.
        /// </summary>
        private void ToggleBeatSelection(int beat)
        {
            if (BindingContext is not RcRhythmTrackPart track) return;

            int from = track.SelectionFromBeat;
            int to = track.SelectionToBeat;

            if (from == 0 && to == 0)
            {
                // No selection, select this beat
                track.SelectionFromBeat = beat;
                track.SelectionToBeat = beat;
            }
            else if (beat < from)
            {
                // Click before selection, extend left
                track.SelectionFromBeat = beat;
            }
            else if (beat > to)
            {
                // Click after selection, extend right
                track.SelectionToBeat = beat;
            }
            else if (from == to && beat == from)
            {
                // Single beat selected and clicked it, deselect
                track.SelectionFromBeat = 0;
                track.SelectionToBeat = 0;
            }
            else if (beat == from)
            {
                // Clicked on left edge, shrink from left
                track.SelectionFromBeat = Math.Min(to, from + 1);
            }
            else if (beat == to)
            {
                // Clicked on right edge, shrink from right
                track.SelectionToBeat = Math.Max(from, to - 1);
            }
            else
            {
                // Clicked inside selection, start new selection at that beat
                track.SelectionFromBeat = beat;
                track.SelectionToBeat = beat;
            }
        }
        /// <summary>
        /// Only solid brushes carry one colour. Gradients and null fall back to the given colour.
        /// </summary>
        private static Color ToColor(Brush? brush, Color fallback)
        {
            return brush is SolidColorBrush scb ? scb.Color : fallback;
        }

        private void Redraw() => _gfx.Invalidate();
        
        private int _lastPlaybackLinePosition = -1;

        /// <summary>
        /// Moves the overlay playback line. Only this light layer is redrawn, so the note lane is
        /// not repainted on every playback tick.
        /// </summary>
        private void UpdateOverlay(int currentPosition)
        {
            if (GridMode?.TimeSignatureInfo == null) return;
            double ticksPerBar = GridMode.TicksPerBeat * GridMode.TimeSignatureInfo.BeatsPerBar;
            double tickWidth = BarWidth / ticksPerBar;
            int barStartTick = (BarWindowFrom - 1) * GridMode.TicksPerBeat * GridMode.TimeSignatureInfo.BeatsPerBar;
            
            // X is measured from the first bar in the window. A position before the window gives a
            // negative X.
            _overlayDrawable.X = (float)((currentPosition - barStartTick) * tickWidth);
            // Colour and thickness are copied on each update so changes to those properties reach
            // the overlay on its next move.
            _overlayDrawable.LineColor = _drawable.PlaybackLineColor;
            _overlayDrawable.LineThickness = _drawable.PlaybackLineThickness;
            
            _overlayGfx.Invalidate();
        }

        /// <summary>
        /// Sets WidthRequest so the rendered bars fit, capped at what the GPU can hold as one
        /// bitmap.
        /// </summary>
        private void UpdateSize()
        {
            if (IsPlayHeadView) return;

            // Get GPU bitmap size limit and convert to logical pixels
            // CanvasDevice.MaximumBitmapSizeInPixels returns actual pixels
            // WidthRequest expects logical pixels, so divide by density
            double gpuMaxLogical = MaxBitmapSize;
            try
            {
                // This reads the Win2D shared device limit. It throws where Win2D is not
                // available, and the catch below handles that case.
#if WINDOWS
                int gpuMaxPixels = Microsoft.Graphics.Canvas.CanvasDevice.GetSharedDevice().MaximumBitmapSizeInPixels;
#else
                int gpuMaxPixels = MaxBitmapSize;
#endif
                double density = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density;

                // Ensure density is at least 1 to avoid division issues
                if (density < 1)
                    density = 1;

                // Example: 16384 pixels at density 2 gives 8192 logical units, then 7372.8 after
                // the 90% margin.
                gpuMaxLogical = gpuMaxPixels / density;
                // Apply 90% safety margin to be conservative
                gpuMaxLogical *= 0.9;
                // The raw pixel limit is stored so a later failed query still has the last known
                // value in the field.
                MaxBitmapSize = gpuMaxPixels;
            }
            catch (Exception ex)
            {
                CommonObjectService.LogWarning($"UpdateSize: Failed to get MaximumBitmapSizeInPixels: {ex.Message}");
                // Fallback to a safe default if GPU limit cannot be determined
                // Use a conservative default of 16384 pixels
                gpuMaxLogical = 16384 / Math.Max(1, Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density) * 0.9;
            }

            // Width needed for the rendered bars (at most MaxRenderBars)
            double minimalBitmapPx = Math.Min(NumberOfBars, MaxRenderBars) * BarWidth;

            // Limit the width to the GPU maximum
            double targetWidth = Math.Min(minimalBitmapPx, gpuMaxLogical);
            
            // Ensure minimum width for proper rendering
            targetWidth = Math.Max(targetWidth, 100);

            // Only update if size actually changed to avoid unnecessary layout passes
            if (Math.Abs(WidthRequest - targetWidth) > 0.5)
                WidthRequest = targetWidth;
        }

        // ===============================
        // Bindable Properties
        // ===============================
       
        public static readonly BindableProperty NotesProperty =
            BindableProperty.Create(nameof(Notes), typeof(ObservableCollection<RcMidiNote>), typeof(DrumTrackView),
                defaultValue: new ObservableCollection<RcMidiNote>(),
                propertyChanged: OnNotesPropertyChanged);

        /// <summary>
        /// Moves the change handler from the old collection to the new one so only the bound
        /// collection triggers redraws. The swap is done under the drawable's lock because the
        /// drawable reads Notes while painting.
        /// </summary>
        private static void OnNotesPropertyChanged(BindableObject b, object o, object n)
        {
            var v = (DrumTrackView)b;
            if (o is ObservableCollection<RcMidiNote> oldC)
                oldC.CollectionChanged -= v.Notes_CollectionChanged;
            if (n is ObservableCollection<RcMidiNote> newC)
            {
                newC.CollectionChanged += v.Notes_CollectionChanged;
                lock (v._drawable.NotesLock)
                {
                    v._drawable.Notes = newC;
                }
            }
            v.Redraw();
        }

        private void Notes_CollectionChanged(
            object? sender,
            NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }


        /// <summary>
        /// The default value is one collection instance given by BindableProperty.Create. The
        /// constructor also subscribes to whichever collection is current at that point.
        /// </summary>
        public ObservableCollection<RcMidiNote> Notes
        {
            get => (ObservableCollection<RcMidiNote>)GetValue(NotesProperty);
            set => SetValue(NotesProperty, value);
        }

        /// <summary>
        /// A grid of null leaves the view with no grid. Presses, overlay updates and note placement
        /// then return early.
        /// </summary>
        public static readonly BindableProperty GridModeProperty =
            BindableProperty.Create(nameof(GridMode), typeof(GridMode), typeof(DrumTrackView),
                null, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.GridMode = (GridMode?)n;
                    v.UpdateSize();
                    v.Redraw();
                });

        public GridMode GridMode
        {
            get => (GridMode)GetValue(GridModeProperty);
            set => SetValue(GridModeProperty, value);
        }

        public static readonly BindableProperty NoteValueProperty =
            BindableProperty.Create(nameof(NoteValue), typeof(int), typeof(DrumTrackView),
                36, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.NoteValue = (int)n;
                    v.Redraw();
                });

        public int NoteValue
        {
            get => (int)GetValue(NoteValueProperty);
            set => SetValue(NoteValueProperty, value);
        }

        public static readonly BindableProperty VelocityProperty =
            BindableProperty.Create(nameof(Velocity), typeof(int), typeof(DrumTrackView),
                100, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.Velocity = (int)n;
                    v.Redraw();
                });

        public int Velocity
        {
            get => (int)GetValue(VelocityProperty);
            set => SetValue(VelocityProperty, value);
        }

        public static readonly BindableProperty NumberOfBarsProperty =
            BindableProperty.Create(nameof(NumberOfBars), typeof(int), typeof(DrumTrackView),
                4, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.NumberOfBars = (int)n;
                    v.UpdateSize();
                    v.Redraw();
                });

        public int NumberOfBars
        {
            get => (int)GetValue(NumberOfBarsProperty);
            set => SetValue(NumberOfBarsProperty, value);
        }

        public static readonly BindableProperty BarWindowFromProperty =
            BindableProperty.Create(nameof(BarWindowFrom), typeof(int), typeof(DrumTrackView),
                1, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BarWindowFrom = (int)n;
                    v.Redraw();
                });

        public int BarWindowFrom
        {
            get => (int)GetValue(BarWindowFromProperty);
            set => SetValue(BarWindowFromProperty, value);
        }

        public static readonly BindableProperty MaxRenderBarsProperty =
            BindableProperty.Create(nameof(MaxRenderBars), typeof(int), typeof(DrumTrackView),
                16, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.MaxRenderBars = (int)n;
                    v.UpdateSize();
                    v.Redraw();
                });

        public int MaxRenderBars
        {
            get => (int)GetValue(MaxRenderBarsProperty);
            set => SetValue(MaxRenderBarsProperty, value);
        }

        public static readonly BindableProperty GrooveLevelProperty =
            BindableProperty.Create(nameof(GrooveLevel), typeof(int), typeof(DrumTrackView),
                4, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.GrooveLevel = (int)n;
                    v.Redraw();
                });

        public int GrooveLevel
        {
            get => (int)GetValue(GrooveLevelProperty);
            set => SetValue(GrooveLevelProperty, value);
        }

        /// <summary>
        /// Setting the play position repaints the whole view only in play-head mode. Otherwise it
        /// moves just the overlay line, and only while it is shown.
        /// </summary>
        public static readonly BindableProperty CurrentPlayTickProperty =
            BindableProperty.Create(nameof(CurrentPlayTick), typeof(int), typeof(DrumTrackView),
                0, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    int pos = (int)n;
                    // A repeated position is skipped. The -1 start value makes sure the first real
                    // position always gets through.
                    if (v._lastPlaybackLinePosition == pos) return;
                    
                    v._drawable.PlaybackLinePosition = pos;
                    v._lastPlaybackLinePosition = pos;
                    
                    if (v.IsPlayHeadView)
                    {
                        v.Redraw();
                    }
                    else if (v.ShowPlaybackLine)
                    {
                        v.UpdateOverlay(pos);
                    }
                });

        public int CurrentPlayTick
        {
            get => (int)GetValue(CurrentPlayTickProperty);
            set => SetValue(CurrentPlayTickProperty, value);
        }

        // Layout / Style
        public static readonly BindableProperty BarWidthProperty =
            BindableProperty.Create(nameof(BarWidth), typeof(float), typeof(DrumTrackView),
                (float)384, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BarWidth = (float)n;
                    v.UpdateSize();
                    v.Redraw();
                });

        public float BarWidth
        {
            get => (float)GetValue(BarWidthProperty);
            set => SetValue(BarWidthProperty, value);
        }

        public static readonly BindableProperty NoteHeightProperty =
            BindableProperty.Create(nameof(NoteHeight), typeof(float), typeof(DrumTrackView),
                (float)24, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.NoteHeight = (float)n;
                    v.Redraw();
                });

        public float NoteHeight
        {
            get => (float)GetValue(NoteHeightProperty);
            set => SetValue(NoteHeightProperty, value);
        }

        public static readonly BindableProperty BottomSeparatorThicknessProperty =
            BindableProperty.Create(nameof(BottomSeparatorThickness), typeof(float), typeof(DrumTrackView),
                (float)2, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BottomSeparatorThickness = (float)n;
                    v.Redraw();
                });

        public float BottomSeparatorThickness
        {
            get => (float)GetValue(BottomSeparatorThicknessProperty);
            set => SetValue(BottomSeparatorThicknessProperty, value);
        }

        public static readonly BindableProperty PlaybackLineThicknessProperty =
            BindableProperty.Create(nameof(PlaybackLineThickness), typeof(float), typeof(DrumTrackView),
                (float)2, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.PlaybackLineThickness = (float)n;
                    v.Redraw();
                });

        public float PlaybackLineThickness
        {
            get => (float)GetValue(PlaybackLineThicknessProperty);
            set => SetValue(PlaybackLineThicknessProperty, value);
        }

        // Colors
        public static readonly BindableProperty BackgroundBrushProperty =
            BindableProperty.Create(nameof(BackgroundBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.Black, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BackgroundColor = ToColor(n as Brush, Colors.Black);
                    v.Redraw();
                });

        public Brush BackgroundBrush
        {
            get => (Brush)GetValue(BackgroundBrushProperty);
            set => SetValue(BackgroundBrushProperty, value);
        }

        public static readonly BindableProperty BarLineBrushProperty =
            BindableProperty.Create(nameof(BarLineBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.White, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BarLineColor = ToColor(n as Brush, Colors.White);
                    v.Redraw();
                });

        public Brush BarLineBrush
        {
            get => (Brush)GetValue(BarLineBrushProperty);
            set => SetValue(BarLineBrushProperty, value);
        }

        public static readonly BindableProperty MajorTickBrushProperty =
            BindableProperty.Create(nameof(MajorTickBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.LightGray, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.MajorTickColor = ToColor(n as Brush, Colors.LightGray);
                    v.Redraw();
                });

        public Brush MajorTickBrush
        {
            get => (Brush)GetValue(MajorTickBrushProperty);
            set => SetValue(MajorTickBrushProperty, value);
        }

        public static readonly BindableProperty MinorTickBrushProperty =
            BindableProperty.Create(nameof(MinorTickBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.Gray, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.MinorTickColor = ToColor(n as Brush, Colors.Gray);
                    v.Redraw();
                });

        public Brush MinorTickBrush
        {
            get => (Brush)GetValue(MinorTickBrushProperty);
            set => SetValue(MinorTickBrushProperty, value);
        }

        public static readonly BindableProperty NoteFillBrushProperty =
            BindableProperty.Create(nameof(NoteFillBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.Cyan, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.NoteFillColor = ToColor(n as Brush, Colors.Cyan);
                    v.Redraw();
                });

        public Brush NoteFillBrush
        {
            get => (Brush)GetValue(NoteFillBrushProperty);
            set => SetValue(NoteFillBrushProperty, value);
        }

        public static readonly BindableProperty BottomSeparatorBrushProperty =
            BindableProperty.Create(nameof(BottomSeparatorBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.LightGray, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.BottomSeparatorColor = ToColor(n as Brush, Colors.LightGray);
                    v.Redraw();
                });

        public Brush BottomSeparatorBrush
        {
            get => (Brush)GetValue(BottomSeparatorBrushProperty);
            set => SetValue(BottomSeparatorBrushProperty, value);
        }

        public static readonly BindableProperty VelocityValueBrushProperty =
            BindableProperty.Create(nameof(VelocityValueBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.White, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.VelocityValueColor = ToColor(n as Brush, Colors.White);
                    v.Redraw();
                });

        public Brush VelocityValueBrush
        {
            get => (Brush)GetValue(VelocityValueBrushProperty);
            set => SetValue(VelocityValueBrushProperty, value);
        }

        public static readonly BindableProperty PlaybackLineBrushProperty =
            BindableProperty.Create(nameof(PlaybackLineBrush), typeof(Brush), typeof(DrumTrackView),
                Brush.LimeGreen, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.PlaybackLineColor = ToColor(n as Brush, Colors.LimeGreen);
                    v.Redraw();
                });

        public Brush PlaybackLineBrush
        {
            get => (Brush)GetValue(PlaybackLineBrushProperty);
            set => SetValue(PlaybackLineBrushProperty, value);
        }

        public static readonly BindableProperty AccentGroupLineBrushProperty =
            BindableProperty.Create(nameof(AccentGroupLineBrush), typeof(Brush), typeof(DrumTrackView),
                new SolidColorBrush(Color.FromRgba(255, 165, 0, 180)), BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.AccentGroupLineColor = ToColor(n as Brush, Colors.Orange);
                    v.Redraw();
                });

        public Brush AccentGroupLineBrush
        {
            get => (Brush)GetValue(AccentGroupLineBrushProperty);
            set => SetValue(AccentGroupLineBrushProperty, value);
        }

        /// <summary>
        /// A play-head view never edits and keeps the width it is given by layout, since UpdateSize
        /// returns early for it.
        /// </summary>
        public static readonly BindableProperty IsPlayHeadViewProperty =
            BindableProperty.Create(nameof(IsPlayHeadView), typeof(bool), typeof(DrumTrackView),
                false, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.IsPlayHeadView = (bool)n;
                    v.UpdateSize();
                    v.Redraw();
                });

        public bool IsPlayHeadView
        {
            get => (bool)GetValue(IsPlayHeadViewProperty);
            set => SetValue(IsPlayHeadViewProperty, value);
        }

        public static readonly BindableProperty IsHeaderProperty =
            BindableProperty.Create(nameof(IsHeader), typeof(bool), typeof(DrumTrackView),
                false, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.IsHeader = (bool)n;
                    v.Redraw();
                });

        public bool IsHeader
        {
            get => (bool)GetValue(IsHeaderProperty);
            set => SetValue(IsHeaderProperty, value);
        }
  
        public static readonly BindableProperty EditModeProperty =
            BindableProperty.Create(nameof(EditMode), typeof(bool), typeof(DrumTrackView),
                false, 
                BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.EditMode = (bool)n;
                    // Leaving edit mode drops the selected note so it is no longer highlighted or
                    // dragged.
                    if (!(bool)n) v.SelectedNote = null;
                    v.Redraw();
                });

        public bool EditMode
        {
            get => (bool)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public static readonly BindableProperty ShowPlaybackLineProperty =
            BindableProperty.Create(nameof(ShowPlaybackLine), typeof(bool), typeof(DrumTrackView),
                false, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    bool isVisible = (bool)n;
                    v._drawable.ShowPlaybackLine = isVisible;
                    
                    // In play-head mode the line is drawn by the main drawable. Otherwise the
                    // separate overlay view is shown or hidden.
                    if (v.IsPlayHeadView)
                    {
                        v.Redraw();
                    }
                    else
                    {
                        v._overlayDrawable.Visible = isVisible;
                        v._overlayGfx.IsVisible = isVisible;
                        v._overlayGfx.Invalidate();
                    }
                });

        public bool ShowPlaybackLine
        {
            get => (bool)GetValue(ShowPlaybackLineProperty);
            set => SetValue(ShowPlaybackLineProperty, value);
        }

        public static readonly BindableProperty ShowVelocityOverlayProperty =
            BindableProperty.Create(nameof(ShowVelocityOverlay), typeof(bool), typeof(DrumTrackView),
                true, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.ShowVelocityOverlay = (bool)n;
                    v.Redraw();
                });

        public bool ShowVelocityOverlay
        {
            get => (bool)GetValue(ShowVelocityOverlayProperty);
            set => SetValue(ShowVelocityOverlayProperty, value);
        }

        public static readonly BindableProperty ShowVelocityValueProperty =
            BindableProperty.Create(nameof(ShowVelocityValue), typeof(bool), typeof(DrumTrackView),
                false, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.ShowVelocityValue = (bool)n;
                    v.Redraw();
                });

        public bool ShowVelocityValue
        {
            get => (bool)GetValue(ShowVelocityValueProperty);
            set => SetValue(ShowVelocityValueProperty, value);
        }

        public static readonly BindableProperty ShowBottomSeparatorProperty =
            BindableProperty.Create(nameof(ShowBottomSeparator), typeof(bool), typeof(DrumTrackView),
                false, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.ShowBottomSeparator = (bool)n;
                    v.Redraw();
                });

        public bool ShowBottomSeparator
        {
            get => (bool)GetValue(ShowBottomSeparatorProperty);
            set => SetValue(ShowBottomSeparatorProperty, value);
        }

        public static readonly BindableProperty ShowAccentGroupsProperty =
            BindableProperty.Create(nameof(ShowAccentGroups), typeof(bool), typeof(DrumTrackView),
                true, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.ShowAccentGroups = (bool)n;
                    v.Redraw();
                });

        public bool ShowAccentGroups
        {
            get => (bool)GetValue(ShowAccentGroupsProperty);
            set => SetValue(ShowAccentGroupsProperty, value);
        }

        public static readonly BindableProperty SelectionFromBeatProperty =
            BindableProperty.Create(nameof(SelectionFromBeat), typeof(int), typeof(DrumTrackView),
                0, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.SelectionFromBeat = (int)n;
                    v.Redraw();
                });

        public int SelectionFromBeat
        {
            get => (int)GetValue(SelectionFromBeatProperty);
            set => SetValue(SelectionFromBeatProperty, value);
        }

        public static readonly BindableProperty SelectionToBeatProperty =
            BindableProperty.Create(nameof(SelectionToBeat), typeof(int), typeof(DrumTrackView),
                0, BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.SelectionToBeat = (int)n;
                    v.Redraw();
                });

        public int SelectionToBeat
        {
            get => (int)GetValue(SelectionToBeatProperty);
            set => SetValue(SelectionToBeatProperty, value);
        }

        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(DrumTrackView),
                Colors.DodgerBlue.WithAlpha(0.3f), BindingMode.OneWay,
                propertyChanged: (b, o, n) =>
                {
                    var v = (DrumTrackView)b;
                    v._drawable.SelectedBackgroundColor = (Color)n;
                    v.Redraw();
                });

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public static readonly BindableProperty VisibleStartProperty =
            BindableProperty.Create(nameof(VisibleStart), typeof(double), typeof(DrumTrackView),
                0.0, BindingMode.OneWay);

        public double VisibleStart
        {
            get => (double)GetValue(VisibleStartProperty);
            set => SetValue(VisibleStartProperty, value);
        }

        public static readonly BindableProperty VisibleWidthProperty =
            BindableProperty.Create(nameof(VisibleWidth), typeof(double), typeof(DrumTrackView),
                double.MaxValue, BindingMode.OneWay);

        public double VisibleWidth
        {
            get => (double)GetValue(VisibleWidthProperty);
            set => SetValue(VisibleWidthProperty, value);
        }

        /// <summary>
        /// This is TwoWay so a pick made by a press flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedNoteProperty =
            BindableProperty.Create(nameof(SelectedNote), typeof(RcMidiNote), typeof(DrumTrackView),
                null, BindingMode.TwoWay, propertyChanged: OnSelectedNotePropertyChanged);


        /// <summary>
        /// Listens only to the currently selected note, and unsubscribes from the previous one so
        /// earlier selections no longer cause redraws.
        /// </summary>
        private static void OnSelectedNotePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = (DrumTrackView)bindable;
            if (oldValue is RcMidiNote oldNote)
                oldNote.PropertyChanged -= v.SelectedNote_PropertyChanged;
            if (newValue is RcMidiNote newNote)
                newNote.PropertyChanged += v.SelectedNote_PropertyChanged;
            v._drawable.SelectedNote = newValue as RcMidiNote;
            v.Redraw();
        }
        private void SelectedNote_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Redraw when PlayPosition or Velocity changes
            if (e.PropertyName == nameof(RcMidiNote.PlayPosition) ||
                e.PropertyName == nameof(RcMidiNote.Velocity))
            {
                Redraw();
            }
        }
        public RcMidiNote? SelectedNote
        {
            get => (RcMidiNote?)GetValue(SelectedNoteProperty);
            set => SetValue(SelectedNoteProperty, value);
        }
    }
}

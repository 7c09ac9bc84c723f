using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;

namespace RC600_Editor.RCDrummer.Views;

/// <summary>
/// A simple drawable class representing a vertical playback line that can be drawn at a specific X position on a canvas.
/// </summary>
public class PlaybackLineDrawable : IDrawable
{
	public Color LineColor { get; set; } = Colors.LimeGreen;

	public float LineThickness { get; set; } = 2f;

	public float X { get; set; }

    public bool Visible { get; set; }

    public void Draw(ICanvas canvas, RectF rect)
    {
        // A hidden line draws nothing, leaving what is already on the canvas untouched.
        if (!Visible)
            return;

        canvas.StrokeColor = LineColor;
        canvas.StrokeSize = LineThickness;
        canvas.DrawLine(X, 0, X, rect.Height);
    }
}

/// <summary>
/// A drawable class responsible for rendering the drum track view, including bar lines, tick marks, and notes.
/// </summary>
public class DrumTrackDrawable : IDrawable
{
    /// <summary>
    /// The MIDI note value this track represents (e.g. the drum slot).
    /// </summary>
    public int NoteValue;

    /// <summary>
    /// MIDI velocity (0–127) for this track.
    /// </summary>
    public int Velocity;

    /// <summary>
    /// Playback position in ticks, used to place the playback line.
    /// </summary>
    public int PlaybackLinePosition = 0;

    /// <summary>
    /// Fill colour for beats within the selection range.
    /// </summary>
    public Color SelectedBackgroundColor = Colors.DodgerBlue.WithAlpha(0.3f);

    /// <summary>
    /// Currently selected note (highlighted with a ring), or null if none.
    /// </summary>
    public RcMidiNote? SelectedNote;

    /// <summary>
    /// 1-based first beat in the selection range (0 = no selection).
    /// </summary>
    public int SelectionFromBeat = 0;

    /// <summary>
    /// 1-based last beat in the selection range (0 = no selection).
    /// </summary>
    public int SelectionToBeat = 0;

    /// <summary>
    /// When true the header row is drawn instead of the note lane.
    /// </summary>
    public bool IsHeader
    {
        get;
        set;
    }

    /// <summary>
    /// When true the playhead column view is rendered (draw-only playback position indicator).
    /// </summary>
    public bool IsPlayHeadView
    {
        get;
        set;
    }

    /// <summary>
    /// When true a velocity bar is drawn inside each note.
    /// </summary>
    public bool EditMode
    {
        get;
        set;
    }

    /// <summary>
    /// When true the vertical playback line is drawn.
    /// </summary>
    public bool ShowPlaybackLine
    {
        get;
        set;
    }

    public bool ShowVelocityOverlay
    {
        get;
        set;
    }

    /// <summary>
    /// When true the MIDI velocity number is drawn inside each note (edit mode).
    /// </summary>
    public bool ShowVelocityValue
    {
        get;
        set;
    }

    /// <summary>
    /// Colour used for the velocity number drawn inside notes.
    /// </summary>
    public Color VelocityValueColor { get; set; } = Colors.White;

    /// <summary>
    /// When true a separator line is drawn at the bottom of the track.
    /// </summary>
    public bool ShowBottomSeparator
    {
        get;
        set;
    }

    /// <summary>
    /// Background colour of the drawing canvas.
    /// </summary>
    public Color BackgroundColor { get; set; } = Colors.Black;

    /// <summary>
    /// Colour of bar boundary lines and window brackets.
    /// </summary>
    public Color BarLineColor { get; set; } = Colors.White;

    /// <summary>
    /// Colour of beat and group tick marks within a bar.
    /// </summary>
    public Color MajorTickColor { get; set; } = Colors.LightGray;

    /// <summary>
    /// Colour of minor tick marks within a bar.
    /// </summary>
    public Color MinorTickColor { get; set; } = Colors.Gray;

    /// <summary>
    /// Base fill colour for notes drawn on the lane.
    /// </summary>
    public Color NoteFillColor { get; set; } = Colors.Cyan;

    /// <summary>
    /// Collection of notes to render on this drum track. Only notes whose play position falls within the bar window are drawn.
    /// </summary>
    public ObservableCollection<RcMidiNote> Notes = new ObservableCollection<RcMidiNote>();

    /// <summary>
    /// Lock guarding access to <see cref="Notes"/> while drawing.
    /// </summary>
    internal readonly object NotesLock = new object();

    /// <summary>
    /// Colour of the bottom separator line.
    /// </summary>
    public Color BottomSeparatorColor { get; set; } = Colors.LightGray;

    /// <summary>
    /// Colour of the vertical playback position line.
    /// </summary>
    public Color PlaybackLineColor { get; set; } = Colors.LimeGreen;

    // Dimension properties — set before adding the view to a canvas:
    public int TicksPerBeat = 96;
    public int BeatsPerBar = 4;
    public int NumberOfBars = 4;

    /// <summary>
    /// 1-based index of the first visible bar (used when the total bar count exceeds <see cref="MaxRenderBars"/>).
    /// </summary>
    public int BarWindowFrom = 1;

    /// <summary>
    /// Groove level for this track (0 = straight, 1–4 = swing levels). Not used for drawing.
    /// </summary>
    public int GrooveLevel = 0;

    /// <summary>
    /// Maximum number of bars rendered simultaneously.
    /// </summary>
    public int MaxRenderBars = 16;

    /// <summary>
    /// Height of each note rectangle in device-independent pixels.
    /// </summary>
    public float NoteHeight = 24f;

    public float BarWidth = 384f;

    /// <summary>
    /// Thickness of the bottom separator line.
    /// </summary>
    public float BottomSeparatorThickness = 2f;

    /// <summary>
    /// Thickness of the vertical playback position line.
    /// </summary>
    public float PlaybackLineThickness = 2f;

    /// <summary>
    /// Colour of the lines drawn at accent-group boundaries within a bar.
    /// </summary>
    public Color AccentGroupLineColor { get; set; } = Color.FromRgba(255, 165, 0, 180);

    /// <summary>
    /// When true, accent-group boundaries are marked and alternate groups shaded. When false,
    /// alternate beats are shaded.
    /// </summary>
    public bool ShowAccentGroups { get; set; } = true;

    /// <summary>
    /// The rhythm layout for this track. Setting it applies TicksPerBeat and BeatsPerBar
    /// automatically and enables rhythm-aware tick rendering.
    /// </summary>
    private GridMode _gridMode = null!;
    public GridMode GridMode
    {
        get => _gridMode;
        internal set
        {
            this._gridMode = value;
            if (_gridMode != null)
            {
                TicksPerBeat = _gridMode.TicksPerBeat;
                BeatsPerBar = _gridMode.TimeSignatureInfo.BeatsPerBar;
                // Cleared so the accent boundaries are rebuilt for the new pattern on the next
                // draw; they are not rebuilt when the pattern inside an unchanged GridMode is
                // edited.
                _accentGroupBoundaries = null; // recompute on next draw
            }
        }
    }

    /// <summary>
    /// Lazily computed set of slot indices at which an accent-group boundary (but not a bar
    /// boundary) falls within one bar.  Recomputed whenever <see cref="GridMode"/> changes.
    /// </summary>
    private HashSet<int>? _accentGroupBoundaries;

    /// <summary>
    /// Returns a lighter version of <paramref name="c"/> by blending it toward white.
    /// </summary>
    private static Color Lighten(Color c, float f) =>
        Color.FromRgba(
            c.Red + (1f - c.Red) * f,
            c.Green + (1f - c.Green) * f,
            c.Blue + (1f - c.Blue) * f,
            c.Alpha);

    /// <summary>
    /// Returns a darker version of <paramref name="c"/> by scaling each RGB channel toward black.
    /// </summary>
    private static Color Darken(Color c, float f) =>
        Color.FromRgba(
            c.Red * (1f - f),
            c.Green * (1f - f),
            c.Blue * (1f - f),
            c.Alpha);

    /// <summary>
    /// Returns the set of slot indices (0-based within a bar) at which accent-group boundaries
    /// fall, computed from the current <see cref="GridMode"/>'s BarAccentPattern and
    /// DisplayUnitTicks.  Bar-boundary slot (0) is excluded because std bar lines are already
    /// drawn there.
    ///
    /// A pattern with a single group produces no internal boundaries (the whole bar is one group).
    /// </summary>
    private HashSet<int> GetAccentGroupSlotBoundaries()
    {
        if (_accentGroupBoundaries != null)
            return _accentGroupBoundaries;

        _accentGroupBoundaries = new HashSet<int>();
        var pattern = GridMode?.TimeSignatureInfo?.BarAccentPattern;
        // No internal boundaries unless there are at least two groups and one spans more than one
        // display unit, so a pattern of all ones is drawn as plain beats.
        if (pattern == null || pattern.Count <= 1 || !pattern.Any(p => p > 1))
            return _accentGroupBoundaries;

        int ticksPerDisplayUnit = GridMode!.TimeSignatureInfo.DisplayUnitTicks;
        int ticksPerSlot = GridMode.TicksPerSlot;

        int cumulativeUnits = 0;
        // The final group is skipped because its end is the next bar line, which is drawn anyway.
        for (int g = 0; g < pattern.Count - 1; g++)
        {
            cumulativeUnits += pattern[g];
            int tickPosition = cumulativeUnits * ticksPerDisplayUnit;
            // Integer division truncates a boundary that does not land on a slot; e.g. 3 units of
            // 48 ticks with 12-tick slots gives slot 12.
            int slotIndex = tickPosition / ticksPerSlot;
            _accentGroupBoundaries.Add(slotIndex);
        }
        return _accentGroupBoundaries;
    }

    /// <summary>
    /// Draws a summary block with a darkened background and a centred label (e.g. "1 to 3").
    /// Used for the playhead-view summary blocks that represent hidden bars to the left or right of the visible bar window.
    /// </summary>
    public static void DrawSummaryBlock(
        ICanvas canvas,
        RectF r,
        string txt,
        Color bg)
    {
        canvas.SaveState();

        canvas.FillColor = Darken(bg, 0.25f);
        canvas.FillRectangle(r);

        canvas.FontColor = Colors.White;
        canvas.DrawString(
            txt,
            r.X, r.Y, r.Width, r.Height,
            HorizontalAlignment.Center,
            VerticalAlignment.Center);

        canvas.RestoreState();
    }

    /// <summary>
    /// Draws a window-boundary bracket (a 3-sided corner marker) at <paramref name="x"/> to indicate that bars in the non-visible direction are off-screen.
    /// </summary>
    public static void DrawWindowBracket(
        ICanvas canvas,
        float x,
        float height,
        bool left,
        Color color)
    {
        canvas.SaveState();

        canvas.StrokeColor = color;
        canvas.StrokeSize = 2;

        // Vertical line
        canvas.DrawLine(x, 0, x, height);

        // Horizontal serif extending inward
        if (left)
        {
            canvas.DrawLine(x, 0, x + 6, 0);
            canvas.DrawLine(x, height, x + 6, height);
        }
        else
        {
            canvas.DrawLine(x, 0, x - 6, 0);
            canvas.DrawLine(x, height, x - 6, height);
        }

        canvas.RestoreState();
    }

    private void DrawSelectionHighlight(
       ref DrumTrackDrawable.DrawContext ctx,
       ref DrumTrackDrawable.DrawMetrics drawMetrics)
    {

        // A zero or inverted range means no selection; beats are compared as 1-based numbers
        // across the whole song, not the window.
        if (SelectionToBeat < SelectionFromBeat || SelectionToBeat <= 0)
            return;

        float beatWidth =
            TicksPerBeat * drawMetrics.tickW;

        int startBeat =
            drawMetrics.startBar * BeatsPerBar;

        int beatCount =
            BeatsPerBar * drawMetrics.barsToDraw;

        for (int i = 0; i < beatCount; i++)
        {

            int beatIndex =
                startBeat + i + 1;

            if (beatIndex < SelectionFromBeat ||
                beatIndex > SelectionToBeat)
                continue;

            float x =
                drawMetrics.startOffset +
                (i * beatWidth);

            // Drawn after the notes and grid, so an opaque selection colour hides them; keep it
            // translucent.
            ctx.canvas.FillColor =
                SelectedBackgroundColor;

            ctx.canvas.FillRectangle(
                x,
                ctx.rect.Top,
                beatWidth,
                ctx.rect.Height);
        }
    }

    /// <summary>
    /// Draws the entire track — background shading, bar/tick grid, playback line or header, and every note that falls within the visible bar window.
    /// Called by MAUI's GraphicsView on each frame.
    /// </summary>
    public void Draw(ICanvas canvas, RectF rect)
    {
        try
        {
            // Re-fill the track background
            canvas.FillColor = BackgroundColor;
            canvas.FillRectangle(rect);

            if (!IsHeader && !IsPlayHeadView)
            {
                canvas.FillColor = NoteFillColor.WithAlpha(0.1f);
                canvas.FillRectangle(rect);
            }

            if (TicksPerBeat <= 0 || BeatsPerBar <= 0 || NumberOfBars <= 0)
                return;

            if (rect.Width <= 0 || rect.Height <= 0)
            {
                string msg = "DrumTrackDrawable.Draw: invalid drawing rect " + rect.ToString();
                CommonObjectService.LogWarning(msg);
                return;
            }

            // With no GridMode the fallback grid is 16 slots per beat of 6 ticks, which matches
            // the default 96 TicksPerBeat; changing TicksPerBeat without a GridMode leaves note
            // width and slot lines out of step with the tick scale.
            int ticksPerSlot = GridMode?.TicksPerSlot ?? 6;
            int slotsPerBeat = GridMode?.SlotsPerBeat ?? 16;
            int slotsPerBar = GridMode?.SlotsPerBar ?? slotsPerBeat * BeatsPerBar;
            int slotsPerMajorGroup = GridMode?.SlotsPerMajorGroup ?? 4;
            int majorGroupsPerBeat = GridMode?.MajorGroupsPerBeat ?? 4;

            DrumTrackDrawable.DrawContext ctx;

            ctx.canvas = canvas;
            ctx.rect = rect;

            DrumTrackDrawable.DrawMetrics drawMetrics;

            // BarWindowFrom is 1-based and clamped into range, so a window start past the last bar
            // still draws the final bar instead of nothing; e.g. 10 bars, BarWindowFrom 14 gives
            // startBar 9.
            drawMetrics.startBar = Math.Clamp(BarWindowFrom - 1, 0, NumberOfBars - 1);
            // Never more than MaxRenderBars, and never past the end; e.g. 20 bars from bar 9 with
            // MaxRenderBars 16 draws 12 bars.
            drawMetrics.barsToDraw = Math.Min(MaxRenderBars, NumberOfBars - drawMetrics.startBar);

            int startTick = drawMetrics.startBar * BeatsPerBar * TicksPerBeat;
            int ticksToDraw = TicksPerBeat * BeatsPerBar * drawMetrics.barsToDraw;

            bool left = BarWindowFrom > 1;
            // True when bars remain after the window; e.g. 20 bars, window from 3, 16 max: 20 >
            // 18, so bars 19 to 20 are summarised on the right.
            bool right = NumberOfBars > BarWindowFrom + MaxRenderBars - 1;

            float summaryW = ctx.rect.Width * 0.15f;

            // Summary space is reserved only in the playhead view, so lane, header and ruler stay
            // aligned only while their widths and windows match.
            drawMetrics.startOffset = IsPlayHeadView && left ? summaryW : 0f;

            float rightReserve = IsPlayHeadView && right ? summaryW : 0f;

            float drawableWidth = ctx.rect.Width - drawMetrics.startOffset - rightReserve;

            // All x positions scale from this pixels-per-tick value; e.g. 1536 px over 4 bars of
            // 384 ticks gives 1 px per tick.
            drawMetrics.tickW = drawableWidth / ticksToDraw;

            var accentBoundaries = ShowAccentGroups ? GetAccentGroupSlotBoundaries() : new HashSet<int>();
            bool hasAccentGroups = accentBoundaries.Count > 0;

            // --- Background shading: alternate accent groups, or alternate beats ---
            if (hasAccentGroups && !IsPlayHeadView && !IsHeader)
            {
                Color groupShade = Darken(BackgroundColor, 0.12f);
                int ticksPerUnit = GridMode?.TimeSignatureInfo?.DisplayUnitTicks ?? 96;
                var groupPattern = GridMode?.TimeSignatureInfo?.BarAccentPattern;

                if (groupPattern != null)
                {
                    for (int barIdx = 0; barIdx < drawMetrics.barsToDraw; barIdx++)
                    {
                        int unitOffset = 0;
                        bool shaded = false;

                        // Groups alternate unshaded and shaded, restarting unshaded at every bar,
                        // so the first group of each bar is always light.
                        foreach (int units in groupPattern)
                        {
                            if (shaded)
                            {
                                int groupTicks = units * ticksPerUnit;

                                float groupX =
                                    drawMetrics.startOffset +
                                    (barIdx * TicksPerBeat * BeatsPerBar + unitOffset * ticksPerUnit) *
                                    drawMetrics.tickW;

                                float groupW = groupTicks * drawMetrics.tickW;

                                canvas.FillColor = groupShade;
                                canvas.FillRectangle(groupX, ctx.rect.Top, groupW, ctx.rect.Height);
                            }

                            unitOffset += units;
                            shaded = !shaded;
                        }
                    }
                }
            }
            else
            {
                float beatW = TicksPerBeat * drawMetrics.tickW;
                Color beatShade = Darken(BackgroundColor, 0.15f);
                int firstBeat = drawMetrics.startBar * BeatsPerBar;
                int beatTotal = BeatsPerBar * drawMetrics.barsToDraw;

                for (int beatIdx = 0; beatIdx < beatTotal; beatIdx++)
                {
                    int absoluteBeat = firstBeat + beatIdx;
                    float beatX = drawMetrics.startOffset + beatIdx * beatW;

                    // Parity uses the absolute beat, so shading does not flip when the window
                    // scrolls by an odd number of beats.
                    if (absoluteBeat % 2 == 1)
                    {
                        canvas.FillColor = beatShade;
                        canvas.FillRectangle(beatX, ctx.rect.Top, beatW, ctx.rect.Height);
                    }
                }
            }

            // --- PlayHead view ---
            if (IsPlayHeadView)
            {
                canvas.FontSize = 12;
                canvas.FontColor = Colors.White;

                // Measured in ticks, not pixels, despite the name; unitW turns it into pixels.
                float barWidth = TicksPerBeat * BeatsPerBar;

                string prefix =
                    NumberOfBars > MaxRenderBars
                        ? string.Empty
                        : "Bar ";

                float unitW = drawableWidth / ticksToDraw;

                // ---------- left summary ----------
                if (left)
                {
                    string txt = $"1 to {BarWindowFrom - 1}";

                    var r = new RectF(0, 0, summaryW, ctx.rect.Height);

                    DrawSummaryBlock(canvas, r, txt, BackgroundColor);
                }

                // ---------- bar labels ----------
                for (int i = 0; i < drawMetrics.barsToDraw; i++)
                {
                    int barNumber = drawMetrics.startBar + i;

                    float centerUnits =
                        i * barWidth + barWidth * 0.5f;

                    float xCenter =
                        drawMetrics.startOffset + centerUnits * unitW;

                    float y = ctx.rect.Height * 0.5f;

                    string label =
                        $"{prefix}{barNumber + 1}";

                    float boxW = barWidth * unitW;
                    float boxH = 20;

                    canvas.DrawString(
                        label,
                        xCenter - boxW / 2,
                        y - boxH / 2,
                        boxW,
                        boxH,
                        HorizontalAlignment.Center,
                        VerticalAlignment.Center);
                }

                // ---------- right summary ----------
                if (right)
                {
                    // First hidden bar after the window is BarWindowFrom + MaxRenderBars; e.g.
                    // window from 3 with 16 bars hides 19 onward.
                    string txt =
                        $"{BarWindowFrom + MaxRenderBars} to {NumberOfBars}";

                    var r =
                        new RectF(
                            drawMetrics.startOffset + drawableWidth,
                            0,
                            summaryW,
                            ctx.rect.Height);

                    DrawSummaryBlock(canvas, r, txt, BackgroundColor);
                }

                // ---------- window brackets ----------
                if (left)
                    DrawWindowBracket(
                        canvas,
                        drawMetrics.startOffset,
                        ctx.rect.Height,
                        left: true,
                        BarLineColor);

                if (right)
                    DrawWindowBracket(
                        canvas,
                        drawMetrics.startOffset + drawableWidth,
                        ctx.rect.Height,
                        left: false,
                        BarLineColor);

                // ---------- playback line ----------
                if (ShowPlaybackLine)
                {
                    // Negative or past-the-end positions give an x outside the drawable span; the
                    // line is not clipped to the window.
                    int relativeTick =
                        PlaybackLinePosition - startTick;

                    float x =
                        drawMetrics.startOffset +
                        relativeTick * unitW;

                    canvas.StrokeColor = PlaybackLineColor;

                    canvas.StrokeSize = PlaybackLineThickness;

                    canvas.DrawLine(
                        x,
                        0,
                        x,
                        ctx.rect.Height);
                }

                // The playhead view returns here, so no grid, notes or selection are drawn beneath
                // its labels.
                return;
            }

            // --- Header view ---
            if (IsHeader)
            {
                canvas.FontSize = 12;
                canvas.FontColor = Colors.White;

                // Ticks per bar, not pixels; the header has no startOffset because it never
                // reserves summary space.
                float pixelsPerBar = TicksPerBeat * BeatsPerBar;

                for (int i = 0; i < drawMetrics.barsToDraw; i++)
                {
                    int barNumber = drawMetrics.startBar + i;

                    for (int beat = 0; beat < BeatsPerBar; beat++)
                    {
                        float tickCenter =
                            i * pixelsPerBar +
                            beat * TicksPerBeat +
                            TicksPerBeat * 0.5f;

                        // Beat centres are in pixels; each label box is one beat wide, so long
                        // labels may clip on narrow beats.
                        float x =
                            tickCenter * drawMetrics.tickW;

                        float centerY = ctx.rect.Height * 0.5f;

                        string barLabel = $"Bar {barNumber + 1}";
                        string beatLabel = $"Beat {beat + 1}";

                        float w = TicksPerBeat * drawMetrics.tickW;
                        float h = 28;

                        canvas.DrawString(
                            barLabel,
                            x - w / 2,
                            centerY - 16,
                            w,
                            h,
                            HorizontalAlignment.Center,
                            VerticalAlignment.Top);

                        canvas.DrawString(
                            beatLabel,
                            x - w / 2,
                            centerY - 4,
                            w,
                            h,
                            HorizontalAlignment.Center,
                            VerticalAlignment.Top);
                    }
                }

                DrawSelectionHighlight(ref ctx, ref drawMetrics);

                if (ShowBottomSeparator)
                {
                    canvas.StrokeColor = BottomSeparatorColor;
                    canvas.StrokeSize = BottomSeparatorThickness;
                    canvas.DrawLine(
                        0,
                        ctx.rect.Height - BottomSeparatorThickness / 2,
                        ctx.rect.Width,
                        ctx.rect.Height - BottomSeparatorThickness / 2);
                }

                return;
            }

            // --- Regular drawing ---
            float height = ctx.rect.Height;
            float tickTop2 = ctx.rect.Height * 0.33f;
            float tickTop3 = ctx.rect.Height * 0.5f;
            float tickTop4 = ctx.rect.Height * 0.75f;

            int totalSlots = slotsPerBar * drawMetrics.barsToDraw;
            float slotW =
                drawableWidth / totalSlots;

            // Inclusive bound so the closing bar line at the right edge is drawn too.
            for (int slot = 0; slot <= totalSlots; slot++)
            {
                float x = drawMetrics.startOffset + slot * slotW;
                int slotInBar = slot % slotsPerBar;

                if (slot % slotsPerBar == 0)
                {
                    canvas.StrokeColor = BarLineColor;
                    canvas.StrokeSize = 2;
                    canvas.DrawLine(x, 0, x, height);
                }
                else if (hasAccentGroups && accentBoundaries.Contains(slotInBar))
                {
                    canvas.StrokeColor = AccentGroupLineColor;
                    canvas.StrokeSize = 1.5f;
                    canvas.DrawLine(x, height, x, height - tickTop4);
                }
                else if (slot % slotsPerBeat == 0)
                {
                    canvas.StrokeColor = MajorTickColor;
                    canvas.StrokeSize = 1.5f;
                    canvas.DrawLine(x, height, x, height - tickTop4);
                }
                else if (slot % slotsPerMajorGroup == 0)
                {
                    canvas.StrokeColor = MajorTickColor;
                    canvas.StrokeSize = 1;
                    canvas.DrawLine(x, height, x, height - tickTop3);
                }
                else
                {
                    canvas.StrokeColor = MinorTickColor;
                    canvas.StrokeSize = 1;
                    canvas.DrawLine(x, height, x, height - tickTop2);
                }
            }

            // A note is one grid slot wide whatever its length, so every note shows the same size.
            float noteWidth = drawMetrics.tickW * ticksPerSlot;
            float velocityBarW = noteWidth * 0.6666667f;

            List<RcMidiNote> notesSnapshot;
            // Notes are copied under the lock so the draw loop does not iterate a collection being
            // changed elsewhere; writers must take NotesLock as well.
            lock (NotesLock)
            {
                notesSnapshot = Notes.ToList();
            }

            int endTick =
            startTick + ticksToDraw;

            foreach (var n in notesSnapshot)
            {

                // Half-open window: a note on the first tick of the next hidden bar is not drawn.
                if (n.PlayPosition < startTick ||
                    n.PlayPosition >= endTick)
                {
                    continue;
                }

                // Notes ignore startOffset; this matches slot positions only while no summary
                // space is reserved, which holds outside the playhead view.
                float x =
                    (n.PlayPosition - startTick) *
                    drawMetrics.tickW;

                float y = ctx.rect.Height - NoteHeight ;

                var noteRect =
                    new RectF(
                        x,
                        y,
                        noteWidth,
                        NoteHeight);

                // Draw note pill/rectangle body
                // Depth gradient: darker left, brighter middle, darker right
                var noteGradient = new LinearGradientPaint
                {
                    StartPoint = new Microsoft.Maui.Graphics.Point(noteRect.Left, noteRect.Center.Y),
                    EndPoint = new Microsoft.Maui.Graphics.Point(noteRect.Right, noteRect.Center.Y),
                    GradientStops = new[]
                    {
                        new PaintGradientStop(0f, Darken(NoteFillColor, 0.2f)),
                        new PaintGradientStop(0.5f, Lighten(NoteFillColor, 0.25f)),
                        new PaintGradientStop(1f, Darken(NoteFillColor, 0.55f))
                    }
                };
                canvas.SetFillPaint(noteGradient, noteRect);
                canvas.FillRoundedRectangle(noteRect, 4);

                // Compared by the collection element; a copied note with equal values may not be
                // highlighted.
                if (SelectedNote != null && n == SelectedNote)
                {
                    canvas.SaveState();
                    canvas.StrokeColor = Colors.Yellow;
                    canvas.StrokeSize = 2;
                    canvas.DrawRoundedRectangle(noteRect, 4);
                    canvas.RestoreState();
                }

                // Draw velocity bar inside the note (bottom-to-top)
                if (EditMode)
                {
                    float veloH = NoteHeight * 0.66f;
                    // The fill is at least 2 px so velocity 0 remains visible, and at most the bar
                    // height; e.g. velocity 64 on a 24 px note gives about 8 px of a 15.8 px bar.
                    float veloFill =
                        Math.Clamp(
                            (n.Velocity / 127f) * veloH,
                            2f,
                            veloH);

                    float veloX =
                        noteRect.Right - velocityBarW;

                    float veloY =
                        noteRect.Bottom - veloFill;

                    canvas.FillColor = Darken(NoteFillColor, 0.25f);
                    canvas.FillRectangle(
                        veloX,
                        veloY,
                        velocityBarW,
                        veloFill);

                    canvas.SaveState();
                     canvas.StrokeColor = Lighten(NoteFillColor, 0.5f);
                    canvas.StrokeSize = 1;
                    canvas.DrawLine(
                        veloX,
                        veloY,
                        veloX,
                        veloY + veloFill);
                    canvas.DrawLine(
                        veloX,
                        veloY + 1,
                        veloX + velocityBarW,
                        veloY + 1);

                    canvas.RestoreState();
                }
                if (ShowVelocityValue && EditMode)
                {
                    canvas.SaveState();
                    // The text box is widened by 2 px on each side so a three-digit velocity fits
                    // in a narrow note.
                    canvas.FontSize = 9;
                    canvas.FontColor = VelocityValueColor;
                    string veloText = n.Velocity.ToString();
                    canvas.DrawString(
                        veloText,
                        noteRect.Left - 2,
                        noteRect.Top + 12,
                        noteRect.Width + 4,
                        13,
                        HorizontalAlignment.Center,
                        VerticalAlignment.Top);
                    canvas.RestoreState();
                }
            }

            DrawSelectionHighlight(ref ctx, ref drawMetrics);

            if (ShowBottomSeparator)
            {
                canvas.StrokeColor = BottomSeparatorColor;
                canvas.StrokeSize = BottomSeparatorThickness;
                canvas.DrawLine(0, ctx.rect.Height - BottomSeparatorThickness / 2, ctx.rect.Width, ctx.rect.Height - BottomSeparatorThickness / 2);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed so one bad frame does not end the render loop;
            // the canvas may then be partly drawn.
            CommonObjectService.LogError($"DrumTrackView:Draw", ex);

        }
    }

    /// <summary>
    /// Canvas and rectangle of the current draw call.
    /// </summary>
    private struct DrawContext
    {
        public ICanvas canvas;
        public RectF rect;
    }

    /// <summary>
    /// Layout values computed for the current draw call.
    /// </summary>
    private struct DrawMetrics
    {
        public float tickW;
        public int startBar;
        public int barsToDraw;
        public float startOffset;
    }

}

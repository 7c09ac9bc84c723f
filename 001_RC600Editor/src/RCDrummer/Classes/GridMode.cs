namespace RC600_Editor.RCDrummer.Classes;

/// <summary>
/// The drum grid of a part: how many ticks a beat and a slot hold, and the time signature's bar
/// layout that the grid draws.
/// </summary>
public class GridMode
{
    public GridMode(int beatsPerBar, int denominator, int ticksPerBeat = 96, int ticksPerSlot = 6)
    {
        TicksPerBeat = ticksPerBeat;
        TicksPerSlot = ticksPerSlot;
        TimeSignatureInfo = new TimeSignatureInfo(beatsPerBar, denominator, ticksPerBeat);
    }

    public int TicksPerBeat { get; }
    public int TicksPerSlot { get; }
    public int SlotsPerBeat => TicksPerBeat / TicksPerSlot;
    public int SlotsPerBar => SlotsPerBeat * TimeSignatureInfo.BeatsPerBar;
    public int SlotsPerMajorGroup => Math.Max(1, SlotsPerBeat / MajorGroupsPerBeat);
    public int MajorGroupsPerBeat => 4;
    public TimeSignatureInfo TimeSignatureInfo { get; }
}

/// <summary>
/// A time signature as the grid draws it: beats a bar, the ticks of one denominator unit, and the
/// units of each accent group in a bar (6/8 is two groups of three).
/// </summary>
public class TimeSignatureInfo
{
    public TimeSignatureInfo(int beatsPerBar, int denominator, int ticksPerBeat = 96)
    {
        BeatsPerBar = beatsPerBar;
        DisplayUnitTicks = ticksPerBeat * 4 / Math.Max(1, denominator);
        BarAccentPattern = denominator == 8 && beatsPerBar % 3 == 0
            ? Enumerable.Repeat(3, beatsPerBar / 3).ToList()
            : Enumerable.Repeat(1, beatsPerBar).ToList();
    }

    public int BeatsPerBar { get; }
    public int DisplayUnitTicks { get; }
    public IReadOnlyList<int> BarAccentPattern { get; }
}

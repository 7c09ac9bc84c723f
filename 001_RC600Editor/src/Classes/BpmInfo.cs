/*
 * Holds one tempo reading for a loop with its measure and loop lengths. The reading may come from
 * a device memory file, be computed as a suggestion, or be set by hand.
 */
namespace RC600_Editor.Classes;

public class BpmInfo {
    public int Beats { get; set; }
    public int BeatsInTheBar { get; set; }
    public double Bpm { get; set; }
    public double BpmDecimals { get; set; }
    public double Bps { get; set; }
    public string? FileName { get; set; }
    /// <summary>
    /// Reads, for example, "120 bpm for 4 measures (4/4)".
    /// </summary>
    public string Info => $"{Bpm} bpm for {Measures} measures ({GetTimeSignature()})";
    public double LoopLength { get; set; }
    public double MeasureLength { get; set; }
    public double Measures { get; set; }
    public int PartialMeasures { get; set; }
    public int RcBpm { get; set; }
    public int BarLength { get; set; } = 4;

    private string GetTimeSignature() {
        return $"{BeatsInTheBar}/{BarLength}";
    }
}

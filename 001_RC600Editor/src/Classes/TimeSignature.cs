/*
 * Pairs a numerator with a denominator. BeatLength gives one beat in quarter notes, so an
 * eighth-note denominator yields 0.5.
 */
namespace RC600_Editor.Classes;

public class TimeSignature {
    public TimeSignature(int numerator, int denominator) {
        Numerator = numerator;
        Denominator = denominator;
    }

    public int Numerator { get; set; }
    public int Denominator { get; set; }
    public double BeatLength => 4.0 / Denominator;

    /// <summary>
    /// For example, 6/8 at 480 ticks gives 6 × 240 = 1440.
    /// </summary>
    public int SubdivisionsPerMeasure(int ticksPerQuarterNote) =>
        (int)(Numerator * (ticksPerQuarterNote * 4.0 / Denominator));

    public override string ToString() => $"{Numerator}/{Denominator}";
}

/*
 * Contract for millisecond timing: read the clock, delay, or wait until a target time.
 */
namespace RC600_Editor.Classes
{
    public interface IHighResolutionTimer
    {
        Task DelayAsync(double delayMs);
        Task DelayUntilAsync(double targetTimeMs, double currentTimeMs);
        double GetCurrentTimeMs();
        bool IsHighResolution { get; }
    }
}

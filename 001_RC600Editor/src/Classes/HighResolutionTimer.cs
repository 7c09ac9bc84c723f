using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// High-resolution timer using Windows QueryPerformanceCounter for sub-millisecond accuracy.
    /// Provides MIDI-standard timing precision with minimal CPU usage.
    /// </summary>
    public class HighResolutionTimer : IHighResolutionTimer, IDisposable
    {
        private readonly Stopwatch _stopwatch;
        private static readonly long PerformanceFrequency;
        private static int _activeTimerCount = 0;

        // Windows API imports for high-resolution timing
        [DllImport("winmm.dll")]
        private static extern int timeBeginPeriod(int period);

        [DllImport("winmm.dll")]
        private static extern int timeEndPeriod(int period);

        [DllImport("kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long performanceCount);

        [DllImport("kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long frequency);

        /// <summary>
        /// The counter frequency is fixed for the process, so it is read once here.
        /// </summary>
        static HighResolutionTimer()
        {
            QueryPerformanceFrequency(out PerformanceFrequency);
        }

        private volatile bool _disposed = false;

        public HighResolutionTimer()
        {
            _stopwatch = Stopwatch.StartNew();
            
            // Enable high-resolution timer if not already enabled
            if (Interlocked.Increment(ref _activeTimerCount) == 1)
            {
                // Raises the system timer resolution to 1 ms so Sleep and Task.Delay wake closer
                // to the requested time. Dispose pairs this with timeEndPeriod(1), and the static
                // count of live timers limits it to one call while any timer is alive.
                timeBeginPeriod(1); // Set timer resolution to 1ms
            }
        }

        /// <summary>
        /// Gets whether high-resolution timing is available
        /// </summary>
        public bool IsHighResolution => Stopwatch.IsHighResolution && PerformanceFrequency > 1_000_000;

        /// <summary>
        /// Gets current time in milliseconds with microsecond precision
        /// </summary>
        public double GetCurrentTimeMs()
        {
            // A frequency above 1 MHz means one counter tick is shorter than 1 µs.
            if (IsHighResolution && QueryPerformanceCounter(out long counter))
            {
                // For example, a counter of 25,000,000 at 10,000,000 Hz gives 2,500 ms. The
                // counter and the stopwatch count from different origins, so only compare readings
                // from the same source.
                return (counter * 1000.0) / PerformanceFrequency;
            }
            else
            {
                return _stopwatch.Elapsed.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Async delay with sub-millisecond precision
        /// </summary>
        /// <param name="delayMs">Delay in milliseconds (can be fractional)</param>
        public async Task DelayAsync(double delayMs)
        {
            if (delayMs <= 0) return;

            double startTime = GetCurrentTimeMs();
            double targetTime = startTime + delayMs;

            await DelayUntilAsync(targetTime, startTime);
        }

        /// <summary>
        /// Async delay until a specific time with sub-millisecond precision
        /// </summary>
        /// <param name="targetTimeMs">Target time in milliseconds (high-resolution counter)</param>
        /// <param name="currentTimeMs">Current time in milliseconds (high-resolution counter)</param>
        public async Task DelayUntilAsync(double targetTimeMs, double currentTimeMs)
        {
            // currentTimeMs is taken as supplied and not re-read, so both arguments should come
            // from GetCurrentTimeMs.
            if (targetTimeMs <= currentTimeMs) return;

            double remainingMs = targetTimeMs - currentTimeMs;

            // For delays longer than 15ms, use standard Task.Delay for most of the wait
            // This is more efficient than spinning
            if (remainingMs > 15)
            {
                // Leave the last 1-2ms for precision timing
                double taskDelayMs = remainingMs - 2;
                // For example, 40 ms remaining gives Task.Delay(38) followed by a 2 ms precise
                // phase.
                await Task.Delay(TimeSpan.FromMilliseconds(taskDelayMs));
                remainingMs = targetTimeMs - GetCurrentTimeMs(); // Recalculate remaining time
            }

            // Use high-precision spinning for the final adjustment
            await PreciseDelayAsync(remainingMs);
        }

        /// <summary>
        /// High-precision delay using intelligent spinning and yielding.
        /// Optimized for minimal CPU usage while maintaining sub-millisecond accuracy.
        /// </summary>
        private async Task PreciseDelayAsync(double delayMs)
        {
            if (delayMs <= 0) return;

            double startTime = GetCurrentTimeMs();
            double targetTime = startTime + delayMs;

            // For larger delays, sleep first
            if (delayMs > 2)
            {
                // For example, a 10 ms delay gives Thread.Sleep(9), which blocks the current
                // thread and leaves about 1 ms for the loop.
                int sleepMs = (int)(delayMs - 1); // Sleep for most of the time, leave 1ms for precision
                if (sleepMs > 0)
                {
                    Thread.Sleep(sleepMs);
                }
            }

            // Fine-tune with high-precision spinning
            while (GetCurrentTimeMs() < targetTime)
            {
                // This depends on the requested delay, not the time left, so one call uses the
                // same waiting mode for its whole loop.
                if (delayMs > 0.5)
                {
                    // Yield to other threads while waiting
                    Thread.Yield();
                }
                else
                {
                    // Very precise spinning for final microseconds
                    Thread.SpinWait(10);
                }
                
                // Occasionally check if we should break out to let async continue
                if ((GetCurrentTimeMs() - startTime) % 1.0 < 0.1)
                {
                    // Hands control back to the scheduler whenever elapsed time falls in the first
                    // 0.1 ms of a millisecond.
                    await Task.Yield();
                }
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // Set first, so any later Dispose call, including the one from the finalizer, does
                // nothing.
                _disposed = true;
                _stopwatch?.Stop();
                
                // Restore normal timer resolution
                if (Interlocked.Decrement(ref _activeTimerCount) == 0)
                {
                    timeEndPeriod(1);
                }
            }
        }

        ~HighResolutionTimer()
        {
            Dispose();
        }
    }
}

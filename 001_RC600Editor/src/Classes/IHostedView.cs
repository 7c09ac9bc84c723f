using System.Threading.Tasks;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// Lifecycle contract for hosted views; views opt in to acquire and release
    /// peripheral resources (timers, MIDI sessions, etc.) when activated or deactivated.
    /// </summary>
    public interface IHostedView
    {
        Task OnActivatedAsync();
        /// <summary>
        /// The default completes immediately, so implementers only need OnActivatedAsync.
        /// </summary>
        Task OnDeactivatedAsync() => Task.CompletedTask;
    }
}

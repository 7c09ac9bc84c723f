/*
 * Contract for receivers of play-head position updates, given as a tick count.
 */
namespace RC600_Editor.Classes
{
    public interface IPlayHeadReceiver
    {
        void OnPlayHeadUpdate(long ticks);
    }
}

/*
 * Playback states with explicit values: stopped 0, paused 1, playing 2.
 */
namespace RC600_Editor.Classes
{
	public enum MediaState
	{
		Stopped = 0,
		Paused = 1,
		Playing = 2
	}
}

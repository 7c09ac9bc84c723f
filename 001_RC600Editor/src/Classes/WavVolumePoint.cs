/*
 * Volume factor (play level divided by 100) at a time in seconds within a part or joined track.
 */
namespace RC600_Editor.Classes;

public class WavVolumePoint {
    public WavVolumePoint() {
        
    }

    public WavVolumePoint(float timeInSeconds, float volume) {
        TimeInSeconds = timeInSeconds;
        Volume = volume;
    }

    public float TimeInSeconds { get; set; }
    public float Volume { get; set; }
}

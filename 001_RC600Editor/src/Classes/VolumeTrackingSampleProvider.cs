using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// Applies a volume envelope to its source: the volume goes in a straight line from one point to
/// the next, holds the first point's volume before it and the last point's after it.
/// </summary>
public class VolumeTrackingSampleProvider : ISampleProvider
{
    private readonly ISampleProvider _source;
    private readonly List<WavVolumePoint> _points;
    private long _frame;

    public VolumeTrackingSampleProvider(ISampleProvider source, List<WavVolumePoint> points)
    {
        _source = source;
        _points = (points ?? new List<WavVolumePoint>()).OrderBy(p => p.TimeInSeconds).ToList();
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    public int Read(float[] buffer, int offset, int count)
    {
        var read = _source.Read(buffer, offset, count);
        var channels = WaveFormat.Channels;
        for (var i = 0; i < read; i++)
        {
            buffer[offset + i] *= VolumeAt((float)(_frame + i / channels) / WaveFormat.SampleRate);
        }
        _frame += read / channels;
        return read;
    }

    private float VolumeAt(float seconds)
    {
        if (_points.Count == 0) return 1f;
        if (seconds <= _points[0].TimeInSeconds) return _points[0].Volume;
        for (var i = 1; i < _points.Count; i++)
        {
            var a = _points[i - 1];
            var b = _points[i];
            if (seconds <= b.TimeInSeconds)
            {
                var span = b.TimeInSeconds - a.TimeInSeconds;
                return span <= 0 ? b.Volume : a.Volume + (b.Volume - a.Volume) * (seconds - a.TimeInSeconds) / span;
            }
        }
        return _points[^1].Volume;
    }
}

/*
 * Frame counts become sample counts by multiplying by the channel count, and the skip is done
 * lazily on the first Read, using the caller's buffer as scratch space.
 */
using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// Passes on <c>length</c> sample frames of its source after skipping <c>offset</c> frames.
/// </summary>
public class TrimSampleProvider : ISampleProvider
{
    private readonly ISampleProvider _source;
    private long _toSkip;
    private long _remaining;

    public TrimSampleProvider(ISampleProvider source, long length, long offset = 0)
    {
        _source = source;
        // In stereo, an offset of 100 frames gives 200 samples; negative counts clamp to 0.
        _toSkip = Math.Max(offset, 0) * source.WaveFormat.Channels;
        _remaining = Math.Max(length, 0) * source.WaveFormat.Channels;
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    public int Read(float[] buffer, int offset, int count)
    {
        while (_toSkip > 0)
        {
            var skipped = _source.Read(buffer, offset, (int)Math.Min(count, _toSkip));
            // A source that ends during the skip ends this stream too.
            if (skipped == 0) return 0;
            _toSkip -= skipped;
        }
        var read = _source.Read(buffer, offset, (int)Math.Min(count, _remaining));
        _remaining -= read;
        return read;
    }
}

using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// Scales its source so that its loudest sample reaches full scale. The source is read whole on
/// the first Read to find that peak.
/// </summary>
public class NormalizeSampleProvider : ISampleProvider
{
    private readonly ISampleProvider _source;
    private float[] _samples;
    private int _position;

    public NormalizeSampleProvider(ISampleProvider source)
    {
        _source = source;
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    public int Read(float[] buffer, int offset, int count)
    {
        if (_samples == null)
        {
            var all = new List<float>();
            var block = new float[WaveFormat.SampleRate * WaveFormat.Channels];
            int read;
            while ((read = _source.Read(block, 0, block.Length)) > 0)
                all.AddRange(block.Take(read));
            _samples = all.ToArray();
            var peak = _samples.Length == 0 ? 0f : _samples.Max(Math.Abs);
            if (peak > 0f)
                for (var i = 0; i < _samples.Length; i++) _samples[i] /= peak;
        }
        var n = Math.Min(count, _samples.Length - _position);
        // Element by element: the buffer may be NAudio's byte buffer seen as floats, which Array.Copy refuses.
        for (var i = 0; i < n; i++) buffer[offset + i] = _samples[_position + i];
        _position += n;
        return n;
    }
}

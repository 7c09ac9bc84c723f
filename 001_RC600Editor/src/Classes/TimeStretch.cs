using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// Changes a WAV's tempo and pitch apart from each other: the pitch by resampling, the length by
/// overlap-adding Hann-windowed frames at another hop (each frame taken where it best continues the
/// one before, so that their phases meet), so that the result lasts
/// length × tempo / targetTempo at the source's pitch moved by the given semitones.
/// </summary>
public class TimeStretch
{
    private const int FrameSize = 2048;
    private const int OutHop = FrameSize / 4;
    private const int Search = 256;

    public void ChangeTempoAndPitch(string inputFile, string outputFile, double tempo, double targetTempo, double pitchSemitones)
    {
        float[][] channels;
        WaveFormat format;
        // The input is a WAV whatever its name (the caller hands a .tmp copy), so it is read as one.
        using (var reader = new WaveFileReader(inputFile))
        {
            var samples = reader.ToSampleProvider();
            format = samples.WaveFormat;
            var interleaved = new List<float>();
            var block = new float[format.SampleRate * format.Channels];
            int read;
            while ((read = samples.Read(block, 0, block.Length)) > 0)
                interleaved.AddRange(block.Take(read));
            var frames = interleaved.Count / format.Channels;
            channels = new float[format.Channels][];
            for (var c = 0; c < format.Channels; c++)
            {
                channels[c] = new float[frames];
                for (var i = 0; i < frames; i++) channels[c][i] = interleaved[i * format.Channels + c];
            }
        }

        var pitch = Math.Pow(2, pitchSemitones / 12.0);
        var speed = tempo > 0 && targetTempo > 0 ? targetTempo / tempo : 1.0;
        var outLength = channels.Length == 0 ? 0 : (int)Math.Round(channels[0].Length / speed);
        for (var c = 0; c < channels.Length; c++)
            channels[c] = Resample(channels[c], pitch);
        if (outLength > 0) channels = Stretch(channels, outLength);

        var length = channels.Length == 0 ? 0 : channels[0].Length;
        var output = new float[length * channels.Length];
        for (var i = 0; i < length; i++)
            for (var c = 0; c < channels.Length; c++)
                output[i * channels.Length + c] = Math.Clamp(channels[c][i], -1f, 1f);
        using var writer = new WaveFileWriter(outputFile, WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels));
        writer.WriteSamples(output, 0, output.Length);
    }

    /// <summary>Reads the signal <paramref name="rate"/> times as fast (linear interpolation).</summary>
    private static float[] Resample(float[] input, double rate)
    {
        if (Math.Abs(rate - 1.0) < 1e-9 || input.Length == 0) return input;
        var result = new float[(int)(input.Length / rate)];
        for (var i = 0; i < result.Length; i++)
        {
            var pos = i * rate;
            var j = (int)pos;
            var next = Math.Min(j + 1, input.Length - 1);
            result[i] = (float)(input[j] + (input[next] - input[j]) * (pos - j));
        }
        return result;
    }

    /// <summary>
    /// Makes the channels <paramref name="outLength"/> samples long at the same pitch; each frame
    /// starts within <see cref="Search"/> samples of its even place, where it matches best what
    /// follows the previous frame (the first channel decides for all).
    /// </summary>
    private static float[][] Stretch(float[][] input, int outLength)
    {
        var length = input[0].Length;
        if (outLength == length || length == 0) return input;
        var inHop = OutHop * (double)length / outLength;
        var output = input.Select(_ => new double[outLength + FrameSize]).ToArray();
        var weight = new double[outLength + FrameSize];
        var first = input[0];
        float At(int i) => i >= 0 && i < length ? first[i] : 0f;
        for (int k = 0, previous = 0; k * OutHop < outLength; k++)
        {
            var start = (int)(k * inHop);
            if (k > 0)
            {
                var best = double.MinValue;
                var nominal = start;
                for (var candidate = Math.Max(0, nominal - Search); candidate <= nominal + Search; candidate++)
                {
                    double match = 0;
                    for (var n = 0; n < Search; n++) match += At(previous + OutHop + n) * At(candidate + n);
                    if (match > best) (best, start) = (match, candidate);
                }
            }
            previous = start;
            for (var n = 0; n < FrameSize; n++)
            {
                var w = 0.5 - 0.5 * Math.Cos(2 * Math.PI * n / FrameSize);
                var src = start + n;
                for (var c = 0; c < input.Length; c++)
                    output[c][k * OutHop + n] += (src < length ? input[c][src] : 0f) * w;
                weight[k * OutHop + n] += w;
            }
        }
        return output.Select(channel => Enumerable.Range(0, outLength)
            .Select(i => weight[i] > 1e-6 ? (float)(channel[i] / weight[i]) : 0f).ToArray()).ToArray();
    }
}

using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// Changes a WAV's tempo and pitch apart from each other: the pitch by resampling, the length by
/// overlap-adding Hann-windowed frames at another hop, so that the result lasts
/// length × tempo / targetTempo at the source's pitch moved by the given semitones.
/// </summary>
public class TimeStretch
{
    private const int FrameSize = 2048;
    private const int OutHop = FrameSize / 4;

    public void ChangeTempoAndPitch(string inputFile, string outputFile, double tempo, double targetTempo, double pitchSemitones)
    {
        float[][] channels;
        WaveFormat format;
        using (var reader = new AudioFileReader(inputFile))
        {
            format = reader.WaveFormat;
            var interleaved = new List<float>();
            var block = new float[format.SampleRate * format.Channels];
            int read;
            while ((read = reader.Read(block, 0, block.Length)) > 0)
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
        for (var c = 0; c < channels.Length; c++)
            channels[c] = Stretch(Resample(channels[c], pitch), pitch / speed);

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

    /// <summary>Makes the signal <paramref name="factor"/> times as long at the same pitch.</summary>
    private static float[] Stretch(float[] input, double factor)
    {
        if (Math.Abs(factor - 1.0) < 1e-9 || input.Length == 0) return input;
        var outLength = (int)(input.Length * factor);
        var output = new double[outLength + FrameSize];
        var weight = new double[outLength + FrameSize];
        var inHop = OutHop / factor;
        for (var k = 0; k * OutHop < outLength; k++)
        {
            var inStart = (int)(k * inHop);
            for (var n = 0; n < FrameSize; n++)
            {
                var w = 0.5 - 0.5 * Math.Cos(2 * Math.PI * n / FrameSize);
                var src = inStart + n;
                output[k * OutHop + n] += (src < input.Length ? input[src] : 0f) * w;
                weight[k * OutHop + n] += w;
            }
        }
        var result = new float[outLength];
        for (var i = 0; i < outLength; i++)
            result[i] = weight[i] > 1e-6 ? (float)(output[i] / weight[i]) : 0f;
        return result;
    }
}

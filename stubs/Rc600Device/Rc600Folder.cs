// Stands in for the looper (RC-600 / RC-505mkII): its USB drive's ROLAND folder with the memories, system, rhythm and WAV files.
using System.Reflection;
using System.Text;

namespace Rc600Device;

public static class Rc600Folder
{
    public const int MemoryCount = 99;

    /// <summary>One 4/4 measure at 120 BPM in samples: the factory memory's MASTER A 1200 and B 88200.</summary>
    public const int MeasureSamples = 88200;

    const int SampleRate = 44100;
    const int RhythmTrackSize = 40184;
    static readonly Assembly Editor = typeof(RC600_Editor.Classes.RcValueDef).Assembly;

    /// <summary>
    /// Writes ROLAND/DATA (SYSTEM1/2, MEMORY001A/B..099A/B from the editor's factory files, RHYTHM.RC0 with three
    /// user tracks) and ROLAND/WAVE (a one-measure WAV for each (memory, track) in wavs; by default memory 1, tracks
    /// 1 and 2) under root, and returns the ROLAND folder. model is "RC-600" or "RC-505MK2".
    /// </summary>
    public static string Create(string root, string model = "RC-600", params (int Memory, int Track)[] wavs)
    {
        var roland = Path.Combine(root, "ROLAND");
        var data = Directory.CreateDirectory(Path.Combine(roland, "DATA")).FullName;
        var wave = Directory.CreateDirectory(Path.Combine(roland, "WAVE")).FullName;
        if (wavs.Length == 0) wavs = [(1, 1), (1, 2)];
        var prefix = model == "RC-505MK2" ? "505" : "600";

        // The device writes each file twice, A/1 and B/2; the copy with the higher count is the current one.
        var system = Factory(prefix + "SYSTEM.RC0");
        File.WriteAllText(Path.Combine(data, "SYSTEM1.RC0"), WithCount(system, 2));
        File.WriteAllText(Path.Combine(data, "SYSTEM2.RC0"), WithCount(system, 1));

        var memory = Factory(prefix + "MEMORY.RC0");
        var factoryName = Fragment(memory, "<NAME>", "</NAME>");
        for (var m = 1; m <= MemoryCount; m++)
        {
            var id = $" id=\"{m - 1}\">";
            var xml = memory.Replace("<mem id=\"0\">", "<mem" + id).Replace("<ifx id=\"0\">", "<ifx" + id)
                .Replace("<tfx id=\"0\">", "<tfx" + id).Replace(factoryName, NameXml($"MEMORY{m:000}"));
            foreach (var (_, track) in wavs.Where(w => w.Memory == m))
            {
                // A recorded track: it has a WAV (W) of one measure (S) and loop length X.
                var trackXml = Fragment(xml, $"<TRACK{track}>", $"</TRACK{track}>");
                xml = xml.Replace(trackXml, trackXml.Replace("<S>0</S>", "<S>1</S>").Replace("<W>0</W>", "<W>1</W>")
                    .Replace("<X>0</X>", $"<X>{MeasureSamples}</X>"));
            }

            File.WriteAllText(Path.Combine(data, $"MEMORY{m:000}A.RC0"), WithCount(xml, 2));
            File.WriteAllText(Path.Combine(data, $"MEMORY{m:000}B.RC0"), WithCount(xml, 1));
        }

        WriteRhythm(Path.Combine(data, "RHYTHM.RC0"), "ROCK BEAT", "SHUFFLE", "HALF TIME");
        foreach (var (m, t) in wavs)
            WriteWav(Path.Combine(wave, $"{m:000}_{t}", $"{m:000}_{t}.WAV"));
        return roland;
    }

    static string Factory(string name)
    {
        using var stream = Editor.GetManifestResourceStream(Editor.GetManifestResourceNames().Single(n => n.EndsWith("." + name)));
        return new StreamReader(stream!).ReadToEnd();
    }

    static string Fragment(string xml, string start, string end)
    {
        var i = xml.IndexOf(start, StringComparison.Ordinal);
        return xml.Substring(i, xml.IndexOf(end, i, StringComparison.Ordinal) + end.Length - i);
    }

    static string WithCount(string xml, int count) => xml.Replace("<count>0001</count>", $"<count>{count:X4}</count>");

    /// <summary>The memory name as the device stores it: twelve children A..L, each a character code.</summary>
    static string NameXml(string name)
    {
        var sb = new StringBuilder("<NAME>\n");
        for (var i = 0; i < 12; i++)
            sb.Append($"\t<{(char)('A' + i)}>{(int)name.PadRight(12)[i]}</{(char)('A' + i)}>\n");
        return sb.Append("</NAME>").ToString();
    }

    /// <summary>
    /// RHYTHM.RC0: a 12-byte header whose bytes 8-11 hold the tracks' total size, then one 40184-byte slot a track:
    /// name, tempo and beat, ten part records, then 4-byte notes (note, velocity, ticks to the next note; 96 a beat).
    /// </summary>
    static void WriteRhythm(string path, params string[] names)
    {
        var file = new byte[12 + names.Length * RhythmTrackSize];
        BitConverter.GetBytes(names.Length * RhythmTrackSize).CopyTo(file, 8);
        byte[] bar = [36, 100, 0, 0, 42, 80, 96, 0, 42, 80, 96, 0, 38, 100, 0, 0, 42, 80, 96, 0, 42, 80, 0x80, 1];
        for (var i = 0; i < names.Length; i++)
        {
            var t = 12 + i * RhythmTrackSize;
            Encoding.ASCII.GetBytes(names[i]).CopyTo(file, t);
            BitConverter.GetBytes((short)120).CopyTo(file, t + 18);
            file[t + 20] = 4;
            file[t + 21] = 4;
            for (var p = 0; p < 10; p++)
            {
                var o = t + 22 + p * 16;
                BitConverter.GetBytes((short)1).CopyTo(file, o + 4);
                file[o + 14] = 0xE6;
                file[o + 15] = 0x01;
            }

            bar.CopyTo(file, t + 186);
        }

        File.WriteAllBytes(path, file);
    }

    /// <summary>A one-measure 440 Hz tone as the device records: 44.1 kHz stereo 32-bit float, padded by a JUNK
    /// chunk to a multiple of 512 bytes.</summary>
    static void WriteWav(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        const int dataBytes = MeasureSamples * 8;
        const int junk = (512 - (12 + 24 + 8 + 8 + dataBytes) % 512) % 512;
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8);
        w.Write(4 + 24 + 8 + junk + 8 + dataBytes);
        w.Write("WAVEfmt "u8);
        w.Write(16);
        w.Write((short)3);
        w.Write((short)2);
        w.Write(SampleRate);
        w.Write(SampleRate * 8);
        w.Write((short)8);
        w.Write((short)32);
        w.Write("JUNK"u8);
        w.Write(junk);
        w.Write(new byte[junk]);
        w.Write("data"u8);
        w.Write(dataBytes);
        for (var i = 0; i < MeasureSamples; i++)
        {
            var s = (float)(0.25 * Math.Sin(2 * Math.PI * 440 * i / SampleRate));
            w.Write(s);
            w.Write(s);
        }
    }
}

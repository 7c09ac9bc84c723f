/*
 * Converts audio files with NAudio: WAVs become 32-bit IEEE float, stereo, 44100 Hz WAVs, and
 * other formats are decoded to PCM WAV. ConvertWav runs up to four stages in a fixed order: bit
 * depth, float encoding, channels, then sample rate. Each stage writes a temporary WAV beside the
 * destination, and every stage but the last re-reads that file's header so later stages test the
 * new format. Both methods return false on failure and keep the exception in LastException.
 */
using NAudio.Wave.SampleProviders;
using NAudio.Wave;
using System;
using System.IO;

namespace RC600_Editor.Classes
{
    internal class WavConvertor
    {
        /// <summary>
        /// Holds the exception caught by the latest failing call. ConvertWav resets it to null when
        /// it starts, so it stays null after that method succeeds.
        /// </summary>
        public Exception LastException { get; set; }

        /// <summary>
        /// Returns true only when the destination file exists at the end. The wavInfo values are
        /// only starting defaults, since the source header overwrites them before any of them is
        /// tested.
        /// </summary>
        public bool ConvertWav(WavInfo wavInfo, string sourceFilePath, string destinationFilePath)
        {
            try
            {
                LastException = null;

                // Removing a stale destination matters for the final copy, which only takes the
                // temporary file when the destination is absent.
                if (File.Exists(destinationFilePath))
                    File.Delete(destinationFilePath);

                // Stays empty unless a stage runs, which lets the final step tell whether the
                // source can be copied unchanged.
                string tempFilePath = string.Empty;

                // Assume formats
                long wavBittDepth = wavInfo.BitsPerSample;
                int channels = wavInfo.Channels;
                long sampleRate = wavInfo.SampleRate;
                bool isIeeeFloat = wavInfo.IsIeeeFloat;
                string encoding = wavInfo.Encoding;

                using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                {
                    wavBittDepth = reader.WaveFormat.BitsPerSample;
                    channels = reader.WaveFormat.Channels;
                    sampleRate = reader.WaveFormat.SampleRate;
                    encoding = reader.WaveFormat.Encoding.ToString();
                }

                // Expands 8, 16 or 24-bit PCM to float samples. ToWaveProvider on a sample
                // provider produces IEEE float, so the output is 32-bit float and the next stage
                // is skipped.
                if (wavBittDepth != 32)
                {
                    tempFilePath = destinationFilePath + "_br.WAV";
                    using (WaveFileReader mediaReader = new WaveFileReader(sourceFilePath))
                    {
                        ISampleProvider provider = null;

                        if (wavBittDepth == 8) provider = new Pcm8BitToSampleProvider(mediaReader);
                        if (wavBittDepth == 16) provider = new Pcm16BitToSampleProvider(mediaReader);
                        if (wavBittDepth == 24) provider = new Pcm24BitToSampleProvider(mediaReader);

                        WaveFileWriter.CreateWaveFile(tempFilePath, provider.ToWaveProvider());
                    }

                    // Each later stage reads from the newest temporary file instead of the
                    // original source.
                    sourceFilePath = tempFilePath;

                    using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                    {
                        wavBittDepth = reader.WaveFormat.BitsPerSample;
                        channels = reader.WaveFormat.Channels;
                        sampleRate = reader.WaveFormat.SampleRate;
                        encoding = reader.WaveFormat.Encoding.ToString();
                    }
                }

                // Only 32-bit input that is not float reaches this stage. The conversion targets
                // 44100 Hz stereo float directly.
                if (encoding != "IeeeFloat")
                {
                    tempFilePath = destinationFilePath + "_fl.WAV";
                    using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                    {
                        using (var conversionStream = new WaveFormatConversionStream(WaveFormat.CreateIeeeFloatWaveFormat(44100, 2), reader))
                        {
                            WaveFileWriter.CreateWaveFile(tempFilePath, conversionStream);
                        }
                    }

                    sourceFilePath = tempFilePath;

                    using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                    {
                        channels = reader.WaveFormat.Channels;
                        sampleRate = reader.WaveFormat.SampleRate;
                        encoding = reader.WaveFormat.Encoding.ToString();
                    }
                }

                // A mono float file is duplicated into two identical channels.
                if (channels == 1)
                {
                    tempFilePath = destinationFilePath + "_ch.WAV";
                    using (var reader = new WaveFileReader(sourceFilePath))
                    {
                        var stereo = new MonoToStereoSampleProvider(reader.ToSampleProvider());
                        WaveFileWriter.CreateWaveFile(tempFilePath, stereo.ToWaveProvider());
                    }

                    sourceFilePath = tempFilePath;

                    using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                    {
                        wavBittDepth = reader.WaveFormat.BitsPerSample;
                        channels = reader.WaveFormat.Channels;
                        sampleRate = reader.WaveFormat.SampleRate;
                        encoding = reader.WaveFormat.Encoding.ToString();
                    }
                }

                // Resamples to 44100 Hz stereo float. For example, a 16-bit mono 48000 Hz file
                // goes through the _br, then _ch, then _sr stages, and _sr becomes the
                // destination. This stage does not update sourceFilePath because nothing reads it
                // afterwards.
                if (sampleRate != 44100)
                {
                    tempFilePath = destinationFilePath + "_sr.WAV";
                    using (WaveFileReader reader = new WaveFileReader(sourceFilePath))
                    {
                        var newFormat = WaveFormat.CreateIeeeFloatWaveFormat(44100, 2);
                        using (var resampler = new MediaFoundationResampler(reader, newFormat))
                        {
                            WaveFileWriter.CreateWaveFile(tempFilePath, resampler);
                        }
                    }
                }

                // The destination was deleted earlier, so the first branch copies the last stage's
                // output whenever any stage ran. An empty tempFilePath means the source already
                // had the target format, and it is copied unchanged.
                if ((!File.Exists(destinationFilePath)) && (File.Exists(tempFilePath)))
                    File.Copy(tempFilePath, destinationFilePath, true);
                else if (string.IsNullOrEmpty(tempFilePath))
                    File.Copy(sourceFilePath, destinationFilePath, true);

                // All four temporary names are checked, because any subset of the stages may have
                // run.
                if (File.Exists(destinationFilePath + "_br.WAV"))
                    File.Delete(destinationFilePath + "_br.WAV");

                if (File.Exists(destinationFilePath + "_fl.WAV"))
                    File.Delete(destinationFilePath + "_fl.WAV");

                if (File.Exists(destinationFilePath + "_sr.WAV"))
                    File.Delete(destinationFilePath + "_sr.WAV");

                if (File.Exists(destinationFilePath + "_ch.WAV"))
                    File.Delete(destinationFilePath + "_ch.WAV");

                return File.Exists(destinationFilePath);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            return false;
        }

        /// <summary>
        /// Media Foundation decodes any format it supports, and CreatePcmStream turns the output
        /// into PCM for the WAV writer. Unlike ConvertWav, this method does not reset LastException
        /// first.
        /// </summary>
        internal bool ConvertToWav(string sourceFilePath, string destinationFilePath)
        {
            try
            {
                using (var reader = new MediaFoundationReader(sourceFilePath))
                {
                    using (var pcmReader = WaveFormatConversionStream.CreatePcmStream(reader))
                    {
                        WaveFileWriter.CreateWaveFile(destinationFilePath, pcmReader);
                    }
                }
                return File.Exists(destinationFilePath);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            return false;
        }
    }
}

/*
 * Static helpers that rewrite WAV files with NAudio: converting mp3/m4a to WAV, mixing tracks into
 * one file, joining files end to end, trimming or looping to an exact sample length, padding to a
 * 512-byte multiple, time-stretching and normalizing. Most steps read from temporary copies, so no
 * reader is open on a path that is being written. The public entry points that catch errors store
 * them in the shared static LastException instead of throwing, and callers check it afterwards.
 * ConcatenateWavFiles over file names and the Trim and Loop helpers let exceptions propagate to
 * the method that called them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using static Microsoft.Maui.Controls.VisualStateManager;

namespace RC600_Editor.Classes {
    public class WavHelper {
        /// <summary>
        /// All methods share this one static value, and calls running at once overwrite each
        /// other's. Only CombineWavFiles and the WavPart overload of ConcatenateWavFiles reset it
        /// to null first. ConvertToWav always copies the converter's value, and the other catching
        /// methods set it only on failure, so an older error can remain after a later success.
        /// </summary>
        public static Exception LastException { get; private set; }

        /// <summary>
        /// Only names ending in mp3 or m4a, in any case, are converted; any other name, including a
        /// .wav, returns null. The output goes beside the source, e.g. C:\a\song.mp3 becomes
        /// C:\a\song_converted.WAV. A failed conversion returns null, with the converter's
        /// exception in LastException. If Path.GetDirectoryName yields null, as for a root path,
        /// InvalidOperationException is thrown to the caller.
        /// </summary>
        public static string ConvertToWav(string sourceFileName) {
            if (sourceFileName.EndsWith("mp3", StringComparison.OrdinalIgnoreCase) ||
                sourceFileName.EndsWith("m4a", StringComparison.OrdinalIgnoreCase)) {
                string srcExtension = Path.GetExtension(sourceFileName);
                string convertedFileName = Path.Combine(
                    Path.GetDirectoryName(sourceFileName) ?? throw new InvalidOperationException(), Path.GetFileNameWithoutExtension(sourceFileName) + "_converted.WAV");
                WavConvertor wavConvertor = new WavConvertor();
                bool converted = wavConvertor.ConvertToWav(sourceFileName, convertedFileName);
                LastException = wavConvertor.LastException;
                if (!converted)
                    return null;
                return convertedFileName;
            }

            return null;
        }

        /// <summary>
        /// Works in two passes over the files whose Exists is true, skipping missing ones in both.
        /// The first pass finds the longest sample count and the highest PlayLevel. The second
        /// loops shorter files up to that length and scales each by PlayLevel / maxPlayLevel, so
        /// the loudest track stays at 1.0; levels 100 and 50 give volumes 1.0 and 0.5. Any
        /// exception ends up in LastException.
        /// </summary>
        public static void CombineWavFiles(List<WavFile> wavFiles, string outputFile) {
            try {
                LastException = null;
                long maxSamples = long.MinValue;
                int maxPlayLevel = int.MinValue;
                List<string> loopedFiles = new List<string>();
                foreach (WavFile wavFile in wavFiles.Where(wf => wf.Exists == true)) {
                    maxSamples = Math.Max(maxSamples,wavFile.WavInfo.SampleCount);
                    maxPlayLevel = Math.Max(maxPlayLevel,wavFile.PlayLevel);
                }
                List<IWaveProvider> waveProviders = new List<IWaveProvider>();
                List<WaveFileReader> readers = new List<WaveFileReader>();
                try {
                    foreach (WavFile wavFile in wavFiles) {
                        if (wavFile.Exists != true)
                            continue;
                        string fileName = wavFile.FileLocation;
                        // Looping writes a separate "looped_" copy, leaving the source unchanged;
                        // the copy is recorded so the finally block deletes it.
                        if (wavFile.WavInfo.SampleCount < maxSamples) {
                            fileName = LoopWavFileBySampleLength(fileName, maxSamples);
                            loopedFiles.Add(fileName);
                        }

                        WaveFileReader reader = new WaveFileReader(fileName);
                        readers.Add(reader);
                        VolumeSampleProvider volProvider = new VolumeSampleProvider(reader.ToSampleProvider()) { Volume = (float)wavFile.PlayLevel / (float)maxPlayLevel };
                        waveProviders.Add(volProvider.ToWaveProvider());
                    }

                    // MixingWaveProvider32 takes only 32-bit IEEE float inputs of one format,
                    // which the ToSampleProvider and ToWaveProvider round trip supplies; the mixed
                    // file is therefore written as float.
                    MixingWaveProvider32 mixer = new MixingWaveProvider32(waveProviders);
                    WaveFileWriter.CreateWaveFile(outputFile, mixer);
                }
                finally {
                    // Disposing the wrapped provider does not reach the WaveFileReader beneath it,
                    // so the readers are disposed directly before the looped files are deleted.
                    foreach (IWaveProvider provider in waveProviders)
                        (provider as IDisposable)?.Dispose();
                    foreach (WaveFileReader openReader in readers)
                        openReader.Dispose();
                    foreach (string loopedFile in loopedFiles)
                        File.Delete(loopedFile);
                }
            }
            catch (Exception ex) {
                LastException = ex;
            }
        }

        /// <summary>
        /// Joins the files in list order, and the same path may appear several times, each with its
        /// own reader. volume is a percentage: -1, the default, or anything lower leaves samples
        /// unchanged, 50 gives 0.5, and 0 mutes. ConcatenatingSampleProvider rejects inputs whose
        /// formats differ. The readers are disposed only after the output is fully written, because
        /// the providers read from them until then. Exceptions are not caught here.
        /// </summary>
        public static void ConcatenateWavFiles(List<string> inputFiles, string outputFile, double volume=-1) {
            var readers = new List<WaveFileReader>();
            var providers = new List<ISampleProvider>();

            foreach (var file in inputFiles) {
                var reader = new WaveFileReader(file);
                readers.Add(reader);
                ISampleProvider provider = reader.ToSampleProvider();
                if (volume > -1) {
                    provider = new VolumeSampleProvider(reader.ToSampleProvider()) { Volume=(float)volume/100f }; 
                }
                providers.Add(provider);
            }
            
            var concat = new ConcatenatingSampleProvider(providers);
            WaveFileWriter.CreateWaveFile(outputFile, concat.ToWaveProvider());

            // Cleanup
            foreach (var reader in readers)
                reader.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool task, and errors go to LastException, so the returned task
        /// completes without faulting. Each part is copied to a temp file, trimmed or looped to
        /// PartSamples, and its volume points are shifted by the running start time: after parts of
        /// 2.0 s and 3.5 s, a point at 1.0 s in the third part lands at 6.5 s. The parts are then
        /// joined, the shifted points are applied through VolumeTrackingSampleProvider, and the
        /// result is padded to 512 bytes.
        /// </summary>
        public static Task ConcatenateWavFiles(List<WavPart> wavParts, string outputFile) {
            return Task.Run(() => {
                try {
                    LastException = null;
                    List<string> parts = new List<string>();
                    List<WavVolumePoint> wavVolumePoints=new List<WavVolumePoint>();
                    float currentTimeInSeconds = 0f;
                    foreach (WavPart wavPart in wavParts) {
                        string inputFile = wavPart.FileName;
                        long partSamples = wavPart.PartSamples;
                        // A part with no file is silence as long as the part, in the 44.1 kHz
                        // stereo float format that imported WAVs are converted to.
                        if (string.IsNullOrEmpty(inputFile)) {
                            inputFile = Path.GetTempFileName();
                            using (var silence = new WaveFileWriter(inputFile, WaveFormat.CreateIeeeFloatWaveFormat(WavPart.SampleRate, 2)))
                                silence.WriteSamples(new float[partSamples * 2], 0, (int)partSamples * 2);
                        }
                        // Trimming and looping work on a temp copy so the caller's file is never
                        // modified. Generated silence is deleted at once because only its copy is
                        // used from here on.
                        string tempWavFile = Path.GetTempFileName();
                        File.Copy(inputFile, tempWavFile,true);
                        if (inputFile != wavPart.FileName)
                            File.Delete(inputFile);
                        TrimOrLoopWavFileBySampleLength(tempWavFile, partSamples);
                        parts.Add(tempWavFile);
                        wavVolumePoints.AddRange(wavPart.VolumePoints.Select(vp => new WavVolumePoint(vp.TimeInSeconds + currentTimeInSeconds, vp.Volume)));
                        currentTimeInSeconds += wavPart.PartDuration;
                    }

                    string theFullWav = Path.GetTempFileName();
                    WavHelper.ConcatenateWavFiles(parts, theFullWav, volume: -1);
                    // The intermediate full file joins the parts list so the same cleanup loop
                    // deletes it.
                    parts.Add(theFullWav);

                    WaveFileReader reader = new WaveFileReader(theFullWav);
                    VolumeTrackingSampleProvider vtsp = new VolumeTrackingSampleProvider(reader.ToSampleProvider(), wavVolumePoints);
                    WaveFileWriter.CreateWaveFile(outputFile, vtsp.ToWaveProvider());
                    reader.Dispose();
                    PackWavFile512(outputFile);
                    foreach (string wavFile in parts) {
                        File.Delete(wavFile);
                    }
                }
                catch (Exception ex) {
                    LastException = ex;
                }
            });
        }

        /// <summary>
        /// Creates a "looped_" file beside the source, overwriting any earlier one, by repeating
        /// the whole file until it reaches the target and then trimming the excess. With 30,000
        /// samples and a target of 100,000, four copies give 120,000, which is cut to 100,000. The
        /// caller owns and deletes the returned file.
        /// </summary>
        public static string LoopWavFileBySampleLength(string fileName, long targetSampleCount) {
            WaveFileReader reader = new WaveFileReader(fileName);
            double duration = reader.TotalTime.TotalSeconds;
            // Convert.ToInt32 throws if the file holds more samples than an int can store. A file
            // with zero samples would never reach the target, so it is rejected.
            int sampleCount = Convert.ToInt32(reader.SampleCount);
            reader.Dispose();
            if (sampleCount <= 0 && targetSampleCount > 0)
                throw new InvalidDataException("The file holds no samples to loop: " + fileName);
            List<string> filesToLoop = new List<string>();
            int length = 0;
            while (length < targetSampleCount) {
                filesToLoop.Add(fileName);
                length=length+sampleCount;
            }
            fileName = Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, "looped_"+Path.GetFileName(fileName));
            ConcatenateWavFiles(filesToLoop, fileName);
            TrimWavFileBySampleLength(fileName, targetSampleCount);
            return fileName;
        }

        /// <summary>
        /// Appends bytes until the file length is a multiple of 512. When more than 8 bytes are
        /// needed, it writes a JUNK chunk header whose size field counts the remaining zeros. A
        /// 1,000-byte file has remainder 488 and needs 24 bytes: 8 header bytes and 16 zeros make
        /// 1,024. At 8 bytes or fewer only zeros are written, e.g. 1,020 gets 4 zeros.
        /// </summary>
        public static void PackWavFile512(string fileName) {
            int SECTOR_SIZE = 512;
            try
            {
                FileInfo fi = new FileInfo(fileName);
                long currentSize = fi.Length;

                long remainder = currentSize % SECTOR_SIZE;
                if (remainder == 0) return; // Already aligned

                long bytesToPad = SECTOR_SIZE - remainder;
                if (bytesToPad == 0) return;

                using (FileStream fs = fi.Open(FileMode.Append, FileAccess.Write))
                {
                    // Create JUNK Chunk if big enough
                    if (bytesToPad > 8)
                    {
                        byte[] junkId = System.Text.Encoding.ASCII.GetBytes("JUNK");
                        bytesToPad -= 8; // Subtract 8 bytes for the ID and Size fields
                        byte[] junkSize = BitConverter.GetBytes((int)bytesToPad);

                        fs.Write(junkId, 0, 4);
                        fs.Write(junkSize, 0, 4);
                    }

                    // Fill the remainder with silence
                    // 16-bit Stereo silence is just 0x00 bytes
                    for (long i = 0; i < bytesToPad; i++)
                    {
                        fs.WriteByte(0x00);
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// Rewrites the file in place through TrimSampleProvider, but only when it is longer than
        /// the target or an offset is given; a shorter file is left as is and never padded. The
        /// reader works on a .tmp copy because CreateWaveFile overwrites the original path.
        /// </summary>
        public static void TrimWavFileBySampleLength(string fileName,
            long targetSampleCount, long initialOffsetSamples = 0) {
            WaveFileReader reader = new WaveFileReader(fileName);
            double duration = reader.TotalTime.TotalSeconds;
            long sampleCount=reader.SampleCount;
            reader.Dispose();
            string tempFileName = fileName + ".tmp";
            if (sampleCount > targetSampleCount || initialOffsetSamples > 0) {
                File.Copy(fileName, tempFileName, true);
                reader = new WaveFileReader(tempFileName);
                var trimmed = new TrimSampleProvider(reader.ToSampleProvider(), 
                    targetSampleCount, initialOffsetSamples);
                WaveFileWriter.CreateWaveFile(fileName, trimmed.ToWaveProvider());
                reader.Dispose();
                File.Delete(tempFileName);
            }
        }

        /// <summary>
        /// Brings a file to the target length in place: a longer file, or any nonzero offset, goes
        /// to trimming even when the file is shorter; a shorter file is looped and copied back over
        /// itself; an equal length with no offset leaves it untouched.
        /// </summary>
        public static void TrimOrLoopWavFileBySampleLength(string fileName,
            long targetSampleCount, long initialOffsetSamples=0) {
            WaveFileReader reader = new WaveFileReader(fileName);
            double duration = reader.TotalTime.TotalSeconds;
            long sampleCount=reader.SampleCount;
            reader.Dispose();
            if (sampleCount > targetSampleCount || initialOffsetSamples > 0) {
                TrimWavFileBySampleLength(fileName, targetSampleCount, initialOffsetSamples);
            } else {
                if (sampleCount < targetSampleCount) {
                    string loopedFile = LoopWavFileBySampleLength(fileName,targetSampleCount);
                    File.Copy(loopedFile, fileName,true);
                    File.Delete(loopedFile);
                }
            }
        }

        /// <summary>
        /// Cuts the requested beat range, adds silence before it when the start beat is negative,
        /// then changes tempo and pitch into newFilename. From and to are swapped when given in
        /// reverse order. All work uses temp copies, so pItem.FileName is never modified; errors go
        /// to LastException.
        /// </summary>
        internal static void TimeStretchWavFile(PaletteItem pItem, string newFilename) {
            try {
                string sourceFile = pItem.FileName;
                string tempFile;
                bool deleteSourceFile = false;
                if (pItem.TargetBeatFrom != 0 || pItem.TargetBeatTo != pItem.TotalBeats) {
                    double toBeat = Math.Max(pItem.TargetBeatFrom, pItem.TargetBeatTo);
                    double fromBeat = Math.Min(pItem.TargetBeatFrom, pItem.TargetBeatTo);
                    double toBeatCurated=toBeat * pItem.BeatDuration;
                    double fromBeatCurated = fromBeat * pItem.BeatDuration;
                    // The trim target is the length from the (non-negative) start offset to the
                    // end beat. TrimSampleProvider receives it together with the offset.
                    long offsetSamples = (long)(fromBeat * pItem.SamplesPerBeat);
                    // With SamplesPerBeat 22,050, beats 2 to 6 give an offset of 44,100 and a
                    // length of 132,300 − 44,100 = 88,200. For beats −1 to 4 the offset is clamped
                    // to 0 and the length covers beats 0 to 4; the silence added below supplies
                    // the missing beat.
                    long subSectionLength = (long)(toBeat * pItem.SamplesPerBeat) - Math.Max(offsetSamples, 0);

                    if (fromBeatCurated>0 || toBeatCurated<pItem.Duration) {
                        tempFile = Path.GetTempFileName();
                        File.Copy(sourceFile, tempFile, true);
                        TrimOrLoopWavFileBySampleLength(tempFile, subSectionLength, Math.Max(offsetSamples, 0));
                        sourceFile = tempFile;
                        deleteSourceFile = true;
                    }

                    if (fromBeatCurated<0) {
                        // first generate a file containing silence until first beat
                        string silentFile = Path.GetTempFileName();
                        WaveFileReader reader = new WaveFileReader(sourceFile);
                        // The silence is the source's own opening at volume 0, so it has the
                        // source's format, which concatenation needs. Take stops at the end of the
                        // source, so the silence is never longer than the source.
                        var firstBeat = reader.ToSampleProvider().Take(TimeSpan.FromSeconds(fromBeatCurated * -1));
                        VolumeSampleProvider volProvider = new VolumeSampleProvider(firstBeat) { Volume = 0 };
                        WaveFileWriter.CreateWaveFile(silentFile, volProvider.ToWaveProvider());
                        reader.Dispose();
                            

                        // then concatenate two audio files
                        tempFile = Path.GetTempFileName();
                        ConcatenateWavFiles(new List<string> {silentFile, sourceFile}, tempFile);
                        // delete the silent file
                        File.Delete(silentFile);
                        if (deleteSourceFile)
                            File.Delete(sourceFile);
                        sourceFile = tempFile;
                        deleteSourceFile = true;
                    }
                }
                tempFile = Path.GetTempFileName();
                File.Copy(sourceFile, tempFile, true);
                TimeStretch stretch = new TimeStretch();
                stretch.ChangeTempoAndPitch(tempFile, newFilename, pItem.Tempo, 
                    pItem.TargetTempo, pItem.TargetPitchSemitones);
                File.Delete(tempFile);
                if (deleteSourceFile) {
                    File.Delete(sourceFile);
                }
            } catch (Exception ex) {
                LastException = ex;
            }
        }

        /// <summary>
        /// Reading comes from a temp copy, so newFilename may be the same path as fileName. Errors
        /// go to LastException.
        /// </summary>
        public static void NormalizeWavFile(string fileName, string newFilename) {
            try {
                string tempFile = Path.GetTempFileName();
                File.Copy(fileName, tempFile,true);
                WaveFileReader reader = new WaveFileReader(tempFile);
                NormalizeSampleProvider normalizeProvider = new NormalizeSampleProvider(reader.ToSampleProvider());
                WaveFileWriter.CreateWaveFile(newFilename, normalizeProvider.ToWaveProvider());
                reader.Dispose();
                File.Delete(tempFile);
            }
            catch (Exception ex) {
                LastException = ex;
            }
        }
    }
}

/*
 * Describes one span of the output track, played from a single source file, with a volume
 * envelope. EvaluateSlot folds slots in order. A slot with a palette item starts a new part, and a
 * slot without one extends the previous part. Durations come from the fixed 44100 rate, so 88200
 * samples are 2.0 s.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;

namespace RC600_Editor.Classes;
public class WavPart {
    public WavPart(string? fileName, long wavSamples, long partSamples ) {
        FileName = fileName;
        WavSamples=wavSamples;
        PartSamples = partSamples;
        WavDuration=wavSamples/(float)SampleRate;
        PartDuration = partSamples / (float)SampleRate;
    }
    public bool Exists => !string.IsNullOrWhiteSpace(FileName) && File.Exists(FileName);
    /// <summary>
    /// The volume changes within the part only when it has more than one point.
    /// </summary>
    public bool HasVolumeChange => VolumePoints.Count > 1;
    /// <summary>
    /// With no points, these volume properties report 0.
    /// </summary>
    public float VolumeStart => VolumePoints.Count > 0 ? VolumePoints[0].Volume : 0f;
    public float VolumeEnd => VolumePoints.Count > 0 ? VolumePoints[VolumePoints.Count - 1].Volume : 0f;
    public float VolumeChange => VolumeEnd - VolumeStart;
    public float MaxVolume => VolumePoints.Count > 0 ? VolumePoints.Max(p => p.Volume) : 0f;
    public float MinVolume => VolumePoints.Count > 0 ? VolumePoints.Min(p => p.Volume) : 0f;

    public string? FileName { get; set; }
    public float WavDuration { get; set; }
    public float PartDuration { get; set; }
    public long WavSamples { get; set; }
    public long PartSamples { get; set; }

    public List<WavVolumePoint> VolumePoints { get; set; }=new List<WavVolumePoint>();

    public const int SampleRate = 44100;

    /// <summary>
    /// The first slot always gets a start point, even when PlayLevelStartEnabled is false, and its
    /// file may be null. Levels are percentages, so 80 becomes 0.8. End points sit epsilon before
    /// the slot boundary, so a following slot's start point at the boundary stays distinct and
    /// gives a step.
    /// </summary>
    internal static WavPart EvaluateSlot(WavPart inputPart, WavSlot wavSlot) {
        float epsilon= 0.000001f;
        WavPart wavPart;
        if (inputPart == null) {
            wavPart = new WavPart(wavSlot.PaletteItem?.FileName, wavSlot.WavSamples,wavSlot.SlotSamples);
            wavPart.AddVolumePoint(new WavVolumePoint {
                TimeInSeconds = 0,
                Volume = wavSlot.PlayLevelStart / 100f,
            });
            if (wavSlot.PlayLevelEndEnabled)
                wavPart.AddVolumePoint(new WavVolumePoint {
                    TimeInSeconds = wavSlot.SlotDuration - epsilon,
                    Volume = wavSlot.PlayLevelEnd / 100f,
                });
        }
        else {
            if (wavSlot.HasPaletteItem) {
                wavPart = new WavPart(wavSlot.PaletteItem.FileName, wavSlot.WavSamples,wavSlot.SlotSamples);
                if (wavSlot.PlayLevelStartEnabled)
                    wavPart.AddVolumePoint(new WavVolumePoint {
                        TimeInSeconds = 0,
                        Volume = wavSlot.PlayLevelStart / 100f,
                    });

                if (wavSlot.PlayLevelEndEnabled)
                    wavPart.AddVolumePoint(new WavVolumePoint {
                        TimeInSeconds = wavSlot.SlotDuration - epsilon,
                        Volume = wavSlot.PlayLevelEnd / 100f,
                    });

            }
            else {
                // Extending mutates and returns inputPart. PartDuration and PartSamples grow, but
                // WavDuration does not.
                wavPart = inputPart; // from here wavPart==inputPart but is easier to write

                // The start point is placed at the old end, before PartDuration grows.
                if (wavSlot.PlayLevelStartEnabled)
                    wavPart.AddVolumePoint(new WavVolumePoint {
                        TimeInSeconds = wavPart.PartDuration,   
                        Volume = wavSlot.PlayLevelStart / 100f,
                    });
                wavPart.PartDuration += wavSlot.SlotDuration;
                wavPart.PartSamples += wavSlot.SlotSamples;

                if (wavSlot.PlayLevelEndEnabled) {                  
                    wavPart.AddVolumePoint(new WavVolumePoint {
                        TimeInSeconds = wavPart.PartDuration-epsilon,
                        Volume = wavSlot.PlayLevelEnd / 100f,
                    });
                }
            }
        }
        return wavPart;
    }

    private void AddVolumePoint(WavVolumePoint wavVolumePoint) {
        VolumePoints.Add(wavVolumePoint);
    }
}

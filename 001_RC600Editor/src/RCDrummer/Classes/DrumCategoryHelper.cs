/*
 * Maps a rhythm note number to a drum category and each category to a drawing colour;
 * GetColorForNote chains the two to give a note's colour.
 */
using Microsoft.Maui.Graphics;

namespace RC600_Editor.RCDrummer.Classes;

/// <summary>
/// The kit category of a rhythm note (General MIDI percussion numbers; note 0 is the metronome)
/// and the colour each category is drawn in.
/// </summary>
public static class DrumCategoryHelper
{
    /// <summary>
    /// The listed numbers are checked before the 60-81 range; numbers in neither, such as 54 or 56,
    /// fall to Misc, as do negative ones.
    /// </summary>
    public static DrumCategory GetCategory(int note) => note switch
    {
        0 or 33 or 34 => DrumCategory.Metronome,
        35 or 36 => DrumCategory.BassDrum,
        37 or 38 or 40 => DrumCategory.Snare,
        39 => DrumCategory.Clap,
        42 or 44 or 46 => DrumCategory.HiHat,
        41 or 43 or 45 or 47 or 48 or 50 => DrumCategory.Tom,
        49 or 51 or 52 or 53 or 55 or 57 or 59 => DrumCategory.Cymbal,
        >= 60 and <= 81 => DrumCategory.Latin,
        _ => DrumCategory.Misc,
    };

    public static Color GetColorForCategory(DrumCategory category) => category switch
    {
        DrumCategory.BassDrum => Colors.OrangeRed,
        DrumCategory.Snare => Colors.Gold,
        DrumCategory.HiHat => Colors.DeepSkyBlue,
        DrumCategory.Tom => Colors.MediumSeaGreen,
        DrumCategory.Cymbal => Colors.MediumPurple,
        DrumCategory.Clap => Colors.HotPink,
        DrumCategory.Metronome => Colors.Silver,
        DrumCategory.Latin => Colors.Tan,
        _ => Colors.SlateGray,
    };

    /// <summary>
    /// For example note 38 gives Snare and then Gold; note 54 gives Misc and SlateGray.
    /// </summary>
    public static Color GetColorForNote(int note) => GetColorForCategory(GetCategory(note));
}

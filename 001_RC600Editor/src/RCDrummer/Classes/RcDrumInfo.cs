/*
 * Defines two enumerations used as value sets: a rhythm feel with four members and a drum category
 * with nine.
 */
namespace RC600_Editor.RCDrummer.Classes
{
     public enum RhythmFeel
     {
          Straight,
          Triplet,
          OddStraight,
          Hybrid
     }

     public enum DrumCategory
     {
          BassDrum,
          Snare,
          HiHat,
          Tom,
          Cymbal,
          Clap,
          Metronome,
          Latin,
          Misc
     }
}

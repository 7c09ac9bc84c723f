// Stands in for Syncfusion.Drawing.Color: the named colours DocumentGenerator fills cells and fonts with.
namespace Syncfusion.Drawing
{
    public readonly struct Color
    {
        internal readonly System.Drawing.Color Value;

        private Color(System.Drawing.Color value) => Value = value;

        public static Color DarkRed => new(System.Drawing.Color.DarkRed);
        public static Color IndianRed => new(System.Drawing.Color.IndianRed);
        public static Color LightGoldenrodYellow => new(System.Drawing.Color.LightGoldenrodYellow);
    }
}

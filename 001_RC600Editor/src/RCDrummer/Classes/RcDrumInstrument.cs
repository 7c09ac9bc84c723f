using Microsoft.Maui.Graphics;

namespace RC600_Editor.RCDrummer.Classes;

/// <summary>A drum sound a row can play: its note, name and kit category.</summary>
public class RcDrumInstrument
{
    public RcDrumInstrument(int note, string name)
    {
        Note = note;
        Name = name;
        Category = DrumCategoryHelper.GetCategory(note);
    }

    public int Note { get; }
    public string Name { get; }
    public DrumCategory Category { get; }
    public Color CategoryColor => DrumCategoryHelper.GetColorForCategory(Category);

    public override string ToString() => Name;
}

using RC600_Editor.RCDrummer.Models.Playback;
using RC600_Editor.RCDrummer.ViewModels;
using RC600_Editor.Services;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumGridView : ContentView
{
    private sealed partial class LayoutState
    {
    }
}

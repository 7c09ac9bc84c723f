namespace RC600_Editor.Views;

/// <summary>The track WAVs of a memory, in the task view.</summary>
public partial class WavContentView : ContentView
{
    public WavContentView() => InitializeComponent();
}

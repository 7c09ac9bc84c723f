namespace RC600_Editor.Views;

/// <summary>The audio manager (route "AudioPage"): the selected memory's track WAVs.</summary>
public partial class AudioPage : ContentView
{
    public AudioPage() => InitializeComponent();
}

namespace RC600_Editor.Views;

/// <summary>The audio manager (route "AudioPage").</summary>
public partial class AudioPage : ContentView
{
    public AudioPage() => InitializeComponent();
}

namespace RC600_Editor.Views;

/// <summary>The video search (route "Video").</summary>
public partial class VideoPage : ContentView
{
    public VideoPage() => InitializeComponent();
}

namespace RC600_Editor.Views;

/// <summary>The system file's settings: its section groups and values, save and revert.</summary>
public partial class SystemPage : ContentView
{
    public SystemPage() => InitializeComponent();
}

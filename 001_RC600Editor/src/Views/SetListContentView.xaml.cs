namespace RC600_Editor.Views;

/// <summary>One set list of the set manager.</summary>
public partial class SetListContentView : ContentView
{
    public SetListContentView() => InitializeComponent();
}

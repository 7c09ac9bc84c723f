namespace RC600_Editor.Views;

/// <summary>The value editor of a memory or of the system file.</summary>
public partial class SectionGroupsView : ContentView
{
    public SectionGroupsView() => InitializeComponent();
}

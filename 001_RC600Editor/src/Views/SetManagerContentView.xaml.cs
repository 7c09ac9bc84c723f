using System.Runtime.CompilerServices;
using RC600_Editor.ViewModels;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class SetManagerContentView : ContentView
{
    public SetManagerContentView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Call when this screen becomes visible, so the memory list scrolls to the selected memory.
    /// </summary>
    internal void NavigatedTo()
    {
        memoryCollectionContentView.ScrollToSelected();
    }

    /// <summary>Puts the selected memory's file on the clipboard, for a set list to paste.</summary>
    private async void OnCopyLocationClicked(object sender, EventArgs e)
    {
        if (BindingContext is MainViewModel { ConnectedDrive.SelectedMemoryLocation: { } memory })
            await Clipboard.Default.SetTextAsync(memory.FileName);
    }
}

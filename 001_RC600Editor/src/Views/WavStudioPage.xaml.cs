using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class WavStudioPage : ContentView, IHostedView
{
    /// <summary>
    /// Builds the XAML-declared controls; handlers must not touch them before this call.
    /// </summary>
    public WavStudioPage() => InitializeComponent();
}

using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class WavStudioPage : ContentView, IHostedView
{
    private sealed partial class hp;
}

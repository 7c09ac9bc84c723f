using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class WavStudioPage : ContentView, IHostedView
{
}

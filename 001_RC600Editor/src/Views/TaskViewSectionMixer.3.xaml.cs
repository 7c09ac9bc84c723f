using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

/// <summary>
/// Reusable Task Mixer view.
/// </summary>
public partial class TaskViewSectionMixer : ContentView
{
}

/*
 * Code-behind for a content view section that only builds its markup-defined content.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class TaskViewSectionPedals : ContentView
{
    public TaskViewSectionPedals()
    {
        InitializeComponent();
    }
}

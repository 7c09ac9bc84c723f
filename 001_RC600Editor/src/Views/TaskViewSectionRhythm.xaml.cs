/*
 * Code-behind that only initializes its markup; this section adds no logic of its own.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class TaskViewSectionRhythm : ContentView
{
    public TaskViewSectionRhythm()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for a MAUI ContentView whose constructor only loads its XAML-declared layout.
 */
using Microsoft.Maui.Controls;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class TaskViewSectionCommon : ContentView
{
    public TaskViewSectionCommon()
    {
        InitializeComponent();
    }
}

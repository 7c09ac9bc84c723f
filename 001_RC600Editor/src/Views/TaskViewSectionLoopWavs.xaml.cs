/*
 * Code-behind for a view section; constructing it loads the layout declared in XAML.
 */
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class TaskViewSectionLoopWavs
{
    public TaskViewSectionLoopWavs()
    {
        InitializeComponent();
    }

}

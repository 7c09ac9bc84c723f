/*
 * Code-behind whose constructor builds the view's contents from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace RC600_Editor.Views;

public partial class TaskViewSectionFX
{
    public TaskViewSectionFX()
    {
        InitializeComponent();
    }
}

using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Views;

public partial class TaskViewSectionRouting : ContentView, INotifyPropertyChanged
{

    /// <summary>
    /// The route map sits in a horizontal scroll view, so wide maps scroll.
    /// </summary>
    public TaskViewSectionRouting()
    {
        InitializeComponent();
    }
}

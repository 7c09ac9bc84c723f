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
        // The route map sets its own context (the memory wrapped in a RouteMapViewModel), which then
        // no longer follows this view's; each memory this view is given is handed on to it.
        BindingContextChanged += (_, _) => routeMapView.BindingContext = BindingContext;
    }
}

/*
 * Code-behind for a content view whose constructor just loads its XAML layout.
 */
using RC600_Editor.ViewModels;




namespace RC600_Editor.Views;



public partial class TrackView : ContentView

{

    public TrackView()

    {

        InitializeComponent();
    }
}

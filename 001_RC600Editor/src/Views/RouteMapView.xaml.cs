using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class RouteMapView : Grid
{
	public RouteMapView()
	{
		InitializeComponent();
		BindingContextChanged += View_BindingContextChanged;
	}

	/// <summary>
	/// Replacing BindingContext here raises this event again; the second pass sees a
	/// RouteMapViewModel and returns, so wrapping happens once.
	/// </summary>
	private void View_BindingContextChanged(object? sender, EventArgs e)
	{
		// If we are given a full ViewModel, do nothing (use it)
		if (BindingContext is RouteMapViewModel _)
			return;

		// If we are given just the Model, wrap it inside a new ViewModel
		if (BindingContext is RcFile file)
			BindingContext = new RouteMapViewModel(file);
	}
}

#pragma warning disable CS8669
#pragma warning disable CS1587
#pragma warning disable CS1591
#pragma warning disable 1587
#nullable disable
using SkiaSharp;
using SkiaSharp.Views.Maui;


using RC600_Editor.Views;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.ListView;
using RC600_Editor.ViewModels;
using RC600_Editor.Classes;
using RC600_Editor.Controllers;
using RC600_Editor.Views.Parameters;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Syncfusion.Maui.Rotator;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Expander;
using Syncfusion.Maui.TreeView;

namespace RC600_Editor.Views;

public partial class WavStudioPage : ContentView, IHostedView
{
	/// <summary>
	/// Hosted view for the wave studio area; all setup beyond building the XAML tree is deferred to
	/// the Loaded handler, so construction itself touches no audio or page state.
	/// </summary>
	public WavStudioPage()
	{
		InitializeComponent();
		// Handlers are wired after InitializeComponent so the named elements they use already
		// exist when Loaded or Unloaded fires.
		Loaded += WavStudioPage_Loaded;
		Unloaded += WavStudioPage_Unloaded;
	}
}

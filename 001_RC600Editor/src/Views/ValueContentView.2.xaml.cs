using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.TreeView;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.TreeView.Engine;
using Syncfusion.Maui.Popup;


namespace RC600_Editor.Views;

public partial class ValueContentView : ContentView
{
	private sealed partial class gp
	{
		public gp()
		{
		}
	}
}

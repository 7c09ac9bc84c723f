/*
 * Defines a MAUI content view whose constructor builds its contents.
 */
using Microsoft.Maui.Controls;
namespace RC600_Editor.Views
{
	public partial class NotConnectedView : ContentView
	{
		public NotConnectedView()
		{
			// Creates the view's declared child elements.
			InitializeComponent();
		}
	}
}

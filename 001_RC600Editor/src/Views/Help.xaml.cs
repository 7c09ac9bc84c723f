/*
 * A help content view whose elements are built from its paired XAML markup when constructed.
 */
namespace RC600_Editor.Views;

public partial class Help : ContentView
{
	public Help()
	{
		InitializeComponent();
	}
}

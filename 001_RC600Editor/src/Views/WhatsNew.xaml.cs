/*
 * Code-behind for a content view whose constructor only builds its XAML-defined layout.
 */
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace RC600_Editor.Views;

public partial class WhatsNew : ContentView
{
    public WhatsNew()
    {
        InitializeComponent();
    }
}

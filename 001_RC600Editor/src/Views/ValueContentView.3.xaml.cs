using Microsoft.Maui.Controls;

namespace RC600_Editor.Views;

public partial class ValueContentView : ContentView
{
}

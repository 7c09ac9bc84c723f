using Microsoft.Maui.Layouts;
using SkiaSharp.Views.Maui.Controls;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Views;

public partial class ValueContentView : ContentView
{
}

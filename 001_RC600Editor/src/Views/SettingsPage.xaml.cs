using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Graphics;
using RC600_Editor.Services;



namespace RC600_Editor.Views;

public partial class SettingsPage : ContentView
{
}

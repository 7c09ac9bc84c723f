using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Graphics;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;


namespace RC600_Editor.Views;

public partial class SettingsPage : ContentView
{
    /// <summary>The settings, in the view the pro setting picks (as the home page's settings tile does).</summary>
    public SettingsPage(MainViewModel viewModel) =>
        Content = viewModel.UseProView ? new SettingsProView() : new SettingsView();
}

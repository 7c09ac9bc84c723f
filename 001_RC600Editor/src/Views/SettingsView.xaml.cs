namespace RC600_Editor.Views;

/// <summary>The settings, shown from the home page's wake-up tile.</summary>
public partial class SettingsView : ContentView
{
    public SettingsView() => InitializeComponent();
}

/// <summary>The settings of the pro view: the same settings.</summary>
public class SettingsProView : SettingsView
{
}

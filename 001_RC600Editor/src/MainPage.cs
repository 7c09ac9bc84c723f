using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using Windows.Devices.Midi;

namespace RC600_Editor;

/// <summary>
/// The Shell's page; it holds the current view. The model reaches it through Instance.
/// </summary>
public class MainPage : ContentPage
{
    public static MainPage Instance { get; private set; }

    public MainPage(MainViewModel viewModel)
    {
        Instance = this;
        BindingContext = viewModel;
        MenuBarItems.Add(Menu(viewModel, "MENU_SCREENS", ("ABOUT_NAV_HOME_TITLE", "HomePage"), ("HOME_NAV_MEMORY_EDITOR_LABEL", "MemoryPage"),
            ("HOME_NAV_SYSTEM_EDITOR_LABEL", "SystemPage"), ("HOME_NAV_MEMORY_MANAGER_LABEL", "MemoryManagerPage"),
            ("HOME_NAV_SETLIST_MANAGER_LABEL", "SetManagerPage"), ("HOME_NAV_AUDIO_EDITOR_LABEL", "AudioPage")));
        MenuBarItems.Add(Menu(viewModel, "MENU_OTHER_SCREENS", ("HOME_NAV_DRUMPAD_LABEL", "DrumPadPage"), ("HOME_NAV_WAV_STUDIO_LABEL", "WavStudioPage"),
            ("HOME_NAV_COMMUNITY_LABEL", "CommunityPage"), ("PAGENAME_VIDEO", "Video")));
        MenuBarItems.Add(Menu(viewModel, "MENU_HELP", ("PAGENAME_SETTINGS", "SettingsPage"), ("PAGENAME_LOG", "LogView"),
            ("HOME_NAV_HELP_LABEL", "Help"), ("HOME_NAV_WHATSNEW_LABEL", "WhatsNew"), ("HOME_NAV_ABOUT_LABEL", "AboutPage")));
    }

    /// <summary>A menu of the window's menu bar whose items navigate to their routes.</summary>
    private static MenuBarItem Menu(MainViewModel viewModel, string key, params (string Key, string Route)[] items)
    {
        var menu = new MenuBarItem { Text = LocalizationResourceManager.Instance.GetString(key) };
        foreach (var (itemKey, route) in items)
            menu.Add(new MenuFlyoutItem { Text = LocalizationResourceManager.Instance.GetString(itemKey), Command = viewModel.NavigateCommand, CommandParameter = route });
        return menu;
    }

    public void Send<TMessage>(TMessage message) where TMessage : class
    {
        WeakReferenceMessenger.Default.Send(message);
    }

    /// <summary>
    /// Sends a MIDI command written as text to the rhythm's MIDI output: "\\cc&lt;controller&gt;,&lt;value&gt;[,&lt;program&gt;]"
    /// is a control change, followed by a program change when a program is given.
    /// </summary>
    public static void SendMidi(string command)
    {
        var parts = command.TrimStart('\\').Substring(2).Split(',');
        var channel = (byte)(WindowsMidiHelper.MidiChannel - 1);
        _ = WindowsMidiHelper.SendMidiMessageAsync(new MidiControlChangeMessage(channel, byte.Parse(parts[0]), byte.Parse(parts[1])));
        if (parts.Length > 2)
            _ = WindowsMidiHelper.SendMidiMessageAsync(new MidiProgramChangeMessage(channel, byte.Parse(parts[2])));
    }
}

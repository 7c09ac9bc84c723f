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

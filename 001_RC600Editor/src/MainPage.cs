using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.ViewModels;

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
}

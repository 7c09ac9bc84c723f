using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace RC600_Editor.ViewModels;

/// <summary>
/// The program's shared view model: one instance, given to every view and reached by the model
/// through CommonObjectService.ViewModel.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    [ObservableProperty]
    private Brush _backgroundBrush;

    /// <summary>
    /// The locations connected to before; kept in Preferences, so the list lasts between starts.
    /// </summary>
    public ObservableCollection<string> ConnectionHistory { get; } = LoadConnectionHistory();

    private static ObservableCollection<string> LoadConnectionHistory()
    {
        var history = new ObservableCollection<string>(Preferences.Default.Get(nameof(ConnectionHistory), "").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        history.CollectionChanged += (s, e) => Preferences.Default.Set(nameof(ConnectionHistory), string.Join('\n', history));
        return history;
    }
}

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
}

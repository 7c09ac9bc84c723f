using CommunityToolkit.Mvvm.ComponentModel;
using RC600_Editor.Classes;

namespace RC600_Editor.ViewModels;

/// <summary>
/// Base of the task views' view models: each exposes some of one memory's values, fetched again
/// whenever another memory is set.
/// </summary>
public abstract class TaskSectionViewModelBase : ObservableObject
{
    private RcFile _memory;

    public RcFile Memory
    {
        get => _memory;
        set
        {
            if (_memory == value) return;
            ClearValues();
            _memory = value;
            OnPropertyChanged();
            PopulateValues();
        }
    }

    protected virtual void PopulateValues() { }

    protected virtual void ClearValues() { }
}

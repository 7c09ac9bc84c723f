/*
 * Names a list of values, keeps each value's GroupDisplayName in step with the group's
 * DisplayName, and raises PropertyChanged when that name changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes;

public class RcValueGroup : INotifyPropertyChanged
{
    private string _displayName;

    public RcValueGroup(string name, int order, List<RcValue> rcValues)
    {
        Name = name;
        DisplayName = name;
        Order = order;
        Values = rcValues;
    }

    public string DisplayName
    {
        get => _displayName;
        // Each set copies the name into every value currently in Values. Values added afterwards
        // keep their own GroupDisplayName, and while Values is still null, as during the
        // constructor, nothing is copied.
        set
        {
            _displayName = value;
            OnPropertyChanged();
            if (Values != null)
            {
                foreach (var rcValue in Values)
                {
                    rcValue.GroupDisplayName = _displayName;
                }
            }
        }
    }

    public string Name { get; private set; }
    public int Order { get; set; }
    public List<RcValue> Values { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

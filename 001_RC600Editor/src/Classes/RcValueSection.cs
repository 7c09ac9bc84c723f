/*
 * Holds one section's values for display. AllValues keeps every value added, while the observable
 * Values keeps only those whose IsVisible is true, and AddValue and RemoveValue keep the two lists
 * in step. Values can also be filed into named RcValueGroup entries through GetOrAddValueGroup.
 * SectionKey joins the group key, node name and section name into one identifier. Most setters
 * raise PropertyChanged so bound views refresh, and errors in the add and remove helpers are
 * stored in LastException instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes;

public class RcValueSection : INotifyPropertyChanged
{
    private bool _isVisible = true;
    /// <summary>
    /// Every value added and not since removed, whether visible or not; Values is the visible
    /// subset.
    /// </summary>
    public List<RcValue> AllValues { get; set; } = new List<RcValue>();
    private bool _canCopyPaste;
    private string _copyPasteScope;
    private string _description;
    private string _displayName;
    private bool _hasNotificationText;
    private bool _isSelected;
    private string _name;
    private string _notificationText;
    private string _notificationTooltipText;
    private int _order;
    private string _sectionName;
    private RcValue _selectedValue;
    private bool _isTrackSection;
    private WavFile _wavFile;
    private ObservableCollection<RcValue> _values = new ObservableCollection<RcValue>();
    private List<RcValueGroup> _valueGroups = new List<RcValueGroup>();

    /// <summary>
    /// Receives the exceptions caught by AddValue and RemoveValue.
    /// </summary>
    internal Exception LastException;

    public bool CanCopyPaste
    {
        get => _canCopyPaste;
        set
        {
            _canCopyPaste = value;
            OnPropertyChanged();
        }
    }

    public string CopyPasteScope
    {
        get => _copyPasteScope;
        set
        {
            _copyPasteScope = value;
            OnPropertyChanged();
        }
    }

    public bool IsTrackSection
    {
        get => _isTrackSection;
        set
        {
            _isTrackSection = value;
            OnPropertyChanged();
        }
    }

    public string Description
    {
        get => _description;
        set
        {
            _description = value;
            OnPropertyChanged();
        }
    }

    public string DisplayName
    {
        // Falls back to SectionName when no display name has been set; setting SectionName does
        // not raise a change for DisplayName.
        get => _displayName ?? _sectionName;
        set
        {
            _displayName = value;
            OnPropertyChanged();
        }
    }

    public bool HasNotificationText
    {
        get => _hasNotificationText;
        set
        {
            _hasNotificationText = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged();
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
        }
    }

    public string NotificationText
    {
        get => _notificationText;
        set
        {
            _notificationText = value;
            OnPropertyChanged();
        }
    }

    public string NotificationTooltipText
    {
        get => _notificationTooltipText;
        set
        {
            _notificationTooltipText = value;
            OnPropertyChanged();
        }
    }

    public int Order
    {
        get => _order;
        set
        {
            _order = value;
            OnPropertyChanged();
        }
    }

    public string SectionName
    {
        get => _sectionName;
        set
        {
            _sectionName = value;
            OnPropertyChanged();
        }
    }

    public int TrackNumber { get; set; }

    public WavFile WavFile
    {
        get => _wavFile;
        set
        {
            _wavFile = value;
            OnPropertyChanged();
        }
    }

    public RcValue SelectedValue
    {
        get => _selectedValue;
        set
        {
            _selectedValue = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<RcValue> Values
    {
        get => _values;
        set
        {
            _values = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Can be called again for the same value. The value is stored in AllValues once, and Values is
    /// brought back in line with its current IsVisible, so a value hidden since its last add is
    /// taken out of Values and one shown since is put in.
    /// </summary>
    public void AddValue(RcValue value)
    {
        try
        {
            if (!AllValues.Contains(value)) AllValues.Add(value);
            if (!Values.Contains(value) && value.IsVisible) Values.Add(value);
            if (Values.Contains(value) && !value.IsVisible) Values.Remove(value);
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    /// <summary>
    /// Removes the value from both lists; a value found in neither list is ignored.
    /// </summary>
    public void RemoveValue(RcValue value)
    {
        try
        {
            if (AllValues.Contains(value)) AllValues.Remove(value);
            if (Values.Contains(value)) Values.Remove(value);
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    public List<RcValueGroup> ValueGroups
    {
        get => _valueGroups;
        set
        {
            _valueGroups = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Joins three parts with "|": group key "G", name "N" and section name "S" give "G|N|S", and a
    /// null part becomes empty, as in "G||S".
    /// </summary>
    public string SectionKey => $"{SectionGroupKey}|{Name}|{SectionName}";
    public string SectionGroupKey { get; internal set; }
    public string SectionGroupDisplayName { get; internal set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Returns the group whose Name matches, keeping its existing order. Otherwise it appends a new
    /// empty group whose Order is the given order or, when that is null, the count before adding
    /// (three groups give 3). Adding to the list raises no PropertyChanged.
    /// </summary>
    internal RcValueGroup GetOrAddValueGroup(string name, int? order)
    {
        var vg = _valueGroups.FirstOrDefault(e => e.Name == name);
        if (vg != null) return vg;

        var newValueGroup = new RcValueGroup(name, -1, new List<RcValue>())
        {
            Order = order ?? _valueGroups.Count
        };

        _valueGroups.Add(newValueGroup);

        return newValueGroup;
    }

    public bool HasValueGroup(string name)
    {
        return _valueGroups.Any(e => e.Name == name);
    }

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public override string ToString()
    {
        return SectionName ?? base.ToString();
    }
}

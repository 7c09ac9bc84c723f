/*
 * Holds an observable list of sections plus the one currently selected, and keeps each section's
 * IsSelected flag in line with that choice. A handler on the collection raises ShowSectionList
 * whenever sections are added or removed, and the handler is moved to any replacement collection.
 * GetOrAddSection finds sections by SectionName or creates them stamped with this group's key and
 * name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes;

public class RcValueSectionGroup : INotifyPropertyChanged
{
    private string _description;
    private string _name;
    private int _order;
    private RcValueSection _selectedSection;
    private bool _isSelected = true;
    private bool _isVisible = true;
    private ObservableCollection<RcValueSection> _sections = [];

    public RcValueSectionGroup()
    {
        _sections.CollectionChanged += SectionsOnCollectionChanged;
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
    
    public Exception LastException { get; set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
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

    public ObservableCollection<RcValueSection> Sections
    {
        get => _sections;
        set
        {
            // Detaching from the old collection stops its later changes from raising
            // ShowSectionList for this group once it is replaced.
            if (_sections != null) _sections.CollectionChanged -= SectionsOnCollectionChanged;
            _sections = value;
            if (_sections != null) _sections.CollectionChanged += SectionsOnCollectionChanged;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ShowSectionList));
        }
    }

    public RcValueSection SelectedSection
    {
        // Reading the property with nothing selected picks the first section through the setter,
        // so a get can raise PropertyChanged and update IsSelected flags.
        get
        {
            if (_selectedSection == null && Sections.Count > 0)
                SelectedSection = Sections[0];
            return _selectedSection;
        }
        set
        {
            // Null is ignored; SetSelectedSectionNull is the way to clear the selection.
            if (value == null) return;
            _selectedSection = value;
            OnPropertyChanged();
            UpdateSelected();
        }
    }

    /// <summary>
    /// Clears the old section's flag and the field without raising PropertyChanged; the next read
    /// of SelectedSection selects the first section again if one exists.
    /// </summary>
    public void SetSelectedSectionNull()
    {
        if (_selectedSection == null) return;
        _selectedSection.IsSelected = false;
        _selectedSection = null;
    }

    private void SectionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(ShowSectionList));
    }

    public bool ShowSectionList => Sections.Count > 1;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// An existing section is returned unchanged even if nodeName or order differ. A new section
    /// copies SectionGroupKey and Name when it is created, so renaming the group later does not
    /// update it. Its order defaults to the count before adding, and the Add raises
    /// ShowSectionList.
    /// </summary>
    internal RcValueSection GetOrAddSection(string sectionName, string nodeName, int? order)
    {
        if (Sections.Any(e => e.SectionName == sectionName))
            return Sections.FirstOrDefault(e => e.SectionName == sectionName);

        var newSection = new RcValueSection
        {
            Name = nodeName,
            SectionName = sectionName,
            SectionGroupKey = SectionGroupKey,
            SectionGroupDisplayName = Name,
            Order = order ?? Sections.Count
        };

        Sections.Add(newSection);
        return newSection;
    }

    public string SectionGroupKey => Name ?? "";

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public override string ToString()
    {
        return Name ?? base.ToString();
    }

    private void UpdateSelected()
    {
        try
        {
            foreach (var s in Sections) s.IsSelected = s == SelectedSection;
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }
}

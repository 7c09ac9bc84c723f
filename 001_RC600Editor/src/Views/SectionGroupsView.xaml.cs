using RC600_Editor.Classes;

namespace RC600_Editor.Views;

/// <summary>The value editor of a memory or of the system file.</summary>
public partial class SectionGroupsView : ContentView
{
    public SectionGroupsView() => InitializeComponent();

    // The pickers show the file's selection (one way); a group or section chosen in them is written
    // here, only when it is one of the file's and another than the selected one. A two-way binding
    // also wrote back the item a picker kept while its list was being replaced, and the two sides
    // then bounced for ever.
    private void OnSectionGroupChosen(object sender, EventArgs e)
    {
        if (BindingContext is RcFile file && sectionGroupPicker.SelectedItem is RcValueSectionGroup group
            && group != file.SelectedSectionGroup && file.SectionGroups.Contains(group))
            file.SelectedSectionGroup = group;
    }

    private void OnSectionChosen(object sender, EventArgs e)
    {
        if (sectionPicker.BindingContext is RcValueSectionGroup group && sectionPicker.SelectedItem is RcValueSection section
            && section != group.SelectedSection && group.Sections.Contains(section))
            group.SelectedSection = section;
    }
}

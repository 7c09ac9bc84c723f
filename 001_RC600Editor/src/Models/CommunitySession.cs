using CommunityToolkit.Mvvm.ComponentModel;

namespace RC600_Editor.Models;

/// <summary>The community page's state: how many members are active and the one selected.</summary>
public partial class CommunitySession : ObservableObject
{
    [ObservableProperty]
    private int _activeCommunityMembers;

    [ObservableProperty]
    private CommunityMember _selectedCommunityMember;
}

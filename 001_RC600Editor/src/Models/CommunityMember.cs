using CommunityToolkit.Mvvm.ComponentModel;

namespace RC600_Editor.Models;

/// <summary>A member of the community and the number of resources they share.</summary>
public partial class CommunityMember : ObservableObject
{
    [ObservableProperty]
    private string _displayName;

    [ObservableProperty]
    private int _resourceCount;
}

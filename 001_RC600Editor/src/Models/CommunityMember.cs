using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace RC600_Editor.Models;

/// <summary>A member of the community and the number of resources they share.</summary>
public partial class CommunityMember : ObservableObject
{
    [ObservableProperty]
    private string _displayName;

    [ObservableProperty]
    private int _resourceCount;

    /// <summary>The resources the member shares, listed on the community page.</summary>
    public ObservableCollection<CommunityResource> Resources { get; } = new();
}

using CommunityToolkit.Mvvm.ComponentModel;

namespace RC600_Editor.Models;

/// <summary>A resource a member shares: its name, caption, preview image and item number; ticked to download.</summary>
public partial class CommunityResource : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private ImageSource _image;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _shortDescription;

    [ObservableProperty]
    private string _itemNumber;
}

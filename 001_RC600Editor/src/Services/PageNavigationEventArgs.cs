namespace RC600_Editor.Services;

/// <summary>What a navigation went from and to.</summary>
public class PageNavigationEventArgs : EventArgs
{
    public string FromRoute { get; set; }
    public string ToRoute { get; set; }
    public string Section { get; set; }
}

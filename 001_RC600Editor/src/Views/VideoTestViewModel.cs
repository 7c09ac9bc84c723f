/*
 * Holds bindable state for a video list view: the videos, search options, a busy flag and a
 * background brush.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

/// <summary>
/// Each setter uses SetProperty, which raises PropertyChanged only when the value changes.
/// </summary>
public class VideoTestViewModel : ObservableObject
{
    /// <summary>
    /// Starts empty rather than null, so bindings can enumerate it at once.
    /// </summary>
    private ObservableCollection<YouTubeVideo> videos = new ObservableCollection<YouTubeVideo>();
    private string searchTerms = string.Empty;
    /// <summary>
    /// Defaults are trusted channels only, at most 20 results, and the indicator hidden.
    /// </summary>
    private bool trustedChannelsOnly = true;
    private int maxResults = 20;
    private bool showActivityIndicator = false;
    private Brush backgroundbrush = Brush.White;

    public ObservableCollection<YouTubeVideo> Videos { get => videos; set => SetProperty(ref videos, value); }

    public string SearchTerms { get => searchTerms; set => SetProperty(ref searchTerms, value); }
    public bool TrustedChannelsOnly { get => trustedChannelsOnly; set => SetProperty(ref trustedChannelsOnly, value); }
    public int MaxResults { get => maxResults; set => SetProperty(ref maxResults, value); }

    public bool ShowActivityIndicator { get => showActivityIndicator; set => SetProperty(ref showActivityIndicator, value); }

    public Brush BackgroundBrush { get => backgroundbrush; set => SetProperty(ref backgroundbrush, value); } 
}

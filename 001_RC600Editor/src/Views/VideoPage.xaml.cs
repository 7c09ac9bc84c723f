/*
 * Runs a search on click, passing the view model's terms, result limit and channel filter to the
 * video service. It then replaces the view model's video list with the results, showing the
 * activity indicator while the call runs.
 */
using System.Collections.ObjectModel;
using RC600_Editor.Services;

namespace RC600_Editor.Views;

/// <summary>The video search (route "Video"): the service's results for the terms typed.</summary>
public partial class VideoPage : ContentView
{
    private readonly VideoTestViewModel _viewModel;
    private readonly IVideoService _videoService;

    public VideoPage(VideoTestViewModel viewModel, IVideoService videoService)
    {
        _viewModel = viewModel;
        _videoService = videoService;
        InitializeComponent();
        BindingContext = viewModel;
    }

    private async void Search_Clicked(object sender, EventArgs e)
    {
        _viewModel.ShowActivityIndicator = true;
        try
        {
            var videos = await _videoService.SearchVideosAsync(_viewModel.SearchTerms, maxResults: _viewModel.MaxResults,
                trustedChannelsOnly: _viewModel.TrustedChannelsOnly);
            // A new collection replaces the old one, so results from an earlier search do not
            // remain.
            _viewModel.Videos = new ObservableCollection<Classes.YouTubeVideo>(videos);
        }
        finally
        {
            // The finally block hides the indicator again even when the search throws.
            _viewModel.ShowActivityIndicator = false;
        }
    }
}

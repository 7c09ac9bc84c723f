using RC600_Editor.Classes;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Service interface for searching and retrieving YouTube videos.
    /// </summary>
    public interface IVideoService
    {
        /// <summary>
        /// Searches for videos using the specified search options.
        /// </summary>
        /// <param name="options">The search options including terms, device type, and filters.</param>
        /// <param name="cancellationToken">Cancellation token for the async operation.</param>
        /// <returns>A collection of YouTube videos matching the search criteria.</returns>
        Task<IEnumerable<YouTubeVideo>> SearchVideosAsync(VideoSearchOptions options, CancellationToken cancellationToken = default);

        /// <summary>
        /// Searches for videos using simple parameters.
        /// </summary>
        /// <param name="searchTerms">Search terms/keywords.</param>
        /// <param name="deviceType">The RC device type to search for.</param>
        /// <param name="maxResults">Maximum number of results to return.</param>
        /// <param name="trustedChannelsOnly">If true, only search trusted channels.</param>
        /// <param name="cancellationToken">Cancellation token for the async operation.</param>
        /// <returns>A collection of YouTube videos matching the search criteria.</returns>
        Task<IEnumerable<YouTubeVideo>> SearchVideosAsync(string searchTerms, RcDeviceType deviceType = RcDeviceType.Both, int maxResults = 20, bool trustedChannelsOnly = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the latest videos from trusted channels for the specified device type.
        /// </summary>
        /// <param name="deviceType">The RC device type.</param>
        /// <param name="maxResults">Maximum number of results to return.</param>
        /// <param name="cancellationToken">Cancellation token for the async operation.</param>
        /// <returns>A collection of the latest YouTube videos.</returns>
        Task<IEnumerable<YouTubeVideo>> GetLatestVideosAsync(RcDeviceType deviceType = RcDeviceType.Both, int maxResults = 20, CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks if the video service is properly configured and available.
        /// </summary>
        /// <returns>True if the service is available, false otherwise.</returns>
        Task<bool> IsServiceAvailableAsync();
    }
}

/*
 * Stands in for a video search service by building YouTubeVideo lists after an artificial delay
 * instead of contacting any remote source. GetLatestVideosAsync packs its arguments into a
 * VideoSearchOptions and hands off to the options overload, which builds videos from fixed title
 * templates chosen by device type. The search-terms overload instead builds numbered titles from
 * the terms and mixes trusted and untrusted channel names. Both generators use
 * DetectDeviceTypeFromTitle to tag each video by the device names found in its title. No state is
 * kept between calls, and each generator creates its own Random, so results differ from call to
 * call.
 */
using Microsoft.Extensions.Logging;
using RC600_Editor.Classes;
using System.Collections.Generic;

namespace RC600_Editor.Services
{
    public class MockVideoService : IVideoService
    {
        /// <summary>
        /// Optional; every log call goes through ?. so the service still works when constructed
        /// without a logger.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<MockVideoService> _logger;

        public MockVideoService(Microsoft.Extensions.Logging.ILogger<MockVideoService> logger = null)
        {
            _logger = logger;
        }

        /// <summary>
        /// Reports availability after a fixed half-second wait and never returns false.
        /// </summary>
        public async Task<bool> IsServiceAvailableAsync()
        {
            await Task.Delay(500); // Simulate API call delay
            return true; // Mock service is always available
        }

        /// <summary>
        /// Delegates to the options overload, so callers get the template-based videos for
        /// deviceType, capped as described on GenerateMockVideos.
        /// </summary>
        public async Task<IEnumerable<YouTubeVideo>> GetLatestVideosAsync(RcDeviceType deviceType = RcDeviceType.Both, int maxResults = 20, CancellationToken cancellationToken = default)
        {
            var options = new VideoSearchOptions
            {
                DeviceType = deviceType,
                MaxResults = maxResults,
                Order = SearchOrder.Date,
                PublishedAfter = TimeSpan.FromDays(365) // Last year
            };

            return await SearchVideosAsync(options, cancellationToken);
        }

        /// <summary>
        /// Returns exactly maxResults generated videos, or none when maxResults is zero or
        /// negative; searchTerms must be non-null because the generator calls Replace on it.
        /// </summary>
        public async Task<IEnumerable<YouTubeVideo>> SearchVideosAsync(string searchTerms, RcDeviceType deviceType = RcDeviceType.Both, int maxResults = 20, bool trustedChannelsOnly = false, CancellationToken cancellationToken = default)
        {
            await Task.Delay(1000); // Simulate API call delay

            var mockVideos = GenerateMockVideosForSearch(searchTerms, deviceType, maxResults, trustedChannelsOnly);

            _logger?.LogInformation("Generated {Count} mock videos for search '{SearchTerms}' (trusted only: {TrustedOnly})",
                mockVideos.Count, searchTerms, trustedChannelsOnly);

            return mockVideos;
        }

        /// <summary>
        /// Unlike the search-terms overload, every video produced here comes from the fixed
        /// template sets and is marked as from a trusted channel.
        /// </summary>
        public async Task<IEnumerable<YouTubeVideo>> SearchVideosAsync(VideoSearchOptions options, CancellationToken cancellationToken = default)
        {
            await Task.Delay(1000); // Simulate API call delay

            var mockVideos = GenerateMockVideos(options.DeviceType, options.MaxResults);

            _logger?.LogInformation("Generated {Count} mock videos for {DeviceType}", mockVideos.Count, options.DeviceType);

            return mockVideos;
        }

        /// <summary>
        /// The count is capped at twice the number of templates, so each template is used at most
        /// twice; a count of zero or less yields an empty list.
        /// </summary>
        private List<YouTubeVideo> GenerateMockVideos(RcDeviceType deviceType, int count)
        {
            var videos = new List<YouTubeVideo>();
            var random = new Random();

            // Mock video data based on real RC-600 and RC-505mk2 content patterns
            var rc600Templates = new[]
            {
                ("RC-600 Loop Station Tutorial - Getting Started", "Learn the basics of the Boss RC-600 Loop Station in this comprehensive tutorial for beginners.", "Loop Masters", "dQw4w9WgXcQ"),
                ("RC-600 vs RC-505mk2 - Which Boss Looper is Better?", "Detailed comparison between the RC-600 and RC-505mk2 loop stations with live demonstrations.", "Gear Reviews Pro", "dQw4w9WgXcQ"),
                ("Advanced RC-600 Techniques - Live Performance Tips", "Professional tips and tricks for using the RC-600 in live performances and studio recordings.", "Pro Musician Channel", "dQw4w9WgXcQ"),
                ("RC-600 Rhythm Section Deep Dive", "Exploring the powerful rhythm section features of the Boss RC-600 Loop Station.", "Beat Academy", "dQw4w9WgXcQ"),
                ("RC-600 Memory Management Made Easy", "Complete guide to organizing and managing memory locations on your RC-600.", "Loop Station Central", "dQw4w9WgXcQ")
            };

            var rc505mk2Templates = new[]
            {
                ("RC-505mk2 First Look and Review", "Unboxing and first impressions of the new Boss RC-505mk2 tabletop loop station.", "Electronic Music Hub", "dQw4w9WgXcQ"),
                ("RC-505mk2 Beat Production Workflow", "Creating electronic beats and loops with the RC-505mk2's onboard sounds.", "Beat Makers United", "dQw4w9WgXcQ"),
                ("RC-505mk2 vs Original RC-505 - What's New?", "Comprehensive comparison of the mk2 improvements over the original RC-505.", "Loop Station Reviews", "dQw4w9WgXcQ"),
                ("Live Looping Performance with RC-505mk2", "Full live performance demonstration using only the RC-505mk2 tabletop looper.", "Live Looper TV", "dQw4w9WgXcQ"),
                ("RC-505mk2 Effects and Processing Guide", "Deep dive into the built-in effects and audio processing capabilities.", "Studio Techniques", "dQw4w9WgXcQ")
            };

            // Select appropriate templates based on device type
            var templates = deviceType switch
            {
                RcDeviceType.RC600 => rc600Templates,
                RcDeviceType.RC505mk2 => rc505mk2Templates,
                RcDeviceType.Both => rc600Templates.Concat(rc505mk2Templates).ToArray(),
                _ => rc600Templates.Concat(rc505mk2Templates).ToArray()
            };

            // Example: count 20 with Both gives Min(20, 10 * 2) = 20 iterations, while count 20
            // with RC600 gives Min(20, 5 * 2) = 10.
            for (int i = 0; i < Math.Min(count, templates.Length * 2); i++)
            {
                // The modulo wraps around the templates, so with 10 templates i = 12 reuses
                // template 2; the zero-padded i in VideoId keeps the two copies distinct, as
                // mock_002_ and mock_012_ prefixes.
                var template = templates[i % templates.Length];
                // Random.Next excludes its upper bound, so ages run 1 to 364 days, durations 3 to
                // 24 minutes and views 1000 to 499999.
                var daysAgo = random.Next(1, 365);
                var durationMinutes = random.Next(3, 25);
                var viewCount = random.Next(1000, 500000);

                // ViewCount is stored as text in the current culture's N0 format, so 12345 becomes
                // 12,345 under an English culture.
                var video = new YouTubeVideo
                {
                    VideoId = $"mock_{i:D3}_{template.Item4}",
                    Title = template.Item1,
                    Description = template.Item2,
                    ChannelTitle = template.Item3,
                    ThumbnailUrl = "https://i.ytimg.com/vi/dQw4w9WgXcQ/mqdefault.jpg",
                    PublishedAt = DateTime.Now.AddDays(-daysAgo),
                    Duration = TimeSpan.FromMinutes(durationMinutes),
                    ViewCount = viewCount.ToString("N0"),
                    DeviceType = DetectDeviceTypeFromTitle(template.Item1),
                    IsTrustedChannel = true
                };

                videos.Add(video);
            }

            // Sorting by the random publish date means the output does not keep template order.
            return videos.OrderByDescending(v => v.PublishedAt).ToList();
        }

        /// <summary>
        /// Classifies by substring checks on the lower-cased title, with any of the three 505
        /// spellings counting as RC505mk2. A title containing both rc-600 and rc-505 returns Both;
        /// one with neither returns Unknown.
        /// </summary>
        private RcDeviceType DetectDeviceTypeFromTitle(string title)
        {
            title = title.ToLowerInvariant();
            var hasRc600 = title.Contains("rc-600") || title.Contains("rc600");
            var hasRc505mk2 = title.Contains("rc-505") || title.Contains("rc505") || title.Contains("505mk2");

            if (hasRc600 && hasRc505mk2) return RcDeviceType.Both;
            if (hasRc600) return RcDeviceType.RC600;
            if (hasRc505mk2) return RcDeviceType.RC505mk2;
            return RcDeviceType.Unknown;
        }

        /// <summary>
        /// Builds one video per requested result; trustedChannelsOnly forces every video onto a
        /// trusted channel, otherwise each video's trust is drawn independently.
        /// </summary>
        private List<YouTubeVideo> GenerateMockVideosForSearch(string searchTerms, RcDeviceType deviceType, int maxResults, bool trustedChannelsOnly)
        {
            var mockVideos = new List<YouTubeVideo>();
            var random = new Random();

            // Create relevant mock videos based on search terms
            var trustedChannels = new[] { "Boss Official", "loopstudio.example", "Loop Tutorials", "Music Tutorial Guy" };
            var untrustedChannels = new[] { "Random User 1", "Guitar Player X", "Beat Maker 99", "Music Noob" };

            for (int i = 0; i < maxResults; i++)
            {
                var isTrusted = trustedChannelsOnly || random.NextDouble() > 0.6; // 60% chance of untrusted if not filtering
                var channel = isTrusted ? trustedChannels[random.Next(trustedChannels.Length)] :
                             untrustedChannels[random.Next(untrustedChannels.Length)];

                // RC600 and RC505mk2 fix the label; Both, Unknown or any other value picks one of
                // the two labels with even odds for each video.
                var deviceTypeForThisVideo = deviceType switch
                {
                    RcDeviceType.RC600 => "RC-600",
                    RcDeviceType.RC505mk2 => "RC-505mk2",
                    _ => random.NextDouble() > 0.5 ? "RC-600" : "RC-505mk2"
                };

                // Spaces in the terms become underscores in VideoId, so terms loop tips at i = 4
                // give search_loop_tips_004, while other characters pass through unchanged.
                // DeviceType is detected from the label plus the terms, so terms naming the other
                // device yield Both.
                var mockVideo = new YouTubeVideo
                {
                    VideoId = $"search_{searchTerms.Replace(" ", "_")}_{i:D3}",
                    Title = $"{deviceTypeForThisVideo} {searchTerms} - Tutorial #{i + 1}",
                    Description = $"Learn how to {searchTerms} with your {deviceTypeForThisVideo} loop station. This tutorial covers the basics and advanced techniques.",
                    ChannelTitle = channel,
                    ThumbnailUrl = "https://i.ytimg.com/vi/dQw4w9WgXcQ/mqdefault.jpg",
                    PublishedAt = DateTime.Now.AddDays(-random.Next(1, 365)),
                    Duration = TimeSpan.FromMinutes(random.Next(5, 30)),
                    ViewCount = random.Next(100, 50000).ToString("N0"),
                    DeviceType = DetectDeviceTypeFromTitle($"{deviceTypeForThisVideo} {searchTerms}"),
                    IsTrustedChannel = isTrusted
                };

                mockVideos.Add(mockVideo);
            }

            // Sort by trusted channels first, then by upload date
            return mockVideos.OrderByDescending(v => trustedChannels.Contains(v.ChannelTitle)).ThenByDescending(v => v.PublishedAt).ToList();
        }
    }
}

/*
 * Holds one video search result as plain settable values: its id, texts, thumbnail link,
 * publication time, length and view count, with a device type and a trusted-channel flag.
 */
namespace RC600_Editor.Classes;

/// <summary>One video of a video search.</summary>
public class YouTubeVideo
{
    public string VideoId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string ChannelTitle { get; set; }
    public string ThumbnailUrl { get; set; }
    public DateTime PublishedAt { get; set; }
    public TimeSpan Duration { get; set; }
    public string ViewCount { get; set; }
    public RcDeviceType DeviceType { get; set; }
    public bool IsTrustedChannel { get; set; }
}

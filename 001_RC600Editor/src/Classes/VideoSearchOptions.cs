namespace RC600_Editor.Classes;

/// <summary>What a video search asks for.</summary>
public class VideoSearchOptions
{
    public RcDeviceType DeviceType { get; set; }
    public int MaxResults { get; set; } = 20;
    public SearchOrder Order { get; set; }
    /// <summary>How far back from now the videos may have been published.</summary>
    public TimeSpan PublishedAfter { get; set; }
}

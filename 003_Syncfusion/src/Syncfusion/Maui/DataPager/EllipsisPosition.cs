namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Defines on which side of the numeric buttons an ellipsis element stands.
    /// </summary>
    internal enum EllipsisPosition
    {
        None,
        Left,
        Right,
    }
}

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Represents the collection of ITreeItemView that customize the dimensions of TreeView item.
    /// </summary>
    public interface ITreeItemView
    {
        /// <summary>
        /// Calculate the height based on the styles.
        /// </summary>
        /// <returns>The height value in double.</returns>
        double CalculateHeight();
    }
}

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Specifies the stages of the drag-and-drop operation within the <see cref="SfTreeView"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="DragAction"/> enumeration defines the phases that occur during a drag-and-drop operation, providing a comprehensive flow of control from the initial drag start to the final drop action.
    /// </para>
    /// <para>
    /// Each stage in this enumeration corresponds to a specific part of the drag-and-drop lifecycle:
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="DragAction.Start"/> indicates when the drag action has begun.</description>
    /// </item>
    /// <item>
    /// <description><see cref="DragAction.Dragging"/> represents the movement phase where the item is being moved around.</description>
    /// </item>
    /// <item>
    /// <description><see cref="DragAction.Dropping"/> is a transitional state where the item is hovering over a potential drop target.</description>
    /// </item>
    /// <item>
    /// <description><see cref="DragAction.Drop"/> marks the completion of the drag-and-drop operation at the selected target.</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public enum DragAction
    {
        /// <summary>
        /// Represents the initial stage of a drag operation. 
        /// </summary>
        Start,

        /// <summary>
        /// Represents the stage where the item is being actively dragged within the <see cref="SfTreeView"/>.
        /// </summary>
        Dragging,

        /// <summary>
        /// Represents the transitional stage where the dragged item hovers over a 
        /// potential drop target within the <see cref="SfTreeView"/>. This state reflects
        /// the moment just before the item is officially dropped.
        /// </summary>
        Dropping,

        /// <summary>
        /// Represents the final stage of the drag-and-drop operation where the item is 
        /// positioned at its target location within the <see cref="SfTreeView"/>. 
        /// </summary>
        Drop,
    }
}

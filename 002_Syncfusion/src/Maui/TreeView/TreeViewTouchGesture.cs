namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Represents the touch gesture types that can be performed on TreeView items.
    /// </summary>
    /// <remarks>
    /// The <see cref="TreeViewTouchGesture"/> enum defines the different touch gesture types that
    /// can be recognized by the TreeView control. These gestures are used for performing
    /// actions on TreeView items based on touch interactions.
    /// </remarks>
    internal enum TreeViewTouchGesture
    {
        /// <summary>
        /// Specifies a single tap gesture on a TreeView item. This represents a quick and 
        /// single touch interaction with the item.
        /// </summary>
        Tap,

        /// <summary>
        /// Specifies a double tap gesture on a TreeView item. This represents two quick and 
        /// successive touch interactions with the item in a short interval.
        /// </summary>
        DoubleTap,

        /// <summary>
        /// Specifies a long press gesture on a TreeView item. This represents a touch 
        /// interaction that is held for a longer duration without any movement of the touch point.
        /// </summary>
        LongPress
    }
}

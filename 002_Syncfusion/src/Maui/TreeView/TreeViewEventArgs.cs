/*
 * Event data that the tree view passes to handlers of taps, selection, dragging, key presses,
 * checking, expanding, row sizing and filtering. Most properties have internal setters, so only
 * code in this assembly fills them, and Handled and Height are the values a handler can write
 * back. The classes whose names end in "ing" and derive from CancelEventArgs also carry Cancel for
 * a handler to set, while the matching "ed" classes only report what happened. Double taps and
 * long presses reuse the tap data by deriving from it.
 */
using System.ComponentModel;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Data of a tap on a node: the node and where it was tapped; Handled skips the selection.
    /// </summary>
    public class ItemTappedEventArgs : System.EventArgs
    {
        public TreeViewNode Node { get; internal set; }

        public Point Position { get; internal set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Adds nothing to a tap's data, so one handler shape serves taps, double taps and long
    /// presses.
    /// </summary>
    public class ItemDoubleTappedEventArgs : ItemTappedEventArgs
    {
    }

    public class ItemLongPressEventArgs : ItemTappedEventArgs
    {
    }

    /// <summary>
    /// Derives from EventArgs and not from the tap data, so it has no Handled flag.
    /// </summary>
    public class ItemRightTappedEventArgs : System.EventArgs
    {
        public TreeViewNode Node { get; internal set; }

        public Point Position { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The selection lists are typed as plain objects, not as nodes.
        /// </summary>
        public IList<object> AddedItems { get; internal set; }

        public IList<object> RemovedItems { get; internal set; }
    }

    /// <summary>
    /// Cancel comes from CancelEventArgs, for a handler to set while the selection is changing.
    /// </summary>
    public class ItemSelectionChangingEventArgs : CancelEventArgs
    {
        public IList<object> AddedItems { get; internal set; }

        public IList<object> RemovedItems { get; internal set; }
    }

    /// <summary>
    /// Data of a drag: the stage, the dragged node, the node under the pointer and where the
    /// dragged node would go; Handled keeps a drop from moving the node.
    /// </summary>
    public class ItemDraggingEventArgs : System.EventArgs
    {
        public DragAction Action { get; internal set; }

        public TreeViewNode DraggingNode { get; internal set; }

        public TreeViewNode TargetNode { get; internal set; }

        public DropPosition DropPosition { get; internal set; }

        public Point Position { get; internal set; }

        public bool Handled { get; set; }
    }

    public class KeyPressEventArgs : System.EventArgs
    {
        /// <summary>
        /// The key and modifier states are fixed at construction and read-only; only Handled can be
        /// set later.
        /// </summary>
        public KeyPressEventArgs(KeyboardKey key, bool isShiftKeyPressed, bool isCtrlKeyPressed, bool isAltKeyPressed, bool isCommandKeyPressed)
        {
            Key = key;
            IsShiftKeyPressed = isShiftKeyPressed;
            IsCtrlKeyPressed = isCtrlKeyPressed;
            IsAltKeyPressed = isAltKeyPressed;
            IsCommandKeyPressed = isCommandKeyPressed;
        }

        public KeyboardKey Key { get; }

        public bool IsShiftKeyPressed { get; }

        public bool IsCtrlKeyPressed { get; }

        public bool IsAltKeyPressed { get; }

        public bool IsCommandKeyPressed { get; }

        public bool Handled { get; set; }
    }

    public class NodeCheckedEventArgs : System.EventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    public class NodeExpandedCollapsedEventArgs : System.EventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    public class NodeExpandingCollapsingEventArgs : CancelEventArgs
    {
        public TreeViewNode Node { get; internal set; }
    }

    /// <summary>
    /// Asks the height of a node's row; a handler sets Height and Handled.
    /// </summary>
    public class QueryNodeSizeEventArgs : System.EventArgs
    {
        public TreeViewNode Node { get; internal set; }

        public TreeViewItemInfo TreeNodeInfo { get; internal set; }

        public double Height { get; set; }

        public bool Handled { get; set; }
    }

    public class TreeViewLoadedEventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// FilterPath holds one path and FilterPaths a list of them; Cancel comes from CancelEventArgs.
    /// </summary>
    public class FilteringEventArgs : CancelEventArgs
    {
        public TreeViewFilterMode FilterMode { get; internal set; }

        public string FilterText { get; internal set; }

        public string FilterPath { get; internal set; }

        public IList<string> FilterPaths { get; internal set; }
    }

    public class FilteredEventArgs : System.EventArgs
    {
        public TreeViewFilterMode FilterMode { get; internal set; }

        public string FilterText { get; internal set; }

        /// <summary>
        /// MatchCount is filled internally after the filter has run.
        /// </summary>
        public int MatchCount { get; internal set; }
    }
}

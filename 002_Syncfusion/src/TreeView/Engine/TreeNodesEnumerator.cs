using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Enumerates the nodes via .MoveNext() call. All the filter and pointers are managed by Helper methods.
    /// </summary>
    internal class TreeNodesEnumerator : IEnumerator<TreeViewNode>
    {
        // Helper instance to navigate node reference
        private TreeNodesTraversalHelper? helper;

        // Current node
        private TreeViewNode? current;

        // Next node
        private TreeViewNode? next;

        /// <summary>
        /// Initializes enumerator instance
        /// </summary>
        /// <param name="nodes">Nodes instance</param>
        public TreeNodesEnumerator(TreeViewNodeCollection nodes)
        {
            RootNodes = nodes;
            helper = new TreeNodesTraversalHelper(RootNodes);
            if (nodes.Count == 0)
            {
                next = null;
                return;
            }

            // Starts at the first root that is not filtered out. Visible descendants of a
            // filtered-out first root are not reached from this start.
            next = nodes.FirstOrDefault(n => n.IsFilteredOut == false);
        }

        public TreeViewNodeCollection RootNodes { get; private set; }

        /// <summary>
        /// Current treeview node
        /// </summary>
        public TreeViewNode Current => (TreeViewNode)((IEnumerator)this).Current!;

        /// <summary>
        /// Current node
        /// </summary>
        object? IEnumerator.Current => current;

        /// <summary>
        /// Disposes the instance
        /// </summary>
        public void Dispose()
        {
            // Dispose all the managed resources here
            Dispose(true);

            // Suppress call the finalize destructor if it is already disposed by the user code
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Moves forward to next node.
        /// </summary>
        /// <returns>If any node found returns true</returns>
        public bool MoveNext()
        {
            if (next == null)
            {
                return false;
            }

            current = next;
            // Computes the next node ahead of time, so changes to the tree during enumeration can
            // leave next pointing at an outdated node.
            next = helper!.GetNext(next);
            return true;
        }

        /// <summary>
        /// Reset the position to default, out side position of the enumerating list.
        /// </summary>
        public void Reset()
        {
            next = RootNodes!.FirstOrDefault(n => n.IsFilteredOut == false);
            current = null;
        }

        #region IDisposable

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                helper!.Dispose();
                helper = null;
                current = null;

                RootNodes = null!;
                // The node queued as next stays in the tree, so it is only let go, not disposed.
                next = null;
            }
        }

        #endregion
    }
}

using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// The busy indicator an expander shows while a node's children load on demand.
    /// </summary>
    internal class ProgressIndicator : ActivityIndicator
    {
        public ProgressIndicator(SfTreeView treeView)
        {
            Color = treeView.ProgressIndicatorColor;
            IsRunning = true;
        }
    }
}

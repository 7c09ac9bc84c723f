/*
 * The engine over nodes the app builds itself. The constructor stores the tree view and the node
 * collection and hooks the base class's handlers to the collection's node events. Dispose removes
 * the same handlers.
 */
namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// The engine over nodes that the app builds itself (no ItemsSource).
    /// </summary>
    internal class TreeUnboundCollectionView : TreeCollectionView
    {
        public TreeUnboundCollectionView(TreeViewNodeCollection nodes, ITreeCollectionView treeView)
        {
            this.treeView = treeView;
            this.NodeCollection = nodes;
            nodes.NodePropertyChanged += Nodes_PropertyChanged;
            nodes.NodeCollectionChanged += Nodes_CollectionChanged;
        }

        protected override void Dispose(bool isDisposing)
        {
            // The handlers must be removed before base.Dispose, because base.Dispose sets
            // NodeCollection to null.
            NodeCollection.NodePropertyChanged -= Nodes_PropertyChanged;
            NodeCollection.NodeCollectionChanged -= Nodes_CollectionChanged;
            base.Dispose(isDisposing);
        }
    }
}

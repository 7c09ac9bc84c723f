/*
 * Tests the tree view, bound both to a collection of Folder objects and to nodes built by hand,
 * covering expanding, selection, recursive check boxes, filtering, sorting and drag and drop. A
 * static constructor installs a dispatcher that runs work inline, so a change appears in the
 * laid-out rows before the call that made it returns. Each tree is measured and arranged at 400 by
 * 600. Rows are read back from the visible item views inside the tree's scroll view, ordered top
 * to bottom, and taps, touches and long presses are sent straight to those views.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.TreeView;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView.Tests;

/// <summary>
/// Tree data for the bound tests: ChildPropertyName points the tree at Children, and ToString gives
/// the text the row helpers compare.
/// </summary>
public class Folder
{
    public Folder(string name, params Folder[] children)
    {
        Name = name;
        // An ObservableCollection, so a drop can move folders within it and the test can read the
        // result back.
        Children = new ObservableCollection<Folder>(children);
    }

    public string Name { get; set; }

    public ObservableCollection<Folder> Children { get; }

    public override string ToString() => Name;
}

public class TreeViewTests
{
    /// <summary>
    /// Runs before any test in this class and sets the dispatcher the controls will find as
    /// current.
    /// </summary>
    static TreeViewTests() => DispatcherProvider.SetCurrent(new InlineDispatcherProvider());

    /// <summary>
    /// Builds a fresh tree on each call, so a test that moves or checks folders leaves the others
    /// untouched: two roots, Music with three descendants and Pictures with one.
    /// </summary>
    static ObservableCollection<Folder> Source() => new()
    {
        new Folder("Music", new Folder("Rock"), new Folder("Jazz", new Folder("Bebop"))),
        new Folder("Pictures", new Folder("Holiday")),
    };

    static SfTreeView Bound(ObservableCollection<Folder> source, Action<SfTreeView> setUp = null)
    {
        var tree = new SfTreeView { ChildPropertyName = "Children" };
        // setUp runs before ItemsSource is set, so its modes are already in place when the source
        // is bound.
        setUp?.Invoke(tree);
        tree.ItemsSource = source;
        return Show(tree);
    }

    /// <summary>Lays the tree out as a window would: 400 x 600.</summary>
    static SfTreeView Show(SfTreeView tree)
    {
        ((ICrossPlatformLayout)tree).CrossPlatformMeasure(400, 600);
        ((ICrossPlatformLayout)tree).CrossPlatformArrange(new Rect(0, 0, 400, 600));
        return tree;
    }

    static List<TreeViewItem> Items(SfTreeView tree)
    {
        // Reads the rows from the layout inside the ScrollView that is the tree's first child.
        // Views that are hidden or hold no node are left out, and the rest are ordered by Y so the
        // list follows screen order.
        var container = (Layout)((ScrollView)tree.Children[0]).Content;
        return container.Children.OfType<TreeViewItem>().Where(item => item.IsVisible && item.TreeViewItemInfo?.Node != null).OrderBy(item => item.Y).ToList();
    }

    /// <summary>
    /// string.Join calls ToString on each node's Content, which gives folder names for bound rows.
    /// </summary>
    static string Rows(SfTreeView tree) => string.Join(",", Items(tree).Select(item => item.TreeViewItemInfo.Node.Content));

    static TreeViewItem Row(SfTreeView tree, string text) => Items(tree).Single(item => item.TreeViewItemInfo.Node.Content.ToString() == text);

    /// <summary>A tap in the middle of a row's content.</summary>
    static void Tap(SfTreeView tree, string text) => Row(tree, text).OnTap(new TapEventArgs(new Point(200, 24)));

    [Fact]
    public void BoundHierarchyExpandsAndCollapses()
    {
        var tree = Bound(Source());
        Assert.Equal("Music,Pictures", Rows(tree));
        // Music reports child nodes while it is still collapsed.
        Assert.True(tree.Nodes[0].HasChildNodes);

        tree.ExpandNode(tree.Nodes[0]);
        Assert.Equal("Music,Rock,Jazz,Pictures", Rows(tree));
        // Jazz, a child of a root, is at level 1, so root nodes are at level 0.
        Assert.Equal(1, tree.Nodes[0].ChildNodes[1].Level);

        // A tap on the row's expander collapses it again.
        var nodeView = ((IVisualTreeElement)Row(tree, "Music")).GetVisualChildren().Single();
        ((IVisualTreeElement)nodeView).GetVisualChildren().OfType<ITapGestureListener>().Single().OnTap(new TapEventArgs(new Point(10, 10)));
        Assert.Equal("Music,Pictures", Rows(tree));

        tree.ExpandAll();
        Assert.Equal("Music,Rock,Jazz,Bebop,Pictures,Holiday", Rows(tree));

        // A plain list that raises no changes gives its node children too.
        var plain = Show(new SfTreeView { ChildPropertyName = "Children", ItemsSource = new[] { new { Name = "Box", Children = new List<string> { "Lid" } } } });
        Assert.True(plain.Nodes[0].HasChildNodes);
    }

    [Fact]
    public void UnboundNodesShowAndExpand()
    {
        // With no ItemsSource, nodes added to Nodes by hand are shown directly, with their Content
        // as the row text.
        var tree = Show(new SfTreeView());
        var fruit = new TreeViewNode { Content = "Fruit" };
        fruit.ChildNodes.Add(new TreeViewNode { Content = "Apple" });
        tree.Nodes.Add(fruit);
        tree.Nodes.Add(new TreeViewNode { Content = "Bread" });
        Assert.Equal("Fruit,Bread", Rows(tree));

        // Setting IsExpanded on the node itself is enough to show its child.
        fruit.IsExpanded = true;
        Assert.Equal("Fruit,Apple,Bread", Rows(tree));
    }

    [Fact]
    public void TapSelectsOneOrManyByMode()
    {
        var source = Source();
        var tree = Bound(source);
        Tap(tree, "Music");
        Tap(tree, "Pictures");
        // In the default mode the second tap replaces the first selection.
        Assert.Equal(new object[] { source[1] }, tree.SelectedItems);
        Assert.Same(source[1], tree.SelectedItem);

        tree.SelectionMode = TreeViewSelectionMode.Multiple;
        Tap(tree, "Music");
        Assert.Equal(2, tree.SelectedItems.Count);
        // In Multiple mode a tap on a row that is already selected deselects it, leaving only
        // Music.
        Tap(tree, "Pictures");
        Assert.Equal(new object[] { source[0] }, tree.SelectedItems);
    }

    [Fact]
    public void RecursiveCheckBoxesReachParentsAndChildren()
    {
        var source = Source();
        var tree = Bound(source, t =>
        {
            t.CheckBoxMode = TreeNodeCheckBoxMode.Recursive;
            // Instant population builds the child nodes at once, so the grandchild Bebop can be
            // reached and checked without expanding anything.
            t.NodePopulationMode = TreeNodePopulationMode.Instant;
        });
        var music = tree.Nodes[0];
        music.IsChecked = true;
        Assert.True(music.ChildNodes[1].ChildNodes[0].IsChecked);
        // CheckedItems holds the bound Folder objects, not the nodes.
        Assert.Contains(source[0].Children[1].Children[0], tree.CheckedItems);

        music.ChildNodes[0].IsChecked = false;
        // With one child unchecked and the others checked, the parent becomes indeterminate, shown
        // as null.
        Assert.Null(music.IsChecked);
        music.ChildNodes[0].IsChecked = true;
        Assert.True(music.IsChecked);
    }

    [Fact]
    public void TextFilterHidesNodesThatDoNotMatch()
    {
        // Every node is expanded, so a match deep in the tree can show as a row.
        var tree = Bound(Source(), t => t.AutoExpandMode = TreeViewAutoExpandMode.AllNodesExpanded);
        tree.FilterPath = "Name";
        tree.FilterMode = TreeViewFilterMode.Contains;
        tree.FilterText = "bop";
        // Only Bebop is listed as a row; its ancestors Music and Jazz are not.
        Assert.Equal("Bebop", Rows(tree));
        Assert.Equal(new object[] { "Bebop" }, tree.FilteredItems.Select(item => item.ToString()));

        // An empty filter text brings back every row, still expanded.
        tree.FilterText = "";
        Assert.Equal("Music,Rock,Jazz,Bebop,Pictures,Holiday", Rows(tree));
    }

    [Fact]
    public void SortDescriptorOrdersSiblings()
    {
        var tree = Bound(Source(), t => t.AutoExpandMode = TreeViewAutoExpandMode.AllNodesExpanded);
        tree.SortDescriptors.Add(new SortDescriptor { PropertyName = "Name", Direction = TreeViewSortDirection.Descending });
        // Descending by Name orders siblings at each level: Pictures before Music, and Rock before
        // Jazz.
        Assert.Equal("Pictures,Holiday,Music,Rock,Jazz,Bebop", Rows(tree));
    }

    [Fact]
    public void NodeDroppedOnAnotherMovesInTheSource()
    {
        var source = Source();
        var tree = Bound(source, t => t.AllowDragging = true);
        var pictures = Row(tree, "Pictures");
        // The drag runs through this sequence: press and long press on the dragged row, then move
        // and release over the target row, all at a point inside the rows' content.
        pictures.OnTouch(new Syncfusion.Maui.Core.Internals.PointerEventArgs(PointerActions.Pressed, new Point(200, 24), PointerDeviceType.Touch));
        pictures.OnLongPress(new LongPressEventArgs(new Point(200, 24)));
        var music = Row(tree, "Music");
        music.OnTouch(new Syncfusion.Maui.Core.Internals.PointerEventArgs(PointerActions.Moved, new Point(200, 24), PointerDeviceType.Touch));
        music.OnTouch(new Syncfusion.Maui.Core.Internals.PointerEventArgs(PointerActions.Released, new Point(200, 24), PointerDeviceType.Touch));

        // Dropping onto Music moves Pictures out of the root collection and appends it to Music's
        // Children.
        Assert.Equal(new[] { "Music" }, source.Select(folder => folder.Name));
        Assert.Equal("Pictures", source[0].Children.Last().Name);
        // After Music is expanded, Pictures shows as its last child.
        tree.ExpandNode(tree.Nodes[0]);
        Assert.Equal("Music,Rock,Jazz,Pictures", Rows(tree));
    }
}

/// <summary>A dispatcher that runs work at once on the calling thread; its timers tick only when told.</summary>
sealed class InlineDispatcherProvider : IDispatcherProvider, IDispatcher
{
    /// <summary>
    /// False lets callers run their work directly instead of dispatching it.
    /// </summary>
    public bool IsDispatchRequired => false;

    /// <summary>
    /// The same instance serves every thread.
    /// </summary>
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    /// <summary>
    /// The delay is ignored, and the action runs at once.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) => Dispatch(action);

    /// <summary>
    /// Start and Stop only set IsRunning; nothing in this class raises Tick.
    /// </summary>
    public IDispatcherTimer CreateTimer() => new Timer();

    sealed class Timer : IDispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; }

        public bool IsRunning { get; private set; }

        public event EventHandler Tick;

        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;
    }
}

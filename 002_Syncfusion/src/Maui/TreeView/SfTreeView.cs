using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using Syncfusion.TreeView.Engine;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using DataTemplate = Microsoft.Maui.Controls.DataTemplate;
using ItemTappedEventArgs = Syncfusion.Maui.TreeView.ItemTappedEventArgs;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
using ScrollBarVisibility = Microsoft.Maui.ScrollBarVisibility;
using ScrollOrientation = Microsoft.Maui.ScrollOrientation;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using ThemeElement = Syncfusion.Maui.Themes.ThemeElement;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Devices;
#if WINUI
using Syncfusion.Maui.Core.Platform;
using Microsoft.UI.Xaml;
#endif
using IView = Microsoft.Maui.IView;

namespace Syncfusion.Maui.TreeView
{
    #region SfTreeView

    /// <summary>
    /// Represents a control that visualizes data hierarchically in a tree-like structure.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <c>TreeView</c> control provides a customizable tree structure for organizing, navigating, 
    /// and interacting with hierarchical data items. It supports:
    /// </para>
    /// <list type="bullet">
    /// <item><description>Expand/collapse operations via <see cref="ExpandNode(TreeViewNode)"/> and <see cref="CollapseNode(TreeViewNode)"/>.</description></item>
    /// <item><description>Adding or removing nodes dynamically by integrating it with an item source that notifies the control when the collection changes.</description></item>
    /// <item><description>Anchors certain features and behaviors to specific methods or properties.</description></item>
    /// </list>
    /// <para>
    /// When the <c>ItemsSource</c> property is assigned, the tree is populated based on 
    /// the <c>ChildPropertyName</c>, which indicates the name of the property that holds the child collection 
    /// for each data item. 
    /// </para>
    /// <para>
    /// If the <c>ItemsSource</c> is in unbound mode, use <c>Nodes</c> property to populate.
    /// The recommended collection to use is <c>ObservableCollection</c>, which triggers 
    /// auto-refreshing of the tree on collection changes.
    /// </para>
    /// </remarks>
    /// <example>
    /// <code region="TreeView" lang="XAML">
    /// &lt;tv:SfTreeView x:Name="treeView"
    ///                ItemsSource="{Binding Managers}"
    ///                ChildPropertyName="Employees"
    ///                SelectionMode="Single"/&gt;
    /// </code>
    /// <code region="TreeView_1" lang="C#">
    /// var treeView = new SfTreeView()
    /// {
    ///     ItemsSource = App.ViewModel.ManagersList,
    ///     ChildPropertyName = "Employees",
    ///     SelectionMode = TreeViewSelectionMode.Single
    /// };
    /// </code>
    /// </example>
    [DesignTimeVisible(true)]
    public class SfTreeView : SfView, ITreeCollectionView, IKeyboardListener, IParentThemeElement, IThemeElement
    {
        #region Fields

        internal double AvailableWidth;
        internal double AvailableHeight;
        internal bool IsViewLoaded = false;
        internal bool IsNativeScrollViewLoaded = false;
        internal bool IsInternalPropertyChanged = false;
        internal bool IsRTL = false;
        private string? semanticDescription;
        private AutoScroller autoScroller;
        private DragAndDropController dragDropController;
        private bool isSortApplied;
        private bool isNeedToRestoreExpandedStates = true;
        private AutoExpandManager autoExpandManager;
        private NodeTextCache nodeTextCache;
        private FilterVisibilityManager filterVisibilityManager;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SfTreeView"/> class.
        /// </summary>
        public SfTreeView()
        {
            LicenseHelper.ValidateLicense(this, false, new LicensingPlatform[] { LicensingPlatform.Android, LicensingPlatform.iOS, LicensingPlatform.WinUI });
            this.SortDescriptors = new ObservableCollection<SortDescriptor>();
            this.FilterPaths = new List<string>();
            this.FilteredItems = new ObservableCollection<object>();
            this.Nodes = new TreeViewNodeCollection();
            this.HierarchyPropertyDescriptors = new HierarchyPropertyDescriptors();
            this.SelectedItems = new ObservableCollection<object>();
            this.CheckedItems = new ObservableCollection<object>();

            this.AddKeyboardListener(this);

            InitializeTreeView();
            this.SetDynamicResource(SfTreeView.FocusBorderColorProperty, "SfTreeViewFocusedTreeViewItemStroke");
            this.SetDynamicResource(SfTreeView.FocusBorderThicknessProperty, "SfTreeViewFocusedTreeViewItemStrokeThickness");
            this.SetDynamicResource(SfTreeView.PointOverColorProperty, "SfTreeViewHoverTreeViewItemBackground");
			this.SetDynamicResource(SfTreeView.RippleColorProperty, "SfTreeViewRippleBackground");
			this.SetDynamicResource(SfTreeView.RippleAnimationDurationProperty, "SfTreeViewRippleDuration");
			this.SetDynamicResource(SfTreeView.ProgressIndicatorColorProperty, "SfTreeViewNormalLoadMoreIndicatorColor");

            ThemeElement.InitializeThemeResources(this, "SfTreeViewTheme");

            this.IsLayoutControl = true;
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="AutoExpandMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="AutoExpandMode"/> dependency property.</value>
        public static readonly BindableProperty AutoExpandModeProperty =
            BindableProperty.Create(
                nameof(AutoExpandMode),
                typeof(TreeViewAutoExpandMode),
                typeof(SfTreeView),
                TreeViewAutoExpandMode.None);

        /// <summary>
        /// Identifies the <see cref="NodePopulationMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="NodePopulationMode"/> dependency property.</value>
        public static readonly BindableProperty NodePopulationModeProperty =
            BindableProperty.Create(
                nameof(NodePopulationMode),
                typeof(TreeNodePopulationMode),
                typeof(SfTreeView),
                TreeNodePopulationMode.OnDemand);

        /// <summary>
        /// Identifies the <see cref="NotificationSubscriptionMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="NotificationSubscriptionMode"/> dependency property.</value>
        public static readonly BindableProperty NotificationSubscriptionModeProperty =
            BindableProperty.Create(
                nameof(NotificationSubscriptionMode),
                typeof(TreeViewNotificationSubscriptionMode),
                typeof(SfTreeView),
                TreeViewNotificationSubscriptionMode.None);

        /// <summary>
        /// Identifies the <see cref="ExpanderPosition"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ExpanderPosition"/> dependency property.</value>
        public static readonly BindableProperty ExpanderPositionProperty =
            BindableProperty.Create(
                nameof(ExpanderPosition),
                typeof(TreeViewExpanderPosition),
                typeof(SfTreeView),
                TreeViewExpanderPosition.Start,
                propertyChanged: OnExpanderPositionchanged);

        /// <summary>
        /// Identifies the <see cref="CheckBoxPosition"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CheckBoxPosition"/> dependency property.</value>
        public static readonly BindableProperty CheckBoxPositionProperty =
          BindableProperty.Create(
              nameof(CheckBoxPosition),
              typeof(TreeViewCheckBoxPosition),
              typeof(SfTreeView),
              TreeViewCheckBoxPosition.Start,
              propertyChanged: OnCheckBoxPositionChanged);

        /// <summary>
        /// Identifies the <see cref="CheckBoxWidth"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CheckBoxWidth"/> dependency property.</value>
        public static readonly BindableProperty CheckBoxWidthProperty =
            BindableProperty.Create(
                nameof(CheckBoxWidth),
                typeof(double),
                typeof(SfTreeView),
                42.0,
                propertyChanged: OnCheckBoxWidthChanged);

        /// <summary>
        /// Identifies the <see cref="ItemTemplate"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ItemTemplate"/> dependency property.</value>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(SfTreeView),
                null,
                propertyChanged: OnItemTemplateChanged);

        /// <summary>
        /// Identifies the <see cref="ExpanderTemplate"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ExpanderTemplate"/> dependency property.</value>
        public static readonly BindableProperty ExpanderTemplateProperty =
            BindableProperty.Create(
                nameof(ExpanderTemplate),
                typeof(DataTemplate),
                typeof(SfTreeView),
                null,
                propertyChanged: OnExpanderTemplateChanged);

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ItemsSource"/> dependency property.</value>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(object),
                typeof(SfTreeView),
                null,
                BindingMode.Default,
                propertyChanged: OnItemsSourceChanged);

        /// <summary>
        /// Identifies the <see cref="Indentation"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="Indentation"/> dependency property.</value>
        public static readonly BindableProperty IndentationProperty =
            BindableProperty.Create(
                nameof(Indentation),
                typeof(double),
                typeof(SfTreeView),
                30.0,
                propertyChanged: OnIndentationChanged);

        /// <summary>
        /// Identifies the <see cref="ExpanderWidth"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ExpanderWidth"/> dependency property.</value>
        public static readonly BindableProperty ExpanderWidthProperty =
            BindableProperty.Create(
                nameof(ExpanderWidth),
                typeof(double),
                typeof(SfTreeView),
                32.0,
                propertyChanged: OnExpanderWidthChanged);

        /// <summary>
        /// Identifies the <see cref="ItemHeight"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ItemHeight"/> dependency property.</value>
        public static readonly BindableProperty ItemHeightProperty =
            BindableProperty.Create(
                nameof(ItemHeight),
                typeof(double),
                typeof(SfTreeView),
                48d,
                propertyChanged: OnItemHeightPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ChildPropertyName"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ChildPropertyName"/> dependency property.</value>
        public static readonly BindableProperty ChildPropertyNameProperty =
            BindableProperty.Create(
                nameof(ChildPropertyName),
                typeof(string),
                typeof(SfTreeView),
                string.Empty,
                propertyChanged: OnChildPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="HierarchyPropertyDescriptors"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="HierarchyPropertyDescriptors"/> dependency property.</value>
        public static readonly BindableProperty HierarchyPropertyDescriptorsProperty =
            BindableProperty.Create(
                nameof(HierarchyPropertyDescriptors),
                typeof(HierarchyPropertyDescriptors),
                typeof(SfTreeView),
                null,
                propertyChanged: OnHierarchyPropertyDescriptorsChanged);

        /// <summary>
        /// Identifies the <see cref="Nodes"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="Nodes"/> dependency property.</value>
        public static readonly BindableProperty NodesProperty =
            BindableProperty.Create(
                nameof(Nodes), 
                typeof(TreeViewNodeCollection), 
                typeof(SfTreeView), 
                null,
                BindingMode.TwoWay, 
                propertyChanged: OnNodesChanged);

        /// <summary>
        /// Identifies the <see cref="FullRowSelect"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FullRowSelect"/> dependency property.</value>
        public static readonly BindableProperty FullRowSelectProperty =
            BindableProperty.Create(
                nameof(FullRowSelect),
                typeof(bool),
                typeof(SfTreeView),
                false,
                propertyChanged: OnFullRowSelectChanged);

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SelectionMode"/> dependency property.</value>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(
                nameof(SelectionMode),
                typeof(TreeViewSelectionMode),
                typeof(SfTreeView),
                defaultValue: TreeViewSelectionMode.Single,
                propertyChanged: OnSelectionModeChanged);

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SelectedItems"/> dependency property.</value>
        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create(
                nameof(SelectedItems), 
                typeof(ObservableCollection<object>), 
                typeof(SfTreeView), 
                null,
                BindingMode.TwoWay, 
                propertyChanged: OnSelectedItemsChanged);

        /// <summary>
        /// Identifies the <see cref="CurrentItem"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CurrentItem"/> dependency property.</value>
        public static readonly BindableProperty CurrentItemProperty =
            BindableProperty.Create(
                nameof(CurrentItem),
                typeof(object),
                typeof(SfTreeView),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnCurrentItemChanged);

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SelectedItem"/> dependency property.</value>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
                nameof(SelectedItem), 
                typeof(object), 
                typeof(SfTreeView), 
                null,
                BindingMode.TwoWay, 
                propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// Identifies the <see cref="SelectionBackground"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SelectionBackground"/> dependency property.</value>
        public static readonly BindableProperty SelectionBackgroundProperty =
            BindableProperty.Create(
                nameof(SelectionBackground), 
                typeof(Brush), 
                typeof(SfTreeView), 
                new SolidColorBrush(Color.FromArgb("#EADDFF")),
                BindingMode.Default, 
                propertyChanged: OnSelectionBackgroundChanged);

        /// <summary>
        /// Identifies the <see cref="SelectionForeground"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SelectionForeground"/> dependency property.</value>
        public static readonly BindableProperty SelectionForegroundProperty =
            BindableProperty.Create(
                nameof(SelectionForeground), 
                typeof(Color), 
                typeof(SfTreeView), 
                Color.FromArgb("#1C1B1F"),
                BindingMode.Default, 
                propertyChanged: OnSelectionForegroundChanged);

        /// <summary>
        /// Identifies the <see cref="ItemTemplateContextType"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ItemTemplateContextType"/> dependency property.</value>
        public static readonly BindableProperty ItemTemplateContextTypeProperty =
            BindableProperty.Create(
                nameof(ItemTemplateContextType),
                typeof(ItemTemplateContextType),
                typeof(SfTreeView),
                ItemTemplateContextType.Item,
                propertyChanged: OnItemTemplateContextTypeChanged);

        /// <summary>
        /// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="VerticalScrollBarVisibility"/> dependency property.</value>
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty =
            BindableProperty.Create(
                nameof(VerticalScrollBarVisibility),
                typeof(ScrollBarVisibility),
                typeof(SfTreeView),
                default(ScrollBarVisibility),
                propertyChanged: OnVerticalScrollBarVisibilityChanged);

        /// <summary>
        /// Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="HorizontalScrollBarVisibility"/> dependency property.</value>
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty =
            BindableProperty.Create(
                nameof(HorizontalScrollBarVisibility),
                typeof(ScrollBarVisibility),
                typeof(SfTreeView),
                default(ScrollBarVisibility),
                propertyChanged: OnHorizontalScrollBarVisibilityChanged);

        /// <summary>
        /// Identifies the <see cref="ExpandActionTarget"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ExpandActionTarget"/> dependency property.</value>
        public static readonly BindableProperty ExpandActionTargetProperty =
            BindableProperty.Create(
                nameof(ExpandActionTarget),
                typeof(TreeViewExpandActionTarget),
                typeof(SfTreeView),
                TreeViewExpandActionTarget.Expander);

        /// <summary>
        /// Identifies the <see cref="LongPressCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="LongPressCommand"/> dependency property.</value>
        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.Create(
                nameof(LongPressCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="TapCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="TapCommand"/> dependency property.</value>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(
                nameof(TapCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="RightTapCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="RightTapCommand"/> dependency property.</value>
        public static readonly BindableProperty RightTapCommandProperty =
            BindableProperty.Create(
                nameof(RightTapCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="ExpandCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="ExpandCommand"/> dependency property.</value>
        public static readonly BindableProperty ExpandCommandProperty =
            BindableProperty.Create(
                nameof(ExpandCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="CollapseCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CollapseCommand"/> dependency property.</value>
        public static readonly BindableProperty CollapseCommandProperty =
            BindableProperty.Create(
                nameof(CollapseCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="IsAnimationEnabled"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="IsAnimationEnabled"/> dependency property.</value>
        public static readonly BindableProperty IsAnimationEnabledProperty =
            BindableProperty.Create(
                nameof(IsAnimationEnabled),
                typeof(bool),
                typeof(SfTreeView),
                false);

        /// <summary>
        /// Identifies the <see cref="CheckedItems"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CheckedItems"/> dependency property.</value>
        public static readonly BindableProperty CheckedItemsProperty =
            BindableProperty.Create(
                nameof(CheckedItems),
                typeof(ObservableCollection<object>),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="CheckBoxMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CheckBoxMode"/> dependency property.</value>
        public static readonly BindableProperty CheckBoxModeProperty =
            BindableProperty.Create(
                nameof(CheckBoxMode),
                typeof(TreeNodeCheckBoxMode),
                typeof(SfTreeView),
                TreeNodeCheckBoxMode.None,
                propertyChanged: OnCheckBoxModeChanged);


        /// <summary>
        /// Identifies the <see cref="CheckActionTarget"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="CheckActionTarget"/> dependency property.</value>
        public static readonly BindableProperty CheckActionTargetProperty =
            BindableProperty.Create(
                nameof(CheckActionTarget),
                typeof(TreeViewCheckActionTarget),
                typeof(SfTreeView),
                TreeViewCheckActionTarget.CheckBox);

        /// <summary>
        /// Identifies the <see cref="LoadOnDemandCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="LoadOnDemandCommand"/> dependency property.</value>
        public static readonly BindableProperty LoadOnDemandCommandProperty =
            BindableProperty.Create(
                nameof(LoadOnDemandCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay,
                propertyChanged: OnLoadOnDemandCommandChanged);

        /// <summary>
        /// Identifies the <see cref="NodeCheckedCommand"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="NodeCheckedCommand"/> dependency property.</value>
        public static readonly BindableProperty NodeCheckedCommandProperty =
            BindableProperty.Create(
                nameof(NodeCheckedCommand),
                typeof(ICommand),
                typeof(SfTreeView),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="EnableHorizontalScrolling"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="EnableHorizontalScrolling"/> dependency property.</value>
        public static readonly BindableProperty EnableHorizontalScrollingProperty =
            BindableProperty.Create(
                nameof(EnableHorizontalScrolling),
                typeof(bool),
                typeof(SfTreeView),
                false,
                propertyChanged: OnEnableHorizontalScrollingChanged);

        /// <summary>
        /// Identifies the <see cref="NodeSizeMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="NodeSizeMode"/> dependency property.</value>
        public static readonly BindableProperty NodeSizeModeProperty =
            BindableProperty.Create(
                nameof(NodeSizeMode), 
                typeof(TreeViewNodeSizeMode), 
                typeof(SfTreeView), 
                TreeViewNodeSizeMode.None,
                propertyChanged: OnNodeSizeModeChanged);

        /// <summary>
        /// Identifies the <see cref="AllowDragging"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="AllowDragging"/> dependency property.</value>
        public static readonly BindableProperty AllowDraggingProperty =
            BindableProperty.Create(nameof(AllowDragging),
                typeof(bool),
                typeof(SfTreeView),
                false,
                BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="DragItemTemplate"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="DragItemTemplate"/> dependency property.</value>
        public static readonly BindableProperty DragItemTemplateProperty =
            BindableProperty.Create(nameof(DragItemTemplate),
                typeof(DataTemplate),
                typeof(SfTreeView),
                default(DataTemplate));

        /// <summary>
        /// Identifies the <see cref="EmptyView"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="EmptyView"/> dependency property.</value>
        public static readonly BindableProperty EmptyViewProperty =
            BindableProperty.Create(nameof(EmptyView),
                typeof(object),
                typeof(SfTreeView),
                null,
                propertyChanged: OnEmptyViewChanged);

        /// <summary>
        /// Identifies the <see cref="EmptyViewTemplate"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="EmptyViewTemplate"/> dependency property.</value>
        public static readonly BindableProperty EmptyViewTemplateProperty =
            BindableProperty.Create(nameof(EmptyViewTemplate),
                typeof(DataTemplate),
                typeof(SfTreeView),
                null,
                propertyChanged: OnEmptyViewTemplateChanged);

        /// <summary>
        /// Identifies the <see cref="SortDescriptors"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="SortDescriptors"/> dependency property.</value>
        public static readonly BindableProperty SortDescriptorsProperty =
            BindableProperty.Create(nameof(SortDescriptors),
                typeof(ObservableCollection<SortDescriptor>),
                typeof(SfTreeView),
                null,
                propertyChanged: OnSortDescriptorsPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="EnableLiquidGlassEffect"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="EnableLiquidGlassEffect"/> dependency property.</value>
        public static readonly BindableProperty EnableLiquidGlassEffectProperty =
            BindableProperty.Create(nameof(EnableLiquidGlassEffect),
                typeof(bool),
                typeof(SfTreeView),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnEnableLiquidGlassEffectChanged);

        /// <summary>
        /// Identifies the <see cref="FilterText"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FilterText"/> dependency property.</value>
        public static readonly BindableProperty FilterTextProperty =
            BindableProperty.Create(nameof(FilterText),
                typeof(string),
                typeof(SfTreeView),
                defaultValue: string.Empty,
                propertyChanged: OnFilterPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="FilterMode"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FilterMode"/> dependency property.</value>
        public static readonly BindableProperty FilterModeProperty =
            BindableProperty.Create(nameof(FilterMode),
                typeof(TreeViewFilterMode),
                typeof(SfTreeView),
                defaultValue: TreeViewFilterMode.None,
                propertyChanged: OnFilterPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="FilterPath"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FilterPath"/> dependency property.</value>
        public static readonly BindableProperty FilterPathProperty =
            BindableProperty.Create(nameof(FilterPath),
                typeof(string),
                typeof(SfTreeView),
                defaultValue: string.Empty,
                propertyChanged: OnFilterPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="FilterPaths"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FilterPaths"/> dependency property.</value>
        public static readonly BindableProperty FilterPathsProperty =
            BindableProperty.Create(nameof(FilterPaths),
                typeof(List<string>),
                typeof(SfTreeView),
                defaultValue: null,
                propertyChanged: OnFilterPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="FilterPredicate"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="FilterPredicate"/> dependency property.</value>
        public static readonly BindableProperty FilterPredicateProperty =
            BindableProperty.Create(nameof(FilterPredicate),
                typeof(Predicate<object>),
                typeof(SfTreeView),
                defaultValue: null);

        /// <summary>
        /// Identifies the <see cref="AutoExpandOnFilter"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="AutoExpandOnFilter"/> dependency property.</value>
        public static readonly BindableProperty AutoExpandOnFilterProperty =
            BindableProperty.Create(nameof(AutoExpandOnFilter),
                typeof(bool),
                typeof(SfTreeView),
                defaultValue: false);

        #endregion

        #region Internal Dependency Properties

        /// <summary>
        /// Identifies the <see cref="SelectionGesture"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty SelectionGestureProperty =
            BindableProperty.Create(
                nameof(SelectionGesture),
                typeof(TreeViewTouchGesture),
                typeof(SfTreeView),
                TreeViewTouchGesture.Tap);

        /// <summary>
        /// Identifies the <see cref="RippleColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty RippleColorProperty =
            BindableProperty.Create(
                nameof(RippleColor),
                typeof(Brush),
                typeof(SfTreeView),
                new SolidColorBrush(Color.FromRgba("#49454F1F")));

        /// <summary>
        /// Identifies the <see cref="PointOverColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty PointOverColorProperty =
            BindableProperty.Create(
                nameof(PointOverColor),
                typeof(Brush),
                typeof(SfTreeView),
                new SolidColorBrush(Color.FromRgba("#49454F14")));

        /// <summary>
        /// Identifies the <see cref="FocusBorderColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty FocusBorderColorProperty =
            BindableProperty.Create(
                nameof(FocusBorderColor),
                typeof(Color),
                typeof(SfTreeView),
                Color.FromArgb("#000000"),
                propertyChanged: OnFocusBorderColorChanged);

        /// <summary>
        /// Identifies the <see cref="FocusBorderThickness"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty FocusBorderThicknessProperty =
            BindableProperty.Create(
                nameof(FocusBorderThickness),
                typeof(double),
                typeof(SfTreeView),
                1.2,
                propertyChanged: OnFocusBorderThicknessChanged);

        /// <summary>
        /// Identifies the <see cref="ProgressIndicatorColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty ProgressIndicatorColorProperty =
            BindableProperty.Create(
                nameof(ProgressIndicatorColor),
                typeof(Color),
                typeof(SfTreeView),
                Color.FromArgb("#6750A4"));

        /// <summary>
        /// Identifies the <see cref="RippleAnimationDuration"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty RippleAnimationDurationProperty =
            BindableProperty.Create(
                nameof(RippleAnimationDuration),
                typeof(double),
                typeof(SfTreeView),
                200d);

        /// <summary>
        /// Identifies the <see cref="DrawLineColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty DrawLineColorProperty =
            BindableProperty.Create(
                nameof(DrawLineColor),
                typeof(Color),
                typeof(SfTreeView),
                Color.FromArgb("#6750A4"));

        /// <summary>
        /// Identifies the <see cref="TargetNodeBackgroundColor"/> bindable property.
        /// </summary>
        internal static readonly BindableProperty TargetNodeBackgroundProperty =
            BindableProperty.Create(
                "TargetNodeBackground",
                typeof(Brush),
                typeof(SfTreeView),
                new SolidColorBrush(Color.FromArgb("#F7F2FB")));

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the <see cref="ScrollView"/> of <see cref="SfTreeView"/> is loaded.
        /// </summary>
        public event EventHandler<TreeViewLoadedEventArgs>? Loaded;

        /// <summary>
        /// Occurs when a node is about to collapse.
        /// </summary>
        public event EventHandler<NodeExpandingCollapsingEventArgs>? NodeCollapsing;

        /// <summary>
        /// Occurs when a node is about to expand.
        /// </summary>
        public event EventHandler<NodeExpandingCollapsingEventArgs>? NodeExpanding;

        /// <summary>
        /// Occurs when a node is collapsed.
        /// </summary>
        public event EventHandler<NodeExpandedCollapsedEventArgs>? NodeCollapsed;

        /// <summary>
        /// Occurs when a node is expanded.
        /// </summary>
        public event EventHandler<NodeExpandedCollapsedEventArgs>? NodeExpanded;

        /// <summary>
        /// Occurs before item(s) are selected or deselected in the TreeView.
        /// </summary>
        public event EventHandler<ItemSelectionChangingEventArgs>? SelectionChanging;

        /// <summary>
        /// Occurs after item(s) are selected or deselected in the TreeView.
        /// </summary>
        public event EventHandler<ItemSelectionChangedEventArgs>? SelectionChanged;

        /// <summary>
        /// Occurs when an item is tapped.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs>? ItemTapped;

        /// <summary>
        /// Occurs when an item is right-tapped.
        /// </summary>
        public event EventHandler<ItemRightTappedEventArgs>? ItemRightTapped;

        /// <summary>
        /// Occurs when an item is double-tapped.
        /// </summary>
        public event EventHandler<ItemDoubleTappedEventArgs>? ItemDoubleTapped;

        /// <summary>
        /// Occurs when an item is long-pressed.
        /// </summary>
        public event EventHandler<ItemLongPressEventArgs>? ItemLongPress;

        /// <summary>
        /// Occurs after measuring the size of child nodes within a parent node when <see cref="NodeSizeMode"/> is set to <see cref="TreeViewNodeSizeMode.Dynamic"/> requires size calculation of items.
        /// </summary>
        public event EventHandler<QueryNodeSizeEventArgs>? QueryNodeSize;

        /// <summary>
        /// Occurs when the check state of a node is changed.
        /// </summary>
        public event EventHandler<NodeCheckedEventArgs>? NodeChecked;

        /// <summary>
        /// Occurs when a key is pressed.
        /// </summary>
        public event EventHandler<KeyPressEventArgs>? KeyDown;

        /// <summary>
        /// Occurs when an item is being dragged in the TreeView.
        /// </summary>
        public event EventHandler<ItemDraggingEventArgs>? ItemDragging;

        /// <summary>
        /// Occurs before the filtered items is displayed in the view. Can be handled to cancel the filtering operation.
        /// </summary>
        /// <remarks>
        /// Use this event to implement custom filtering logic before the view is refreshed with filtered results.
        /// The event provides access to the current filter mode, filter text, and filter paths.
        /// Set <see cref="FilteringEventArgs.Cancel"/> to <c>true</c> to prevent the filtering operation.
        /// </remarks>
        public event EventHandler<FilteringEventArgs>? Filtering;

        /// <summary>
        /// Occurs when the filtering operation is completed.
        /// </summary>
        public event EventHandler<FilteredEventArgs>? Filtered;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ICommand to perform long press action.
        /// </summary>
        public ICommand LongPressCommand
        {
            get { return (ICommand)GetValue(LongPressCommandProperty); }
            set { SetValue(LongPressCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform single tap action.
        /// </summary>
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform right tap action.
        /// </summary>
        public ICommand RightTapCommand
        {
            get { return (ICommand)GetValue(RightTapCommandProperty); }
            set { SetValue(RightTapCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform expanded state changed action.
        /// </summary>
        public ICommand ExpandCommand
        {
            get { return (ICommand)GetValue(ExpandCommandProperty); }
            set { SetValue(ExpandCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform collapsed state changed action.
        /// </summary>
        public ICommand CollapseCommand
        {
            get { return (ICommand)GetValue(CollapseCommandProperty); }
            set { SetValue(CollapseCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform load-on-demand action.
        /// </summary>
        public ICommand LoadOnDemandCommand
        {
            get { return (ICommand)GetValue(LoadOnDemandCommandProperty); }
            set { SetValue(LoadOnDemandCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ICommand to perform node checked event.
        /// </summary>
        public ICommand NodeCheckedCommand
        {
            get { return (ICommand)GetValue(NodeCheckedCommandProperty); }
            set { SetValue(NodeCheckedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines when the TreeView expands child nodes automatically.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewAutoExpandMode"/> values.
        /// The default is <c>None</c>.
        /// </value>
        public TreeViewAutoExpandMode AutoExpandMode
        {
            get { return (TreeViewAutoExpandMode)GetValue(AutoExpandModeProperty); }
            set { SetValue(AutoExpandModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines how the TreeView handles INotifyPropertyChanged and INotifyCollectionChanged (CollectionChanged) notifications.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewNotificationSubscriptionMode"/> values.
        /// The default is <c>None</c>.
        /// </value>
        /// <remarks>
        /// <para>While this property can be set independently, it is recommended to use it together with <see cref="NodePopulationMode"/>, where the <see cref="NodePopulationMode"/> already dynamically subscribed child nodes to notifications.
        /// </para>
        /// <para>
        /// Use <c>OnDemand</c> only when <see cref="NodePopulationMode"/> is set to dynamic; otherwise, changes may not be reflected.</para>
        /// </remarks>
        public TreeViewNotificationSubscriptionMode NotificationSubscriptionMode
        {
            get { return (TreeViewNotificationSubscriptionMode)GetValue(NotificationSubscriptionModeProperty); }
            set { SetValue(NotificationSubscriptionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the expander icon appears at the start or end of an item, relative to the layout direction.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewExpanderPosition"/> values.
        /// The default is <c>Start</c>.
        /// </value>
        public TreeViewExpanderPosition ExpanderPosition
        {
            get { return (TreeViewExpanderPosition)GetValue(ExpanderPositionProperty); }
            set { SetValue(ExpanderPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template to be used for the items in the TreeView.
        /// </summary>
        /// <value>The data template to use for data, or <see langword="null"/> to use the default data template.</value>
        /// <remarks>
        /// The content of the data template will be automatically resized based on the height of a row.
        /// </remarks>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the expander template style.
        /// </summary>
        /// <value>The expander template style, or <see langword="null"/>.</value>
        /// <remarks>
        /// The content of the data template will be automatically resized based on the height of a row.
        /// </remarks>
        public DataTemplate ExpanderTemplate
        {
            get { return (DataTemplate)GetValue(ExpanderTemplateProperty); }
            set { SetValue(ExpanderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection whose items and their child items
        /// will appear as items in the TreeView.
        /// </summary>
        /// <value>
        /// A collection object that implements <see cref="IEnumerable" />.
        /// Default is <c>null</c>.
        /// </value>
        /// <remarks>
        /// If the ItemsSource refers to an unbound collection (such as a collection without a ChildPropertyName),
        /// Use the <see cref="Nodes"/> property to populate items instead.
        /// </remarks>
        public object? ItemsSource
        {
            get { return (object?)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance between the given x-level node (parent node) and its child node.
        /// </summary>
        /// <value>
        /// The total indentation space occupied by the item.With padding on both sides, the total horizontal space will be (<see cref="Indentation"/>*2).
        /// Default is 30.
        /// </value>
        public double Indentation
        {
            get { return (double)GetValue(IndentationProperty); }
            set { SetValue(IndentationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the expander
        /// </summary>
        public double ExpanderWidth
        {
            get { return (double)GetValue(ExpanderWidthProperty); }
            set { SetValue(ExpanderWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the CheckBox appears at the start or end of an item, relative to the layout direction.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewCheckBoxPosition"/> values.
        /// The default is <c>Start</c>.
        /// </value>
        public TreeViewCheckBoxPosition CheckBoxPosition
        {
            get { return (TreeViewCheckBoxPosition)GetValue(CheckBoxPositionProperty); }
            set { SetValue(CheckBoxPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the check box.
        /// </summary>
        public double CheckBoxWidth
        {
            get { return (double)GetValue(CheckBoxWidthProperty); }
            set { SetValue(CheckBoxWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of an item.
        /// </summary>
        /// <value>Specifies the height of an item.</value>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property name of the object data type that specifies the collection of child items.
        /// </summary>
        /// <value>
        /// The child property name, or <see langword="null"/> to use the default child property.
        /// Default is <see cref="string.Empty" />.
        /// </value>
        /// <remarks>
        /// If ChildPropertyName is set to <c>null</c> or empty string (""), use <see cref="Nodes"/> collection to populate the TreeView.
        /// </remarks>
        public string ChildPropertyName
        {
            get { return (string)GetValue(ChildPropertyNameProperty); }
            set { SetValue(ChildPropertyNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the hierarchy properties descriptors.
        /// </summary>
        /// <value>
        /// The properties descriptors.
        /// </value>
        public HierarchyPropertyDescriptors HierarchyPropertyDescriptors
        {
            get { return (HierarchyPropertyDescriptors)GetValue(HierarchyPropertyDescriptorsProperty); }
            set { SetValue(HierarchyPropertyDescriptorsProperty, value); }
        }

        /// <summary>
        /// Gets the collection of <see cref="TreeViewNode"/> objects.
        /// </summary>
        /// <value>
        /// The nodes collection.
        /// </value>
        public TreeViewNodeCollection Nodes
        {
            get { return (TreeViewNodeCollection)GetValue(NodesProperty); }
            set { SetValue(NodesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to enable full row selection.
        /// </summary>
        /// <value>
        /// <c>true</c> if full row is selectable; <c>false</c> otherwise. 
        /// The default is <c>false</c>.
        /// </value>
        /// <remarks>
        /// By default the expander and main content are treated as two separate regions and one of the region can't be selected at a time. When FullRowSelect is set to true then those two regions are looked as a single unit
        /// and it can be selected as a whole.
        /// </remarks>
        public bool FullRowSelect
        {
            get { return (bool)GetValue(FullRowSelectProperty); }
            set { SetValue(FullRowSelectProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selection mode of the TreeView.
        /// </summary>
        /// <value>
        /// The selection mode support specifies how treeview nodes in the Selected state react to a tap gesture or right-tap gesture.
        /// </value>
        /// <exception cref="System.ArgumentException">The value is specified outside the valid range of enumeration.</exception>
        public TreeViewSelectionMode SelectionMode
        {
            get { return (TreeViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets the selected node collection.
        /// </summary>
        public ObservableCollection<object>? SelectedItems
        {
            get { return (ObservableCollection<object>?)GetValue(SelectedItemsProperty); }            
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current data object in a TreeView.
        /// </summary>
        /// <value>
        /// The current item.
        /// </value>
        /// <remarks>
        ///  Use the <c>CurrentItem</c> property to access the current item in the TreeView.
        /// </remarks>
        public object? CurrentItem
        {
            get { return (object?)GetValue(CurrentItemProperty); }            
            set { SetValue(CurrentItemProperty, value); }            
        }       

        /// <summary>
        /// Gets or sets the selected node item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public object? SelectedItem
        {
            get { return (object?)GetValue(SelectedItemProperty); }            
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets a Brush that is used to fill the background of selected item in the TreeView.
        /// </summary>
        public Brush? SelectionBackground
        {
            get { return (Brush?)GetValue(SelectionBackgroundProperty); }            
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets and sets an object that can be used to change the Foreground of selected item in TreeView.
        /// </summary>
        public Color SelectionForeground
        {
            get { return (Color)GetValue(SelectionForegroundProperty); }            
            set { SetValue(SelectionForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines the data template context type to be used for the item in the TreeView.
        /// </summary>
        public ItemTemplateContextType ItemTemplateContextType
        {
            get { return (ItemTemplateContextType)GetValue(ItemTemplateContextTypeProperty); }            
            set { SetValue(ItemTemplateContextTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether vertical scroll bar should be shown or not in the TreeView.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }            
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether horizontal scroll bar should be shown or not in the TreeView.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }            
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines which target the node expander icon responds to when tapped.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewExpandActionTarget"/> values.
        /// The default is <c>TreeViewNodeViewTarget.Expander</c>.
        /// </value>
        public TreeViewExpandActionTarget ExpandActionTarget
        {
            get { return (TreeViewExpandActionTarget)GetValue(ExpandActionTargetProperty); }            
            set { SetValue(ExpandActionTargetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates how child nodes are populated.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeNodePopulationMode"/> values.
        /// The default is <c>OnDemand</c>.
        /// </value>
        public TreeNodePopulationMode NodePopulationMode
        {
            get { return (TreeNodePopulationMode)GetValue(NodePopulationModeProperty); }            
            set { SetValue(NodePopulationModeProperty, value); }
        }        

        /// <summary>
        /// Gets or sets a value that indicates the sort order (SortDirection) and the property name on which the sorting should be applied (PropertyName).
        /// </summary>
        /// <value>SortDescriptor used for sorting.</value>
        /// <remarks>
        /// Use of the <c>sortDescriptors</c> property allows you to programmatically sort the tree. You can also add a <c>sortDescriptor</c> to the 
        /// <c>SortDescriptors</c> collection to sort the tree. When sorting items any node will not have subscribed to <a href="https://learn.microsoft.com/en-us/dotnet/api/system.componentmodel.inotifypropertychanged">INotifyPropertyChanged</a> or 
        /// <a href="https://learn.microsoft.com/en-us/dotnet/api/system.collections.specialized.inotifycollectionchanged.collectionchanged">INotifyCollectionChanged.CollectionChanged</a> notifications, use <c>NotificationSubscriptionMode</c> as
        /// <c>CollectionChangeAndModelPropertyChange</c> in its containing collection.<br/>
        /// When sorting is enabled, it may take time and space to spin up all data instances and allocate all visual elements, increasing startup latency and pressure on the managed memory manager
        /// as the memory footprint of a TreeView increases in proportion to the number of data items.<br/>
        /// </remarks>
        public ObservableCollection<SortDescriptor> SortDescriptors
        {
            get { return (ObservableCollection<SortDescriptor>)GetValue(SortDescriptorsProperty); }
            internal set { SetValue(SortDescriptorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether liquid glass effect should be applied to the TreeView border.
        /// </summary>
        /// <value>
        /// <c>true</c> if liquid glass effect should be applied; otherwise, <c>false</c>. 
        /// The default is <c>false</c>.
        /// </value>
        public bool EnableLiquidGlassEffect
        {
            get { return (bool)GetValue(EnableLiquidGlassEffectProperty); }
            set { SetValue(EnableLiquidGlassEffectProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text criteria used to filter tree items.
        /// </summary>
        /// <value>
        /// The filter text.
        /// </value>
        /// <remarks>
        /// <para>
        /// Items are matched using the configured <see cref="FilterMode"/> and <see cref="FilterPath"/>.
        /// </para>
        /// <para><b>Bound mode:</b>
        /// Items are matched against their binding data source. Matching uses the configured 
        /// <see cref="FilterPath"/> to extract the value from bound data source, and <see cref="FilterMode"/> determines how the value is evaluated.
        /// </para>
        /// <para>
        /// Internally, this triggers filtering through the <see cref="RefreshFilter"/> method and typically results
        /// in a view refresh to display only the matching items. Use <see cref="AutoExpandOnFilter"/> to temporarily expand
        /// ancestors of matching nodes so they’re visible during filtering.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterText="{Binding SearchQuery}" FilterMode="Contains" FilterPath="Name" /&gt;
        /// </code>
        /// </example>
        /// <example>
        /// <code lang="C#">
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public string FilterText
        {
            get { return (string)GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the comparison behavior used by filtering when evaluating items.
        /// </summary>
        /// <value>
        /// The filter mode.
        /// </value>
        /// <remarks>
        /// <para>
        /// Supported modes include:
        /// </para>
        /// <list type="bullet">
        /// <item><description><see cref="TreeViewFilterMode.None"/>: Disables filtering.</description></item>
        /// <item><description><see cref="TreeViewFilterMode.StartsWith"/>: Matches items where the text at the configured path starts with 
        /// <see cref="FilterText"/>.</description></item>
        /// <item><description><see cref="TreeViewFilterMode.Contains"/>: Matches items where the text at the configured path contains FilterText.</description></item>
        /// <item><description><see cref="TreeViewFilterMode.EndsWith"/>: Matches items where the text at the configured path ends with <see cref="FilterText"/>.</description></item>
        /// <item><description><see cref="TreeViewFilterMode.Equals"/>: Matches items where the text at the configured path equals <see cref="FilterText"/>.</description></item>
        /// <item><description><see cref="TreeViewFilterMode.Custom"/>: Does not evaluate text comparisons; instead, it matches items using a 
        /// developer-supplied <see cref="FilterPredicate"/>.</description></item>
        /// </list>
        /// <para>
        /// <b>Custom mode note:</b> When <see cref="FilterMode"/> is <see cref="TreeViewFilterMode.Custom"/>, evaluation relies on <see cref="FilterPredicate"/> rather than 
        /// <see cref="FilterText"/> and <see cref="FilterPath"/>.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterText="{Binding SearchQuery}" FilterMode="Contains" FilterPath="Name" /&gt;
        /// </code>
        /// </example>
        /// <example>
        /// <code lang="C#">
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public TreeViewFilterMode FilterMode
        {
            get { return (TreeViewFilterMode)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property path or indexer key used to evaluate filtering.
        /// </summary>
        /// <value>
        /// The filter path.
        /// </value>
        /// <remarks>
        /// <para>
        /// For bound data items, supports nested property paths (e.g., "Order.Customer.Name").
        /// The path is resolved using reflection and applied consistently across loaded nodes.
        /// </para>
        /// <para>Notes:</para>
        /// <list type="bullet">
        /// <item><description>When <see cref="FilterMode"/> is <see cref="TreeViewFilterMode.Custom"/>, evaluation does not rely on <see cref="FilterPath"/>; the predicate is used instead.</description></item>
        /// <item><description>For multi-path filtering (OR semantics), use <see cref="FilterPaths"/>. When both are set and contain duplicate values (case-insensitive), <see cref="FilterPath"/> takes precedence and the list is considered only when <see cref="FilterPath"/> is null or empty.</description></item>
        /// </list>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterText="{Binding SearchQuery}" FilterMode="Contains" FilterPath="Name" /&gt;
        /// </code>
        /// </example>
        /// <example>
        /// <code lang="C#">
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public string FilterPath
        {
            get { return (string)GetValue(FilterPathProperty); }
            set { SetValue(FilterPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of field paths used for filtering when evaluating against multiple object properties (OR semantics).
        /// </summary>
        /// <value>
        /// The filter paths.
        /// </value>
        /// <remarks>
        /// Use this property when you want the filter evaluated against multiple fields instead of a single <see cref="FilterPath"/>.
        /// Semantics:
        /// <list type="bullet">
        /// <item><description>This property represents multiple filter paths combined with OR semantics. </description></item>
        /// <item><description>Path list is ignored when <see cref="FilterMode"/> is <see cref="TreeViewFilterMode.Custom"/>; use <see cref="FilterPredicate"/> instead.</description></item>
        /// <item><description>When both <see cref="FilterPath"/> and <see cref="FilterPaths"/> contain the same values (case-insensitive), <see cref="FilterPath"/> takes precedence and the list is considered only when <see cref="FilterPath"/> is null or empty. If you configure both unintentionally, behavior can appear identical because earlier versions considered both sources.</description></item>
        /// </list>
        /// Each item in the list is treated as a separate dot-delimited property path (e.g., ["Name", "Order.Customer.Email"]) and is evaluated
        /// with the selected <see cref="FilterMode"/> and <see cref="FilterText"/>.
        /// </remarks>
        /// <example>
        /// <b>1) Replacement when FilterPath is set:</b>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterText="{Binding SearchQuery}" FilterMode="Contains" FilterPath="Name" /&gt;
        /// </code>
        /// <code lang="C#">
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        /// <example>
        /// <b>2) Usage when FilterPath is empty:</b>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterText="{Binding SearchQuery}" FilterMode="Contains" FilterPaths="{Binding FilterPaths}" /&gt;
        /// </code>
        /// <code lang="C#">
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public List<string> FilterPaths
        {
            get { return (List<string>)GetValue(FilterPathsProperty); }
            set { SetValue(FilterPathsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a Predicate delegate used when <see cref="TreeViewFilterMode"/> is set to <see cref="TreeViewFilterMode.Custom"/> to determine if a tree node's content should be included.
        /// Returns <c>true</c> to include the item; otherwise, <c>false</c>.
        /// </summary>
        /// <value>
        /// The filter predicate.
        /// </value>
        /// <remarks>
        /// Provide a <see cref="Predicate{Object}"/> to decide whether an item should be included when <see cref="FilterMode"/> is <c>Custom</c>.
        /// This takes precedence over text- and path-based filtering. Returning <c>false</c> excludes the item; returning <c>true</c> includes it,
        /// and include-ancestors behavior remains applied for display consistency.
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView FilterMode="Custom" FilterPredicate="{Binding CustomPredicate}" /&gt;
        /// </code>
        /// <code lang="C#">
        /// treeView.FilterPredicate = IsMatchAge;
        /// treeView.FilterMode = TreeViewFilterMode.Custom;
        /// treeView.RefreshFilter();
        /// </code>
        /// </example>
        public Predicate<object>? FilterPredicate
        {
            get { return (Predicate<object>?)GetValue(FilterPredicateProperty); }
            set { SetValue(FilterPredicateProperty, value); }
        }

        /// <summary>
        /// Gets an observable collection containing the bound items (binding contexts) that match the current filter.
        /// </summary>
        /// <value>
        /// The filtered nodes.
        /// </value>
        /// <remarks>
        /// <para>
        /// The collection reflects matched data items according to
        /// the configured <see cref="FilterText"/>, <see cref="FilterMode"/>, and <see cref="FilterPath"/>.
        /// </para>
        /// <para>
        /// Note: This collection stores matched binding contexts themselves, not
        /// <see cref="TreeViewNode"/> instances. Do not cast elements to <c>TreeViewNode</c> as this will throw
        /// an <c>InvalidCastException</c>. When traversing <see cref="Nodes"/>, this collection may be empty if no items match
        /// the current filter.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView ItemsSource="{Binding Customers}" CheckedItems="{Binding SelectedNodes, Mode=OneWayToSource}" /&gt;
        /// </code>
        /// <code lang="C#">
        /// // Handle multiple filter paths when FilterPath is null or empty
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public ObservableCollection<object> FilteredItems { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether ancestor nodes of matched items
        /// should be temporarily expanded during filtering so that matching descendants are visible.
        /// </summary>
        /// <value>
        /// <c>true</c> to expand ancestors of matched items while filtering; otherwise, <c>false</c>.
        /// The default value is <c>false</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// Use this option to make matched children visible even if their parent nodes are
        /// collapsed. The control preserves the user's original expanded/collapsed state and restores it when
        /// the filter is cleared (for example, when <see cref="FilterText"/> becomes empty
        /// or when <see cref="FilterMode"/> is set to <see cref="TreeViewFilterMode.None"/>).
        /// </para>
        /// <para><b>Bound mode:</b>
        /// Applies to data nodes generated from the data source (root items and, when
        /// <c>ChildPropertyName</c> is set, children). Expansion is stateful—the original expanded/collapsed
        /// state is captured when filtering begins and re-applied once filtering is cleared.
        /// </para>
        /// <para><b>Unbound mode:</b>
        /// Applies to <see cref="TreeViewNode"/> instances in the <see cref="Nodes"/> collection. Expansion
        /// is stateful—nodes are expanded only while filtering and restored once the filter is cleared.
        /// </para>
        /// <para>
        /// Changing the filter criteria triggers a refresh when results are recalculated. Setting 
        /// <see cref="AutoExpandOnFilter"/> to <c>false</c> prevents any automatic expansion, and parents remain as
        /// the user last set them.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;SfTreeView AutoExpandOnFilter="True"
        ///             FilterText="{Binding SearchQuery}"
        ///             FilterMode="Contains"
        ///             FilterPath="Name" /&gt;
        /// </code>
        /// <code lang="C#">
        /// treeView.AutoExpandOnFilter = true;
        /// treeView.FilterText = "search text"; // triggers refresh 
        /// </code>
        /// </example>
        public bool AutoExpandOnFilter
        {
            get { return (bool)GetValue(AutoExpandOnFilterProperty); }
            set { SetValue(AutoExpandOnFilterProperty, value); }
        }

        /// <summary>
        /// Gets a value to determine whether the object can recieve input.
        /// </summary>
        bool IKeyboardListener.CanBecomeFirstResponder => true;

        ICommand ITreeCollectionView.LoadOnDemandCommand => this.LoadOnDemandCommand;

        /// <summary>
        /// Gets or sets the check box mode that determines how node checking should be enabled.
        /// </summary>
        /// <value>
        /// The CheckBox mode used to determine how node checking should be performed.
        /// </value>
        /// <remarks>
        /// <para><c>CheckBoxMode</c> values:</para>
        /// <para><c>1. None</c> - Check box will not be added to the nodes.</para>
        /// <para><c>2. Recursive</c> - The child nodes follow the checked status of the parent node. When a child node is 
        ///    either checked or unchecked, the parent node's status is determined by the states of its child nodes. </para>
        /// <para><c>3. Standalone</c> - Each node's check status is independent. The checked state of child nodes 
        ///    and the parent node does not influence each other.</para>
        /// </remarks>
        public TreeNodeCheckBoxMode CheckBoxMode
        {
            get { return (TreeNodeCheckBoxMode)GetValue(CheckBoxModeProperty); }
            set { SetValue(CheckBoxModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates which target the node CheckBox responds to when tapped.
        /// </summary>
        /// <value>
        /// One of the <see cref="TreeViewCheckActionTarget"/> values.
        /// The default is <c>TreeViewCheckActionTarget.CheckBox</c>.
        /// </value>
        public TreeViewCheckActionTarget CheckActionTarget
        {
            get { return (TreeViewCheckActionTarget)GetValue(CheckActionTargetProperty); }
            set { SetValue(CheckActionTargetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether expand-and-collapse animations are enabled for nodes.
        /// </summary>
        /// <value>
        /// The default value is <c>false</c>. 
        /// </value>
        public bool IsAnimationEnabled
        {
            get { return (bool)GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }

        /// <summary>
        /// Gets an observable collection containing the source data items corresponding to the nodes that are currently checked in TreeView.
        /// </summary>
        /// <value>
        /// The checked nodes.
        /// </value>
        /// <remarks>
        /// The collection contains the underlying data objects (binding contexts) of the checked nodes,
        /// not <see cref="TreeViewNode"/> instances. Do not cast elements to <see cref="TreeViewNode"/> as this will throw an <b>InvalidCastException</b>.
        /// When traversing <see cref="Nodes"/>, use <see cref="TreeViewNode.IsChecked">IsChecked</see> to determine check state.
        /// </remarks>
        public ObservableCollection<object>? CheckedItems
        {
            get { return (ObservableCollection<object>?)GetValue(CheckedItemsProperty); }
            set { SetValue(CheckedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether horizontal scrolling is enabled within the TreeView 
        /// when the content extends beyond the visible area.
        /// </summary>
        /// <value>The default value is <c>false</c>.</value>
        public bool EnableHorizontalScrolling
        {
            get { return (bool)GetValue(EnableHorizontalScrollingProperty); }
            set { SetValue(EnableHorizontalScrollingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node height is determined with the predefined height or by measuring the node's content.
        /// </summary>
        public TreeViewNodeSizeMode NodeSizeMode
        {
            get { return (TreeViewNodeSizeMode)GetValue(NodeSizeModeProperty); }
            set { SetValue(NodeSizeModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether drag-and-drop between different SfTreeView controls is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> to enable dragging nodes between SfTreeView controls; otherwise <c>false</c>.
        /// Default is <c>false</c>.
        /// </value>
        public bool AllowDragging
        {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the custom view to display when dragging a node.
        /// </summary>
        /// <value>
        /// A DataTemplate that defines the visual representation of the item being dragged.
        /// </value>
        public DataTemplate DragItemTemplate
        {
            get { return (DataTemplate)GetValue(DragItemTemplateProperty); }
            set { SetValue(DragItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="AutoScroller"/> class.
        /// </summary>
        public AutoScroller AutoScroller
        {
            get
            {
                return autoScroller;
            }
        }

        /// <summary>
        /// Gets the <see cref="DragAndDropController"/> property to handle drag-and-drop within and between SfTreeView controls.
        /// </summary>
        /// <value>
        /// The drag and drop controller.
        /// </value>
        public DragAndDropController DragAndDropController
        {
            get { return dragDropController; }
            set { dragDropController = value; }
        }

        /// <summary>
        /// Gets or sets the object to be displayed as the empty view of the TreeView.
        /// </summary>
        /// <remarks>
        /// If the <see cref="EmptyViewTemplate"/> is null, the default visual for an <see cref="EmptyView"/> is text.
        /// </remarks>
        public object? EmptyView
        {
            get { return GetValue(EmptyViewProperty); }
            set { SetValue(EmptyViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to apply to the TreeView's empty view.
        /// </summary>
        public DataTemplate? EmptyViewTemplate
        {
            get { return (DataTemplate)GetValue(EmptyViewTemplateProperty); }
            set { SetValue(EmptyViewTemplateProperty, value); }
        }

        #endregion

        #region Internal Properties

        internal double RippleAnimationDuration
        {
            get { return (double)GetValue(RippleAnimationDurationProperty); }
            set { SetValue(RippleAnimationDurationProperty, value); }
        }

        internal TreeViewTouchGesture SelectionGesture
        {
            get { return (TreeViewTouchGesture)GetValue(SelectionGestureProperty); }
            set { SetValue(SelectionGestureProperty, value); }
        }

        internal Brush RippleColor
        {
            get { return (Brush)GetValue(RippleColorProperty); }
            set { SetValue(RippleColorProperty, value); }
        }

        internal Brush PointOverColor
        {
            get { return (Brush)GetValue(PointOverColorProperty); }
            set { SetValue(PointOverColorProperty, value); }
        }

        internal Color FocusBorderColor
        {
            get { return (Color)GetValue(FocusBorderColorProperty); }
            set { SetValue(FocusBorderColorProperty, value); }
        }

        internal double FocusBorderThickness
        {
            get { return (double)GetValue(FocusBorderThicknessProperty); }
            set { SetValue(FocusBorderThicknessProperty, value); }
        }

        internal Color ProgressIndicatorColor
        {
            get { return (Color)GetValue(ProgressIndicatorColorProperty); }
            set { SetValue(ProgressIndicatorColorProperty, value); }
        }

        internal LayoutBase LayoutManager { get; set; } = null!;

        internal TreeCollectionView? View
        {
            get; set;
        }

        internal ItemGenerator ItemGenerator { get; set; } = null!;

        internal TreeViewScrollView ExtendedScrollView { get; set; } = null!;

        internal TreeNodeContainer TreeNodeContainer { get; set; } = null!;

        internal SelectionController SelectionController { get; set; } = null!;

        internal TreeViewItemInfoBase EmptyViewItem { get; set; } = null!;

        internal bool IsShiftKeyPressed { get; private set; }

        internal bool IsCtrlKeyPressed { get; private set; }
        internal Color DrawLineColor
        {
            get { return (Color)GetValue(DrawLineColorProperty); }
            set { SetValue(DrawLineColorProperty, value); }
        }

        internal Brush TargetNodeBackgroundColor
        {
            get { return (Brush)GetValue(TargetNodeBackgroundProperty); }
            set { SetValue(TargetNodeBackgroundProperty, value); }
        }

        internal string? SemanticDescription
        {
            get
            {

                if (string.IsNullOrEmpty(semanticDescription))
                {
                    semanticDescription = SemanticProperties.GetDescription(this);
                }
                return semanticDescription;
            }
            set
            {
                semanticDescription = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Refreshes the tree view with virtualization enabled.
        /// </summary>
        /// <param name="canResetNodeView">Indicates whether to reset the node view. Default is <c>false</c>.</param>
        public void RefreshView(bool canResetNodeView = false)
        {
            RefreshTreeView(canRefreshContainer: true, canResetNodeView);
        }

        /// <summary>
        /// Expands the specified node.
        /// </summary>
        public void ExpandNode(TreeViewNode? item)
        {
            if (item != null)
            {
                IsInternalPropertyChanged = true;
                View?.ExpandNode(item, item.Level);
                IsInternalPropertyChanged = false;
                View?.RootNode?.SetDirty();
                View!.RootNode!.ResetCache = true;
                if (IsAnimationEnabled)
                {
                    LayoutManager.NodeInAnimation = item!;
                }

                AbortTreeViewAnimation();
                RefreshTreeView(canRefreshContainer: false);
            }
        }

        /// <summary>
        /// Collapses the specified node.
        /// </summary>
        /// <param name="item">The node.</param>
        public void CollapseNode(TreeViewNode? item)
        {
            if (item != null)
            {
                IsInternalPropertyChanged = true;
                View?.CollapseNode(item, item.Level);
                IsInternalPropertyChanged = false;
                View?.RootNode?.SetDirty();
                if (IsAnimationEnabled)
                {
                    LayoutManager.NodeInAnimation = item;
                }

                AbortTreeViewAnimation();
                RefreshTreeView(canRefreshContainer: false);
            }
        }

        /// <summary>
        /// Collapses all the nodes.
        /// </summary>
        /// <param name="level">The node index.</param>
        public void CollapseNodes(int level = -1)
        {
            IsInternalPropertyChanged = true;
            View?.CollapseNodes(level);
            IsInternalPropertyChanged = false;
            View?.RootNode?.SetDirty();
            RefreshTreeView(canRefreshContainer: false);
        }

        /// <summary>
        /// Expands all the nodes.
        /// </summary>
        /// <param name="level">The node index.</param>
        public void ExpandNodes(int level = -1)
        {
            IsInternalPropertyChanged = true;
            View?.ExpandNodes(level);
            IsInternalPropertyChanged = false;
            View?.RootNode?.SetDirty();
            RefreshTreeView(canRefreshContainer: false);
        }

        /// <summary>
        /// Expands all the nodes and its child nodes.
        /// </summary>
        public void ExpandAll()
        {
            ExpandNodes();
        }

        /// <summary>
        /// Collapses all the nodes and its child nodes.
        /// </summary>
        public void CollapseAll()
        {
            CollapseNodes();
        }

        /// <summary>
        /// Selects all the Nodes programmatically in TreeView.
        /// </summary>
        public void SelectAll()
        {
            if (View != null && View.RootNode != null && View.RootNode.Count > 0 && this.SelectionController != null)
            {
                this.SelectionController.SelectAll(View.RootNode);
            }
        }

        /// <summary>
        /// Applies the current FilterText/FilterMode and updates the view to reflect results.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Call this to re-run the filter without modifying <see cref="FilterText"/> or <see cref="FilterMode"/> (for example, after changing
        /// <see cref="FilterPath"/>, <see cref="SortDescriptors"/>, or <c>FilterPredicate</c> and wanting to refresh results).
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="XAML">
        /// &lt;Button Text="Refresh Filter" Command="{Binding RefreshFilterCommand}" /&gt;
        /// </code>
        /// <code lang="C#">
        /// // Update multiple paths and re-apply the filter
        /// treeView.FilterText = "search text"; // triggers refresh
        /// </code>
        /// </example>
        public void RefreshFilter()
        {
            if (this.FilterMode == TreeViewFilterMode.None)
            {
                return;
            }

            // Apply filter
            ApplyFilter();
        }

        /// <summary>
        /// Brings the specified item into view, ensuring it is visible within the TreeView.
        /// </summary>
        public void BringIntoView(TreeViewNode? node, bool disableAnimation = false, bool canExpand = false, ScrollToPosition scrollToPosition = ScrollToPosition.Start)
        {
            if (View != null && View.RootNode != null && node != null)
            {
                int position = View.RootNode.IndexOf(node);

                // Validate the expand and collapse states of the child item
                if (canExpand && position == -1)
                {
                    ValidateCollapsedNode(this.Nodes, node.Content);
                }

                // find the exact position for scrolling
                position = View.RootNode.IndexOf(node);

                BringIntoView(position, scrollToPosition, disableAnimation);
            }
        }

        /// <summary>
        /// Brings the specified item into view, ensuring it is visible within the TreeView.
        /// </summary>
        public void BringIntoView(object? dataObject, bool disableAnimation = false, bool canExpand = false, ScrollToPosition scrollToPosition = ScrollToPosition.Start)
        {
            if (View != null && View.RootNode != null && dataObject != null)
            {
                int position = View.RootNode.IndexOf(dataObject);

                // Validate the expand and collapse states of the child item
                if (canExpand && position == -1)
                {
                    ValidateCollapsedNode(this.Nodes, dataObject);
                }

                // find the exact position for scrolling
                position = View.RootNode.IndexOf(dataObject);

                BringIntoView(position, scrollToPosition, disableAnimation);
            }
        }

        /// <summary>
        /// Resets the specified data object.
        /// </summary>
        public void ResetTreeViewItems(object? dataObject = null)
        {
            if (IsViewLoaded)
            {
                if (dataObject != null)
                {
                    var treeViewItem = LayoutManager.GetItemInfo(dataObject);
                    if (treeViewItem != null)
                    {
                        treeViewItem.ItemIndex = -1;
                        treeViewItem.IsDirty = true;
                    }
                }
                else
                {
                    LayoutManager.ResetTreeViewItems(TreeViewItemType.Node, false);
                }
                TreeNodeContainer.InvalidateForceLayout();
            }
        }

        /// <summary>
        /// Processes when any key is pressed from keyboard.
        /// </summary>
        /// <param name="e">The args for the key pressed event.</param>
        public void OnKeyDown(KeyEventArgs e)
        {
            if (RaiseDownkeyPressed(e))
            {
                return;
            }

            if (this.SelectionController != null)
            {
                bool isSingleKeyPressed = true;
                switch (e.Key)
                {
                    case KeyboardKey.Tab:
                        if (!this.CheckActualVirtualKey(e, ref isSingleKeyPressed))
                        {
                            return;
                        }

                        this.SelectionController.HandleKeyInteraction(e.Key, isSingleKeyPressed);
                        e.Handled = true;

                        return;

                    case KeyboardKey.Up:
                    case KeyboardKey.Down:
                    case KeyboardKey.Enter:
                    case KeyboardKey.Space:
                    case KeyboardKey.Home:
                    case KeyboardKey.End:
                    case KeyboardKey.PageUp:
                    case KeyboardKey.PageDown:
                    case KeyboardKey.F:
                    case KeyboardKey.A:
                        if (this.CheckActualVirtualKey(e, ref isSingleKeyPressed))
                        {
                            if (e.Key == KeyboardKey.Home ||
                                e.Key == KeyboardKey.End ||
                                e.Key == KeyboardKey.PageDown ||
                                e.Key == KeyboardKey.PageUp)
                            {
                                isSingleKeyPressed = SelectionMode == TreeViewSelectionMode.Multiple ? false : isSingleKeyPressed;
                            }

                            this.SelectionController.HandleKeyInteraction(e.Key, isSingleKeyPressed);
                            e.Handled = true;
                        }

                        return;
                }
            }
        }

        /// <summary>
        /// Processes when any key is released from keyboard.
        /// </summary>
        /// <param name="e">The args for the key released event.</param>
        public void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == KeyboardKey.Shift && !e.IsShiftKeyPressed)
            {
                IsShiftKeyPressed = e.IsShiftKeyPressed;
            }

            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ||
                Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.WinUI)
            {
                if (e.Key == KeyboardKey.Ctrl && !e.IsCtrlKeyPressed)
                {
                    IsCtrlKeyPressed = e.IsCtrlKeyPressed;
                }

                return;
            }
            else if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.MacCatalyst ||
                Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
            {
                if (e.Key == KeyboardKey.Command && !e.IsCommandKeyPressed)
                {
                    IsCtrlKeyPressed = e.IsCommandKeyPressed;
                }
            }
        }

        void ITreeCollectionView.Node_PropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e)
        {
            if (!IsViewLoaded)
            {
                return;
            }

            if (e.PropertyName == "ShowExpanderAnimation" || e.PropertyName == "Content" || e.PropertyName == "HasChildNodes")
            {
                TreeViewItemInfoBase? info = this.LayoutManager?.GetItemInfo(node);

                if (info != null)
                {
                    info.NeedToReloadExpanderView = true;
                    info.IsDirty = true;
                    this.TreeNodeContainer?.InvalidateForceLayout();
                }
            }
            else if (e.PropertyName == "IsExpanded" && !IsInternalPropertyChanged)
            {
                if (node.IsExpanded)
                {
                    this.ExpandNode(node);
                }
                else
                {
                    this.CollapseNode(node);
                }

                View?.RootNode?.SetDirty();
                RefreshTreeView(canRefreshContainer: false);
            }
        }

        void ITreeCollectionView.Node_CollectionChanged(TreeViewNode? node, int count, NotifyCollectionChangedEventArgs e)
        {
            if (!IsViewLoaded)
            {
                return;
            }
            if (this.TreeNodeContainer != null)
            {
                var newNode = e.NewItems != null ? (e.NewItems[0] as TreeViewNode) : null;
                var oldNode = e.OldItems != null ? (e.OldItems[0] as TreeViewNode) : null;

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    this.UpdateLineIndex(e.Action, e.NewStartingIndex, newNode!.GetYAmountCache());
                }
                else if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    this.UpdateLineIndex(NotifyCollectionChangedAction.Remove, e.OldStartingIndex, oldNode!.GetYAmountCache());
                    this.UpdateLineIndex(NotifyCollectionChangedAction.Add, e.NewStartingIndex, oldNode!.GetYAmountCache());
                }

                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    this.UpdateLineIndex(e.Action, e.OldStartingIndex, oldNode!.GetYAmountCache());
                    this.LayoutManager!.UpdateRowCount();
                    this.LayoutManager!.ResetTreeViewItems();
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    int index = View!.RootNode!.IndexOf(newNode);
                    int oldCount = oldNode!.GetYAmountCache();
                    int newCount = newNode!.GetYAmountCache();
                    UpdateLineIndex(NotifyCollectionChangedAction.Remove, index, oldCount);
                    UpdateLineIndex(NotifyCollectionChangedAction.Add, index, newCount);
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    var startIndex = node == null ? 0 : View!.RootNode!.IndexOf(node) + 1;
                    UpdateLineIndex(NotifyCollectionChangedAction.Remove, startIndex, count);
                }
    
                this.TreeNodeContainer?.InvalidateForceLayout();
            }
        }

        void ITreeCollectionView.ChildItemsSourceChanged(TreeViewNode? node, int oldChildNodesCount, int newChildNodescount, PropertyChangedEventArgs e)
        {
            var startIndex = View!.RootNode!.IndexOf(node!) + 1;
            UpdateLineIndex(NotifyCollectionChangedAction.Remove, startIndex, oldChildNodesCount);
            UpdateLineIndex(NotifyCollectionChangedAction.Add, startIndex, newChildNodescount);
        }

        void ITreeCollectionView.RaiseNodeCheckedEvent(TreeViewNode treeNode)
        {
            this.RaiseNodeCheckedEvent(treeNode);
        }

        Microsoft.Maui.Controls.ResourceDictionary IParentThemeElement.GetThemeDictionary()
        {
            return new SfTreeViewStyles();
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <summary>
        /// Retrieves all checked <see cref="TreeViewNode"/> instances from the entire TreeView.
        /// </summary>
        public ObservableCollection<TreeViewNode> GetCheckedNodes()
        {
            ObservableCollection<TreeViewNode> checkedNodes = new ObservableCollection<TreeViewNode>();

            if (this.CheckBoxMode == TreeNodeCheckBoxMode.None)
            {
                return checkedNodes;
            }

            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (this.Nodes[i].IsChecked == true)
                {
                    checkedNodes.Add(this.Nodes[i]);
                }

                this.GetCheckedNodes(this.Nodes[i], checkedNodes);
            }

            return checkedNodes;
        }
        #endregion

        #region Internal Methods

        internal void BringIntoView(int itemIndex, ScrollToPosition scrollToPosition = ScrollToPosition.MakeVisible, bool disableAnimation = false, bool isPostNeeded = false)
        {
            if (this.TreeNodeContainer?.ScrollRows?.GetVisibleLines()?.Count <= 0 || this.Nodes != null && this.Nodes.Count <= 0)
            {
                return;
            }

            if (itemIndex < 0)
            {
                itemIndex = 0;
            }
            else if (itemIndex >= TreeNodeContainer.RowCount - 1)
            {
                itemIndex = TreeNodeContainer.RowCount - 1;
            }

            // Get the scroll position                  
            var position = (itemIndex >= 0) ? TreeNodeContainer.GetCumulativeDistance(itemIndex) : TreeNodeContainer.ScrollOffset;

            if (position > TreeNodeContainer.ScrollBar.Value && itemIndex == TreeNodeContainer.RowCount - 1)
            {
                position += TreeNodeContainer.RowHeights[itemIndex];
            }

            if (CanQueryNodeSize() || NodeSizeMode == TreeViewNodeSizeMode.Dynamic)
            {
                this.LayoutManager!.ScrollIndex = itemIndex;
                this.LayoutManager.ScrollToPosition = scrollToPosition;
            }

            position = ProcessPositionToScroll(position, scrollToPosition, itemIndex);
            UpdateScrollPosition(position, disableAnimation, isPostNeeded);
        }

        internal void UpdateScrollPosition(double position, bool disableAnimation, bool isPostNeeded = false)
        {
            // While setting the TopItemIndex the position is wrongly calculated. So, the below check is added
            var tempPosition = position;
            if (tempPosition + this.ExtendedScrollView.Height > this.TreeNodeContainer.TotalExtent)
            {
                tempPosition = (int)this.TreeNodeContainer.TotalExtent - ExtendedScrollView.Height;
            }

            position = Math.Max(0, tempPosition);


            if (!isPostNeeded)
            {
                this.ExtendedScrollView.ScrollToAsync(0, position, !disableAnimation);
            }
        }

        internal double ProcessPositionToScroll(double position, ScrollToPosition scrollToPosition, int rowIndex)
        {
            var visibleLines = this.TreeNodeContainer!.ScrollRows.GetVisibleLines();
            var lastLineIndex = visibleLines[visibleLines.LastBodyVisibleIndex].LineIndex;
            var rows = this.TreeNodeContainer.ScrollRows.GetVisibleLinesClipPoints(lastLineIndex, lastLineIndex);
            var itemHeight = this.TreeNodeContainer.RowHeights[rowIndex];

            switch (scrollToPosition)
            {
                case ScrollToPosition.MakeVisible:
                    var extent = position + itemHeight;
                    var scrollOffset = this.TreeNodeContainer.ScrollOwner!.ScrollY;
                    var height = scrollOffset + rows.End;

                    if (position >= scrollOffset && extent <= height)
                    {
                        return scrollOffset;
                    }

                    if (extent > height)
                    {
                        position = (position + itemHeight) - rows.End;
                    }

                    return position;
                case ScrollToPosition.Center:
                    position = position + (itemHeight / 2) - (rows.End / 2);
                    return position;
                case ScrollToPosition.End:
                    position = position + itemHeight - rows.End;
                    return position;
                default:
                    return position;
            }
        }

        internal void RaiseTreeViewLoadedEvent()
        {
            this.SetUpKeyListenerRequirements();
            this.IsNativeScrollViewLoaded = true;
            if (Loaded != null)
            {
                this.Loaded(this, new TreeViewLoadedEventArgs());
                this.Loaded = null;
            }
        }

        internal bool RaiseNodeExpandingEvent(TreeViewNode treeViewNode)
        {
            if (NodeExpanding != null)
            {
                NodeExpandingCollapsingEventArgs args = new NodeExpandingCollapsingEventArgs
                {
                    Node = treeViewNode
                };

                NodeExpanding(this, args);

                return !args.Cancel;
            }
            else
            {
                return ExpandCommand == null || ExpandCommand.CanExecute(treeViewNode);
            }
        }

        internal void RaiseNodeExpandedEvent(TreeViewNode treeViewNode)
        {
            if (NodeExpanded != null)
            {
                NodeExpandedCollapsedEventArgs args = new NodeExpandedCollapsedEventArgs
                {
                    Node = treeViewNode
                };

                NodeExpanded(this, args);
            }

            if (ExpandCommand != null)
            {
                ExpandCommand.Execute(treeViewNode);
            }
        }

        internal bool RaiseNodeCollapsingEvent(TreeViewNode treeViewNode)
        {
            if (NodeCollapsing != null)
            {
                NodeExpandingCollapsingEventArgs args = new NodeExpandingCollapsingEventArgs
                {
                    Node = treeViewNode
                };

                NodeCollapsing(this, args);

                return !args.Cancel;
            }
            else
            {
                return CollapseCommand == null || CollapseCommand.CanExecute(treeViewNode);
            }
        }

        internal void RaiseNodeCollapsedEvent(TreeViewNode treeViewNode)
        {
            if (NodeCollapsed != null)
            {
                NodeExpandedCollapsedEventArgs args = new NodeExpandedCollapsedEventArgs
                {
                    Node = treeViewNode
                };

                NodeCollapsed(this, args);
            }

            if (CollapseCommand != null)
            {
                CollapseCommand.Execute(treeViewNode);
            }
        }

        internal bool RaiseSelectionChangingEvent(IList<object> addeditems, IList<object> removeditems)
        {
            if (SelectionChanging != null)
            {
                ItemSelectionChangingEventArgs args = new ItemSelectionChangingEventArgs()
                {
                    AddedItems = addeditems,
                    RemovedItems = removeditems,
                };

                SelectionChanging(this, args);

                return !args.Cancel;
            }
            else
            {
                return true;
            }
        }

        internal void RaiseSelectionChangedEvent(IList<object> addeditems, IList<object> removeditems)
        {
            if (SelectionChanged != null)
            {
                ItemSelectionChangedEventArgs args = new ItemSelectionChangedEventArgs()
                {
                    AddedItems = addeditems,
                    RemovedItems = removeditems,
                };

                SelectionChanged(this, args);
            }
        }

        internal void RaiseNodeCheckedEvent(TreeViewNode treeViewNode)
        {
            var args = new NodeCheckedEventArgs
            {
                Node = treeViewNode
            };

            if (NodeChecked != null)
            {
                NodeChecked(this, args);
            }

            if (NodeCheckedCommand != null && NodeCheckedCommand.CanExecute(args))
            {
                NodeCheckedCommand.Execute(args);
            }
        }

        internal bool RaiseItemTapped(TreeViewNode treeViewNode, Microsoft.Maui.Graphics.Point position)
        {
            bool canExecuteSelection = true;

            if (ItemTapped != null)
            {
                ItemTappedEventArgs args = new ItemTappedEventArgs
                {
                    Node = treeViewNode,
                    Position = position
                };

                ItemTapped(this, args);
                canExecuteSelection = !args.Handled;
            }

            if (TapCommand != null && TapCommand.CanExecute(treeViewNode))
            {
                TapCommand.Execute(treeViewNode);
            }

            return canExecuteSelection;
        }

        internal void RaiseItemRightTapped(TreeViewNode treeViewNode, Microsoft.Maui.Graphics.Point position)
        {
            if (ItemRightTapped != null)
            {
                ItemRightTappedEventArgs args = new ItemRightTappedEventArgs
                {
                    Node = treeViewNode,
                    Position = position
                };

                ItemRightTapped(this, args);
            }

            if (RightTapCommand != null && RightTapCommand.CanExecute(treeViewNode))
            {
                RightTapCommand.Execute(treeViewNode);
            }
        }

        internal bool RaiseItemDoubleTapped(TreeViewNode treeViewNode, Microsoft.Maui.Graphics.Point position)
        {
            if (ItemDoubleTapped != null)
            {
                var args = new ItemDoubleTappedEventArgs
                {
                    Node = treeViewNode,
                    Position = position
                };

                ItemDoubleTapped(this, args);
                return !args.Handled;
            }

            return true;
        }

        internal bool RaiseItemLongPress(TreeViewNode treeViewNode, Point position)
        {
            bool executeDefaultLongPressAction = true;

            if (ItemLongPress != null)
            {
                ItemLongPressEventArgs args = new ItemLongPressEventArgs
                {
                    Node = treeViewNode,
                    Position = position
                };

                ItemLongPress(this, args);
                executeDefaultLongPressAction = !args.Handled;
            }

            if (LongPressCommand != null && LongPressCommand.CanExecute(treeViewNode))
            {
                LongPressCommand.Execute(treeViewNode);
            }

            return executeDefaultLongPressAction;
        }

        internal void RaiseQueryNodeSize(QueryNodeSizeEventArgs args)
        {
            if (QueryNodeSize != null)
            {
                QueryNodeSize(this, args);
            }
        }

        internal bool RaiseDownkeyPressed(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                var args = new KeyPressEventArgs(e.Key, e.IsShiftKeyPressed, e.IsCtrlKeyPressed, e.IsAltKeyPressed, e.IsCommandKeyPressed);
                KeyDown(this, args);
                e.Handled = args.Handled;
            }

            return e.Handled;
        }

        internal bool CanQueryNodeSize()
        {
            return QueryNodeSize != null;
        }

        internal void RaiseItemDraggingEvent(ItemDraggingEventArgs args)
        {
            if (ItemDragging != null)
            {
                this.ItemDragging(this, args);
            }
        }

        internal bool RaiseFilteringEvent(TreeViewFilterMode filterMode, string filterText, string filterPath, IList<string> filterPaths)
        {
            if (Filtering != null)
            {
                var args = new FilteringEventArgs
                {
                    FilterMode = filterMode,
                    FilterText = filterText,
                    FilterPath = filterPath,
                    FilterPaths = filterPaths
                };

                Filtering(this, args);
                return !args.Cancel;
            }

            return true;
        }

        internal void RaiseFilteredEvent(TreeViewFilterMode filterMode, string filterText, int matchCount)
        {
            if (Filtered != null)
            {
                var args = new FilteredEventArgs
                {
                    FilterMode = filterMode,
                    FilterText = filterText,
                    MatchCount = matchCount
                };

                Filtered(this, args);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Validates the expander view.
        /// </summary>
        /// <param name="itemInfoBase">The item information.</param>
        internal void ValidateExpanderView(TreeViewItemInfoBase itemInfoBase)
        {
            if (itemInfoBase.TreeNodeView != null)
            {
                bool showAnimation = itemInfoBase.Node!.ShowExpanderAnimation;
                ProgressIndicator? progressIndicator = (itemInfoBase.TreeNodeView.ExpanderView.Content as ProgressIndicator);

                if ((showAnimation && progressIndicator == null) ||
                    (!showAnimation && progressIndicator != null && !itemInfoBase.NeedToReloadExpanderView))
                {
                    itemInfoBase.NeedToReloadExpanderView = true;
                }
            }
        }

        /// <summary>
        /// Validates the <see cref="TreeNodeView.ExpanderView"/> and <see cref="TreeNodeView.ContentView"/> needs to refresh.
        /// </summary>
        /// <param name="itemInfoBase">The tree view item information.</param>
        /// <param name="isExpanderView">If set to <c>true</c> is expander view; otherwise the content view.</param>
        /// <returns></returns>
        internal DataTemplate? ValidateExpanderAndContentViewToRefresh(TreeViewItemInfoBase itemInfoBase, bool isExpanderView)
        {
            var template = this.GetDataTemplate(itemInfoBase, isExpanderView);
            var nodeView = itemInfoBase.TreeNodeView;

            if (nodeView == null)
            {
                return null;
            }

            if (isExpanderView)
            {
                if (nodeView.ExpanderTemplate != template && !itemInfoBase.NeedToReloadExpanderView)
                {
                    itemInfoBase.NeedToReloadExpanderView = true;
                }
            }
            else
            {
                if (nodeView.ContentViewTemplate != template && !itemInfoBase.NeedToReloadContentView)
                {
                    itemInfoBase.NeedToReloadContentView = true;
                }
            }

            return template;
        }

        /// <summary>
        /// Gets the data template.
        /// </summary>
        /// <param name="treeViewItemInfo">The tree view item information.</param>
        /// <param name="isExpanderView">if set to <c>true</c> [is expander view].</param>
        /// <returns></returns>
        internal DataTemplate? GetDataTemplate(TreeViewItemInfoBase treeViewItemInfo, bool isExpanderView)
        {
            var template = isExpanderView ? this.ExpanderTemplate : this.ItemTemplate;

            var selector = template as DataTemplateSelector;
            if (selector != null)
            {
                template = selector.SelectTemplate(treeViewItemInfo.Node, this);
            }

            return template;
        }

        /// <summary>
        /// Reinitializes nodes on the basis of itemssource
        /// </summary>
        /// <param name="itemsSource">The items source.</param>
        internal void CreateTreeCollectionView(object? itemsSource)
        {
            if (itemsSource == null || (string.IsNullOrEmpty(ChildPropertyName) && HierarchyPropertyDescriptors == null))
            {
                this.Nodes = new TreeViewNodeCollection();
                return;
            }

            this.View = new TreeNestedCollectionView(GetSourceList(itemsSource), this);
            this.View.SetCheckedItems(this.CheckedItems, false);

            View.RootNode = new TopLevelNode(Nodes);
            View.RootNode.ResetCache = true;
            this.Nodes = View.Nodes;
            View.RootNode.RootNodes = View.Nodes;

            if (this.CheckBoxMode == TreeNodeCheckBoxMode.Recursive && this.NodePopulationMode == TreeNodePopulationMode.OnDemand)
            {
                this.View.UpdateIsCheckedBasedOnCheckedItems(null, this.Nodes, true);
            }

            // Set Dirty to calculate visible count.
            View.RootNode.SetDirty();

            if (this.TreeNodeContainer != null)
            {
                this.TreeNodeContainer.InvalidateForceLayout();
            }
        }

        private void ValidateCollapsedNode(TreeViewNodeCollection nodes, object dataObject)
        {
            foreach (var node in nodes)
            {
                if (dataObject == node.Content!)
                {
                    this.ExpandParent(node);
                    return;
                }

                if (node.HasChildNodes)
                {
                    this.ValidateCollapsedNode(node.ChildNodes!, dataObject);
                }
            }
        }

        private void ExpandParent(TreeViewNode node)
        {
            if (node.ParentNode == null)
            {
                return;
            }

            if (node.ParentNode.HasChildNodes && !node.ParentNode.IsExpanded)
            {
                node.ParentNode.IsExpanded = true;
            }

            this.ExpandParent(node.ParentNode);
        }

        internal void CreateTreeUnboundCollectionView()
        {
            this.View = new TreeUnboundCollectionView(this.Nodes, this);
            View.RootNode = new TopLevelNode(Nodes);
            View.RootNode.SetDirty();
            View.RootNode.RootNodes = View.Nodes;
            View.RootNode.ResetCache = true;

            if (LayoutManager != null)
            {
                LayoutManager.ResetTreeViewItems(TreeViewItemType.Node, true);
            }

            if (this.TreeNodeContainer != null)
            {
                this.TreeNodeContainer.RowCount = View.RootNode.Count;
                this.TreeNodeContainer.InvalidateForceLayout();
            }
        }

        internal IEnumerable GetSourceList(object? source)
        {
            IEnumerable? sourceList = null;

            if (source != null)
            {
                sourceList = source as IEnumerable;
            }

            return sourceList!;
        }

        /// <summary>
        /// Refresh the whole view by invalidating <see cref="TreeNodeContainer"/>.
        /// </summary>
        internal void RefreshTreeNodeContainer()
        {
            if (IsViewLoaded)
            {
                this.TreeNodeContainer?.InvalidateForceLayout();
            }
        }

        /// <summary>
        /// Refresh the whole view and reset the size of row heights and item views.
        /// </summary>
        internal void RefreshTreeView(bool canRefreshContainer = false, bool canResetNodeView = false)
        {
            if (IsViewLoaded)
            {
                LayoutManager?.UpdateRowCount();

                if (canRefreshContainer)
                {
                    this.TreeNodeContainer?.ResetRowHeights();
                }

                if (canResetNodeView)
                {
                    LayoutManager?.ResetTreeViewItems(TreeViewItemType.Node, true);
                }
                else
                {
                    LayoutManager?.ResetTreeViewItems();
                }

                this.TreeNodeContainer?.InvalidateForceLayout();
            }
        }

        internal void SetTargetNodeStyle()
        {
            this.SetDynamicResource(DrawLineColorProperty, "SfTreeViewDragIndicatorLineColor");
            this.SetDynamicResource(TargetNodeBackgroundProperty, "SfTreeViewNormalDragOverNodeBackground");
            
        }

        internal void ApplySortingForChildNodes(TreeViewNode node)
        {
            if (this.SortDescriptors == null || this.SortDescriptors.Count == 0)
            {
                return;
            }

            if (node != null && node.ChildNodes != null)
            {
                SortingHelper.Sort(node.ChildNodes, this.SortDescriptors, this.View!, true);
            }
        }

        internal void ApplySortingFoVisibleNodes(TopLevelNode node)
        {
            if (this.SortDescriptors == null || this.SortDescriptors.Count == 0)
            {
                return;
            }

            if (node != null && node.Count > 0)
            {
                SortingHelper.Sort(node.RootNodes, this.SortDescriptors, this.View!, true);
            }
        }

        internal void ApplySorting()
        {
            if (this.SortDescriptors == null || this.SortDescriptors.Count == 0 || (!this.IsViewLoaded && this.isSortApplied))
            {
                return;
            }

            if (this.View != null && this.View.RootNode != null)
            {
                if (this.ItemsSource != null)
                {
                    this.ApplySortingForBoundMode();
                    this.isSortApplied = true;
                }
                else if (this.Nodes != null && this.Nodes.Count > 0)
                {
                    SortingHelper.Sort(this.Nodes, this.SortDescriptors, this.View, true);
                    this.isSortApplied = true;
                }
            }
        }


        #endregion

        #region View overridden methods
        /// <summary>
        /// Returns the desired size of the TreeView.
        /// </summary>
        /// <param name="widthConstraint">The width constraint.</param>
        /// <param name="heightConstraint">The height constraint.</param>
        /// <returns>
        /// The <see cref="Size"/> that represents the desired size of the TreeView.
        /// </returns>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            if (this.TreeNodeContainer != null && !this.TreeNodeContainer.InLayout && !IsViewLoaded)
            {
                RefreshLayoutandView();
            }

            try
            {
                var size = new Size(300, 300);

                var viewSize = new Size(Math.Min(size.Width, size.Height), Math.Max(size.Width, size.Height));
                var isUnboundedWidth = double.IsInfinity(widthConstraint) || widthConstraint < 0 || double.IsNaN(widthConstraint);
                var isUnboundedHeight = double.IsInfinity(heightConstraint) || heightConstraint < 0 || double.IsNaN(heightConstraint);

                if (isUnboundedWidth && isUnboundedHeight)
                {
                    widthConstraint = viewSize.Width;
                    heightConstraint = viewSize.Height;
                }
                else if (isUnboundedWidth)
                {
                    widthConstraint = viewSize.Width;
                }
                else if (isUnboundedHeight)
                {
                    heightConstraint = viewSize.Height;
                }

                AvailableWidth = widthConstraint;
                AvailableHeight = heightConstraint;
                this.MeasureChildren(widthConstraint, heightConstraint);

                return new Size(widthConstraint, heightConstraint);
            }
            catch (Exception)
            {
                return new Size();
            }
        }

        /// <summary>
        /// Positions and sizes the content of a <see cref="SfTreeView"/> object.
        /// </summary>
        /// <param name="bounds">The <see cref="Rect"/> that represents the final area within which the <see cref="SfTreeView"/> object is to be positioned.</param>
        /// <returns>
        /// The actual size that the <see cref="SfTreeView"/> object uses after the layout is applied.
        /// The actual size of the TreeView should be the same as or smaller than the size passed to the <see cref="MeasureContent">MeasureContent(double, double)</see> method.
        /// </returns>
        protected override Size ArrangeContent(Rect bounds)
        {
            this.IsViewLoaded = true;

            double x = bounds.X;
            double y = bounds.Y;
            double width = bounds.Width;
            double height = bounds.Height;

            if (this.TreeNodeContainer != null && !this.TreeNodeContainer.InLayout && !this.IsViewLoaded)
            {
                RefreshLayoutandView();
            }

            // TreeNodeContainer has to be updated based on new measure of its parent.
            double containerWidth = x;
            double containerHeight = y;
            double containerExtentWidth = width;
            double containerExtentHeight = height;

            ((IView)ExtendedScrollView).Arrange(new Rect(containerWidth, containerHeight, containerExtentWidth, containerExtentHeight));

            // TreeView will be loaded only if any definite size (width/height) is been arranged. 
            if (!this.IsNativeScrollViewLoaded && IsViewLoaded)
            {
                RaiseTreeViewLoadedEvent();
            }

            return new Size(bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Called when a property gets changed.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null!)
        {
            if (propertyName == "Parent")
            {
                this.SetRTL();
            }
            else if (propertyName == "FlowDirection")
            {
                this.SetRTL();

                if (LayoutManager != null)
                {
                    LayoutManager.ResetTreeViewItems(TreeViewItemType.Node, false);
                }
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override void OnHandlerChanged()
        {
            if (this.Handler != null && this.Handler.PlatformView != null)
            {
#if WINUI
                if (this.Handler.PlatformView is LayoutPanelExt panelExt)
                {
                    panelExt.SizeChanged += OnNativeTreeViewSizeChanged;
                }
#endif
            }

            base.OnHandlerChanged();
        }
        #endregion

        #region Property Changed Callbacks

        private static void OnItemHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.TreeNodeContainer!.SetDefaultLineSize((double)newValue);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.LayoutManager!.UpdateFocusBorderItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }
      
        private static void OnNodeSizeModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = (SfTreeView)bindable;
            if (!treeView.IsViewLoaded || treeView.LayoutManager == null || treeView.TreeNodeContainer == null)
            {
                return;
            }

            treeView.TreeNodeContainer?.ResetRowHeights();
            treeView.LayoutManager.ResetTreeViewItems();
            if (treeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic)
            {
                treeView.LayoutManager.WireMeasureInvalidateEvent();
            }
            else
            {
                treeView.LayoutManager.UnWireMeasureInvalidateEvent();

            }

            treeView.TreeNodeContainer.InvalidateForceLayout();
        }

        private static void OnNodesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView!.ItemsSource == null)
            {
                treeView.CreateTreeUnboundCollectionView();
                if (treeView.Nodes != null && treeView.Nodes.Count > 0)
                {
                    treeView.ApplySorting();
                    treeView.isNeedToRestoreExpandedStates = true;
                    treeView.ApplyFilter();
                }
            }
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private static void OnHierarchyPropertyDescriptorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var hierarchyPropertyDescriptors = bindable as SfTreeView;

            if (hierarchyPropertyDescriptors!.ItemsSource != null)
            {
                hierarchyPropertyDescriptors?.CreateTreeCollectionView(hierarchyPropertyDescriptors.ItemsSource);
            }
        }

        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetContentViewItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnExpanderTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnItemTemplateContextTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnExpanderWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.LayoutManager!.UpdateFocusBorderItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnCheckBoxModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null)
            {
                if (treeView.ItemsSource != null && treeView.View != null && treeView.Nodes != null && treeView.Nodes.Count > 0)
                {
                    if ((TreeNodeCheckBoxMode)oldValue == TreeNodeCheckBoxMode.None && (TreeNodeCheckBoxMode)newValue != TreeNodeCheckBoxMode.None)
                    {
                        treeView.View.SetCheckedItems(treeView.CheckedItems, true);
                    }

                    if ((TreeNodeCheckBoxMode)newValue == TreeNodeCheckBoxMode.Recursive && treeView.NodePopulationMode == TreeNodePopulationMode.OnDemand)
                    {
                        treeView.View.UpdateIsCheckedBasedOnCheckedItems(null, treeView!.Nodes, true);
                    }
                }

                if (treeView.IsViewLoaded)
                {
                    treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                    treeView.TreeNodeContainer!.InvalidateForceLayout();
                }
            }
        }

        private static void OnCheckBoxPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnCheckBoxWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.LayoutManager!.UpdateFocusBorderItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnExpanderPositionchanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnIndentationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, true);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.LayoutManager!.UpdateFocusBorderItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            treeView?.CreateTreeCollectionView(treeView.ItemsSource);
            treeView?.ApplySortingForRootNodes();
            treeView!.isNeedToRestoreExpandedStates = true;
            treeView.ApplyFilter();
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private static void OnChildPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;

            if (treeView?.ItemsSource != null && oldValue != newValue)
            {
                treeView?.CreateTreeCollectionView(treeView.ItemsSource);
            }

            treeView?.LayoutManager?.ResetTreeViewItems(TreeViewItemType.Node, true);
            treeView?.TreeNodeContainer?.InvalidateForceLayout();
        }

        private static void OnLoadOnDemandCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;

            if (treeView?.ItemsSource != null && oldValue != newValue)
            {
                treeView.CreateTreeCollectionView(treeView.ItemsSource);
            }

            treeView?.LayoutManager?.ResetTreeViewItems(TreeViewItemType.Node, true);
            treeView?.TreeNodeContainer?.InvalidateForceLayout();
        }

        private static void OnVerticalScrollBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.ExtendedScrollView != null)
            {
                treeView.ExtendedScrollView.SetVerticalScrollBarVisibility(treeView.VerticalScrollBarVisibility);
            }
        }

        private static void OnHorizontalScrollBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.ExtendedScrollView != null && treeView.ExtendedScrollView.Orientation == ScrollOrientation.Both)
            {
                treeView.ExtendedScrollView.SetHorizontalScrollBarVisibility(treeView.HorizontalScrollBarVisibility);
            }
        }

        private static void OnEnableHorizontalScrollingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView!.ExtendedScrollView != null)
            {
                if ((bool)newValue)
                {
                    treeView.ExtendedScrollView.Orientation = ScrollOrientation.Both;
                    treeView.ExtendedScrollView.SetHorizontalScrollBarVisibility(treeView.HorizontalScrollBarVisibility);
                }
                else
                {
                    treeView.ExtendedScrollView.Orientation = ScrollOrientation.Vertical;
                }
            }

            treeView.RefreshTreeView(canRefreshContainer: true, canResetNodeView: true);
            treeView.InvalidateMeasure();
        }

        private static void OnSelectionBackgroundChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, false);

                if (treeView.SelectedItems != null && treeView.Nodes!.Count > 0 && treeView.SelectedItems.Count > 0)
                {
                    treeView.LayoutManager!.UpdateSelectedItems();
                    treeView.TreeNodeContainer!.InvalidateForceLayout();
                }
            }
        }

        private static void OnSelectionForegroundChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, false);

                if (treeView.Nodes!.Count > 0 && treeView.SelectedItems != null && treeView.SelectedItems.Count > 0
                    && treeView.ItemsSource == null)
                {
                    treeView.LayoutManager!.UpdateSelectedItems();
                    treeView.TreeNodeContainer!.InvalidateForceLayout();
                }
            }
        }

        private static void OnFullRowSelectChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded && treeView.SelectedItems != null && treeView.SelectedItems.Count > 0)
            {
                treeView.LayoutManager!.ResetTreeViewItems(TreeViewItemType.Node, false);
                treeView.LayoutManager!.UpdateSelectedItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnCurrentItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView?.SelectionController != null)
            {
                treeView.SelectionController.ProcessCurrentItemChanged(oldValue, newValue);
            }
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView!.SelectionController != null)
            {
                treeView.SelectionController.ProcessSelectedItemChanged(oldValue, newValue);
            }
        }

        private static void OnSelectionModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;

            if ((treeView != null && treeView.SelectionMode == TreeViewSelectionMode.Single) || treeView?.SelectionMode == TreeViewSelectionMode.SingleDeselect)
            {
                if (treeView.SelectedItems != null && treeView?.SelectedItems.Count > 1)
                {
                    object selectedItem = treeView?.SelectedItems[treeView.SelectedItems.Count - 1];
                    treeView?.SelectedItems.Clear();
                    treeView?.SelectedItems.Add(selectedItem);
                }
            }

            if (treeView?.SelectedItems != null && treeView?.SelectionMode == TreeViewSelectionMode.None && treeView?.SelectedItems.Count > 0)
            {
                treeView?.SelectedItems.Clear();
            }
        }

        private static void OnSelectedItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;

            if (oldValue != null)
            {
                (oldValue as INotifyCollectionChanged)!.CollectionChanged -= treeView!.SelectedItemsCollectionChanged;
            }

            if (newValue != null)
            {
                (newValue as INotifyCollectionChanged)!.CollectionChanged += treeView!.SelectedItemsCollectionChanged;

                if (treeView.SelectedItems != null && treeView.SelectedItems.Count > 0)
                {
                    treeView.SelectedItemsCollectionChanged(treeView, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        private static void OnFocusBorderThicknessChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded && treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                treeView.LayoutManager?.UpdateFocusBorderItems();
                treeView.TreeNodeContainer?.InvalidateForceLayout();
            }
        }

        private static void OnFocusBorderColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            if (treeView != null && treeView.IsViewLoaded)
            {
                treeView.LayoutManager!.UpdateFocusBorderItems();
                treeView.TreeNodeContainer!.InvalidateForceLayout();
            }
        }

        private static void OnSortDescriptorsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;

            if (treeView != null)
            {
                var oldDescriptors = oldValue as ObservableCollection<SortDescriptor>;
                if (oldDescriptors != null)
                {
                    oldDescriptors.CollectionChanged -= treeView.OnSortDescriptorCollectionChanged;
                }

                var newDescriptors = newValue as ObservableCollection<SortDescriptor>;
                if (newDescriptors != null)
                {
                    newDescriptors.CollectionChanged += treeView.OnSortDescriptorCollectionChanged;
                }
            }
        }

        private static void OnEmptyViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            treeView?.ResetEmptyViewItem();
        }

        private static void OnEmptyViewTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as SfTreeView;
            treeView?.ResetEmptyViewItem();
        }


        private static void OnEnableLiquidGlassEffectChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnFilterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SfTreeView treeView = (SfTreeView)bindable;
            treeView.ApplyFilter();
        }

        private void ResetEmptyViewItem()
        {
            if (!this.IsViewLoaded || this.TreeNodeContainer == null)
            {
                return;
            }

            if (this.EmptyViewItem != null && this.LayoutManager != null)
            {
                this.LayoutManager.ResetTreeViewItems(TreeViewItemType.EmptyView, true);
            }

            this.TreeNodeContainer.InvalidateForceLayout();
        }

        private void SelectedItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.SelectionController != null)
            {
                if (Microsoft.Maui.Controls.Application.Current != null && this.Dispatcher.IsDispatchRequired)
                {
                    this.Dispatcher.Dispatch(() => { this.SelectedItemsCollectionChanged(sender, e); });
                    return;
                }

                this.SelectionController.ProcessSelectedItemsCollectionChanged(e);
            }
        }

        private void MeasureChildren(double widthConstraint, double heightConstraint)
        {
            foreach (IView child in this.Children)
            {
                if (child == ExtendedScrollView)
                {
                    child.Measure(widthConstraint, heightConstraint);
                }
            }
        }

        private void RefreshLayoutandView()
        {
            if (this.TreeNodeContainer != null)
            {
                if (LayoutManager != null)
                {
                    this.TreeNodeContainer.TreeViewLayoutManager = LayoutManager;
                    this.TreeNodeContainer.TreeViewLayoutManager.TreeView = this;
                }

                if (this.TreeNodeContainer.TreeViewLayoutManager != null)
                {
                    this.TreeNodeContainer.TreeViewLayoutManager.ResetTreeViewItems();
                }

                this.TreeNodeContainer.SetDefaultLineSize(this.ItemHeight);
            }
        }

        private void AbortTreeViewAnimation()
        {
            if (this.AnimationIsRunning("TransformAnimation"))
            {
                this.AbortAnimation("TransformAnimation");
            }

            if (this.AnimationIsRunning("FadeAnimation"))
            {
                this.AbortAnimation("FadeAnimation");
            }
        }

        private void InitializeTreeView()
        {
            this.ItemGenerator = new ItemGenerator(this);
            this.LayoutManager = new LinearLayout();
            this.LayoutManager.TreeView = this;
            this.SelectionController = new(this);
            this.DragAndDropController = new(this);

            autoScroller = new AutoScroller(this);
            InitializeContainer();
            WireEvents();
        }

        private void InitializeContainer()
        {
            if (this.TreeNodeContainer == null)
            {
                this.TreeNodeContainer = new TreeNodeContainer();
            }

            if (this.ExtendedScrollView == null)
            {
                this.ExtendedScrollView = new TreeViewScrollView(EnableHorizontalScrolling);
            }

            this.TreeNodeContainer.ScrollOwner = this.ExtendedScrollView;
            this.TreeNodeContainer.TreeViewLayoutManager = this.LayoutManager;
            this.TreeNodeContainer.TreeViewLayoutManager.TreeView = this;
            this.ExtendedScrollView.Content = this.TreeNodeContainer;

            if (this.ExtendedScrollView != null && !this.Children.Contains(this.ExtendedScrollView))
            {
                this.Children.Add(ExtendedScrollView);
            }
        }

        private void WireEvents()
        {
            this.TreeNodeContainer?.WireEvents();
        }

        private void UnWireEvents()
        {
            this.TreeNodeContainer?.UnWireEvents();
            if (this.Handler != null && this.Handler.PlatformView != null)
            {
#if WINUI
                if (this.Handler.PlatformView is LayoutPanelExt panelExt)
                {
                    panelExt.SizeChanged -= OnNativeTreeViewSizeChanged;
                }
#endif
            }
        }

        private void UpdateLineIndex(NotifyCollectionChangedAction action, int index, int count)
        {
            var lineSizeCalculations = this.TreeNodeContainer?.RowHeights;
            lineSizeCalculations?.SuspendUpdates();

            if (action == NotifyCollectionChangedAction.Add)
            {
                lineSizeCalculations?.InsertLines(index, count);
            }
            else if (lineSizeCalculations?.LineCount > 0)
            {
                lineSizeCalculations.RemoveLines(index, count);
            }

            lineSizeCalculations?.ResumeUpdates();
            LayoutManager?.ProcessCollectionChanged(action, index, count);
        }

        private void SetRTL()
        {
            if (((IVisualElementController)this).EffectiveFlowDirection.HasFlag(EffectiveFlowDirection.RightToLeft))
            {
                IsRTL = true;
            }
            else
            {
                IsRTL = false;
            }
        }

#if WINUI
        private void OnNativeTreeViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.TreeNodeContainer!.IsEnsured = false;
            this.TreeNodeContainer.InvalidateForceLayout();
        }
#endif

        private void SetUpKeyListenerRequirements()
        {
            //Need to make sure that the view focus is placed for handling the keyboard interaction.
            if (this.Handler != null)
            {
#if WINUI
                var platformView = (this.Handler.PlatformView) as FrameworkElement;
                if (platformView != null)
                {
                    platformView.IsTabStop = true;
                }
#endif
            }
        }

        private bool CheckActualVirtualKey(KeyEventArgs args, ref bool isSingleKeyPressed)
        {
            IsShiftKeyPressed = args.IsShiftKeyPressed;
            if (DeviceInfo.Platform == DevicePlatform.Android ||
                Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.WinUI)
            {
                IsCtrlKeyPressed = args.IsCtrlKeyPressed;
            }
            else if (DeviceInfo.Platform == DevicePlatform.MacCatalyst ||
                DeviceInfo.Platform == DevicePlatform.iOS)
            {
                IsCtrlKeyPressed = args.IsCommandKeyPressed;
            }

            if (!args.IsShiftKeyPressed &&
                !args.IsCtrlKeyPressed &&
                !args.IsAltKeyPressed ||
                args.Key == KeyboardKey.Enter ||
                args.Key == KeyboardKey.Space)
            {
                return true;
            }
            else if ((args.Key == KeyboardKey.A && args.IsCtrlKeyPressed) ||
                (args.Key == KeyboardKey.Up || args.Key == KeyboardKey.Down) &&
                (args.IsShiftKeyPressed || args.IsCtrlKeyPressed) ||
                ((args.Key == KeyboardKey.F && args.IsCtrlKeyPressed) ||
                ((args.Key == KeyboardKey.PageDown || args.Key == KeyboardKey.PageUp ||
                args.Key == KeyboardKey.Home ||
                args.Key == KeyboardKey.End) &&
                (args.IsShiftKeyPressed || args.IsCtrlKeyPressed))))
            {
                isSingleKeyPressed = false;

                return true;
            }

            return false;
        }

        private ObservableCollection<TreeViewNode> GetCheckedNodes(TreeViewNode treeViewNode, ObservableCollection<TreeViewNode> checkedNodes)
        {
            for (int i = 0; i < treeViewNode.ChildNodes?.Count; i++)
            {
                var node = treeViewNode.ChildNodes[i];

                if (node.IsChecked == true)
                {
                    checkedNodes.Add(node);
                }

                if (node.HasChildNodes)
                {
                    this.GetCheckedNodes(node, checkedNodes);
                }
            }

            return checkedNodes;
        }

        private void OnSortDescriptorCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsViewLoaded && isSortApplied)
            {
                return;
            }

            if ((e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null) ||
                (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null && e.OldItems.Count > 0))
            {
                this.ApplySorting();
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                SortingHelper.ClearSort(this.Nodes, TreeViewSortDirection.Ascending);
            }

            this.RefreshView(true);
        }

        private void ApplySortingForBoundMode()
        {
            if (this.View?.Nodes != null)
            {
                this.ApplySortingForNodes(this.View!.Nodes);
            }
        }

        private void ApplySortingForNodes(TreeViewNodeCollection nodes)
        {
            if (this.SortDescriptors.Count == 0 || nodes == null || nodes.Count == 0)
            {
                return;
            }

            SortingHelper.Sort(nodes, this.SortDescriptors, this.View!, false);

            foreach (TreeViewNode node in nodes)
            {
                if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                {
                    this.ApplySortingForNodes(node.ChildNodes);
                }
            }
        }

        private void ApplySortingForRootNodes()
        {
            if (this.SortDescriptors.Count == 0 || this.Nodes == null || this.Nodes.Count == 0)
            {
                return;
            }

            SortingHelper.Sort(this.Nodes, this.SortDescriptors, this.View, false);
        }

        /// <summary>
        /// Applies the current filter settings to the tree view and refreshes the display based on matching results.
        /// </summary>
        private void ApplyFilter()
        {
            if (!IsViewLoaded)
            {
                return;
            }
            if (this.FilterMode == TreeViewFilterMode.None)
            {
                if (filterVisibilityManager != null)
                {
                    ClearFilter();
                }

                return;
            }

            if (string.IsNullOrWhiteSpace(this.FilterText) && this.FilterMode != TreeViewFilterMode.Custom)
            {
                ClearFilter();
                return;
            }

            // Initialize AutoExpandManager if not already done
            if (autoExpandManager == null)
            {
                autoExpandManager = new AutoExpandManager(this.AutoExpandOnFilter);
            }

            // Capture initial expansion state on first filter operation
            // This ensures we can restore user's manual expansions when filter is cleared
            if (this.AutoExpandOnFilter && this.Nodes != null && this.Nodes.Count > 0 && isNeedToRestoreExpandedStates == true)
            {
                autoExpandManager.CaptureExpansionState(this.Nodes);
                isNeedToRestoreExpandedStates = false;
            }

            // Raise Filtering event before applying filter
            if (!this.RaiseFilteringEvent(this.FilterMode, this.FilterText, this.FilterPath, this.FilterPaths))
            {
                return;
            }

            // Initialize NodeTextCache if not already done
            if (nodeTextCache == null)
            {
                nodeTextCache = new NodeTextCache(10000);
            }

            // Bound string filtering uses field/property path semantics on the item,
            // while Unbound filtering evaluates node.Content using the FilterPath.
            bool useDataSource = this.ItemsSource != null
                                 ? false
                                 : this.FilterPath == "Content";
          
            // Create filter engine with current settings
            var filterEngine = new FilterEngine(
                this.FilterMode,
                this.FilterText,
                this.FilterPath,
                this.FilterPaths,
                this.FilterPredicate,
                useDataSource,
                nodeTextCache,
                System.Globalization.CultureInfo.CurrentCulture);

            // Evaluate all nodes using the filter engine
            FilterResult filterResult = null!;
            if (this.Nodes != null && this.Nodes.Count > 0)
            {
                filterResult = filterEngine.EvaluateNodes(this.Nodes);
            }

            // Apply visibility to nodes using FilterVisibilityManager
            if (filterResult != null && this.Nodes != null && this.Nodes.Count > 0)
            {
                // Initialize FilterVisibilityManager if not already done
                if (filterVisibilityManager == null)
                {
                    filterVisibilityManager = new FilterVisibilityManager();
                }

                filterVisibilityManager.ApplyVisibility(filterResult, this.Nodes);
            }

            // Expand match ancestors using FilterResult.MatchedNodes
            if (filterResult != null && autoExpandManager != null && autoExpandManager.IsAutoExpandEnabled)
            {
                // Get nodes that need to be expanded from filter result
                var nodesToExpand = autoExpandManager.GetNodesToExpand(filterResult);
                
                // Expand the ancestor nodes
                foreach (TreeViewNode node in nodesToExpand)
                {
                    if (node != null && !node.IsExpanded)
                    {
                        this.ExpandNode(node);
                    }
                }
                
            }

            var evaluatedMatchCount = filterResult?.MatchCount ?? 0;

            // Update FilteredItems collection
            if (this.FilteredItems != null && filterResult != null)
            {
                // Clear and repopulate
                this.FilteredItems.Clear();

                // Add matched items from filter result
                foreach (var item in filterResult.MatchedItems)
                {
                    this.FilteredItems.Add(item);
                }
            }

            // Refresh the view to reflect filter changes
            if (this.View?.RootNode != null)
            {
                this.View.RootNode.SetDirty();
                this.View.RootNode.ResetCache = true;
            }

            this.RefreshView(true);

            // Raise Filtered event after filter is applied
            this.RaiseFilteredEvent(this.FilterMode, this.FilterText, evaluatedMatchCount);
        }

        private void ClearFilter()
        {
            // Restore expansion state only if we previously applied filtering
            // AutoExpandOnFilter is true AND previous expansion state has been captured
            if (autoExpandManager != null && 
                autoExpandManager.IsAutoExpandEnabled && 
                this.Nodes != null && this.Nodes.Count > 0)
            {
                // Get restoration state from AutoExpandManager
                var restorationState = autoExpandManager.GetRestorationState(this.Nodes);
                
                // Restore expansion states
                foreach (var kvp in restorationState)
                {
                    var node = kvp.Key;
                    var wasExpanded = kvp.Value;
                    
                    if (node != null)
                    {
                        if (wasExpanded && !node.IsExpanded)
                        {
                            this.ExpandNode(node);
                        }
                        else if (!wasExpanded && node.IsExpanded)
                        {
                            this.CollapseNode(node);
                        }
                    }
                }
                
                // Clear state in AutoExpandManager
                autoExpandManager.ClearState();
                isNeedToRestoreExpandedStates = true;
            }
            

            // Clear the text cache
            if (nodeTextCache != null)
            {
                nodeTextCache.Clear();
            }

            // Reset all nodes to visible
            if (filterVisibilityManager != null && this.Nodes != null && this.Nodes.Count > 0)
            {
                filterVisibilityManager.ClearVisibility(this.Nodes);
            }

            // Clear FilteredItems collection
            if (this.FilteredItems != null)
            {
                this.FilteredItems.Clear();
            }

            // Refresh the view
            if (this.View?.RootNode != null)
            {
                this.View.RootNode.SetDirty();
                this.View.RootNode.ResetCache = true;
            }

            this.RefreshView(canResetNodeView: string.IsNullOrEmpty(this.FilterText));
        }

        #endregion
    }
    #endregion
}

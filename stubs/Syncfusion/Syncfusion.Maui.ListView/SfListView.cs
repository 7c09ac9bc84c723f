// Stands in for Syncfusion.Maui.ListView.SfListView: lists ItemsSource through ItemTemplate (SelectedItemTemplate for the
// selected item) in a scrolling stack; a tap on an item selects it.
using System.Collections;

namespace Syncfusion.Maui.ListView;

public enum SelectionMode { Single, Extended }

public class ListViewLoadedEventArgs : EventArgs { }

public class SfListView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), propertyChanged: Refresh);
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), propertyChanged: Refresh);
    public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(SfListView), propertyChanged: Refresh);
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => { if (((SfListView)b).SelectedItemTemplate != null) Refresh(b, o, n); });
    /// <summary>
    /// Only stored: a tap here always replaces the single SelectedItem, so unlike the library list
    /// no mode selects several items.
    /// </summary>
    public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
    public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d, propertyChanged: Refresh);
    public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness), propertyChanged: Refresh);
    public static readonly BindableProperty ScrollBarVisibilityProperty = BindableProperty.Create(nameof(ScrollBarVisibility), typeof(ScrollBarVisibility), typeof(SfListView), ScrollBarVisibility.Default,
        propertyChanged: (b, o, n) => ((ScrollView)((SfListView)b).Content).VerticalScrollBarVisibility = (ScrollBarVisibility)n);

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    public ScrollBarVisibility ScrollBarVisibility { get => (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty); set => SetValue(ScrollBarVisibilityProperty, value); }

    public new event EventHandler<ListViewLoadedEventArgs> Loaded;

    readonly VerticalStackLayout items = new();

    public SfListView()
    {
        Content = new ScrollView { Content = items };
        BindableLayout.SetItemTemplate(items, new DataTemplate(CreateItem));
        base.Loaded += (s, e) => Loaded?.Invoke(this, new ListViewLoadedEventArgs());
    }

    // The item's view comes from its template at each refresh; BindableLayout then sets its item as BindingContext.
    View CreateItem()
    {
        var cell = new ContentView { Margin = ItemSpacing };
        if (ItemSize > 0)
            cell.HeightRequest = ItemSize;
        cell.BindingContextChanged += (s, e) =>
            cell.Content = ((SelectedItemTemplate != null && Equals(cell.BindingContext, SelectedItem) ? SelectedItemTemplate : ItemTemplate)?.CreateContent() as View)
                ?? new Label { Text = cell.BindingContext?.ToString() };
        cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedItem = cell.BindingContext) });
        return cell;
    }

    /// <summary>
    /// Each change rebuilds a view for every item, while the library list reuses item views as it
    /// scrolls.
    /// </summary>
    static void Refresh(BindableObject b, object o, object n)
    {
        var list = (SfListView)b;
        BindableLayout.SetItemsSource(list.items, null);
        BindableLayout.SetItemsSource(list.items, list.ItemsSource);
    }
}

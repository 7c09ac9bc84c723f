// Stands in for Syncfusion.Maui.Rotator.SfRotator: shows one item of ItemsSource at a time through ItemTemplate, the
// SelectedItem (the first item while none is selected).
using System.Collections;

namespace Syncfusion.Maui.Rotator;

public class SfRotator : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), propertyChanged: Refresh);
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), propertyChanged: Refresh);
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfRotator), null, BindingMode.TwoWay, propertyChanged: Refresh);

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

    static void Refresh(BindableObject b, object o, object n)
    {
        var rotator = (SfRotator)b;
        var item = rotator.SelectedItem ?? rotator.ItemsSource?.Cast<object>().FirstOrDefault();
        var view = item == null ? null : rotator.ItemTemplate?.CreateContent() as View;
        if (view != null)
            view.BindingContext = item;
        // Content is only the one item's view; the navigation strip and navigation buttons that
        // the real rotator draws around it are absent here.
        rotator.Content = view;
    }
}

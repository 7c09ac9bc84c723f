// Stands in for Syncfusion.Maui.Inputs.SfComboBox: a MAUI Picker over ItemsSource that shows DisplayMemberPath and keeps
// SelectedValue (the picked item's SelectedValuePath) in step with the picked item, both ways.
namespace Syncfusion.Maui.Inputs;

public enum ComboBoxSelectionMode { Single }

public class SfComboBox : Picker
{
    public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfComboBox)b).SelectItemOf(n));
    /// <summary>
    /// Kept but never applied to the Picker, whereas the library paints its placeholder and
    /// drop-down corners with them.
    /// </summary>
    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(SfComboBox));
    public static readonly BindableProperty DropDownCornerRadiusProperty = BindableProperty.Create(nameof(DropDownCornerRadius), typeof(CornerRadius), typeof(SfComboBox), default(CornerRadius));

    public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
    public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
    public CornerRadius DropDownCornerRadius { get => (CornerRadius)GetValue(DropDownCornerRadiusProperty); set => SetValue(DropDownCornerRadiusProperty, value); }
    public string SelectedValuePath { get; set; }
    public string DisplayMemberPath { get => displayMemberPath; set { displayMemberPath = value; ItemDisplayBinding = value == null ? null : new Binding(value); } }
    public string Placeholder { get => Title; set => Title = value; }
    /// <summary>
    /// These three are only stored: unlike the library combo box, this Picker cannot be typed into,
    /// has no clear button and offers no multiple selection.
    /// </summary>
    public bool IsClearButtonVisible { get; set; }
    public bool IsEditable { get; set; }
    public ComboBoxSelectionMode SelectionMode { get; set; }

    string displayMemberPath;

    public SfComboBox() => SelectedIndexChanged += (s, e) => SelectedValue = ValueOf(SelectedItem);

    object ValueOf(object item) => item == null || SelectedValuePath == null ? item : item.GetType().GetProperty(SelectedValuePath)?.GetValue(item);

    void SelectItemOf(object value)
    {
        if (ItemsSource != null && !Equals(ValueOf(SelectedItem), value))
            SelectedItem = ItemsSource.Cast<object>().FirstOrDefault(i => Equals(ValueOf(i), value));
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(ItemsSource))
            SelectItemOf(SelectedValue);
    }
}

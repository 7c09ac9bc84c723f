namespace RC600_Editor.Behaviors;

/// <summary>
/// Shows a view's tooltip (ToolTipProperties.Text) while the pointer hovers over it, as an
/// attached property; a desktop platform shows the tooltip where it is enabled.
/// </summary>
public static class HoverTooltipBehavior
{
    public static readonly BindableProperty EnabledProperty =
        BindableProperty.CreateAttached("Enabled", typeof(bool), typeof(HoverTooltipBehavior), false);

    public static bool GetEnabled(BindableObject view) => (bool)view.GetValue(EnabledProperty);

    public static void SetEnabled(BindableObject view, bool value) => view.SetValue(EnabledProperty, value);
}

namespace RC600_Editor.Behaviors;

/// <summary>The pointer's shapes the views ask for.</summary>
public enum CursorIcon
{
    Arrow,
    Hand
}

/// <summary>
/// The pointer's shape over a view, as an attached property; a desktop platform shows it while the
/// pointer is over the view.
/// </summary>
public static class CursorBehavior
{
    public static readonly BindableProperty CursorProperty =
        BindableProperty.CreateAttached("Cursor", typeof(CursorIcon), typeof(CursorBehavior), CursorIcon.Arrow);

    public static CursorIcon GetCursor(BindableObject view) => (CursorIcon)view.GetValue(CursorProperty);

    public static void SetCursor(BindableObject view, CursorIcon value) => view.SetValue(CursorProperty, value);
}

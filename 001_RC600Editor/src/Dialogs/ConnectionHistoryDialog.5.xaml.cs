using Microsoft.Maui.Controls.Internals;
using RC600_Editor.Behaviors;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class ConnectionHistoryDialog : SfPopup
{
    #region the template that forms the editable rows
    private DataTemplate CreateHistoryItemTemplate() => new(() =>
    {
        var row = new Grid { Padding = 0 };

        // Each row gets its own name scope, so every row can register "chip" without clashing with
        // other rows.
        var scope = new NameScope();
        NameScope.SetNameScope(row, scope);

        var chip = new SfButton
        {
            StyleId = "chip",
            Margin = new Thickness(6, 0),
            Style = FindResource("AcceptButtonStyle") as Style,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.End,
        };
        ((INameScope)scope).RegisterName("chip", chip);
        // "." binds the row's item itself, the stored location, as the button text.
        chip.SetBinding(ButtonBase.TextProperty, new Binding("."));
        // Bound to the chip's own Text, so the tooltip always names the row's location.
        chip.SetBinding(ToolTipProperties.TextProperty,
            new Binding("Text", stringFormat: "click to connect to [{0}]", source: RelativeBindingSource.Self));
        chip.Clicked += Button_Clicked;
        row.Children.Add(chip);

        var removeButton = new ImageButton
        {
            Margin = new Thickness(12, 0, 0, 0),
            BackgroundColor = FindResource("Primary") as Color,
            HeightRequest = 28,
            WidthRequest = 28,
            Padding = new Thickness(3),
            BorderColor = Colors.Transparent,
            BorderWidth = 0,
            Source = new FontImageSource
            {
                Glyph = FindResource("delete") as string,
                Color = Colors.GhostWhite,
                FontFamily = "FA",
                Size = 20,
                FontAutoScalingEnabled = true,
            },
        };
        ToolTipProperties.SetText(removeButton, "click to remove this location from your history");
        removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
        removeButton.Clicked += RemoveButton_Clicked;
        row.Children.Add(removeButton);

        return row;
    });

    /// <summary>
    /// Dialog resources take precedence over application resources. A key missing from both gives
    /// null, and so does a wrong type under the callers' as-casts.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value;

        return null;
    }
    #endregion
}

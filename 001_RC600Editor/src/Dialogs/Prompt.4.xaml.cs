using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Dialogs;

public partial class Prompt
{
    /// <summary>
    /// Builds the header template: a centred, word-wrapped label bound to HeaderTitle
    /// </summary>
    private DataTemplate CreateHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var headerLabel = new Label();
            // Source is the dialog itself, so the title binds whatever BindingContext the header
            // gets.
            headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));
            // Alignment and wrapping set directly below take precedence over this style's setters.
            headerLabel.Style = FindHeaderLabelStyle();

            // Default
            headerLabel.HorizontalTextAlignment = TextAlignment.Center;
            headerLabel.VerticalTextAlignment = TextAlignment.Center;
            headerLabel.LineBreakMode = LineBreakMode.WordWrap;

            var headerGrid = new Grid();
            headerGrid.Children.Add(headerLabel);
            return headerGrid;
        });
    }

    private Style? FindHeaderLabelStyle()
    {
        // Dialog resources win over application ones; a same-keyed non-Style entry here returns
        // null without checking the application.
        if (Resources.TryGetValue("PopupHeaderLabelStyle", out var localStyle))
        {
            return localStyle as Style;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue("PopupHeaderLabelStyle", out var appStyle))
        {
            return appStyle as Style;
        }

        return null;
    }
}

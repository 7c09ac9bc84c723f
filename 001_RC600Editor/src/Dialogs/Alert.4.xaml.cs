namespace RC600_Editor.Dialogs;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Popup;

/// <summary>
/// A popup dialog that shows its message as centred, word-wrapped text.
/// </summary>
public partial class Alert : SfPopup
{
  private DataTemplate CreateMessageTemplate()
  {
    // Each use of the template builds a fresh grid and label.
    return new DataTemplate(
      () =>
      {
        var grid = new Grid
        {
          RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto)),
          Padding        = new Thickness(24d, 0d),
        };

        var label = new Label
        {
          LineBreakMode           = LineBreakMode.WordWrap,
          HorizontalTextAlignment = TextAlignment.Center,
          LineHeight              = 1.2,
        };
        // Binding to this dialog rather than the template's context keeps the text following
        // Message.
        label.SetBinding(Label.TextProperty, new Binding(nameof(this.Message), source: this));

        // The page's own resources are checked first, so a local style overrides the
        // application-wide one; if neither has the key, the label keeps default styling.
        if (this.Resources.TryGetValue("PopupContentLabelStyle", out var style)
            || (Application.Current?.Resources.TryGetValue("PopupContentLabelStyle", out style) ?? false))
        {
          label.Style = style as Style;
        }

        grid.Children.Add(label);
        return grid;
      });
  }
}

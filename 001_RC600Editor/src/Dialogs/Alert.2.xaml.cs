using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    public partial class Alert : SfPopup
    {
        private DataTemplate CreateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                var label = new Label();

                // Bound to the popup itself, so title changes reach the header.
                label.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));

                object style = null;
                // The popup's own resources win over the application's; if neither defines the
                // key, the style stays null and the label keeps default styling.
                if (!Resources.TryGetValue("PopupHeaderLabelStyle", out style))
                    Application.Current?.Resources.TryGetValue("PopupHeaderLabelStyle", out style);
                label.Style = style as Style;

                // Set after the style, so these values override any alignment or wrapping the
                // style sets.
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.LineBreakMode = LineBreakMode.WordWrap;

                grid.Children.Add(label);
                return grid;
            });
        }
    }
}

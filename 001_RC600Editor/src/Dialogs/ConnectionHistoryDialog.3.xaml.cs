using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    public partial class ConnectionHistoryDialog : SfPopup
    {
        private DataTemplate CreateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid();

                var headerLabel = new Label();
                // The source is the dialog itself, so the title follows HeaderTitle whatever
                // BindingContext the popup gives the header.
                headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));
                headerLabel.Style = LookUpHeaderStyle("PopupHeaderLabelStyle");
                headerLabel.HorizontalTextAlignment = TextAlignment.Center;
                headerLabel.VerticalTextAlignment = TextAlignment.Center;
                headerLabel.LineBreakMode = LineBreakMode.WordWrap;

                headerGrid.Children.Add(headerLabel);
                return headerGrid;
            });
        }

        /// <summary>
        /// A Style in the dialog's resources wins over the application's. Returns null when neither
        /// holds a Style under the key, leaving the label unstyled.
        /// </summary>
        private Style LookUpHeaderStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Style style)
                return style;
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue)
                && appValue is Style appStyle)
                return appStyle;
            return null;
        }
    }
}

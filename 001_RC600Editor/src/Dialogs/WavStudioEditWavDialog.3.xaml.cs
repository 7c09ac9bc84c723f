using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class WavStudioEditWavDialog : SfPopup
{
    public WavStudioEditWavDialog()
    {
        InitializeComponent();
        ContentTemplate = new DataTemplate(() =>
        {
            var headerLabel = new Label
            {
                Style = FindStyle("PopupHeaderLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // The source is the dialog itself, so the text follows HeaderTitle whatever the
            // BindingContext is.
            headerLabel.SetBinding(Label.TextProperty, new Binding("HeaderTitle", source: this));

            var messageLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = FindStyle("PopupContentLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Center,
                LineHeight = 1.2
            };
            Grid.SetRow(messageLabel, 0);
            messageLabel.SetBinding(Label.TextProperty, new Binding("Message", source: this));

            return new VerticalStackLayout
            {
                Children =
                {
                    headerLabel,
                    messageLabel
                }
            };
        });
        // Tapping outside the popup closes it.
        OutsideTouchAction = PopupOutsideTouchAction.Dismiss;
    }

    /// <summary>
    /// Looks in the popup's own resources first, then the application's. Returns null when the key
    /// is absent or the value isn't a Style, so the label keeps its default look.
    /// </summary>
    private Style? FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var local))
            return local as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var global))
            return global as Style;
        return null;
    }
}

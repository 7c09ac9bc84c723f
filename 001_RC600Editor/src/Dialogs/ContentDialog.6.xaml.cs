using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Grid = Microsoft.Maui.Controls.Grid;
using Button = Syncfusion.Maui.Buttons.SfButton;
using Popup = Syncfusion.Maui.Popup.SfPopup;

namespace RC600_Editor.Dialogs;

public partial class ContentDialog : Popup
{

    #region 页脚模板

    /// <summary>
    /// Builds the footer for the popup: a centred row holding the accept and decline buttons, each
    /// bound to this dialog's own properties.
    /// </summary>
    private DataTemplate CreateFooterTemplate()
    {
        // The factory runs each time the template is applied, so every footer gets new buttons
        // with their own bindings and handlers.
        return new DataTemplate(() =>
        {
            var footer = new Grid { Padding = new Thickness(0) };
            footer.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

            var buttons = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6d,
                Padding = new Thickness(0)
            };

            var acceptButton = new Button();
            // Bindings use this dialog as their source, not the footer's BindingContext, so they
            // keep working whatever context the popup gives its footer.
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
            acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
            acceptButton.SetBinding(Button.TextProperty, new Binding("AcceptButtonText", source: this));
            acceptButton.SetBinding(Button.CommandProperty, new Binding("AcceptCommand", source: this));
            acceptButton.SetBinding(Button.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
            acceptButton.Loaded += AcceptButton_Loaded;
            acceptButton.Focused += AcceptButton_Focused;
            acceptButton.Unfocused += AcceptButton_Unfocused;
            buttons.Children.Add(acceptButton);

            var declineButton = new Button();
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
            declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
            declineButton.SetBinding(Button.TextProperty, new Binding("DeclineButtonText", source: this));
            declineButton.SetBinding(Button.CommandProperty, new Binding("DeclineCommand", source: this));
            declineButton.SetBinding(Button.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
            declineButton.Loaded += DeclineButton_Loaded;
            declineButton.Focused += DeclineButton_Focused;
            declineButton.Unfocused += DeclineButton_Unfocused;
            buttons.Children.Add(declineButton);

            footer.Children.Add(buttons);
            return footer;
        });
    }

    /// <summary>
    /// Looks in the dialog's resources first, then the application's. Returns null when neither has
    /// the key, so the style or background is then set to null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    #endregion
}

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class RestoreDialog : SfPopup
{
    private Grid LoadFooterTemplate()
    {
        var footerGrid = new Grid
        {
            Padding = new Thickness(0)
        };
        // The resource is read once at build time, not bound dynamically, so later changes to it
        // are not picked up.
        footerGrid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

        var buttonRow = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 6d,
            Padding = new Thickness(0)
        };

        var acceptButton = new SfButton();
        // Every binding uses the dialog itself as its source, so each button follows the dialog's
        // properties whatever BindingContext the footer inherits.
        acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
        acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
        acceptButton.SetBinding(SfButton.TextProperty, new Binding("AcceptButtonText", source: this));
        acceptButton.SetBinding(SfButton.CommandProperty, new Binding("AcceptCommand", source: this));
        acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
        acceptButton.Loaded += AcceptButton_Loaded;
        acceptButton.Focused += AcceptButton_Focused;
        acceptButton.Unfocused += AcceptButton_Unfocused;
        // Added first, so the accept button sits left of the decline button.
        buttonRow.Children.Add(acceptButton);

        var declineButton = new SfButton();
        declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
        declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
        declineButton.SetBinding(SfButton.TextProperty, new Binding("DeclineButtonText", source: this));
        declineButton.SetBinding(SfButton.CommandProperty, new Binding("DeclineCommand", source: this));
        declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
        declineButton.Loaded += DeclineButton_Loaded;
        declineButton.Focused += DeclineButton_Focused;
        declineButton.Unfocused += DeclineButton_Unfocused;
        buttonRow.Children.Add(declineButton);

        footerGrid.Children.Add(buttonRow);
        return footerGrid;
    }

    /// <summary>
    /// Looks in the dialog's own resources before the application's, so a local key overrides an
    /// app-wide one with the same name. Returns null when neither has the key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

using RC600_Editor.Resources;
using RC600_Editor.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.Threading.Tasks;

namespace RC600_Editor.Dialogs
{
    /// <summary>
    /// Represents a common alert dialog which can be shows a message prompt with accept and decline buttons.
    /// </summary>
    public partial class Alert : SfPopup
    {
        // Variables ------------------------------------
        private readonly TaskCompletionSource<bool>? m_tcs;

        // Templates ------------------------------------
        /// <summary>
        /// Creates the footer template holding the accept and decline buttons.
        /// </summary>
        private DataTemplate CreateFooterTemplate()
        {
            // The factory runs once per footer instance, so every button, binding and event
            // handler here is created fresh each time the popup materialises its footer.
            return new DataTemplate(() =>
            {
                var footer = new Grid { Padding = new Thickness(0) };
                // A missing resource yields null, leaving the footer without a background rather
                // than failing.
                footer.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

                var buttons = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 6,
                    Padding = new Thickness(0)
                };

                var acceptButton = new SfButton();
                // Bindings use this dialog as source rather than the footer's binding context, so
                // the dialog's own properties drive text, visibility, command and outline.
                acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowAcceptButton), source: this));
                // The style is set before the bound values apply, so a style setter for the same
                // property would lose to the binding.
                acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
                acceptButton.SetBinding(SfButton.TextProperty, new Binding(nameof(AcceptButtonText), source: this));
                acceptButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(AcceptCommand), source: this));
                acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(AcceptButtonStrokeThickness), source: this));
                acceptButton.Loaded += AcceptButton_Loaded;
                acceptButton.Focused += AcceptButton_Focused;
                acceptButton.Unfocused += AcceptButton_Unfocused;
                buttons.Children.Add(acceptButton);

                var declineButton = new SfButton();
                declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowDeclineButton), source: this));
                declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
                declineButton.SetBinding(SfButton.TextProperty, new Binding(nameof(DeclineButtonText), source: this));
                declineButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(DeclineCommand), source: this));
                declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(DeclineButtonStrokeThickness), source: this));
                declineButton.Loaded += DeclineButton_Loaded;
                declineButton.Focused += DeclineButton_Focused;
                declineButton.Unfocused += DeclineButton_Unfocused;
                buttons.Children.Add(declineButton);

                footer.Children.Add(buttons);
                return footer;
            });
        }

        /// <summary>
        /// Looks up a resource in the dialog's resources first, then in the application's resources.
        /// </summary>
        private object? FindStaticResource(string key)
        {
            // Dialog-level resources win over application resources with the same key.
            if (Resources.TryGetValue(key, out var value))
                return value;

            // Application.Current can be null outside a running application, so it is checked
            // before use.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // Callers receive null for an unknown key, which clears the property they set with it.
            return null;
        }
    }
}

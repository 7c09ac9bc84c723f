using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.Runtime.CompilerServices;
using static RC600_Editor.MainPage;

namespace RC600_Editor.Dialogs;

public partial class ActionSheet : SfPopup
{
    private DataTemplate CreateDeclineButtonTemplate()
    {
        // The factory runs each time the template is realised, so every call builds a fresh grid
        // and button with its own handler subscriptions; nothing is shared between instances.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Padding = new Microsoft.Maui.Thickness(0)
            };
            grid.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlackOpacityPoint01"));

            var stack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6,
                Padding = new Microsoft.Maui.Thickness(0)
            };

            var declineButton = new SfButton();
            // Bindings use this sheet as source rather than the inherited BindingContext, so they
            // track the sheet's properties wherever the template is placed.
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowDeclineButton), source: this));
            declineButton.SetValue(VisualElement.StyleProperty, FindResource("DeclineButtonStyle"));
            declineButton.SetBinding(SfButton.TextProperty, new Binding(nameof(DeclineButtonText), source: this));
            declineButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(DeclineCommand), source: this));
            declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(DeclineButtonStrokeThickness), source: this));
            declineButton.Loaded += DeclineButton_Loaded;
            declineButton.Focused += DeclineButton_Focused;
            declineButton.Unfocused += DeclineButton_Unfocused;

            stack.Children.Add(declineButton);
            grid.Children.Add(stack);
            return grid;
        });
    }

    /// <summary>
    /// Looks in the sheet's own resources first, then the application's; a key found in neither
    /// yields null, which then clears the background or style.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            return appValue;
        return null;
    }
}

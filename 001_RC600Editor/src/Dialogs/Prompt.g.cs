#pragma warning disable
#nullable enable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace RC600_Editor.Dialogs;

public partial class Prompt : global::Syncfusion.Maui.Popup.SfPopup
{
    private sealed partial class wb
    {
        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0)
            };
            grid.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlackOpacityPoint01"));

            var buttonRow = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6.0,
                Padding = new Thickness(0)
            };

            var acceptButton = new SfButton();
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Prompt.ShowAcceptButton), source: root));
            acceptButton.SetValue(VisualElement.StyleProperty, FindResource("AcceptButtonStyle"));
            acceptButton.SetBinding(ButtonBase.TextProperty, new Binding(nameof(Prompt.AcceptButtonText), source: root));
            acceptButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(Prompt.AcceptCommand), source: root));
            acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(Prompt.AcceptButtonStrokeThickness), source: root));
            acceptButton.Loaded += root.AcceptButton_Loaded;
            acceptButton.Focused += root.AcceptButton_Focused;
            acceptButton.Unfocused += root.AcceptButton_Unfocused;
            buttonRow.Children.Add(acceptButton);

            var declineButton = new SfButton();
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Prompt.ShowDeclineButton), source: root));
            declineButton.SetValue(VisualElement.StyleProperty, FindResource("DeclineButtonStyle"));
            declineButton.SetBinding(ButtonBase.TextProperty, new Binding(nameof(Prompt.DeclineButtonText), source: root));
            declineButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(Prompt.DeclineCommand), source: root));
            declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(Prompt.DeclineButtonStrokeThickness), source: root));
            declineButton.Loaded += root.DeclineButton_Loaded;
            declineButton.Focused += root.DeclineButton_Focused;
            declineButton.Unfocused += root.DeclineButton_Unfocused;
            buttonRow.Children.Add(declineButton);

            grid.Children.Add(buttonRow);
            return grid;
        }

        private object? FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources.TryGetValue(key, out value) == true)
                return value;
            return null;
        }
    }
}

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;
using Microsoft.Maui.Layouts;

namespace RC600_Editor.Dialogs;

public partial class Prompt : SfPopup
{
    private void InitializeComponent()
    {
        instance = this;
        SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
        MinimumWidthRequest = 400d;
        FooterHeight = 60;

        var declineButtonStyle = new Style(typeof(SfButton));
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new Microsoft.Maui.CornerRadius(6d) });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("DeclineButtonStyle", declineButtonStyle);

        var acceptButtonStyle = new Style(typeof(SfButton));
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowAcceptButton), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(AcceptButtonText), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(AcceptCommand), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new Microsoft.Maui.CornerRadius(6d) });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = Brush.GhostWhite });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("AcceptButtonStyle", acceptButtonStyle);
    }

    /// <summary>
    /// Called once per style, so each button style gets its own group list rather than sharing one.
    /// </summary>
    private VisualStateGroupList CreateButtonStates()
    {
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
        // Both styles set stroke thickness 0, so the 3-unit outline shows only while this state is
        // active.
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 3d });

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Looks in this popup's resources first, then the application's, and returns null if neither
    /// has the key. The value is read once when the style is built, so later changes to that
    /// resource do not reach the buttons.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

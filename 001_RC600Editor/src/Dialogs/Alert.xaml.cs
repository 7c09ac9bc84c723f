using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace RC600_Editor.Dialogs;

public partial class Alert : Syncfusion.Maui.Popup.SfPopup
{
    public Alert()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        SetDynamicResource(StyleProperty, "PopupStyle");
        MinimumWidthRequest = 400;
        SetBinding(BackgroundProperty, new Binding(nameof(BackgroundBrush), source: this));
        FooterHeight = 60;

        var declineStyle = new Style(typeof(SfButton));
        declineStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
        declineStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
        declineStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
        declineStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        declineStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        declineStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        declineStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Color.FromArgb("#FFFFFF")) });
        declineStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindResource("PrimaryDark") });
        declineStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        declineStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
        declineStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        declineStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        declineStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("DeclineButtonStyle", declineStyle);

        var acceptStyle = new Style(typeof(SfButton));
        acceptStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowAcceptButton), source: this) });
        acceptStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(AcceptButtonText), source: this) });
        acceptStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(AcceptCommand), source: this) });
        acceptStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        acceptStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        acceptStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Binding(nameof(BackgroundBrush), source: this) });
        acceptStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = Brush.GhostWhite });
        acceptStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        acceptStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Color.FromArgb("#FFFFFF") });
        acceptStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        acceptStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("AcceptButtonStyle", acceptStyle);

        HeaderTemplate = new DataTemplate(CreateHeaderView);
        ContentTemplate = new DataTemplate(CreateContentView);
        FooterTemplate = new DataTemplate(CreateFooterView);
    }

    /// <summary>
    /// Builds a fresh group list on every call, because each button style gets its own instance
    /// instead of sharing one.
    /// </summary>
    private static VisualStateGroupList CreateButtonStates()
    {
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });

        // The hover look is a thick PrimaryDark border on a yellow fill.
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindResource("PrimaryDark") });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 3d });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Looks up an application-level resource such as a colour or brush by key. Returns null when
    /// there is no running application or the key is absent, so a setter built from it then carries
    /// a null value.
    /// </summary>
    private static object FindResource(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return null;
    }
}

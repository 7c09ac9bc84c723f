using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

#pragma warning disable CS8618
#pragma warning disable CS8602
#pragma warning disable CS8600
#pragma warning disable CS0219

namespace RC600_Editor.Dialogs
{
    public partial class WavStudioEditWavDialog : SfPopup
    {
        /// <summary>
        /// Resource styles are added before the templates are assigned, since the templates refer
        /// to them by key.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(StyleProperty, "PopupStyle");
            MinimumWidthRequest = 600;
            HeightRequest = 472;
            FooterHeight = 60;

            Resources.Add("tintConverter", new TintColourToBrushConverter());

            var declineButtonStyle = new Style(typeof(SfButton));
            declineButtonStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            declineButtonStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 40d });
            declineButtonStyle.Setters.Add(new Setter { Property = MinimumWidthRequestProperty, Value = 126d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStateGroups() });
            Resources.Add("DeclineButtonStyle", declineButtonStyle);

            var acceptButtonStyle = new Style(typeof(SfButton));
            acceptButtonStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowAcceptButton), source: this) });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding(nameof(AcceptButtonText), source: this) });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding(nameof(AcceptCommand), source: this) });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            acceptButtonStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 40d });
            acceptButtonStyle.Setters.Add(new Setter { Property = MinimumWidthRequestProperty, Value = 126d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Microsoft.Maui.Controls.Internals.DynamicResource("BackgroundBrush") });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
            acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStateGroups() });
            Resources.Add("AcceptButtonStyle", acceptButtonStyle);

            var contentLabelStyle = new Style(typeof(Label));
            contentLabelStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowMessage), source: this) });
            contentLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#49454E") });
            contentLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
            contentLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            contentLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
            Resources.Add("PopupContentLabelStyle", contentLabelStyle);

            var headerLabelStyle = new Style(typeof(Label));
            headerLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#1C1B1F") });
            headerLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
            headerLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 24d });
            headerLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.15 });
            Resources.Add("PopupHeaderLabelStyle", headerLabelStyle);

            var helpLabelStyle = new Style(typeof(Label));
            helpLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#49454E") });
            helpLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
            helpLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            helpLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
            Resources.Add("HelpLabelStyle", helpLabelStyle);

            var checkStyle = new Style(typeof(SfCheckBox));
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.TickColorProperty, Value = Colors.GhostWhite });
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CheckedColorProperty, Value = FindStaticResource("Primary") });
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.UncheckedColorProperty, Value = FindStaticResource("Primary") });
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.StrokeThicknessProperty, Value = 1d });
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CornerRadiusProperty, Value = new CornerRadius(5) });
            checkStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            checkStyle.Setters.Add(new Setter { Property = SfCheckBox.FlowDirectionProperty, Value = FlowDirection.RightToLeft });
            Resources.Add("CheckStyle", checkStyle);

            HeaderTemplate = new DataTemplate(LoadHeaderTemplate);
            ContentTemplate = new DataTemplate(LoadContentTemplate);
            FooterTemplate = new DataTemplate(LoadFooterTemplate);
        }

        /// <summary>
        /// Called once per button style, so each style gets its own group list instead of sharing
        /// one instance.
        /// </summary>
        VisualStateGroupList CreateButtonStateGroups()
        {
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            commonStates.States.Add(new VisualState { Name = "Disabled" });
            commonStates.States.Add(new VisualState { Name = "PointerOver" });

            // Only this state sets colours and stroke; the other three states carry no setters.
            var hovered = new VisualState { Name = "Hovered" };
            hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
            hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
            hovered.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
            hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 2d });
            commonStates.States.Add(hovered);

            var groups = new VisualStateGroupList();
            groups.Add(commonStates);
            return groups;
        }

        /// <summary>
        /// Looks in the popup's own resources first, then the application's, so a local key shadows
        /// an app-wide one; a key in neither throws rather than returning null.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}

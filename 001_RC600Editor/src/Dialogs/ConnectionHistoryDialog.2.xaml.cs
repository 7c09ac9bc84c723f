using System.Windows.Input;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using RC600_Editor.Classes;
using RC600_Editor.Views;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    public partial class ConnectionHistoryDialog : SfPopup
    {
        #region Bindable properties

        public bool ShowDeclineButton
        {
            // Bindable property backing the decline button's IsVisible through the
            // DeclineButtonStyle binding; the setter is private, so only this class can change it.
            get { return (bool)GetValue(ShowDeclineButtonProperty); }
            private set { SetValue(ShowDeclineButtonProperty, value); }
        }

        public string DeclineButtonText
        {
            get { return (string)GetValue(DeclineButtonTextProperty); }
            private set { SetValue(DeclineButtonTextProperty, value); }
        }

        /// <summary>
        /// Bound into DeclineButtonStyle, so a command assigned here runs when the decline button
        /// is tapped.
        /// </summary>
        public ICommand? DeclineCommand
        {
            get { return (ICommand?)GetValue(DeclineCommandProperty); }
            set { SetValue(DeclineCommandProperty, value); }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds the popup in code, so the three style keys must be added to Resources before the
        /// header, content and footer templates are set.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
            SetValue(VisualElement.MinimumWidthRequestProperty, 600d);
            SetValue(VisualElement.HeightRequestProperty, 472d);
            SetValue(SfPopup.FooterHeightProperty, 60);
            Resources.Add("tintConverter", new TintColourToBrushConverter());

            // Decline button
            var declineButtonStyle = new Style(typeof(SfButton));
            declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Color.FromArgb("#FFFFFF")) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = GetAppResource("Gray700") });
            declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
            declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
            declineButtonStyle.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = CreateButtonStates(SfButton.TextColorProperty, SfButton.BackgroundProperty, ButtonBase.StrokeProperty, SfButton.StrokeThicknessProperty)
            });
            Resources.Add("DeclineButtonStyle", declineButtonStyle);

            // Accept button
            var acceptButtonStyle = new Style(typeof(SfButton));
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.GhostWhite });
            acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
            acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
            acceptButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            acceptButtonStyle.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = CreateButtonStates(SfButton.TextColorProperty, SfButton.BackgroundProperty, ButtonBase.StrokeProperty, SfButton.StrokeThicknessProperty)
            });
            Resources.Add("AcceptButtonStyle", acceptButtonStyle);

            // Accept chip
            var acceptChipStyle = new Style(typeof(SfChip));
            acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.CornerRadiusProperty, Value = new CornerRadius(6) });
            acceptChipStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
            acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.TextColorProperty, Value = Colors.GhostWhite });
            acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
            acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
            acceptChipStyle.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = CreateButtonStates(ButtonBase.TextColorProperty, ButtonBase.BackgroundProperty, ButtonBase.StrokeProperty, ButtonBase.StrokeThicknessProperty)
            });
            Resources.Add("AcceptChipStyle", acceptChipStyle);

            SetValue(SfPopup.HeaderTemplateProperty, new DataTemplate(CreateHeaderView));
            SetValue(SfPopup.ContentTemplateProperty, new DataTemplate(CreateContentView));
            SetValue(SfPopup.FooterTemplateProperty, new DataTemplate(CreateFooterView));
        }

        /// <summary>
        /// Returns a new group list on each call, so each style holds its own states. Only
        /// "Hovered" changes the look, while "Normal", "Disabled" and "PointerOver" set nothing.
        /// </summary>
        private static VisualStateGroupList CreateButtonStates(BindableProperty textColorProperty, BindableProperty backgroundProperty, BindableProperty strokeProperty, BindableProperty strokeThicknessProperty)
        {
            var hovered = new VisualState { Name = "Hovered" };
            hovered.Setters.Add(new Setter { Property = textColorProperty, Value = GetAppResource("Gray700") });
            hovered.Setters.Add(new Setter { Property = backgroundProperty, Value = Brush.LightGoldenrodYellow });
            hovered.Setters.Add(new Setter { Property = strokeProperty, Value = GetAppResource("PrimaryDark") });
            hovered.Setters.Add(new Setter { Property = strokeThicknessProperty, Value = 2d });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            commonStates.States.Add(new VisualState { Name = "Disabled" });
            commonStates.States.Add(new VisualState { Name = "PointerOver" });
            commonStates.States.Add(hovered);

            return new VisualStateGroupList { commonStates };
        }

        private static object GetAppResource(string key)
        {
            // Throws if no Application is running or the key is not in the app's resources.
            return Application.Current!.Resources[key];
        }

        #endregion
    }
}

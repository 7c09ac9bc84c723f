using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    public partial class BpmPickerDialog : SfPopup
    {
        public BpmPickerDialog(BpmInfo target)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
            MinimumWidthRequest = 600;
            MinimumHeightRequest = 500;
            ShowHeader = true;
            ShowFooter = true;
            FooterHeight = 60;
            StaysOpen = true;

            var declineButtonStyle = new Style(typeof(SfButton));
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindResource("PrimaryDark") });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
            declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
            declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(3d) });
            Resources.Add("DeclineButtonStyle", declineButtonStyle);

            var bpmItemStyle = new Style(typeof(SfButton));
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding("Info") });
            bpmItemStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(6, 0) });
            bpmItemStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            bpmItemStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            bpmItemStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Binding("BackgroundBrush", source: this) });
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
            bpmItemStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
            bpmItemStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(2d) });
            Resources.Add("BpmItemStyle", bpmItemStyle);

            var acceptButtonStyle = new Style(typeof(SfButton));
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
            acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Binding("BackgroundBrush", source: this) });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = Brush.GhostWhite });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
            acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
            acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(3d) });
            Resources.Add("AcceptButtonStyle", acceptButtonStyle);

            var entryStyle = new Style(typeof(SfNumericEntry));
            entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.PlaceholderProperty, Value = "bpm" });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 160d });
            entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.UpDownPlacementModeProperty, Value = NumericEntryUpDownPlacementMode.Inline });
            entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.MaximumProperty, Value = 300d });
            entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.MinimumProperty, Value = 40d });
            entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.CustomFormatProperty, Value = "N1" });
            Resources.Add("EntryStyle", entryStyle);

            HeaderTemplate = new DataTemplate(CreateHeaderView);
            ContentTemplate = new DataTemplate(CreateContentView);
            FooterTemplate = new DataTemplate(CreateFooterView);
        }

        /// <summary>
        /// Each call returns a new group list, so every style gets its own states. The argument
        /// sets the hover border width: 3 for the accept and decline buttons, 2 for the tempo
        /// buttons.
        /// </summary>
        private static VisualStateGroupList CreateCommonStates(double hoveredStrokeThickness)
        {
            var hovered = new VisualState { Name = "Hovered" };
            hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
            hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
            hovered.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindResource("PrimaryDark") });
            hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = hoveredStrokeThickness });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            // Normal and Disabled have no setters, so in those states the button keeps the values
            // from its style.
            commonStates.States.Add(new VisualState { Name = "Normal" });
            commonStates.States.Add(new VisualState { Name = "Disabled" });
            commonStates.States.Add(new VisualState { Name = "PointerOver" });
            commonStates.States.Add(hovered);

            return new VisualStateGroupList { commonStates };
        }

        /// <summary>
        /// Looks up the application-wide dictionary, not this popup's Resources. The indexer throws
        /// if the key is absent.
        /// </summary>
        private static object FindResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}

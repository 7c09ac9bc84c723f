using Microsoft.Maui.Controls.Internals;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RestoreDialog : SfPopup
  {
    #region Properties
    private App app = (App)Microsoft.Maui.Controls.Application.Current!;
    #endregion

    #region Constructors
    public RestoreDialog()
    {
      InitializeComponent();
    }
    #endregion

    #region Layout
    /// <summary>
    /// Styles must be added to Resources before the templates are assigned.
    /// </summary>
    private void InitializeComponent()
    {
      this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
      this.SetDynamicResource(VisualElement.BackgroundProperty, "BackgroundBrush");
      this.MinimumWidthRequest = 600;
      this.HeightRequest = 472;
      this.SetValue(SfPopup.FooterHeightProperty, 60);

      this.Resources.Add("tintConverter", new TintColourToBrushConverter());

      // Decline button
      var declineStyle = new Style(typeof(SfButton));
      declineStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowDeclineButton", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding("DeclineButtonText", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding("DeclineCommand", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
      declineStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
      declineStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
      declineStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = GetAppResource("Gray700") });
      declineStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
      declineStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
      declineStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
      this.Resources.Add("DeclineButtonStyle", declineStyle);

      // Accept button
      var acceptStyle = new Style(typeof(SfButton));
      acceptStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowAcceptButton", source: this) });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding("AcceptButtonText", source: this) });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding("AcceptCommand", source: this) });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
      acceptStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
      acceptStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
      acceptStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
      acceptStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
      this.Resources.Add("AcceptButtonStyle", acceptStyle);

      // Labels
      var contentLabelStyle = new Style(typeof(Label));
      contentLabelStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowMessage", source: this) });
      contentLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("LabelTextColor") });
      contentLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
      contentLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
      contentLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
      this.Resources.Add("PopupContentLabelStyle", contentLabelStyle);

      var headerLabelStyle = new Style(typeof(Label));
      headerLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("LabelTextColor") });
      headerLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
      headerLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 24d });
      headerLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.15 });
      this.Resources.Add("PopupHeaderLabelStyle", headerLabelStyle);

      var helpLabelStyle = new Style(typeof(Label));
      helpLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("LabelTextColor") });
      helpLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
      helpLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
      helpLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
      this.Resources.Add("HelpLabelStyle", helpLabelStyle);

      // Check box
      var checkStyle = new Style(typeof(SfCheckBox));
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.TickColorProperty, Value = Colors.GhostWhite });
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CheckedColorProperty, Value = GetAppResource("Primary") });
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.UncheckedColorProperty, Value = GetAppResource("Primary") });
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.StrokeThicknessProperty, Value = 1d });
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CornerRadiusProperty, Value = new CornerRadius(5) });
      checkStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.FlowDirectionProperty, Value = FlowDirection.RightToLeft });
      this.Resources.Add("CheckStyle", checkStyle);

      this.HeaderTemplate = new DataTemplate(BuildHeaderTemplate);
      this.ContentTemplate = new DataTemplate(BuildContentTemplate);
      this.FooterTemplate = new DataTemplate(BuildFooterTemplate);
    }

    /// <summary>
    /// Builds a new group list on each call, so each button style gets its own instance rather than
    /// sharing one. The empty Normal, Disabled and PointerOver states let the state manager revert
    /// the Hovered setters when the pointer leaves.
    /// </summary>
    private VisualStateGroupList CreateButtonStates()
    {
      var commonStates = new VisualStateGroup { Name = "CommonStates" };
      commonStates.States.Add(new VisualState { Name = "Normal" });
      commonStates.States.Add(new VisualState { Name = "Disabled" });
      commonStates.States.Add(new VisualState { Name = "PointerOver" });

      var hovered = new VisualState { Name = "Hovered" };
      hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = GetAppResource("Gray700") });
      hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
      hovered.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = GetAppResource("PrimaryDark") });
      hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 2d });
      commonStates.States.Add(hovered);

      return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Throws if the key is missing from the application's top-level resources; the value is read
    /// once here, so later theme changes do not reach these setters.
    /// </summary>
    private static object GetAppResource(string key)
    {
      return Microsoft.Maui.Controls.Application.Current!.Resources[key];
    }
    #endregion

    #region Classes
    #endregion
  }
}

/*
 * Shows a modal prompt whose outcome is exposed as an awaitable Result: true when the accept
 * command runs, false when the decline command runs or the popup closes. The constructor builds
 * the whole layout in code, registering two button styles in the dialog's own resources before
 * assigning the header, message and footer templates. The footer template creates the buttons,
 * binds them to this dialog's properties and commands, and hooks focus events that thicken the
 * focused button's outline. A single TaskCompletionSource holds the result, and only the first of
 * the accept, decline or close paths to reach it takes effect.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using System.Threading.Tasks;

namespace RC600_Editor.Dialogs;

/// <summary>
/// Represents a common alert dialog which can be shows a message prompt with accept and decline buttons.
/// </summary>
public partial class Alert : Syncfusion.Maui.Popup.SfPopup
{
    private Brush _backgroundBrush;
    private SfButton _acceptButton;
    private SfButton _declineButton;

    /// <summary>
    /// Raises a change notification on each set so the popup background and the accept button
    /// background, both bound to this property, pick up a new brush.
    /// </summary>
    public Brush BackgroundBrush
    {
        get => _backgroundBrush;
        set
        {
            _backgroundBrush = value;
            OnPropertyChanged(nameof(BackgroundBrush));
        }
    }

    /// <summary>
    /// True once accepted, false when declined or closed any other way.
    /// </summary>
    public Task<bool> Result => m_tcs.Task;

    public Alert()
    {
        // Runs before m_tcs is created; this is safe only because the templates it assigns build
        // their controls later.
        InitializeComponent();
        m_tcs = new TaskCompletionSource<bool>();
        AcceptCommand = new Command(() =>
        {
            // The result is set before IsOpen is cleared, so the Closed handler's later
            // TrySetResult(false) is a no-op and cannot turn an accept into a decline.
            m_tcs.TrySetResult(true);
            IsOpen = false;
        });
        DeclineCommand = new Command(() =>
        {
            m_tcs.TrySetResult(false);
            IsOpen = false;
        });
        // Catches every other way of closing; if a command already set the result, this call does
        // nothing.
        Closed += (s, e) => m_tcs.TrySetResult(false);
    }

    private void AcceptButton_Loaded(object sender, System.EventArgs e)
    {
        _acceptButton = sender as SfButton;
        // Focus goes to the accept button only when it is shown, so a hidden button never takes
        // keyboard focus.
        if (ShowAcceptButton) _acceptButton?.Focus();
    }

    private void DeclineButton_Loaded(object sender, System.EventArgs e)
    {
        _declineButton = sender as SfButton;
    }

    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
        // The footer binds each button's StrokeThickness to these properties, so focus shows a
        // 3-unit outline and losing focus removes it.
        AcceptButtonStrokeThickness = 3;
    }

    private void AcceptButton_Unfocused(object sender, FocusEventArgs e)
    {
        AcceptButtonStrokeThickness = 0;
    }

    private void DeclineButton_Focused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 3;
    }

    private void DeclineButton_Unfocused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 0;
    }

    /// <summary>
    /// The two styles are added to the dialog's Resources so that FindStaticResource in the footer
    /// template finds them there first.
    /// </summary>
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

        HeaderTemplate = CreateHeaderTemplate();
        ContentTemplate = CreateMessageTemplate();
        FooterTemplate = CreateFooterTemplate();
    }

    /// <summary>
    /// Each call builds a new group list, so the accept and decline styles each get their own
    /// instance. Only Hovered changes anything: gray text, a light yellow fill and a 3-unit
    /// outline.
    /// </summary>
    private static VisualStateGroupList CreateButtonStates()
    {
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });

        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindResource("PrimaryDark") });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 3d });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Looks only in application resources and returns null if there is no current application or
    /// the key is missing.
    /// </summary>
    private static object FindResource(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return null;
    }

    private DataTemplate CreateHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid();
            var label = new Label();

            label.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));

            object style = null;
            // A header style in the dialog's resources takes precedence over one in the
            // application's. If neither has it, the label's Style is set to null.
            if (!Resources.TryGetValue("PopupHeaderLabelStyle", out style))
                Application.Current?.Resources.TryGetValue("PopupHeaderLabelStyle", out style);
            label.Style = style as Style;

            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.WordWrap;

            grid.Children.Add(label);
            return grid;
        });
    }

    private DataTemplate CreateMessageTemplate()
    {
      return new DataTemplate(
        () =>
        {
          var grid = new Grid
          {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto)),
            Padding        = new Thickness(24d, 0d),
          };

          var label = new Label
          {
            LineBreakMode           = LineBreakMode.WordWrap,
            HorizontalTextAlignment = TextAlignment.Center,
            LineHeight              = 1.2,
          };
          label.SetBinding(Label.TextProperty, new Binding(nameof(this.Message), source: this));

          // Short-circuits the same way as the header. The ?? false covers a null
          // Application.Current, and the label's Style is left untouched when no style is found.
          if (this.Resources.TryGetValue("PopupContentLabelStyle", out var style)
              || (Application.Current?.Resources.TryGetValue("PopupContentLabelStyle", out style) ?? false))
          {
            label.Style = style as Style;
          }

          grid.Children.Add(label);
          return grid;
        });
    }

    // Variables ------------------------------------
    private readonly TaskCompletionSource<bool>? m_tcs;

    // Templates ------------------------------------
    /// <summary>
    /// Creates the footer template holding the accept and decline buttons.
    /// </summary>
    private DataTemplate CreateFooterTemplate()
    {
        return new DataTemplate(() =>
        {
            var footer = new Grid { Padding = new Thickness(0) };
            footer.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

            var buttons = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6,
                Padding = new Thickness(0)
            };

            var acceptButton = new SfButton();
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowAcceptButton), source: this));
            // The style is found in the dialog's resources. The direct bindings below are local
            // values and take precedence over the same properties set by the style's setters.
            acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
            acceptButton.SetBinding(SfButton.TextProperty, new Binding(nameof(AcceptButtonText), source: this));
            acceptButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(AcceptCommand), source: this));
            acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(AcceptButtonStrokeThickness), source: this));
            // Loaded stores the button and may focus it. Focused and Unfocused drive the stroke
            // thickness bound just above.
            acceptButton.Loaded += AcceptButton_Loaded;
            acceptButton.Focused += AcceptButton_Focused;
            acceptButton.Unfocused += AcceptButton_Unfocused;
            buttons.Children.Add(acceptButton);

            // The decline button mirrors the accept button, but its Loaded handler only stores a
            // reference and never takes focus.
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
        // Dialog resources are checked before application resources, so a key defined in both
        // resolves to the dialog's value. A key found in neither returns null.
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}

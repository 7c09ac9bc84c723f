/*
 * Exposes a Syncfusion popup's restore options as bindable properties: source and target folders,
 * which kinds of file to include, whether to connect to the target, and a target-locations string.
 * The constructor first builds styles and a converter in code into the popup's own Resources, then
 * loads the compiled markup. The footer is produced on demand by a DataTemplate whose factory
 * creates an accept and a decline button. Each button's visibility, text, command and stroke width
 * bind back to properties on the dialog itself, so callers configure the footer by setting those
 * properties rather than reaching into the buttons. Focus events write the stroke-width properties
 * to show which button holds keyboard focus, and the accept button requests focus once loaded.
 */
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using RC600_Editor.Converters;
using RC600_Editor.Resources.Languages;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RestoreDialog : SfPopup
  {
    #region Properties
    /// <summary>
    /// Field initializers run before the constructor body, so this reads Application.Current as the
    /// dialog is created; the cast assumes the running application object is the App type.
    /// </summary>
    private App app = (App)Microsoft.Maui.Controls.Application.Current!;
    #endregion

    #region Constructors
    /// <summary>
    /// The title overload chains here as well, so every instance has its resources and footer
    /// template in place before InitializeComponent reads the markup.
    /// </summary>
    public RestoreDialog()
    {
      InitializeResources();
      InitializeComponent();
    }
    #endregion

    #region Layout
    /// <summary>
    /// Styles must be added to Resources before the templates are assigned, and before
    /// InitializeComponent loads the markup header that reads them.
    /// </summary>
    private void InitializeResources()
    {
      // Style and background are dynamic resources, so a later change to PopupStyle or
      // BackgroundBrush in the application resources restyles an open dialog; the size and footer
      // height below are fixed numbers that do not follow the theme.
      this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
      this.SetDynamicResource(VisualElement.BackgroundProperty, "BackgroundBrush");
      this.MinimumWidthRequest = 600;
      this.HeightRequest = 472;
      this.SetValue(SfPopup.FooterHeightProperty, 60);

      // Registered under tintConverter so the markup loaded by InitializeComponent can look it up
      // by that key.
      this.Resources.Add("tintConverter", new TintColourToBrushConverter());

      // Decline button
      var declineStyle = new Style(typeof(SfButton));
      // Bindings in these setters use the dialog as their source, so no BindingContext is needed.
      // LoadFooterTemplate also binds the same properties locally on each button, and a local
      // binding takes precedence over a style setter.
      declineStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowDeclineButton", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding("DeclineButtonText", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding("DeclineCommand", source: this) });
      declineStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
      declineStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
      declineStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
      // The decline button keeps a fixed white background. The accept button below uses the
      // BackgroundBrush dynamic resource with white text, so only the accept button tracks the
      // theme brush.
      declineStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
      // GetAppResource reads the app dictionary once, at this point, so the colour is fixed into
      // the setter at construction. A later change to Gray700 does not reach an existing dialog,
      // unlike the values given as DynamicResource.
      declineStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = GetAppResource("Gray700") });
      declineStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
      declineStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
      // CreateButtonStates is called again for each style, so each style gets its own
      // VisualStateGroupList instead of sharing one instance.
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
      // RightToLeft mirrors the check box's own layout, swapping the sides of its box and caption
      // compared with the default order.
      checkStyle.Setters.Add(new Setter { Property = SfCheckBox.FlowDirectionProperty, Value = FlowDirection.RightToLeft });
      this.Resources.Add("CheckStyle", checkStyle);

      // Assigned last because LoadFooterTemplate looks up AcceptButtonStyle and DeclineButtonStyle
      // in these Resources. The popup calls it through the DataTemplate whenever it builds the
      // footer, so each footer gets fresh buttons wired to this dialog's properties.
      this.FooterTemplate = new DataTemplate(LoadFooterTemplate);
    }

    /// <summary>
    /// Builds the CommonStates group used by both button styles. Normal, Disabled and PointerOver
    /// carry no setters, so entering one of them removes the previous state's setters and the
    /// button falls back to its style values. Only Hovered changes the look, with a light yellow
    /// background, a PrimaryDark border and a stroke of 2. As in the styles, the app colours are
    /// read once, here.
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
    /// Reads the key through the application dictionary's indexer, with no null fallback of the
    /// kind FindStaticResource has. The null-forgiving operator assumes an application object
    /// exists.
    /// </summary>
    private static object GetAppResource(string key)
    {
      return Microsoft.Maui.Controls.Application.Current!.Resources[key];
    }
    #endregion

    #region Classes
    #endregion

    /// <summary>
    /// Requests focus once the button is in the visual tree. When that succeeds,
    /// AcceptButton_Focused raises its stroke to 3, so the dialog opens with the accept button
    /// marked.
    /// </summary>
    private void AcceptButton_Loaded(object sender, EventArgs e)
    {
      (sender as SfButton)?.Focus();
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Focus is shown only through stroke width: 3 while focused, 0 once focus leaves. Before any
    /// focus event, a button shows the 2.0 default from its bindable property. Example: accept
    /// takes focus on load (3) and the user moves to decline, so accept drops to 0 and decline goes
    /// to 3. When decline later loses focus it falls to 0, not back to 2.
    /// </summary>
    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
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
    /// Factory behind the footer DataTemplate. It builds a grid holding a centred horizontal row,
    /// with the accept button first and the decline button second. Each button is styled from this
    /// dialog's Resources and bound to the dialog's own properties, and the Focused and Unfocused
    /// handlers are attached per button so stroke width follows keyboard focus.
    /// </summary>
    private Grid LoadFooterTemplate()
    {
        var footerGrid = new Grid
        {
            Padding = new Thickness(0)
        };
        // FindStaticResource returns null when BlackOpacityPoint01 is in neither dictionary, and
        // that null is stored as the background colour instead of raising an error.
        footerGrid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

        var buttonRow = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 6d,
            Padding = new Thickness(0)
        };

        var acceptButton = new SfButton();
        acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
        // The style's setters for visibility, text and command are shadowed by the local bindings
        // set on this button, whichever order they are applied in.
        acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
        acceptButton.SetBinding(SfButton.TextProperty, new Binding("AcceptButtonText", source: this));
        acceptButton.SetBinding(SfButton.CommandProperty, new Binding("AcceptCommand", source: this));
        // This binding is how the focus handlers reach the button: they write
        // AcceptButtonStrokeThickness on the dialog, and the change flows to this button's stroke.
        acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
        acceptButton.Loaded += AcceptButton_Loaded;
        acceptButton.Focused += AcceptButton_Focused;
        acceptButton.Unfocused += AcceptButton_Unfocused;
        buttonRow.Children.Add(acceptButton);

        var declineButton = new SfButton();
        declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
        declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
        declineButton.SetBinding(SfButton.TextProperty, new Binding("DeclineButtonText", source: this));
        declineButton.SetBinding(SfButton.CommandProperty, new Binding("DeclineCommand", source: this));
        // Same route for the decline button: DeclineButton_Focused and DeclineButton_Unfocused
        // write DeclineButtonStrokeThickness, and this binding carries the value to the stroke.
        declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
        declineButton.Loaded += DeclineButton_Loaded;
        declineButton.Focused += DeclineButton_Focused;
        declineButton.Unfocused += DeclineButton_Unfocused;
        buttonRow.Children.Add(declineButton);

        footerGrid.Children.Add(buttonRow);
        return footerGrid;
    }

    /// <summary>
    /// Looks up a key first in this popup's own Resources, where InitializeResources puts the
    /// button styles, then in the application's Resources. It returns null when neither holds the
    /// key, so callers get null rather than an exception.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// Footer defaults: both buttons visible, labels RESTORE and CLEAR, no commands, and a stroke
    /// of 2.0 until a focus event changes it. While a command is null, tapping its button has
    /// nothing to run.
    /// </summary>
    public static readonly BindableProperty ShowAcceptButtonProperty =
        BindableProperty.Create(nameof(ShowAcceptButton), typeof(bool), typeof(RestoreDialog), true);

    public static readonly BindableProperty AcceptButtonTextProperty =
        BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(RestoreDialog), "RESTORE");

    public static readonly BindableProperty AcceptCommandProperty =
        BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(RestoreDialog), null);

    public static readonly BindableProperty AcceptButtonStrokeThicknessProperty =
        BindableProperty.Create(nameof(AcceptButtonStrokeThickness), typeof(double), typeof(RestoreDialog), 2.0);

    public static readonly BindableProperty ShowDeclineButtonProperty =
        BindableProperty.Create(nameof(ShowDeclineButton), typeof(bool), typeof(RestoreDialog), true);

    public static readonly BindableProperty DeclineButtonTextProperty =
        BindableProperty.Create(nameof(DeclineButtonText), typeof(string), typeof(RestoreDialog), "CLEAR");

    public static readonly BindableProperty DeclineCommandProperty =
        BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(RestoreDialog), null);

    public static readonly BindableProperty DeclineButtonStrokeThicknessProperty =
        BindableProperty.Create(nameof(DeclineButtonStrokeThickness), typeof(double), typeof(RestoreDialog), 2.0);

    public bool ShowAcceptButton
    {
        get => (bool)GetValue(ShowAcceptButtonProperty);
        set => SetValue(ShowAcceptButtonProperty, value);
    }

    public string AcceptButtonText
    {
        get => (string)GetValue(AcceptButtonTextProperty);
        set => SetValue(AcceptButtonTextProperty, value);
    }

    /// <summary>
    /// Nullable because the registered default is null; a caller supplies the command that performs
    /// the restore action.
    /// </summary>
    public ICommand? AcceptCommand
    {
        get => (ICommand?)GetValue(AcceptCommandProperty);
        set => SetValue(AcceptCommandProperty, value);
    }

    public double AcceptButtonStrokeThickness
    {
        get => (double)GetValue(AcceptButtonStrokeThicknessProperty);
        set => SetValue(AcceptButtonStrokeThicknessProperty, value);
    }

    public bool ShowDeclineButton
    {
        get => (bool)GetValue(ShowDeclineButtonProperty);
        set => SetValue(ShowDeclineButtonProperty, value);
    }

    public string DeclineButtonText
    {
        get => (string)GetValue(DeclineButtonTextProperty);
        set => SetValue(DeclineButtonTextProperty, value);
    }

    public ICommand? DeclineCommand
    {
        get => (ICommand?)GetValue(DeclineCommandProperty);
        set => SetValue(DeclineCommandProperty, value);
    }

    public double DeclineButtonStrokeThickness
    {
        get => (double)GetValue(DeclineButtonStrokeThicknessProperty);
        set => SetValue(DeclineButtonStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Chains to the parameterless constructor, so resources and markup exist before HeaderTitle
    /// replaces the localized default title.
    /// </summary>
    public RestoreDialog(string title) : this()
    {
        HeaderTitle = title;
    }

    /// <summary>
    /// No default value is given, so SourceFolder and TargetFolder read as null until set, even
    /// though the wrappers are typed as non-nullable string.
    /// </summary>
    public static readonly BindableProperty SourceFolderProperty =
        BindableProperty.Create(nameof(SourceFolder), typeof(string), typeof(RestoreDialog));

    public static readonly BindableProperty TargetFolderProperty =
        BindableProperty.Create(nameof(TargetFolder), typeof(string), typeof(RestoreDialog));

    /// <summary>
    /// ConnectToTarget and the five Include flags each default to false, so a new dialog starts
    /// with none of them selected.
    /// </summary>
    public static readonly BindableProperty ConnectToTargetProperty =
        BindableProperty.Create(nameof(ConnectToTarget), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeLocationFilesProperty =
        BindableProperty.Create(nameof(IncludeLocationFiles), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeWavFilesProperty =
        BindableProperty.Create(nameof(IncludeWavFiles), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeSystemFileProperty =
        BindableProperty.Create(nameof(IncludeSystemFile), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeRhythmFileProperty =
        BindableProperty.Create(nameof(IncludeRhythmFile), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeEditorNotesFileProperty =
        BindableProperty.Create(nameof(IncludeEditorNotesFile), typeof(bool), typeof(RestoreDialog), false);

    /// <summary>
    /// The only property here registered with TwoWay as its default mode. A binding written without
    /// a mode therefore pushes values set on the dialog back to its source, while the other
    /// properties use the one-way default.
    /// </summary>
    public static readonly BindableProperty TargetLocationsProperty =
        BindableProperty.Create(nameof(TargetLocations), typeof(string), typeof(RestoreDialog), null, BindingMode.TwoWay);

    /// <summary>
    /// The default text is read from AppResources once, when this static field is initialized, so
    /// it reflects the UI culture at that moment. A later culture change does not alter the default
    /// for dialogs created afterwards, though a value set on an instance still overrides it.
    /// </summary>
    public static readonly BindableProperty HeaderTitleProperty =
         BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(RestoreDialog), AppResources.Dialog_Title_Restore);

    /// <summary>
    /// Same timing as HeaderTitle: the localized message is captured once per process when the
    /// static field is initialized.
    /// </summary>
    public static readonly BindableProperty MessageProperty =
        BindableProperty.Create(nameof(Message), typeof(string), typeof(RestoreDialog), AppResources.Dialog_LocalBackup_Message);

    public string HeaderTitle
    {
        get => (string)GetValue(HeaderTitleProperty);
        set => SetValue(HeaderTitleProperty, value);
    }
    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }
    public string SourceFolder
    {
        get => (string)GetValue(SourceFolderProperty);
        set => SetValue(SourceFolderProperty, value);
    }

    public string TargetFolder
    {
        get => (string)GetValue(TargetFolderProperty);
        set => SetValue(TargetFolderProperty, value);
    }

    public bool IncludeLocationFiles
    {
        get => (bool)GetValue(IncludeLocationFilesProperty);
        set => SetValue(IncludeLocationFilesProperty, value);
    }

    public bool IncludeWavFiles
    {
        get => (bool)GetValue(IncludeWavFilesProperty);
        set => SetValue(IncludeWavFilesProperty, value);
    }

    public bool IncludeSystemFile
    {
        get => (bool)GetValue(IncludeSystemFileProperty);
        set => SetValue(IncludeSystemFileProperty, value);
    }

    public bool IncludeRhythmFile
    {
        get => (bool)GetValue(IncludeRhythmFileProperty);
        set => SetValue(IncludeRhythmFileProperty, value);
    }

    public bool IncludeEditorNotesFile
    {
        get => (bool)GetValue(IncludeEditorNotesFileProperty);
        set => SetValue(IncludeEditorNotesFileProperty, value);
    }

    public bool ConnectToTarget
    {
        get => (bool)GetValue(ConnectToTargetProperty);
        set => SetValue(ConnectToTargetProperty, value);
    }

    /// <summary>
    /// Holds the target locations as a single string, null until set, in line with its TwoWay
    /// registration.
    /// </summary>
    public string TargetLocations
    {
        get => (string)GetValue(TargetLocationsProperty);
        set => SetValue(TargetLocationsProperty, value);
    }
  }
}

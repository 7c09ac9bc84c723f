using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;
using System.Collections.ObjectModel;

namespace RC600_Editor.Dialogs;

public partial class MemoryPickerDialog : SfPopup
{
    /// <summary>
    /// Builds a new five-element list on every read; slots are numbered from 1.
    /// </summary>
    public IReadOnlyList<int> MemorySlots => [1, 2, 3, 4, 5];
    public ObservableCollection<BpmDisplayModel> DisplayRows { get; } = [];
    private readonly Action<int>? onMemoryRequested;
    private readonly Func<int, string>? getStorageDisplayText;

    public MemoryPickerDialog(
        IReadOnlyList<int> bpmValues,
        int currentMemoryIndex,
        Action<int>? onMemoryRequested,
        Func<int, string>? getStorageDisplayText = null,
        Func<int, decimal>? getStoredBpm = null)
    {
        InitializeComponent();
        this.onMemoryRequested = onMemoryRequested;
        this.getStorageDisplayText = getStorageDisplayText;
        // Set after InitializeComponent so the property-changed callback can notify the already
        // created bindings.
        SelectedMemoryIndex = currentMemoryIndex;
        RebuildDisplayRows(bpmValues);
    }

    /// <summary>
    /// Defaults to 1, so IsMemoryLocationSelected starts true; the callback raises its change
    /// notice because that property is computed and has no backing store of its own.
    /// </summary>
    public static readonly BindableProperty SelectedMemoryIndexProperty =
        BindableProperty.Create(nameof(SelectedMemoryIndex), typeof(int), typeof(MemoryPickerDialog), 1,
            propertyChanged: (b, o, n) =>
            {
                if (b is MemoryPickerDialog dialog)
                    dialog.OnPropertyChanged(nameof(IsMemoryLocationSelected));
            });

    public int SelectedMemoryIndex
    {
        get => (int)GetValue(SelectedMemoryIndexProperty);
        set => SetValue(SelectedMemoryIndexProperty, value);
    }

    /// <summary>
    /// True for any positive index, including values above the five slots; zero or negative means
    /// no memory location is selected.
    /// </summary>
    public bool IsMemoryLocationSelected => SelectedMemoryIndex > 0;

    public sealed class BpmDisplayModel : BindableObject
    {
        public static readonly BindableProperty DisplayValueProperty =
            BindableProperty.Create(nameof(DisplayValue), typeof(string), typeof(BpmDisplayModel));
        public static readonly BindableProperty ActualBpmProperty =
            BindableProperty.Create(nameof(ActualBpm), typeof(decimal), typeof(BpmDisplayModel));
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(BpmDisplayModel), false);
        public static readonly BindableProperty ShowHeartProperty =
            BindableProperty.Create(nameof(ShowHeart), typeof(bool), typeof(BpmDisplayModel), false);
        public static readonly BindableProperty HeartGlyphProperty =
            BindableProperty.Create(nameof(HeartGlyph), typeof(string), typeof(BpmDisplayModel), string.Empty);

        public string DisplayValue { get => (string)GetValue(DisplayValueProperty); set => SetValue(DisplayValueProperty, value); }
        public decimal ActualBpm { get => (decimal)GetValue(ActualBpmProperty); set => SetValue(ActualBpmProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool ShowHeart { get => (bool)GetValue(ShowHeartProperty); set => SetValue(ShowHeartProperty, value); }
        public string HeartGlyph { get => (string)GetValue(HeartGlyphProperty); set => SetValue(HeartGlyphProperty, value); }
    }

    /// <summary>
    /// Clears before refilling, so calling this again replaces the rows; an empty input leaves the
    /// list empty. Each row starts unselected, and the display text is the plain integer, e.g. 120
    /// shows as "120".
    /// </summary>
    private void RebuildDisplayRows(IEnumerable<int> bpmValues)
    {
        DisplayRows.Clear();
        foreach (int bpmValue in bpmValues)
        {
            DisplayRows.Add(new BpmDisplayModel
            {
                DisplayValue = bpmValue.ToString(),
                ActualBpm = bpmValue,
                IsSelected = false
            });
        }
    }

    /// <summary>
    /// Looks the key up in the dialog's own resources first, then in the application's; returns
    /// null when neither holds it or when no application is running, so callers must cast with
    /// "as".
    /// </summary>
    private object? FindStaticResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value
        : Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;

    /// <summary>
    /// Builds a fresh visual tree each time the template is instantiated; every binding uses this
    /// dialog as its source, so the footer follows ShowDeclineButton, DeclineButtonText,
    /// DeclineCommand and DeclineButtonStrokeThickness rather than the footer's inherited binding
    /// context.
    /// </summary>
    private DataTemplate CreateDeclineFooterTemplate() => new(() =>
    {
        var footerGrid = new Grid
        {
            Padding = 0,
            BackgroundColor = FindStaticResource("BlackOpacityPoint01") as Color
        };

        var buttonRow = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 6,
            Padding = 0
        };

        var declineButton = new SfButton();
        declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowDeclineButton), source: this));
        // The style is set after the visibility binding but before the text, command and stroke
        // bindings; a missing "DeclineButtonStyle" leaves Style null and the button unstyled.
        declineButton.Style = FindStaticResource("DeclineButtonStyle") as Style;
        declineButton.SetBinding(SfButton.TextProperty, new Binding(nameof(DeclineButtonText), source: this));
        declineButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(DeclineCommand), source: this));
        declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(DeclineButtonStrokeThickness), source: this));
        declineButton.Loaded += DeclineButton_Loaded;
        declineButton.Focused += DeclineButton_Focused;
        declineButton.Unfocused += DeclineButton_Unfocused;

        buttonRow.Children.Add(declineButton);
        footerGrid.Children.Add(buttonRow);
        return footerGrid;
    });
}

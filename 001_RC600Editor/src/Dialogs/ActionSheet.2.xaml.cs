using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using System.Collections.ObjectModel;

namespace RC600_Editor.Dialogs;

public partial class ActionSheet : SfPopup
{
    public ObservableCollection<string> Buttons { get; } = new();

    public ActionSheet()
    {
        InitializeComponent();
        // A template rather than fixed content, so the grid is built by CreateContent when the
        // popup needs it. The bindings name this popup as their source, so they work whatever the
        // BindingContext is.
        ContentTemplate = new DataTemplate(CreateContent);
        IEnumerable<string> buttons = new List<string> { "Button A", "Button B", "Button C" };
        // Default entries with an empty message until a caller supplies its own.
        SelectAvailableButtons(buttons, "");
    }

    /// <summary>
    /// Select a list of available button actions for the connected controller.
    /// </summary>
    /// <param name="buttons">The label of buttons that are implemented and currently unbound.</param>
    /// <param name="message">The message displayed together with the list of buttons.</param>
    public void SelectAvailableButtons(IEnumerable<string> buttons, string message)
    {
        // The collection is refilled in place, never replaced, so the list view bound to it sees
        // every change. An empty sequence leaves the list empty.
        Buttons.Clear();
        foreach (var button in buttons)
            Buttons.Add(button);
        Message = message;
    }

    private Grid CreateContent()
    {
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
            },
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(6, 2),
        };

        var messageLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            HorizontalTextAlignment = TextAlignment.Center,
            LineHeight = 1.2,
        };
        messageLabel.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
        // The popup's own resources are searched before the application's. If neither defines the
        // key, the label keeps its default style.
        if (Resources.TryGetValue("PopupContentLabelStyle", out var labelStyle)
            || (Application.Current != null && Application.Current.Resources.TryGetValue("PopupContentLabelStyle", out labelStyle)))
            messageLabel.Style = (Style)labelStyle;
        Grid.SetRow(messageLabel, 0);
        grid.Children.Add(messageLabel);

        var listView = new SfListView
        {
            StyleId = "listView",
            ItemSpacing = new Thickness(1),
            ItemSize = 44,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Single,
            ItemTemplate = new DataTemplate(CreateButtonItem),
        };
        // Buttons is get-only, so this binding keeps pointing at the same collection for the
        // popup's lifetime.
        listView.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(Buttons), source: this));
        Grid.SetRow(listView, 1);
        grid.Children.Add(listView);

        return grid;
    }
}

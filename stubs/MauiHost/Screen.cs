// Stands in for the platform's screen, mouse and keyboard: the window's visual tree as text, clicks and typing by name or text.
using System.Collections;
using System.Reflection;
using System.Text;

namespace MauiHost;

internal static class Screen
{
    private static readonly string[] Shown = { "Title", "Text", "FormattedText", "Value", "IsChecked", "IsToggled", "IsSelected", "SelectedItem" };

    public static string Render(Window window)
    {
        // The app's light or dark theme, as the screen's colours would show it.
        var text = new StringBuilder().AppendLine($"Theme=\"{Application.Current?.RequestedTheme}\"");
        Write(text, window.Page, 0);
        foreach (var modal in window.Navigation.ModalStack)
        {
            text.AppendLine("--- over it ---");
            Write(text, modal, 0);
        }
        return text.ToString();
    }

    private static void Write(StringBuilder text, Element element, int depth)
    {
        if (element is VisualElement { IsVisible: false }) return;
        text.Append(' ', depth * 2).Append(element.GetType().Name);
        if (!string.IsNullOrEmpty(element.StyleId)) text.Append(" #").Append(element.StyleId);
        foreach (var name in Shown)
        {
            var value = element.GetType().GetProperty(name)?.GetValue(element);
            if (value is null or false || (value is string s && s.Length == 0)) continue;
            text.Append(value is true ? $" [{name}]" : $" {name}=\"{value}\"");
        }
        if (element is WebView { Source: UrlWebViewSource page }) text.Append($" Url=\"{page.Url}\"");
        if (element is VisualElement { IsEnabled: false }) text.Append(" [disabled]");
        text.AppendLine();
        if (IsList(element))
            foreach (var item in Items(element))
                text.Append(' ', depth * 2 + 2).Append("- ").Append(item).AppendLine();
        foreach (var child in Children(element))
            Write(text, child, depth + 1);
    }

    private static IEnumerable<Element> Children(Element element) =>
        element is Shell shell && (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page is { } page
            ? new[] { page }
            : element is MenuBarItem menu ? menu.OfType<Element>() // a menu's items
            : (element is Page page2 ? page2.MenuBarItems.Cast<Element>() : []).Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>());

    /// <summary>A list whose items the host shows and selects by their text (templates are not realised here).</summary>
    private static bool IsList(Element element) =>
        element.GetType().GetProperty("ItemsSource") is not null && element.GetType().GetProperty("SelectedItem") is not null;

    private static IEnumerable<object> Items(Element list) =>
        (list.GetType().GetProperty("ItemsSource")?.GetValue(list) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

    /// <summary>The visible elements, topmost page first.</summary>
    private static IEnumerable<Element> All(Window window)
    {
        IEnumerable<Element> Walk(Element e) =>
            e is VisualElement { IsVisible: false } ? Enumerable.Empty<Element>() : Children(e).SelectMany(Walk).Prepend(e);
        return window.Navigation.ModalStack.Reverse().Append(window.Page).SelectMany(Walk);
    }

    private static Element Find(Window window, string name, bool required = true) =>
        All(window).FirstOrDefault(e => e.StyleId == name)
        ?? All(window).FirstOrDefault(e => e.GetType().GetProperty("Text")?.GetValue(e) as string == name)
        ?? (required ? throw new InvalidOperationException($"Nothing named or showing '{name}' is on the screen.") : null);

    public static void Click(Window window, string name)
    {
        // What shows the text is clicked (a button or menu item before a label or menu with the same text); a list row whose template
        // shows nothing of it is selected by its item.
        var shown = All(window).FirstOrDefault(e => e is IButtonController or IMenuItemController && e.GetType().GetProperty("Text")?.GetValue(e) as string == name)
            ?? Find(window, name, required: false);
        var list = shown is null ? All(window).FirstOrDefault(e => IsList(e) && Items(e).Any(i => i?.ToString() == name)) : null;
        if (list is not null)
        {
            list.GetType().GetProperty("SelectedItem")!.SetValue(list, Items(list).First(i => i?.ToString() == name));
            return;
        }
        for (var element = shown ?? Find(window, name); element is not null; element = element.Parent)
        {
            switch (element)
            {
                case IButtonController button when element is not RadioButton:
                    button.SendClicked();
                    return;
                case IMenuItemController item: // a context menu's item
                    item.Activate();
                    return;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case RadioButton radio:
                    radio.IsChecked = true;
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                        .Invoke(tap, new object[] { view, null });
                    return;
            }
            if (element.GetType().GetProperty("Command")?.GetValue(element) is System.Windows.Input.ICommand command)
            {
                command.Execute(element.GetType().GetProperty("CommandParameter")?.GetValue(element));
                return;
            }
        }
        throw new InvalidOperationException($"'{name}' can't be clicked.");
    }

    /// <summary>Drags what shows <paramref name="from"/> onto what shows <paramref name="to"/>, as the mouse does.</summary>
    public static Task Drag(Window window, string from, string to)
    {
        T Recognizer<T>(string name) where T : GestureRecognizer
        {
            for (var element = Find(window, name); element is not null; element = element.Parent)
                if (element is View view && view.GestureRecognizers.OfType<T>().FirstOrDefault() is { } recognizer) return recognizer;
            throw new InvalidOperationException($"'{name}' can't be dragged or dropped on.");
        }
        var drag = Recognizer<DragGestureRecognizer>(from);
        var drop = Recognizer<DropGestureRecognizer>(to);
        var start = typeof(DragGestureRecognizer).GetMethod("SendDragStarting", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var started = (DragStartingEventArgs)start.Invoke(drag, start.GetParameters().Select((_, i) => i == 0 ? drag.Parent : null).ToArray());
        if (started.Cancel) return Task.CompletedTask;
        var over = new DragEventArgs(started.Data);
        drop.SendDragOver(over);
        if (over.AcceptedOperation == DataPackageOperation.None) return Task.CompletedTask;
        return (Task)typeof(DropGestureRecognizer).GetMethod("SendDrop", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(drop, new object[] { new DropEventArgs(started.Data.View) });
    }

    public static void Enter(Window window, string name, string text)
    {
        switch (Find(window, name))
        {
            case Entry entry:
                entry.Text = text;
                ((IEntryController)entry).SendCompleted();
                break;
            case InputView input:
                input.Text = text;
                break;
            case Picker picker:
                picker.SelectedIndex = picker.GetItemsAsArray().Select(i => i?.ToString()).ToList().IndexOf(text);
                break;
            case var element when element.GetType().GetProperty("Value") is { } value:
                value.SetValue(element, Convert.ChangeType(text, value.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case var element:
                element.GetType().GetProperty("Text")!.SetValue(element, text);
                break;
        }
    }
}

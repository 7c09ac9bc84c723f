// Stands in for the platform's screen, mouse and keyboard: the open windows' visual trees, laid out at a window's size, as text;
// clicks and typing by name or text.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace MauiHost;

internal static class Screen
{
    private static readonly string[] Shown = { "Title", "Text", "FormattedText", "Value", "IsChecked", "IsToggled", "IsSelected", "SelectedItem" };

    /// <summary>Each list's rows, built from its template for its items; kept until the items change.</summary>
    private static readonly ConditionalWeakTable<Element, Tuple<object[], View[]>> ListRows = new();

    private static IEnumerable<Window> Windows => Application.Current?.Windows ?? [];

    public static string Render()
    {
        // The app's light or dark theme, as the screen's colours would show it.
        var text = new StringBuilder().AppendLine($"Theme=\"{Application.Current?.RequestedTheme}\"");
        foreach (var (window, number) in Windows.Select((w, i) => (w, i + 1)))
        {
            if (number > 1) text.AppendLine($"--- window {number} ---");
            Layout(window);
            Write(text, window.Page, 0);
            foreach (var modal in window.Navigation.ModalStack)
            {
                text.AppendLine("--- over it ---");
                Write(text, modal, 0);
            }
        }
        return text.ToString();
    }

    /// <summary>Measures and arranges the window's page and the pages over it at a window's size, as a platform does.</summary>
    private static void Layout(Window window)
    {
        foreach (var page in window.Navigation.ModalStack.Prepend(ShownPage(window.Page)))
        {
            ((IView)page).Measure(1280, 800);
            ((IView)page).Arrange(new Rect(0, 0, 1280, 800));
        }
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
        if (IsList(element) && !IsTemplated(element))
            foreach (var item in Items(element))
                text.Append(' ', depth * 2 + 2).Append("- ").Append(item).AppendLine();
        foreach (var child in Children(element))
            Write(text, child, depth + 1);
    }

    private static Page ShownPage(Page page) =>
        page is Shell shell && (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page is { } shown ? shown : page;

    private static IEnumerable<Element> Children(Element element) =>
        element is Shell shell && ShownPage(shell) is var page && page != shell
            ? new[] { page }
            : element is MenuBarItem menu ? menu.OfType<Element>() // a menu's items
            : (element is Page page2 ? page2.MenuBarItems.Cast<Element>() : IsTemplated(element) ? Rows(element) : []).Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>());

    /// <summary>A list whose items the host shows and selects by their text.</summary>
    private static bool IsList(Element element) =>
        element.GetType().GetProperty("ItemsSource") is not null && element.GetType().GetProperty("SelectedItem") is not null;

    private static IEnumerable<object> Items(Element list) =>
        (list.GetType().GetProperty("ItemsSource")?.GetValue(list) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

    /// <summary>A list that shows its items through its ItemTemplate and has no views of its own: the platform builds its rows.</summary>
    private static bool IsTemplated(Element element) =>
        element.GetType().GetProperty("ItemTemplate")?.GetValue(element) is DataTemplate
        && element.GetType().GetProperty("ItemsSource") is not null && !((IVisualTreeElement)element).GetVisualChildren().OfType<View>().Any();

    /// <summary>The list's rows as a platform builds them: a view from the item's template, the item its binding context, the list its parent.</summary>
    private static View[] Rows(Element list)
    {
        var items = Items(list).ToArray();
        if (ListRows.TryGetValue(list, out var rows) && rows.Item1.SequenceEqual(items)) return rows.Item2;
        var template = (DataTemplate)list.GetType().GetProperty("ItemTemplate")!.GetValue(list);
        var views = items.Select(item =>
        {
            var row = (View)(template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template).CreateContent();
            row.BindingContext = item;
            row.Parent = list;
            return row;
        }).ToArray();
        ListRows.AddOrUpdate(list, Tuple.Create(items, views));
        return views;
    }

    /// <summary>The visible elements of every window, topmost page first.</summary>
    private static IEnumerable<Element> All()
    {
        IEnumerable<Element> Walk(Element e) =>
            e is VisualElement { IsVisible: false } ? Enumerable.Empty<Element>() : Children(e).SelectMany(Walk).Prepend(e);
        return Windows.SelectMany(window => window.Navigation.ModalStack.Reverse().Append(window.Page)).SelectMany(Walk);
    }

    private static string Text(Element element) => element.GetType().GetProperty("Text")?.GetValue(element) as string;

    /// <summary>What shows the name, in screen order: for a click a button or menu item by its text first; then by x:Name, then by text.</summary>
    private static IEnumerable<Element> Showing(string name, bool click)
    {
        var all = All().ToList();
        return all.Where(e => click && e is IButtonController or IMenuItemController && Text(e) == name)
            .Concat(all.Where(e => e.StyleId == name)).Concat(all.Where(e => Text(e) == name)).Distinct();
    }

    /// <summary>The first that shows the name; if none does and its last word is a number n, the n-th that shows the rest.</summary>
    private static Element Find(string name, bool click = false, bool required = true)
    {
        var space = name.LastIndexOf(' ');
        return Showing(name, click).FirstOrDefault()
            ?? (space > 0 && int.TryParse(name[(space + 1)..], out var n) && n > 0 ? Showing(name[..space], click).ElementAtOrDefault(n - 1) : null)
            ?? (required ? throw new InvalidOperationException($"Nothing named or showing '{name}' is on the screen.") : null);
    }

    /// <summary>Where the element sits in its window.</summary>
    private static Point Origin(Element element)
    {
        var point = Point.Zero;
        for (; element is VisualElement visual; element = element.Parent) point = point.Offset(visual.X, visual.Y);
        return point;
    }

    public static void Click(string name)
    {
        // What shows the text is clicked (a button or menu item before a label or menu with the same text); a list row whose template
        // shows nothing of it is selected by its item.
        var shown = Showing(name, click: true).FirstOrDefault();
        var list = shown is null ? All().FirstOrDefault(e => IsList(e) && Items(e).Any(i => i?.ToString() == name)) : null;
        if (list is not null)
        {
            list.GetType().GetProperty("SelectedItem")!.SetValue(list, Items(list).First(i => i?.ToString() == name));
            return;
        }
        shown ??= Find(name, click: true);
        // The mouse lands at the centre of what shows the name.
        var at = Origin(shown).Offset((shown as VisualElement)?.Width / 2 ?? 0, (shown as VisualElement)?.Height / 2 ?? 0);
        for (var element = shown; element is not null; element = element.Parent)
        {
            switch (element)
            {
                case IButtonController button when element is not RadioButton:
                    button.SendClicked();
                    return;
                case IMenuItemController item: // a context menu's item
                    item.Activate();
                    return;
                // A check box, switch or radio button is set through its interface, as its platform handler does.
                case CheckBox box:
                    ((ICheckBox)box).IsChecked = !box.IsChecked;
                    return;
                case Switch toggle:
                    ((ISwitch)toggle).IsOn = !toggle.IsToggled;
                    return;
                case RadioButton radio:
                    ((IRadioButton)radio).IsChecked = true;
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                        .Invoke(tap, new object[] { view, (Func<IElement, Point?>)(e => at.Offset(-Origin(e as Element).X, -Origin(e as Element).Y)) });
                    return;
            }
            if (element.GetType().GetProperty("Command")?.GetValue(element) is System.Windows.Input.ICommand command)
            {
                command.Execute(element.GetType().GetProperty("CommandParameter")?.GetValue(element));
                return;
            }
            if (element.Parent is { } owner && IsList(owner) && IsTemplated(owner) && Rows(owner).Contains(element)) // a list's row
            {
                owner.GetType().GetProperty("SelectedItem")!.SetValue(owner, element.BindingContext);
                return;
            }
        }
        throw new InvalidOperationException($"'{name}' can't be clicked.");
    }

    /// <summary>Drags what shows <paramref name="from"/> onto what shows <paramref name="to"/>, as the mouse does.</summary>
    public static Task Drag(string from, string to)
    {
        T Recognizer<T>(string name) where T : GestureRecognizer
        {
            for (var element = Find(name); element is not null; element = element.Parent)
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

    /// <summary>Types the text into what the name shows: <c>name text</c>, or <c>name n text</c> for the n-th of several.</summary>
    public static void Enter(string arg)
    {
        var words = arg.Split(' ', 3);
        var nth = words.Length == 3 ? Find($"{words[0]} {words[1]}", required: false) : null;
        var text = nth is null ? string.Join(' ', words.Skip(1)) : words[2];
        // A value is set through the control's interface, as its platform handler does.
        switch (nth ?? Find(words[0]))
        {
            case Entry entry:
                ((ITextInput)entry).Text = text;
                ((IEntryController)entry).SendCompleted();
                break;
            case InputView input:
                ((ITextInput)input).Text = text;
                break;
            case Picker picker:
                ((IPicker)picker).SelectedIndex = picker.GetItemsAsArray().Select(i => i?.ToString()).ToList().IndexOf(text);
                break;
            case IRange range: // a slider or stepper
                range.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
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

/*
 * An underlined blue Span that opens its Url when tapped.
 */
namespace RC600_Editor.Classes;

public class HyperlinkSpan : Span
{
    public static readonly BindableProperty UrlProperty = BindableProperty.Create(
        nameof(Url),
        typeof(string),
        typeof(HyperlinkSpan),
        null,
        BindingMode.OneWay);

    public string Url
    {
        get => (string)GetValue(UrlProperty);
        set => SetValue(UrlProperty, value);
    }

    public HyperlinkSpan()
    {
        TextDecorations = TextDecorations.Underline;
        TextColor = Colors.Blue;

        // The command reads Url at tap time, so a Url bound after construction is still used.
        GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => LaunchUrl(Url))
        });
    }

    private static void LaunchUrl(string url)
    {
        // The returned task is not awaited, so failures to open are not observed.
        Launcher.OpenAsync(url);
    }
}

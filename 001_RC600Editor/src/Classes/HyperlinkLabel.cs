/*
 * Displays text as an underlined blue link that opens Url through the platform launcher when
 * tapped. A pointer gesture recognizer switches TextColor to HoverColour on entry and, on exit,
 * restores the colour saved at entry. A hand cursor is attached through CursorBehavior.
 */
using RC600_Editor.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace RC600_Editor.Classes
{
    public class HyperlinkLabel : Label
    {
        private Color _normalTextColor;

        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(HyperlinkLabel), null, BindingMode.OneWay);
        public static readonly BindableProperty HoverColourProperty = BindableProperty.Create(nameof(HoverColour), typeof(Color), typeof(HyperlinkLabel), Colors.GhostWhite, BindingMode.OneWay);

        public Color HoverColour
        {
            get { return (Color)GetValue(HoverColourProperty); }
            set { SetValue(HoverColourProperty, value); }
        }

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public HyperlinkLabel()
        {
            TextDecorations = TextDecorations.Underline;
            TextColor = Colors.Blue;

            var pointerGestureRecognizer = new PointerGestureRecognizer();

            pointerGestureRecognizer.PointerEntered += (s, e) =>
            {
                // The colour is captured on each entry, so a TextColor set while not hovered is
                // what comes back on exit. A colour set while hovered is overwritten on exit.
                _normalTextColor = TextColor; // Store the normal color
                TextColor = HoverColour; // Change on hover
            };

            pointerGestureRecognizer.PointerExited += (s, e) =>
            {
                TextColor = _normalTextColor; // Revert to the normal color on pointer exit
            };

            pointerGestureRecognizer.PointerMoved += (s, e) =>
            {
            };

            GestureRecognizers.Add(pointerGestureRecognizer);

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(Url))
            });

            CursorBehavior.SetCursor(this, CursorIcon.Hand);
        }

    }
}

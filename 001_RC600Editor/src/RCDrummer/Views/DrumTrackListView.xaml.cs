/*
 * Builds, in code, the two item templates for a list of rhythm tracks and handles taps on their
 * rows. Both templates make a bordered two-row grid: track number and name on top, details below,
 * each bound from the item. Each row gets a context flyout whose entries bind to commands by path,
 * with the binding context itself as the parameter. A tap reads the editor from the list's binding
 * context and makes the tapped track its SelectedTrack. Resources are looked up in the view's own
 * dictionary first, then in the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using RC600_Editor.RCDrummer.Classes;
using System.Collections.ObjectModel;
#nullable disable
namespace RC600_Editor.RCDrummer.Views
{
    public partial class DrumTrackListView : ContentView
    {
        /// <summary>
        /// Stays null until a tap finds an RcRhythmEditor in listView.BindingContext; while null,
        /// every tap tries the lookup again.
        /// </summary>
        private RcRhythmEditor rhythmEditor;


        public DrumTrackListView()
        {
            InitializeComponent();
            // One DataTemplate whose factory runs per item, so each row gets its own border, tap
            // recognizer and flyout.
            listView.ItemTemplate = CreateRhythmTrackTemplate();
            listView.SelectedItemTemplate = new DataTemplate(LoadSelectedItemTemplate);
        }


        /// <summary>
        /// The sender is the element that carries the recognizer: the border in the normal
        /// template, the grid in the selected one. Its BindingContext is the row's track.
        /// </summary>
        private void ListView_ItemTapped(object sender, TappedEventArgs e)
        {

            if (rhythmEditor == null)
            {
                rhythmEditor = listView.BindingContext as RcRhythmEditor;
            }
            // With no editor bound yet, the tap is ignored.
            if (rhythmEditor == null || sender == null) return;

            var track = (sender as VisualElement).BindingContext as RcRhythmTrack;
            // Assigns only when the tapped track differs, so tapping the selected row does not set
            // the property again.
            if (track != null && rhythmEditor.SelectedTrack != track)
            {
                rhythmEditor.SelectedTrack = track;
            }
        }

        /// <summary>
        /// Pairs a category string with a list of tracks; the parameterless constructor leaves both
        /// null.
        /// </summary>
        public class ListTrackRack
        {
            public string Category { get; set; }
            public List<RcRhythmTrack> RcRhythmTrack { get; set; }

            public ListTrackRack() { }
            public ListTrackRack(string category, List<RcRhythmTrack> rcRhythm)
            {
                Category = category;
                RcRhythmTrack = rcRhythm;
            }
        }

        int VerticalItemSpacing { get; }

        public ObservableCollection<object> PackModelSelects { get; set; } = [];
        public HashSet<RcRhythmTrack> PackModelSelectsView { get; set; } = [];

        double DeviceWidth { get; set; }
        bool IsDoubleColumn { get; set; }
        bool IsLandscape { get; set; }
        bool IsSelected { get; set; }

        public Grid BasicGrid { get; set; }

        /// <summary>
        /// Returns the template for unselected rows; the tap recognizer and the hand cursor sit on
        /// the outer border, so the whole row responds.
        /// </summary>
        DataTemplate CreateRhythmTrackTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += ListView_ItemTapped;

                var itemBorder = new Border
                {
                    Style = GetResource("ItemBorder") as Style
                };
                itemBorder.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
                itemBorder.GestureRecognizers.Add(tapGesture);

                var menu = new MenuFlyout();
                // Passing null as the color gives the icon the theme-dependent color from
                // CreateTrackMenuItem.
                menu.Add(CreateTrackMenuItem("DRUMPAD_SHIFT_UP", "ShiftTrackUpCommand", "up", null));
                menu.Add(CreateTrackMenuItem("DRUMPAD_SHIFT_DOWN", "ShiftTrackDownCommand", "down", null));
                menu.Add(new MenuFlyoutSeparator());
                // Delete is the only entry with a fixed color (PrimaryDark), which sets it apart
                // from the theme-colored icons.
                menu.Add(CreateTrackMenuItem("DRUMPAD_DELETE_TRACK", "DeleteTrackCommand", "delete", GetResource("PrimaryDark") as Color));
                menu.Add(new MenuFlyoutSeparator());
                menu.Add(CreateTrackMenuItem("DRUMPAD_COPY_TRACK", "CopyTrackCommand", "copy", null));
                menu.Add(CreateTrackMenuItem("DRUMPAD_PASTE_TRACK", "PasteTrackCommand", "paste", null));
                // The flyout is attached to the border, so a context click anywhere on the row
                // opens it.
                FlyoutBase.SetContextFlyout(itemBorder, menu);

                // Two equal star rows split the height evenly: row 0 holds the title and row 1 the
                // details.
                var grid = new Grid
                {
                    RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star) }
                };

                var titleLayout = new HorizontalStackLayout { Spacing = 1 };

                var trackNoLabel = new Label
                {
                    Style = GetResource("TrackLabel") as Style,
                    FontSize = 12
                };
                // The format appends a parenthesis, e.g. TrackNo 3 shows as "3)".
                trackNoLabel.SetBinding(Label.TextProperty, new Binding("TrackNo", stringFormat: "{0})"));
                titleLayout.Children.Add(trackNoLabel);

                var trackNameLabel = new Label
                {
                    Style = GetResource("TrackLabel") as Style
                };
                trackNameLabel.SetBinding(Label.TextProperty, new Binding("TrackName"));
                titleLayout.Children.Add(trackNameLabel);

                // Grid.Row is not set, so the title stays in row 0.
                grid.Children.Add(titleLayout);

                var detailsLayout = new HorizontalStackLayout();
                Grid.SetRow(detailsLayout, 1);

                var detailsLabel = new Label
                {
                    Style = GetResource("TrackLabelDetails") as Style
                };
                detailsLabel.SetBinding(Label.TextProperty, new Binding("TrackDetails"));
                detailsLayout.Children.Add(detailsLabel);

                grid.Children.Add(detailsLayout);

                itemBorder.Content = grid;
                return itemBorder;
            });
        }

        /// <summary>
        /// Builds a flyout entry. A non-null color is used as is; otherwise the icon is
        /// BlackOpacityPoint08 in the light theme and GhostWhite in the dark one. The text comes
        /// from a translation binding for textKey.
        /// </summary>
        MenuFlyoutItem CreateTrackMenuItem(string textKey, string commandPath, string glyphKey, Color color)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FA",
                Glyph = GetResource(glyphKey) as string
            };

            if (color != null)
                icon.Color = color;
            else
                icon.SetAppThemeColor(FontImageSource.ColorProperty, GetResource("BlackOpacityPoint08") as Color, Colors.GhostWhite);

            icon.Size = 22;

            var menuItem = new MenuFlyoutItem();
            menuItem.SetBinding(MenuItem.TextProperty, Translate(textKey));
            menuItem.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            // The "." path binds the parameter to the current binding context, so the command
            // receives the row's item.
            menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            menuItem.IconImageSource = icon;
            return menuItem;
        }

        /// <summary>
        /// Calls ProvideValue directly with no service provider to get the translation binding
        /// outside XAML.
        /// </summary>
        static BindingBase Translate(string name)
            => ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = name }).ProvideValue(null);

        /// <summary>
        /// Returns null when neither dictionary has the key; callers cast with "as", so a missing
        /// style, color or glyph becomes null.
        /// </summary>
        object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }


        #region Selected item template

        // Selected track item with context menu (shift up/down, delete, copy, paste)
        private Border LoadSelectedItemTemplate()
        {
            // Built anew by the SelectedItemTemplate factory for each selected row; the same
            // layout as the normal row, with its own styles.
            var border = new Border();
            // Style is set through SetValue, so a missing resource sets the style to null.
            border.SetValue(VisualElement.StyleProperty, FindTemplateResource("SelectedItemBorder"));

            // Context menu
            var flyout = new MenuFlyout();
            flyout.Add(CreateTrackMenuItem("DRUMPAD_SHIFT_UP", "ShiftTrackUpCommand", CreateThemeIcon("up")));
            flyout.Add(CreateTrackMenuItem("DRUMPAD_SHIFT_DOWN", "ShiftTrackDownCommand", CreateThemeIcon("down")));
            flyout.Add(new MenuFlyoutSeparator());

            // The delete icon is built here rather than through CreateThemeIcon because its color
            // is fixed to PrimaryDark.
            var deleteIcon = new FontImageSource { FontFamily = "FA", Size = 22 };
            deleteIcon.SetValue(FontImageSource.GlyphProperty, FindTemplateResource("delete"));
            deleteIcon.SetValue(FontImageSource.ColorProperty, FindTemplateResource("PrimaryDark"));
            flyout.Add(CreateTrackMenuItem("DRUMPAD_DELETE_TRACK", "DeleteTrackCommand", deleteIcon));
            flyout.Add(new MenuFlyoutSeparator());

            flyout.Add(CreateTrackMenuItem("DRUMPAD_COPY_TRACK", "CopyTrackCommand", CreateThemeIcon("copy")));
            flyout.Add(CreateTrackMenuItem("DRUMPAD_PASTE_TRACK", "PasteTrackCommand", CreateThemeIcon("paste")));
            FlyoutBase.SetContextFlyout(border, flyout);

            // Track content
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star))
            };
            // Here the cursor and the tap recognizer are on the grid, not the border, so only the
            // grid area reacts to taps.
            grid.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);

            var tapGesture = new TapGestureRecognizer();
            // Same handler as the normal template, so tapping the selected row passes the track
            // that is already selected and changes nothing.
            tapGesture.Tapped += ListView_ItemTapped;
            grid.GestureRecognizers.Add(tapGesture);

            var titleStack = new HorizontalStackLayout { Spacing = 1 };

            var trackNoLabel = new Label();
            trackNoLabel.SetBinding(Label.TextProperty, new Binding("TrackNo", stringFormat: "{0})"));
            trackNoLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("SelectedTrackLabel"));
            // FontSize is a local value, so it overrides any size from the SelectedTrackLabel
            // style.
            trackNoLabel.FontSize = 12;
            titleStack.Children.Add(trackNoLabel);

            var trackNameLabel = new Label();
            trackNameLabel.SetBinding(Label.TextProperty, new Binding("TrackName"));
            trackNameLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("SelectedTrackLabel"));
            titleStack.Children.Add(trackNameLabel);

            grid.Children.Add(titleStack);

            var detailsStack = new HorizontalStackLayout();
            Grid.SetRow(detailsStack, 1);

            var trackDetailsLabel = new Label();
            trackDetailsLabel.SetBinding(Label.TextProperty, new Binding("TrackDetails"));
            // Details keep the same TrackLabelDetails style as unselected rows; only the title
            // labels change style.
            trackDetailsLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("TrackLabelDetails"));
            detailsStack.Children.Add(trackDetailsLabel);

            grid.Children.Add(detailsStack);

            border.Content = grid;
            return border;
        }

        // Context menu item bound to a track command
        private MenuFlyoutItem CreateTrackMenuItem(string textName, string commandPath, FontImageSource icon)
        {
            // Overload that takes a ready icon; the selected template uses it, while the normal
            // template builds its icons from a color argument.
            var menuItem = new MenuFlyoutItem();
            var translate = new TranslateExtension { Name = textName };
            menuItem.SetBinding(MenuItem.TextProperty, ((IMarkupExtension<BindingBase>)translate).ProvideValue(null!));
            menuItem.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            menuItem.IconImageSource = icon;
            return menuItem;
        }

        // Icon whose color follows the app theme
        private FontImageSource CreateThemeIcon(string glyphKey)
        {
            // The glyph key names a resource holding the glyph string drawn with the "FA" font
            // family.
            var icon = new FontImageSource { FontFamily = "FA" };
            icon.SetValue(FontImageSource.GlyphProperty, FindTemplateResource(glyphKey));
            icon.SetAppThemeColor(FontImageSource.ColorProperty, FindTemplateResource("BlackOpacityPoint08") as Color, Colors.GhostWhite);
            icon.Size = 22;
            return icon;
        }

        /// <summary>
        /// Same lookup order as GetResource, except that Resources is not checked for null before
        /// the first lookup.
        /// </summary>
        private object? FindTemplateResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }

        #endregion //#region Selected item template
    }
}

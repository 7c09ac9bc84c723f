/*
 * Builds in code the visual tree for one drum-instrument row: a drum picker, a velocity slider, a
 * strip of command buttons with a three-level groove indicator, and edit, mute and solo toggles.
 * Every control binds by path to the view's BindingContext, so values, commands and visibility all
 * come from that object. Application-level resources are looked up by key through Resource, and
 * the helper factories give each button the shared instButton style plus a translated tooltip and
 * semantic hint.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using RC600_Editor.Converters;
using RC600_Editor.RCDrummer.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Sliders;

namespace RC600_Editor.RCDrummer.Views
{
    public partial class InstrumentRowCellView : ContentView
    {
        public InstrumentRowCellView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The metronome label and the drum picker share column 0 and are shown by IsMetronome and
        /// IsNotMetronome. The picker's selected value is the chosen instrument's Note, bound
        /// two-way to InstrumentNote through the registered SafeIntConverter. TargetNullValue and
        /// FallbackValue supply -1 when InstrumentNote is null or its path cannot be resolved. The
        /// velocity slider steps by 1 over 0 to 127.
        /// </summary>
        private void InitializeComponent()
        {
            HorizontalOptions = LayoutOptions.Fill;

            SafeIntConverter safeIntConverter = new SafeIntConverter { DefaultValue = -1 };
            Resources.Add("SafeIntConverter", safeIntConverter);

            Style iconStyle = new Style(typeof(FontImageSource));
            iconStyle.Setters.Add(new Setter { Property = FontImageSource.FontFamilyProperty, Value = "FA" });
            iconStyle.Setters.Add(new Setter { Property = FontImageSource.SizeProperty, Value = 32d });
            iconStyle.Setters.Add(new Setter { Property = FontImageSource.FontAutoScalingEnabledProperty, Value = true });
            iconStyle.Setters.Add(new Setter { Property = FontImageSource.ColorProperty, Value = Resource("Primary") });
            Resources.Add(iconStyle);

            Style instButton = new Style(typeof(SfButton)) { BasedOn = Resource("sfImageButton") as Style };
            instButton.Setters.Add(new Setter { Property = SfButton.ImageSizeProperty, Value = 18d });
            instButton.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(0) });
            instButton.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            instButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 24d });
            instButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 28d });
            Resources.Add("instButton", instButton);

            Grid root = new Grid();
            root.SetValue(VisualElement.BackgroundProperty, Resource("BlackOpacityPoint01"));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
            root.GestureRecognizers.Add(tap);

            Border notesBorder = new Border
            {
                Stroke = Brush.GhostWhite,
                StrokeThickness = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            notesBorder.SetValue(VisualElement.BackgroundProperty, Resource("BlackOpacityPanel"));
            notesBorder.SetBinding(VisualElement.IsVisibleProperty, "HasNotes");
            root.Children.Add(notesBorder);

            Grid rowGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            Label metronomeLabel = new Label
            {
                Text = "Metronome",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            metronomeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMetronome");
            Grid.SetColumn(metronomeLabel, 0);
            rowGrid.Children.Add(metronomeLabel);

            Border instrumentBorder = new Border
            {
                Stroke = Brush.Transparent,
                StrokeThickness = 0
            };
            instrumentBorder.SetValue(HoverTooltipBehavior.EnabledProperty, true);
            Grid.SetColumn(instrumentBorder, 0);
            MultiBinding tooltipBinding = new MultiBinding
            {
                StringFormat = "{0}: {1}",
                Bindings =
                {
                    new Binding("InstrumentName"),
                    new Binding("InstrumentNote")
                }
            };
            instrumentBorder.SetBinding(ToolTipProperties.TextProperty, tooltipBinding);

            SfComboBox instrumentBox = new SfComboBox
            {
                HeightRequest = 32,
                SelectedValuePath = "Note",
                DisplayMemberPath = "Name",
                IsClearButtonVisible = false,
                IsEditable = false,
                Placeholder = "Select Drum",
                SelectionMode = ComboBoxSelectionMode.Single,
                Margin = new Thickness(0, 0, 3, 0)
            };
            instrumentBox.SetBinding(SfComboBox.ItemsSourceProperty, "Instruments");
            instrumentBox.SetBinding(SfComboBox.SelectedValueProperty, new Binding("InstrumentNote", BindingMode.TwoWay, safeIntConverter)
            {
                TargetNullValue = "-1",
                FallbackValue = "-1"
            });
            instrumentBox.SetBinding(VisualElement.IsVisibleProperty, "IsNotMetronome");
            instrumentBox.SetValue(SfComboBox.PlaceholderColorProperty, Resource("Gray300"));
            instrumentBox.SetValue(SfComboBox.DropDownCornerRadiusProperty, 3d);
            instrumentBorder.Content = instrumentBox;
            rowGrid.Children.Add(instrumentBorder);

            SfSlider velocitySlider = new SfSlider
            {
                WidthRequest = 88,
                Orientation = SliderOrientation.Horizontal,
                Minimum = 0,
                Maximum = 127,
                ShowTicks = false,
                ShowDividers = false,
                ShowLabels = false,
                Interval = 1,
                ThumbStyle = new SliderThumbStyle
                {
                    Fill = Brush.DarkOrange,
                    Radius = 6,
                    Stroke = Brush.White,
                    StrokeThickness = 1
                }
            };
            Grid.SetRow(velocitySlider, 0);
            Grid.SetColumn(velocitySlider, 1);
            velocitySlider.SetBinding(ToolTipProperties.TextProperty, new Binding("Velocity", stringFormat: "Velocity:{0}"));
            velocitySlider.SetBinding(SfSlider.ValueProperty, "Velocity");
            SliderThumbOverlayStyle thumbOverlayStyle = new SliderThumbOverlayStyle { Radius = 4 };
            thumbOverlayStyle.SetValue(SliderThumbOverlayStyle.FillProperty, Resource("PrimaryDarkOpacityPoint02"));
            velocitySlider.ThumbOverlayStyle = thumbOverlayStyle;
            SliderTrackStyle trackStyle = new SliderTrackStyle
            {
                ActiveFill = Brush.Orange,
                ActiveSize = 4,
                InactiveSize = 2
            };
            trackStyle.SetValue(SliderTrackStyle.InactiveFillProperty, Resource("WhiteOpacityPoint06"));
            velocitySlider.TrackStyle = trackStyle;
            rowGrid.Children.Add(velocitySlider);

            HorizontalStackLayout actionStack = new HorizontalStackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 1, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(actionStack, 0);
            Grid.SetRow(actionStack, 1);
            actionStack.SetBinding(VisualElement.IsVisibleProperty, "IsNotMetronome");

            SfButton removeButton = CreateCommandButton(instButton, "RemoveCommand", "GENERAL_TERM_REMOVE", CreateIcon("xmark"));
            removeButton.ImageSize = 16;
            actionStack.Children.Add(removeButton);

            actionStack.Children.Add(CreateCommandButton(instButton, "CopyCommand", "AUDIOMANAGER_BUTTON_COPY_TOOLTIP",
                CreateThemedIcon("copy", "SystemImageButtonForeground", "SystemImageButtonForegroundDark")));

            actionStack.Children.Add(CreateCommandButton(instButton, "PasteCommand", "AUDIOMANAGER_BUTTON_PASTE_TOOLTIP",
                CreateThemedIcon("paste", "SystemImageButtonForeground", "SystemImageButtonForegroundDark")));

            FontImageSource clearIcon = CreateIcon("diamond-exclamation");
            clearIcon.Color = Colors.DarkOrange;
            clearIcon.Size = 14;
            actionStack.Children.Add(CreateCommandButton(instButton, "ClearCommand", "GENERAL_TERM_CLEAR", clearIcon));

            actionStack.Children.Add(CreateCommandButton(instButton, "ReloadCommand", "GENERAL_TERM_RELOAD",
                CreateThemedIcon("recycle", "Tertiary", "Tertiary")));

            actionStack.Children.Add(CreateCommandButton(instButton, "QuantizeCommand", "DRUMPAD_QUANTIZE",
                CreateThemedIcon("settings", "SystemImageButtonForeground", "SystemImageButtonForegroundDark")));

            actionStack.Children.Add(CreateCommandButton(instButton, "GrooveCommand", "DRUMPAD_GROOVE_PART",
                CreateThemedIcon("user", "SystemImageButtonForeground", "SystemImageButtonForegroundDark")));

            Grid grooveGrid = new Grid
            {
                WidthRequest = 6,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)
                }
            };
            grooveGrid.SetBinding(ToolTipProperties.TextProperty, "GrooveLevelText");
            grooveGrid.Children.Add(CreateGrooveBar(0, 3, "HasHighGroove", Brush.Red));
            grooveGrid.Children.Add(CreateGrooveBar(1, 2, "HasMediumGroove", Brush.Yellow));
            grooveGrid.Children.Add(CreateGrooveBar(2, 1, "HasLowGroove", Brush.GreenYellow));
            actionStack.Children.Add(grooveGrid);
            rowGrid.Children.Add(actionStack);

            HorizontalStackLayout toggleStack = new HorizontalStackLayout
            {
                Spacing = 1,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(3, 1, 3, 0)
            };
            Grid.SetColumn(toggleStack, 1);
            Grid.SetRow(toggleStack, 1);
            toggleStack.SetBinding(VisualElement.IsVisibleProperty, "IsNotMetronome");
            toggleStack.Children.Add(CreateToggleButton(instButton, "EditMode", "GENERAL_TERM_EDIT", Brush.Orange,
                CreateColoredIcon("sliders", "Gray900")));
            toggleStack.Children.Add(CreateToggleButton(instButton, "Mute", "GENERAL_TERM_MUTE", Brush.Gold,
                CreateColoredIcon("letter_m", "Gray900")));
            toggleStack.Children.Add(CreateToggleButton(instButton, "Solo", "GENERAL_TERM_SOLO", Brush.Red,
                CreateColoredIcon("letter_s", "Gray900")));
            rowGrid.Children.Add(toggleStack);

            root.Children.Add(rowGrid);
            Content = root;
        }

        /// <summary>
        /// Returns null when there is no current application or the key is missing. Callers pass
        /// that null straight into SetValue, which leaves the property null.
        /// </summary>
        private static object? Resource(string key)
        {
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
                return value;
            return null;
        }

        /// <summary>
        /// Runs the translate markup extension with no service provider to get a binding. Each call
        /// makes a new binding, so each property gets its own instance.
        /// </summary>
        private static BindingBase Translate(string name)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = name }).ProvideValue(null!);
        }

        private static FontImageSource CreateIcon(string glyphKey)
        {
            FontImageSource icon = new FontImageSource();
            icon.SetValue(FontImageSource.GlyphProperty, Resource(glyphKey));
            return icon;
        }

        /// <summary>
        /// Colors the glyph by the app's light or dark theme. The reload icon passes the same key
        /// twice, so it keeps one color in both themes.
        /// </summary>
        private static FontImageSource CreateThemedIcon(string glyphKey, string lightColorKey, string darkColorKey)
        {
            FontImageSource icon = CreateIcon(glyphKey);
            icon.SetAppTheme(FontImageSource.ColorProperty, Resource(lightColorKey), Resource(darkColorKey));
            return icon;
        }

        private static FontImageSource CreateColoredIcon(string glyphKey, string colorKey)
        {
            FontImageSource icon = CreateIcon(glyphKey);
            icon.SetValue(FontImageSource.ColorProperty, Resource(colorKey));
            return icon;
        }

        private static SfButton CreateCommandButton(Style style, string commandPath, string textKey, FontImageSource icon)
        {
            SfButton button = new SfButton { Style = style };
            button.SetBinding(SfButton.CommandProperty, commandPath);
            button.SetBinding(SemanticProperties.HintProperty, Translate(textKey));
            button.SetBinding(ToolTipProperties.TextProperty, Translate(textKey));
            button.ImageSource = icon;
            return button;
        }

        /// <summary>
        /// IsChecked is bound to the given path, such as Mute or Solo. The fixed background shows
        /// the button's role, and the image is 12, smaller than the style's 18.
        /// </summary>
        private static SfButton CreateToggleButton(Style style, string checkedPath, string textKey, Brush background, FontImageSource icon)
        {
            SfButton button = new SfButton { Style = style, IsCheckable = true };
            button.SetBinding(SfButton.IsCheckedProperty, checkedPath);
            button.SetBinding(SemanticProperties.HintProperty, Translate(textKey));
            button.SetBinding(ToolTipProperties.TextProperty, Translate(textKey));
            button.Background = background;
            button.ImageSize = 12;
            button.ImageSource = icon;
            return button;
        }

        /// <summary>
        /// The groove grid has three equal rows. High starts at row 0 and spans 3, the full height;
        /// medium starts at row 1 and spans 2, the lower two thirds; low fills only row 2. A span
        /// of 1 is the grid default, so it is not set.
        /// </summary>
        private static Microsoft.Maui.Controls.Shapes.Rectangle CreateGrooveBar(int row, int rowSpan, string visiblePath, Brush background)
        {
            Microsoft.Maui.Controls.Shapes.Rectangle bar = new Microsoft.Maui.Controls.Shapes.Rectangle
            {
                Background = background,
                WidthRequest = 6,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(bar, row);
            if (rowSpan > 1)
                Grid.SetRowSpan(bar, rowSpan);
            bar.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            return bar;
        }

        /// <summary>
        /// Lays out one RcDrumInstrument as a color stripe in a fixed 8-wide column, a 56-wide
        /// category label and a name that takes the remaining width. The bindings are typed lambdas
        /// against RcDrumInstrument.
        /// </summary>
        private static object LoadInstrumentRowTemplate()
        {
            var categoryStripe = new BoxView { WidthRequest = 8, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, CornerRadius = 2 };
            Grid.SetColumn(categoryStripe, 0);
            categoryStripe.SetBinding(BoxView.ColorProperty, static (RcDrumInstrument instrument) => instrument.CategoryColor);

            var categoryLabel = new Label { FontSize = 10, VerticalOptions = LayoutOptions.Center, WidthRequest = 56 };
            Grid.SetColumn(categoryLabel, 1);
            categoryLabel.SetBinding(Label.TextProperty, static (RcDrumInstrument instrument) => instrument.Category);
            categoryLabel.SetBinding(Label.TextColorProperty, static (RcDrumInstrument instrument) => instrument.CategoryColor);

            var nameLabel = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(nameLabel, 2);
            nameLabel.SetBinding(Label.TextProperty, static (RcDrumInstrument instrument) => instrument.Name);
            nameLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("Gray950"), GetResourceColor("Gray200"));

            return new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(8) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
                ColumnSpacing = 4,
                Padding = new Thickness(2, 2),
                Children =
                {
                    categoryStripe,
                    categoryLabel,
                    nameLabel,
                },
            };
        }

        /// <summary>
        /// Returns null unless the key exists and holds a Color.
        /// </summary>
        private static Color GetResourceColor(string key) =>
            Application.Current?.Resources.TryGetValue(key, out var value) == true && value is Color color ? color : null;
    }
}

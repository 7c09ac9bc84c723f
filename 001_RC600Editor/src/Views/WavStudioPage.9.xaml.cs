using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

public partial class WavStudioPage : ContentView, IHostedView
{
    /// <summary>
    /// Item template of a wav slot: the empty bar or the assigned palette item
    /// </summary>
    private DataTemplate CreateSlotItemTemplate()
    {
        // The returned factory runs once for each realized item, so every slot gets its own
        // gesture recognizers and handlers; all bindings below resolve against that slot's binding
        // context.
        return new DataTemplate(() =>
        {
            var itemGrid = new Grid { Padding = new Thickness(1), AutomationId = "slotsListItem" };

            // Tapping anywhere on the slot, empty or assigned, reports through the same handler,
            // since the recognizer sits on the outer grid.
            var tap = new TapGestureRecognizer();
            tap.Tapped += WavSlot_SelectedIndexChanged;
            itemGrid.GestureRecognizers.Add(tap);

            // The drag and drop recognizers share the automation id of the item grid, so UI tests
            // find them under one name.
            var drag = new DragGestureRecognizer { AutomationId = "slotsListItem" };
            drag.DragStarting += DragGestureRecognizer_DragStarting;
            drag.CanDrag = true;
            itemGrid.GestureRecognizers.Add(drag);

            var drop = new DropGestureRecognizer { AutomationId = "slotsListItem" };
            drop.Drop += DropGestureRecognizer_Drop;
            drop.DragOver += DropGestureRecognizer_DragOver;
            drop.AllowDrop = true;
            itemGrid.GestureRecognizers.Add(drop);

            // empty slot
            var slotGrid = new Grid { StyleId = "slotGrid" };
            // The empty view and the palette view bind to the same flag, one inverted, so exactly
            // one of them shows at a time.
            slotGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPaletteItem", converter: new InvertedBoolConverter()));

            var slotBorder = new Border();
            slotBorder.SetValue(VisualElement.StyleProperty, FindResource("slotviewBorder"));
            slotBorder.SetBinding(VisualElement.BackgroundProperty, new Binding("BackgroundColor"));
            slotBorder.HorizontalOptions = LayoutOptions.Fill;
            slotBorder.VerticalOptions = LayoutOptions.Fill;
            slotBorder.StrokeThickness = 2;
            slotBorder.Margin = new Thickness(0);

            var slotContent = new Grid();
            var barLabel = new Label { TextColor = Colors.Black, Padding = new Thickness(6) };
            barLabel.SetBinding(Label.TextProperty, new Binding("BarNumber", stringFormat: "Bar {0}"));
            slotContent.Children.Add(barLabel);

            var nameLabel = new Label
            {
                TextColor = Colors.Black,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(6)
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            slotContent.Children.Add(nameLabel);

            slotBorder.Content = slotContent;
            slotGrid.Children.Add(slotBorder);
            itemGrid.Children.Add(slotGrid);

            // assigned palette item
            var paletteItemGrid = new Grid { StyleId = "paletteItemGrid" };
            // Visible only while HasPaletteItem is true; the PaletteItem paths below are not
            // expected to hold values while it is false.
            paletteItemGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPaletteItem"));

            var paletteBorder = new Border();
            paletteBorder.SetValue(VisualElement.StyleProperty, FindResource("slotviewBorder"));
            paletteBorder.SetBinding(VisualElement.BackgroundProperty, new Binding("PaletteItem.BackgroundColor"));
            paletteBorder.HorizontalOptions = LayoutOptions.Fill;
            paletteBorder.VerticalOptions = LayoutOptions.Fill;
            paletteBorder.StrokeThickness = 1;
            paletteBorder.Stroke = Brush.Black;
            paletteBorder.Padding = new Thickness(0);
            paletteBorder.Margin = new Thickness(0);

            // This inner border lays the BlackOpacityPoint01 resource over the palette item's own
            // colour, so the item colour still shows beneath it.
            var shadeBorder = new Border();
            shadeBorder.SetValue(VisualElement.StyleProperty, FindResource("slotviewBorder"));
            shadeBorder.StrokeThickness = 0;
            shadeBorder.HorizontalOptions = LayoutOptions.Fill;
            shadeBorder.VerticalOptions = LayoutOptions.Fill;
            shadeBorder.Margin = new Thickness(0);
            shadeBorder.SetValue(VisualElement.BackgroundProperty, FindResource("BlackOpacityPoint01"));

            var paletteContent = new Grid();

            var infoStack = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(3)
            };

            var paletteNameLabel = new Label { TextColor = Colors.Black };
            paletteNameLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.Name"));
            infoStack.Children.Add(paletteNameLabel);

            var detailsStack = new HorizontalStackLayout();

            var totalBarsLabel = new Label { FontSize = 11, TextColor = Colors.Black };
            totalBarsLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.TotalBars"));
            detailsStack.Children.Add(totalBarsLabel);

            detailsStack.Children.Add(new Label { Text = "/", FontSize = 11, TextColor = Colors.Black });

            var remainingBeatsLabel = new Label { FontSize = 11, TextColor = Colors.Black };
            remainingBeatsLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.RemainingBeats"));
            detailsStack.Children.Add(remainingBeatsLabel);

            var durationLabel = new Label { FontSize = 11, TextColor = Colors.Black, Margin = new Thickness(6, 0, 0, 0) };
            // F3 gives the duration in seconds with three decimals, for example 2.5 shows as
            // "2.500s".
            durationLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.WavInfo.Duration", stringFormat: "{0:F3}s"));
            detailsStack.Children.Add(durationLabel);

            infoStack.Children.Add(detailsStack);
            paletteContent.Children.Add(infoStack);

            // The button is added after the info stack, so it draws above the text where the two
            // overlap in the bottom right corner.
            var removeButton = new SfButton();
            removeButton.SetValue(VisualElement.StyleProperty, FindResource("sfImageButton"));
            removeButton.HorizontalOptions = LayoutOptions.End;
            removeButton.VerticalOptions = LayoutOptions.End;
            removeButton.Margin = new Thickness(3);
            removeButton.SetBinding(SfButton.CommandProperty, new Binding("RemoveCommand"));
            removeButton.WidthRequest = 22;
            removeButton.HeightRequest = 22;
            removeButton.SetValue(SfButton.BackgroundProperty, FindResource("DarkRedPanel"));
            removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
            // The hint and the tooltip each take their own binding from a new TranslateExtension,
            // because the extension yields one binding per call.
            removeButton.SetBinding(SemanticProperties.HintProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));
            removeButton.SetBinding(ToolTipProperties.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));

            var removeIcon = new FontImageSource { FontFamily = "FA" };
            removeIcon.SetValue(FontImageSource.GlyphProperty, FindResource("compareRemove"));
            removeIcon.Color = Colors.GhostWhite;
            // The glyph is rendered at size 32 while the button requests 22 by 22, so the button's
            // style and layout decide the final drawn size.
            removeIcon.Size = 32;
            removeButton.ImageSource = removeIcon;

            paletteContent.Children.Add(removeButton);
            shadeBorder.Content = paletteContent;
            paletteBorder.Content = shadeBorder;
            paletteItemGrid.Children.Add(paletteBorder);
            itemGrid.Children.Add(paletteItemGrid);

            // selection mark
            var selectedImage = new Image();
            selectedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            selectedImage.HorizontalOptions = LayoutOptions.Start;
            selectedImage.VerticalOptions = LayoutOptions.End;
            selectedImage.Margin = new Thickness(6);
            selectedImage.HeightRequest = 24;
            selectedImage.WidthRequest = 24;
            selectedImage.Source = ImageSource.FromFile("the_eye_small.png");
            itemGrid.Children.Add(selectedImage);

            return itemGrid;
        });
    }

    /// <summary>
    /// Looks up a resource in the page and then in the application resources
    /// </summary>
    /// <param name="key"></param>
    private object FindResource(string key)
    {
        // The page's own resources take precedence, so a key defined here overrides the
        // application-wide value.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            return appValue;
        // Returning null leaves the style, brush or glyph unset rather than throwing; a misspelled
        // key shows up only as missing styling.
        return null;
    }
}

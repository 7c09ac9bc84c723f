/*
 * Builds the palette and slot lists of the WAV studio in code and ties their gestures to one
 * shared session object. Each item template gives its card tap, drag and drop recognizers. Taps
 * select the tapped item. A drag carries a palette item under a single key, and a drop either
 * fills a slot or reorders the palette. Both templates must be assigned after the XAML is loaded.
 * Loading the view makes sure the slots exist and re-lists the WAV files, and unloading it stops
 * playback.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

/// <summary>
/// Content page hosting the Wav studio workspace.
/// </summary>
public partial class WavStudioPage : ContentView, IHostedView
{
	public WavStudioPage()
	{
		// Creates paletteList and slotList from the XAML, so it must run before the item templates
		// are attached to them.
		InitializeComponent();
		BindableLayout.SetItemTemplate(paletteList, CreatePaletteItemTemplate());
		BindableLayout.SetItemTemplate(slotList, CreateSlotItemTemplate());
		// Loaded and Unloaded fire each time the view enters or leaves the visual tree, so their
		// handlers may run many times.
		Loaded += WavStudioPage_Loaded;
		Unloaded += WavStudioPage_Unloaded;
	}

	/// <summary>
	/// Builds the template that renders one palette entry.
	/// </summary>
	private DataTemplate CreatePaletteItemTemplate()
	{
		// The factory runs once per palette item, so every card gets its own recognizers, and the
		// card's BindingContext is its PaletteItem.
		return new DataTemplate(() =>
		{
			var itemGrid = new Grid
			{
				Padding = new Thickness(0d),
				AutomationId = "paletteListItem"
			};
			// Attached property from the app's CursorBehavior that shows a hand pointer over the
			// card.
			itemGrid.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);

			var tap = new TapGestureRecognizer();
			// The handler reads the tapped card's BindingContext, so it needs no reference to the
			// list.
			tap.Tapped += Palette_SelectedIndexChanged;
			itemGrid.GestureRecognizers.Add(tap);

			// Lets a card be dragged onto a slot to fill it, or onto another card to reorder the
			// palette.
			var drag = new DragGestureRecognizer
			{
				AutomationId = "paletteListItem",
				CanDrag = true
			};
			drag.DragStarting += DragGestureRecognizer_DragStarting;
			itemGrid.GestureRecognizers.Add(drag);

			// Cards accept drops too, which is what makes reordering within the palette possible.
			var drop = new DropGestureRecognizer
			{
				AutomationId = "paletteListItem",
				AllowDrop = true
			};
			drop.Drop += DropGestureRecognizer_Drop;
			drop.DragOver += DropGestureRecognizer_DragOver;
			itemGrid.GestureRecognizers.Add(drop);

			// Added to the grid before the content, so it draws behind the labels as the card's
			// coloured background.
			var frame = new Border();
			frame.SetDynamicResource(VisualElement.StyleProperty, "paletteItemFrame");
			frame.SetBinding(VisualElement.BackgroundProperty, new Binding("BackgroundBrush"));
			itemGrid.Children.Add(frame);

			var content = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)
				},
				Padding = new Thickness(6d)
			};

			// FindResource returns null for a missing key, and the cast then yields a null style
			// rather than throwing.
			var nameLabel = new Label { Style = (Style)FindResource("palleteItemLabel") };
			Grid.SetRow(nameLabel, 0);
			Grid.SetColumn(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			content.Children.Add(nameLabel);

			// Shares row 0 with the name, but End alignment pushes the play level to the right
			// edge of that row.
			var levelLabel = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				Style = (Style)FindResource("palleteItemLabel")
			};
			Grid.SetRow(levelLabel, 0);
			Grid.SetColumn(levelLabel, 0);
			levelLabel.SetBinding(Label.TextProperty, new Binding("PlayLevel"));
			content.Children.Add(levelLabel);

			var details = new HorizontalStackLayout();
			Grid.SetRow(details, 1);
			Grid.SetColumn(details, 0);

			var tempoLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel")
			};
			// With Tempo 120 this shows "120bpm".
			tempoLabel.SetBinding(Label.TextProperty, new Binding("Tempo", stringFormat: "{0}bpm"));
			details.Children.Add(tempoLabel);

			var barsLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel"),
				Margin = new Thickness(6d, 0d, 0d, 0d)
			};
			// Together with the "/" label and RemainingBeats this reads as bars/beats, e.g. 4 bars
			// and 2 beats gives "4/2".
			barsLabel.SetBinding(Label.TextProperty, new Binding("TotalBars"));
			details.Children.Add(barsLabel);

			var separatorLabel = new Label
			{
				FontSize = 11d,
				Text = "/",
				Style = (Style)FindResource("palleteItemLabel")
			};
			details.Children.Add(separatorLabel);

			var beatsLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel")
			};
			beatsLabel.SetBinding(Label.TextProperty, new Binding("RemainingBeats"));
			details.Children.Add(beatsLabel);

			var durationLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel"),
				Margin = new Thickness(6d, 0d, 0d, 0d)
			};
			// Formats to three decimals, e.g. a duration of 2.5 shows "2.500s".
			durationLabel.SetBinding(Label.TextProperty, new Binding("WavInfo.Duration", stringFormat: "{0:F3}s"));
			details.Children.Add(durationLabel);

			content.Children.Add(details);

			// Sits at the left of row 2 and shares that row with the remove button, which is
			// aligned to the right.
			var selectedImage = new Image
			{
				Margin = new Thickness(0d, 6d, 0d, 0d),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 24d,
				WidthRequest = 24d,
				Source = ImageSource.FromFile("the_eye_small.png")
			};
			Grid.SetRow(selectedImage, 2);
			selectedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
			content.Children.Add(selectedImage);

			var removeButton = new SfButton
			{
				Style = (Style)FindResource("sfImageButton"),
				Margin = new Thickness(0d, 6d, 0d, 0d),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 24d,
				HeightRequest = 24d
			};
			Grid.SetRow(removeButton, 2);
			// Binds to the palette item's own RemoveCommand, so each card removes itself.
			removeButton.SetBinding(SfButton.CommandProperty, new Binding("RemoveCommand"));
			removeButton.SetValue(SfButton.ImageSizeProperty, 18d);
			removeButton.SetValue(SfButton.BackgroundProperty, FindResource("DarkRedPanel"));
			removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
			// The cast shows that the translate extension yields a binding rather than a fixed
			// string, so the hint and the tooltip are bound values.
			removeButton.SetBinding(SemanticProperties.HintProperty,
				((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));
			removeButton.SetBinding(ToolTipProperties.TextProperty,
				((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));

			// The glyph is cast to string, so the "compareRemove" resource must hold a string or
			// be missing.
			var removeIcon = new FontImageSource
			{
				FontFamily = "FA",
				Glyph = (string)FindResource("compareRemove"),
				Color = Colors.GhostWhite,
				Size = 32d
			};
			removeButton.SetValue(SfButton.ImageSourceProperty, removeIcon);
			content.Children.Add(removeButton);

			itemGrid.Children.Add(content);
			return itemGrid;
		});
	}

	/// <summary>
	/// Looks up a resource in the view's resources, then in the application's resources.
	/// </summary>
	/// <param name="key">Resource key.</param>
	private object FindResource(string key)
	{
		// The view's own resources take precedence over the application's. Null is returned when
		// neither has the key.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}

	/// <summary>
	/// Read through the shared view model on every access, so each handler acts on whichever
	/// session is current.
	/// </summary>
	private static WavStudioSession Session => CommonObjectService.ViewModel.WavStudio.Session;

	/// <summary>
	/// Lays out the slots and the palette on first show (the tempo setter builds both), then lists
	/// the connected folder's WAVs.
	/// </summary>
	private void WavStudioPage_Loaded(object sender, EventArgs e)
	{
		// Assigning the tempo to itself runs its setter. The null check limits this to the first
		// load, while WavSlots has not been built.
		if (Session.WavSlots == null) Session.Tempo = Session.Tempo;
		// Runs on every load, so the WAV list is re-read each time the studio is shown.
		Session.RefreshWavsCommand.Execute(null);
	}

	/// <summary>
	/// Stops any playback when the studio leaves the screen.
	/// </summary>
	private void WavStudioPage_Unloaded(object sender, EventArgs e) => Session.WavFile.StopAudio();

	/// <summary>
	/// Any context that is not a PaletteItem gives null, which clears the selection.
	/// </summary>
	private void Palette_SelectedIndexChanged(object sender, EventArgs e) =>
		Session.SelectedPaletteItem = ((BindableObject)sender).BindingContext as PaletteItem;

	/// <summary>
	/// Same as for the palette, but for slot cards. A non-WavSlot context clears the selected slot.
	/// </summary>
	private void WavSlot_SelectedIndexChanged(object sender, EventArgs e) =>
		Session.SelectedWavSlot = ((BindableObject)sender).BindingContext as WavSlot;

	/// <summary>
	/// A palette card, or a slot holding one, hands its palette item on.
	/// </summary>
	private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
	{
		var context = ((BindableObject)sender).BindingContext;
		// A slot card yields its assigned item, and an empty slot yields null.
		var item = context as PaletteItem ?? (context as WavSlot)?.PaletteItem;
		// Cancelling stops empty slots from being dragged. Otherwise the item goes under the key
		// "PaletteItem", which is the key that DragOver and Drop check.
		if (item == null) e.Cancel = true;
		else e.Data.Properties[nameof(PaletteItem)] = item;
	}

	/// <summary>
	/// Only drags carrying that key are offered as a Copy. Any other drag gets None and cannot be
	/// dropped here.
	/// </summary>
	private void DropGestureRecognizer_DragOver(object sender, DragEventArgs e) =>
		e.AcceptedOperation = e.Data.Properties.ContainsKey(nameof(PaletteItem)) ? DataPackageOperation.Copy : DataPackageOperation.None;

	/// <summary>
	/// Dropped on a slot, the palette item fills it; dropped on another card, it moves to that card's
	/// place in the palette.
	/// </summary>
	private void DropGestureRecognizer_Drop(object sender, DropEventArgs e)
	{
		// Returns without marking the event handled when the payload is missing or is not a
		// PaletteItem.
		if (!e.Data.Properties.TryGetValue(nameof(PaletteItem), out var dragged) || dragged is not PaletteItem item) return;
		switch (((BindableObject)sender).BindingContext)
		{
			case WavSlot slot:
				// This handler does not clear the slot the drag came from. Dragging from one slot
				// to another therefore leaves the item in both.
				slot.PaletteItem = item;
				// Selects the slot that was just filled.
				Session.SelectedWavSlot = slot;
				break;
			// Dropping a card on itself is skipped. For A,B,C with A dropped on C, Move(0,2) gives
			// B,C,A.
			case PaletteItem target when target != item:
				Session.PaletteItems.Move(Session.PaletteItems.IndexOf(item), Session.PaletteItems.IndexOf(target));
				break;
		}
		// Set whenever a palette item was carried, even if the target matched neither case.
		e.Handled = true;
	}

	#region IHostedView

	/// <summary>
	/// Nothing to start here: the studio sets itself up when it is loaded.
	/// </summary>
	public Task OnActivatedAsync() => Task.CompletedTask;

	/// <summary>
	/// Updates the hosted content when the shell language changes.
	/// </summary>
	/// <param name="direction">Current shell flow direction.</param>
	public void LanguageUpdate(FlowDirection direction)
	{
		// Child elements inherit this direction, so the whole studio follows the shell's language
		// layout.
		FlowDirection = direction;
	}

	#endregion IHostedView

    /// <summary>
    /// Item template of a wav slot: the empty bar or the assigned palette item
    /// </summary>
    private DataTemplate CreateSlotItemTemplate()
    {
        // The factory runs once per slot, and the card's BindingContext is its WavSlot. Gestures
        // use the same handlers as palette cards.
        return new DataTemplate(() =>
        {
            var itemGrid = new Grid { Padding = new Thickness(1), AutomationId = "slotsListItem" };

            var tap = new TapGestureRecognizer();
            tap.Tapped += WavSlot_SelectedIndexChanged;
            itemGrid.GestureRecognizers.Add(tap);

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
            // Visible only when the slot has no palette item. This grid and the assigned-item grid
            // below are never shown together.
            slotGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPaletteItem", converter: new InvertedBoolConverter()));

            var slotBorder = new Border();
            slotBorder.SetValue(VisualElement.StyleProperty, FindResource("slotviewBorder"));
            // The slot's own colour, as opposed to the assigned item's colour used further down.
            slotBorder.SetBinding(VisualElement.BackgroundProperty, new Binding("BackgroundColor"));
            slotBorder.HorizontalOptions = LayoutOptions.Fill;
            slotBorder.VerticalOptions = LayoutOptions.Fill;
            slotBorder.StrokeThickness = 2;
            slotBorder.Margin = new Thickness(0);

            var slotContent = new Grid();
            var barLabel = new Label { TextColor = Colors.Black, Padding = new Thickness(6) };
            // Bar 3 shows as "Bar 3".
            barLabel.SetBinding(Label.TextProperty, new Binding("BarNumber", stringFormat: "Bar {0}"));
            slotContent.Children.Add(barLabel);

            var nameLabel = new Label
            {
                TextColor = Colors.Black,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(6)
            };
            // The slot's own name, shown at the top right of the empty slot.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            slotContent.Children.Add(nameLabel);

            slotBorder.Content = slotContent;
            slotGrid.Children.Add(slotBorder);
            itemGrid.Children.Add(slotGrid);

            // assigned palette item
            var paletteItemGrid = new Grid { StyleId = "paletteItemGrid" };
            // Shown only when a palette item is assigned, and it binds through PaletteItem for all
            // of its values.
            paletteItemGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPaletteItem"));

            var paletteBorder = new Border();
            paletteBorder.SetValue(VisualElement.StyleProperty, FindResource("slotviewBorder"));
            // Takes its colour from the assigned palette item, so a filled slot matches the colour
            // of its palette card.
            paletteBorder.SetBinding(VisualElement.BackgroundProperty, new Binding("PaletteItem.BackgroundColor"));
            paletteBorder.HorizontalOptions = LayoutOptions.Fill;
            paletteBorder.VerticalOptions = LayoutOptions.Fill;
            paletteBorder.StrokeThickness = 1;
            paletteBorder.Stroke = Brush.Black;
            paletteBorder.Padding = new Thickness(0);
            paletteBorder.Margin = new Thickness(0);

            // Shade layer placed between the coloured border and the content. Its background is
            // the "BlackOpacityPoint01" resource.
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
            // With the separator and RemainingBeats below, this reads bars/beats as on palette
            // cards, e.g. "4/2".
            totalBarsLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.TotalBars"));
            detailsStack.Children.Add(totalBarsLabel);

            detailsStack.Children.Add(new Label { Text = "/", FontSize = 11, TextColor = Colors.Black });

            var remainingBeatsLabel = new Label { FontSize = 11, TextColor = Colors.Black };
            remainingBeatsLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.RemainingBeats"));
            detailsStack.Children.Add(remainingBeatsLabel);

            var durationLabel = new Label { FontSize = 11, TextColor = Colors.Black, Margin = new Thickness(6, 0, 0, 0) };
            // Same three-decimal format as on palette cards, e.g. 2.5 gives "2.500s".
            durationLabel.SetBinding(Label.TextProperty, new Binding("PaletteItem.WavInfo.Duration", stringFormat: "{0:F3}s"));
            detailsStack.Children.Add(durationLabel);

            infoStack.Children.Add(detailsStack);
            paletteContent.Children.Add(infoStack);

            var removeButton = new SfButton();
            removeButton.SetValue(VisualElement.StyleProperty, FindResource("sfImageButton"));
            removeButton.HorizontalOptions = LayoutOptions.End;
            removeButton.VerticalOptions = LayoutOptions.End;
            removeButton.Margin = new Thickness(3);
            // The context here is the WavSlot, so this runs the slot's RemoveCommand rather than
            // the palette item's.
            removeButton.SetBinding(SfButton.CommandProperty, new Binding("RemoveCommand"));
            removeButton.WidthRequest = 22;
            removeButton.HeightRequest = 22;
            removeButton.SetValue(SfButton.BackgroundProperty, FindResource("DarkRedPanel"));
            removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
            removeButton.SetBinding(SemanticProperties.HintProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));
            removeButton.SetBinding(ToolTipProperties.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));

            var removeIcon = new FontImageSource { FontFamily = "FA" };
            // Set through SetValue without a cast, unlike the palette template's direct Glyph
            // assignment.
            removeIcon.SetValue(FontImageSource.GlyphProperty, FindResource("compareRemove"));
            removeIcon.Color = Colors.GhostWhite;
            removeIcon.Size = 32;
            removeButton.ImageSource = removeIcon;

            paletteContent.Children.Add(removeButton);
            shadeBorder.Content = paletteContent;
            // Nesting order is colour border, then shade, then content, so the shade covers the
            // colour beneath the labels.
            paletteBorder.Content = shadeBorder;
            paletteItemGrid.Children.Add(paletteBorder);
            itemGrid.Children.Add(paletteItemGrid);

            // selection mark
            var selectedImage = new Image();
            // Added last so it draws above both grids, at the slot's bottom-left when the slot is
            // selected.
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

    private sealed partial class HelperModel
    {
    }

    private sealed partial class ho
    {
        public ho() { }
    }

    private sealed partial class hp;
}

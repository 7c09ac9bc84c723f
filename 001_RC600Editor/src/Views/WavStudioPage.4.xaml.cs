using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

/// <summary>
/// Content page hosting the Wav studio workspace.
/// </summary>
public partial class WavStudioPage : ContentView, IHostedView
{
	/// <summary>
	/// Builds the template that renders one palette entry.
	/// </summary>
	private DataTemplate CreatePaletteItemTemplate()
	{
		// The factory runs once per realized item. Each item therefore gets its own gesture
		// recognizers, while every handler is shared at page level and has to find its item from
		// the sender.
		return new DataTemplate(() =>
		{
			var itemGrid = new Grid
			{
				Padding = new Thickness(0d),
				AutomationId = "paletteListItem"
			};
			itemGrid.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);

			var tap = new TapGestureRecognizer();
			tap.Tapped += Palette_SelectedIndexChanged;
			itemGrid.GestureRecognizers.Add(tap);

			// One grid serves as both drag source and drop target, which lets cards be dropped
			// onto one another to reorder them.
			var drag = new DragGestureRecognizer
			{
				AutomationId = "paletteListItem",
				CanDrag = true
			};
			drag.DragStarting += DragGestureRecognizer_DragStarting;
			itemGrid.GestureRecognizers.Add(drag);

			var drop = new DropGestureRecognizer
			{
				AutomationId = "paletteListItem",
				AllowDrop = true
			};
			drop.Drop += DropGestureRecognizer_Drop;
			drop.DragOver += DropGestureRecognizer_DragOver;
			itemGrid.GestureRecognizers.Add(drop);

			// The frame is added before the content grid, so it draws behind the labels. Its
			// background comes from the item's BackgroundBrush.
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

			// The name and level labels both sit in row 0, column 0. The level label's End
			// alignment pushes it to the right edge, so the two share one line without a second
			// column.
			var nameLabel = new Label { Style = (Style)FindResource("palleteItemLabel") };
			Grid.SetRow(nameLabel, 0);
			Grid.SetColumn(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			content.Children.Add(nameLabel);

			var levelLabel = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				Style = (Style)FindResource("palleteItemLabel")
			};
			Grid.SetRow(levelLabel, 0);
			Grid.SetColumn(levelLabel, 0);
			levelLabel.SetBinding(Label.TextProperty, new Binding("PlayLevel"));
			content.Children.Add(levelLabel);

			// Row 1 under the name row. The stack runs tempo, bars, "/", beats, then duration; its
			// left margins set the spacing, so the order of adds is the order shown.
			var details = new HorizontalStackLayout();
			Grid.SetRow(details, 1);
			Grid.SetColumn(details, 0);

			var tempoLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel")
			};
			tempoLabel.SetBinding(Label.TextProperty, new Binding("Tempo", stringFormat: "{0}bpm"));
			details.Children.Add(tempoLabel);

			var barsLabel = new Label
			{
				FontSize = 11d,
				Style = (Style)FindResource("palleteItemLabel"),
				Margin = new Thickness(6d, 0d, 0d, 0d)
			};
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
			// This binds through WavInfo, so an item whose WavInfo is null shows no duration. The
			// value is shown to three decimals, so 2.5 renders as "2.500s".
			durationLabel.SetBinding(Label.TextProperty, new Binding("WavInfo.Duration", stringFormat: "{0:F3}s"));
			details.Children.Add(durationLabel);

			content.Children.Add(details);

			var selectedImage = new Image
			{
				Margin = new Thickness(0d, 6d, 0d, 0d),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 24d,
				WidthRequest = 24d,
				Source = ImageSource.FromFile("the_eye_small.png")
			};
			// The selection marker and the remove button share row 2, separated only by Start and
			// End alignment. The marker is visible only while IsSelected is true.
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
			removeButton.SetBinding(SfButton.CommandProperty, new Binding("RemoveCommand"));
			removeButton.SetValue(SfButton.ImageSizeProperty, 18d);
			removeButton.SetValue(SfButton.BackgroundProperty, FindResource("DarkRedPanel"));
			removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
			// TranslateExtension is used as a markup extension from code, so ProvideValue is
			// called with a null service provider. The resulting binding drives both the hint and
			// the tooltip, which then follow the current language.
			removeButton.SetBinding(SemanticProperties.HintProperty,
				((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));
			removeButton.SetBinding(ToolTipProperties.TextProperty,
				((IMarkupExtension<BindingBase>)new TranslateExtension { Name = "GENERAL_TERM_REMOVE" }).ProvideValue(null));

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
		// View resources take precedence over application resources. A missing key returns null,
		// so the Style casts at the call sites yield a null style and the string cast yields a
		// null glyph.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}

	#region IHostedView

	/// <summary>
	/// Updates the hosted content when the shell language changes.
	/// </summary>
	/// <param name="direction">Current shell flow direction.</param>
	public void LanguageUpdate(FlowDirection direction)
	{
		// Only the flow direction is applied here. Translated text follows through its bindings.
		FlowDirection = direction;
	}

	#endregion IHostedView
}

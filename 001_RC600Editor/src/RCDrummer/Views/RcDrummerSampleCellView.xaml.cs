namespace RC600_Editor.RCDrummer.Views;

using RC600_Editor.RCDrummer.Classes;

public partial class InstrumentRowCellView : ContentView
{
	private static object LoadInstrumentRowTemplate()
	{
		// Matches the fixed 8-unit first column.
		var categoryStripe = new BoxView { WidthRequest = 8, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, CornerRadius = 2 };
		Grid.SetColumn(categoryStripe, 0);
		categoryStripe.SetBinding(BoxView.ColorProperty, static (RcDrumInstrument instrument) => instrument.CategoryColor);

		// The fixed width keeps the Auto column equal across rows, so names line up.
		var categoryLabel = new Label { FontSize = 10, VerticalOptions = LayoutOptions.Center, WidthRequest = 56 };
		Grid.SetColumn(categoryLabel, 1);
		categoryLabel.SetBinding(Label.TextProperty, static (RcDrumInstrument instrument) => instrument.Category);
		categoryLabel.SetBinding(Label.TextColorProperty, static (RcDrumInstrument instrument) => instrument.CategoryColor);

		var nameLabel = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
		Grid.SetColumn(nameLabel, 2);
		nameLabel.SetBinding(Label.TextProperty, static (RcDrumInstrument instrument) => instrument.Name);
		// Gray950 in light theme, Gray200 in dark; both are looked up once, when the template is
		// built.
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
	/// Gives null when there is no current application, the key is missing, or the entry is not a
	/// Color.
	/// </summary>
	private static Color GetResourceColor(string key) =>
		Application.Current?.Resources.TryGetValue(key, out var value) == true && value is Color color ? color : null;
}

/*
 * Shows a filtered list below a header row that holds an optional picker and a search entry. Each
 * change of ItemsSource or of the entry's text runs Filter, which rebuilds the shown list and
 * gives it to the inner CollectionView; that same list decides which rows are shaded. The picker
 * does nothing to the list itself: its new index only goes to the bound
 * SortingComboSelectedIndexChanged command.
 */
using System.Collections;
using System.Windows.Input;

namespace RC600_Editor.Controls;

/// <summary>
/// A list with a picker (Combo) and a search entry above it: the entry's text keeps only the items
/// whose text holds it; a change of the picker runs SortingComboSelectedIndexChanged with its index.
/// </summary>
public class SearchCollectionView : ContentView
{
	public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SearchCollectionView),
		propertyChanged: (b, o, n) => ((SearchCollectionView)b).Filter());
	public static readonly BindableProperty PickerItemTemplateProperty = BindableProperty.Create(nameof(PickerItemTemplate), typeof(DataTemplate), typeof(SearchCollectionView));
	public static readonly BindableProperty UseBackgroundStripesProperty = BindableProperty.Create(nameof(UseBackgroundStripes), typeof(bool), typeof(SearchCollectionView), false);
	/// <summary>
	/// Copied to the inner entry on every change, since the entry itself is private.
	/// </summary>
	public static readonly BindableProperty SearchEntryItemPlaceholderTextProperty = BindableProperty.Create(nameof(SearchEntryItemPlaceholderText), typeof(string), typeof(SearchCollectionView),
		propertyChanged: (b, o, n) => ((SearchCollectionView)b).searchEntry.Placeholder = (string)n);
	public static readonly BindableProperty SortingComboSelectedIndexChangedProperty = BindableProperty.Create(nameof(SortingComboSelectedIndexChanged), typeof(ICommand), typeof(SearchCollectionView));

	public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
	public DataTemplate PickerItemTemplate { get => (DataTemplate)GetValue(PickerItemTemplateProperty); set => SetValue(PickerItemTemplateProperty, value); }
	public bool UseBackgroundStripes { get => (bool)GetValue(UseBackgroundStripesProperty); set => SetValue(UseBackgroundStripesProperty, value); }
	public string SearchEntryItemPlaceholderText { get => (string)GetValue(SearchEntryItemPlaceholderTextProperty); set => SetValue(SearchEntryItemPlaceholderTextProperty, value); }
	public ICommand SortingComboSelectedIndexChanged { get => (ICommand)GetValue(SortingComboSelectedIndexChangedProperty); set => SetValue(SortingComboSelectedIndexChangedProperty, value); }

	public ItemSizingStrategy ItemSizingStrategy { get => list.ItemSizingStrategy; set => list.ItemSizingStrategy = value; }

	/// <summary>
	/// The picker shown left of the search entry.
	/// </summary>
	public Picker Combo
	{
		get => combo;
		set
		{
			// The old picker is unhooked and taken out of the header before the new one goes into
			// column 0, so only one picker sits there and raises index changes.
			if (combo != null)
			{
				combo.SelectedIndexChanged -= Combo_SelectedIndexChanged;
				header.Remove(combo);
			}
			combo = value;
			if (combo == null)
				return;
			combo.SelectedIndexChanged += Combo_SelectedIndexChanged;
			header.Add(combo, 0);
		}
	}

	/// <summary>
	/// The picker's index when the view is set up.
	/// </summary>
	public int DefaultPickerIndex
	{
		get => defaultPickerIndex;
		set
		{
			defaultPickerIndex = value;
			if (combo != null)
				combo.SelectedIndex = value;
		}
	}

	Picker combo;
	int defaultPickerIndex;
	readonly Entry searchEntry = new() { StyleId = "SearchEntry" };
	readonly Grid header = new() { ColumnDefinitions = { new(GridLength.Auto), new(GridLength.Star) }, ColumnSpacing = 10 };
	readonly CollectionView list = new() { SelectionMode = SelectionMode.Single };
	/// <summary>
	/// The filtered items in their shown order; row striping reads positions from it.
	/// </summary>
	List<object> shown = [];

	public SearchCollectionView()
	{
		header.Add(searchEntry, 1);
		searchEntry.TextChanged += (s, e) => Filter();
		// Each row comes from PickerItemTemplate; with stripes on, every second shown row is shaded.
		list.ItemTemplate = new DataTemplate(() =>
		{
			var row = new ContentView();
			row.BindingContextChanged += (s, e) =>
			{
				// A row's content is made once, on its first binding context, and kept when the
				// row is bound to another item.
				row.Content ??= PickerItemTemplate?.CreateContent() as View ?? new Label { Text = row.BindingContext?.ToString() };
				// Stripes follow the position in the filtered list, not in ItemsSource: items at
				// shown index 1, 3, 5 and so on get black at 4% alpha, and an item listed twice
				// takes its first position.
				row.BackgroundColor = UseBackgroundStripes && shown.IndexOf(row.BindingContext) % 2 == 1 ? Color.FromRgba(0, 0, 0, 0.04) : null;
			};
			return row;
		});
		Content = new Grid { RowDefinitions = { new(GridLength.Auto), new(GridLength.Star) }, RowSpacing = 6, Children = { header } };
		((Grid)Content).Add(list, 0, 1);
	}

	void Combo_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Nothing runs without a command or when it refuses the index; the index is the parameter
		// of both the check and the run.
		if (SortingComboSelectedIndexChanged is { } command && command.CanExecute(combo.SelectedIndex))
			command.Execute(combo.SelectedIndex);
	}

	void Filter()
	{
		var text = searchEntry.Text;
		// Matching is an ordinal, case-insensitive substring test on ToString: "sn" keeps "Snare"
		// and drops "Kick"; empty text keeps everything, and null items match only then.
		shown = ItemsSource == null ? [] : ItemsSource.Cast<object>()
			.Where(item => string.IsNullOrEmpty(text) || (item?.ToString() ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
		list.ItemsSource = shown;
	}
}

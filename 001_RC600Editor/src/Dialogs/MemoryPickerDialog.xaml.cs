using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using RC600_Editor.Classes;

namespace RC600_Editor.Dialogs;

/// <summary>
/// Pop-up used to pick a memory location, either from the list of all
/// known locations, from the recently used ones, or by typing a name
/// into the prompt entry. The caller invokes <see cref="ShowAsync"/>;
/// the returned <see cref="BpmResult"/> indicates whether the user
/// accepted (and, in that case, the name to use) or cancelled.
/// </summary>
public partial class MemoryPickerDialog : SfPopup
{
	/// <summary>
	/// Recently used memory locations, shown in the right column.
	/// </summary>
	public List<RcFile> Recents { get; set; } = new();

	/// <summary>
	/// All known memory locations on the device, shown in the left column.
	/// </summary>
	public List<RcFile> Locations { get; set; } = new();

	/// <summary>
	/// Optional message shown above the lists.
	/// </summary>
	public string Message { get; set; }

	/// <summary>
	/// Memory location selected in the list of all locations.
	/// </summary>
	public RcFile SelectedLocation { get; set; }

	BpmResult result;

	SfListView listViewLocations;
	SfListView listViewRecents;

	public MemoryPickerDialog()
	{
		InitializeComponent();
		BindingContext = this;
		ContentTemplate = CreateContentTemplate();

		// Rebuild the recent list whenever the stored recent locations change.
		ApplicationSettings.Instance.RecentMemoryLocations.CollectionChanged += (s, e) => RefreshRecents();

		// Keep the Locations column in sync with the known-file list.
		var prop = typeof(DeviceFilelistBase).GetProperty("CurrentLocations");
		// The handler is only attached when DeviceFilelistBase declares CurrentLocations, so a
		// missing property leaves the column filled only on load.
		if (prop != null)
		{
			((INotifyPropertyChanged)DeviceFileList.Instance).PropertyChanged += (s, e) =>
			{
				// Other property changes, or a null list, leave the current column untouched.
				if (e.PropertyName == "CurrentLocations"
					&& DeviceFileList.Instance?.CurrentLocations != null)
				{
					RefreshLocations();
				}
			};
		}
	}

	/// <summary>
	/// Shows the dialog and returns the chosen BpmResult once it is closed.
	/// </summary>
	public async Task<BpmResult> ShowAsync()
	{
		// A fresh result per call, so a previous acceptance or cancellation does not carry over;
		// closing the pop-up any other way leaves IsCancelled unset and Value empty.
		result = new BpmResult();
		var closed = new TaskCompletionSource<bool>();
		// The handler detaches itself on the first close so later closes of this pop-up cannot
		// complete an awaited task from an earlier call.
		void OnClosed(object sender, System.EventArgs e)
		{
			Closed -= OnClosed;
			// TrySetResult tolerates a second Closed raise without throwing.
			closed.TrySetResult(true);
		}
		Closed += OnClosed;
		Show();
		// Without the captured context, code after ShowAsync may resume off the UI thread.
		await closed.Task
			.ConfigureAwait(false);
		return result;
	}

	void listViewLocations_Loaded(object sender, ListViewLoadedEventArgs e)
	{
		RefreshLocations();
	}

	void OkButton_Clicked(object sender, System.EventArgs e)
	{
		// An empty entry yields an empty name rather than a null reference.
		var text = PromptEntry.Text ?? "";
		// Truncation runs before trimming, so trailing spaces exposed by the cut are also removed
		// and the name never exceeds MaxNameLength.
		text = RcDescription.TruncateSafe(text, RcDescription.MaxNameLength);
		text = text.TrimEnd();
		result.Value = text.Encode();
		Hide();
	}

	void CancelButton_Clicked(object sender, System.EventArgs e)
	{
		result.IsCancelled = true;
		Hide();
	}

	/// <summary>
	/// Recents is replaced by a new list, not edited in place, so raising the change notification
	/// makes the bound list view reload it.
	/// </summary>
	void RefreshRecents()
	{
		var recents = new List<RcFile>();

		foreach(var rc in ApplicationSettings.Instance.RecentMemoryLocations)
		{
			recents.Add(rc);
		}

		Recents = recents;
		OnPropertyChanged(nameof(Recents));
		
		// Both refresh methods end by selecting their first item and copying its description into
		// the entry, so whichever ran last decides the preset name; with no items the previous
		// selection and text stay.
		if (Recents.Count > 0)
		{
			// The list views exist only once the content template has been built, so this can
			// still be null.
			if (listViewLocations != null)
			{
				// This sets the locations list's selection to a recent item, which may not be one
				// of Locations.
				listViewLocations.SelectedItem = Recents[0];
			}
			SelectedLocation = Recents[0];
			PromptEntry.Text = Recents[0].Description;
		}
	}

	void RefreshLocations()
	{
		var locations = new List<RcFile>();

		if (DeviceFileList.Instance?.CurrentLocations != null)
		{
			foreach(var rc in DeviceFileList.Instance.CurrentLocations)
			{
				locations.Add(rc);
			}
		}

		Locations = locations;
		OnPropertyChanged(nameof(Locations));

		if (Locations.Count > 0)
		{
			if (listViewLocations != null)
			{
				listViewLocations.SelectedItem = Locations[0];
			}
			SelectedLocation = Locations[0];
			PromptEntry.Text = Locations[0].Description;
		}
	}

	DataTemplate CreateContentTemplate()
	{
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)
				},
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(12, 6)
			};

			var messageLabel = new Label
			{
				Padding = new Thickness(6),
				LineBreakMode = LineBreakMode.WordWrap,
				Style = GetStyle("PopupContentLabelStyle"),
				HorizontalTextAlignment = TextAlignment.Center,
				LineHeight = 1.2
			};
			messageLabel.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
			grid.Add(messageLabel, 0, 0);

			var listsGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star)
				},
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(new GridLength(340))
				}
			};

			var promptPresenter = new ContentPresenter();
			promptPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(PromptEntry), source: this));
			listsGrid.Add(promptPresenter, 0, 0);

			// The list views are stored in fields each time the template runs, so the refresh
			// methods address the most recently built ones.
			listViewLocations = new SfListView
			{
				ItemSpacing = new Thickness(1),
				ItemSize = 40,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			listViewLocations.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(Locations), source: this));
			listViewLocations.SetBinding(SfListView.SelectedItemProperty, new Binding(nameof(SelectedLocation), source: this));
			listViewLocations.Loaded += listViewLocations_Loaded;
			listViewLocations.ItemTemplate = CreateLocationItemTemplate();
			listsGrid.Add(listViewLocations, 0, 1);

			var separator = new BoxView
			{
				Margin = new Thickness(3),
				WidthRequest = 2,
				Color = Color.FromRgb(73, 69, 78),
				Opacity = 0.7,
				HorizontalOptions = LayoutOptions.Fill
			};
			listsGrid.Add(separator, 1, 0);
			// The separator spans both rows so it divides the heading row as well as the lists.
			Grid.SetRowSpan(separator, 2);

			var recentsLabel = new Label
			{
				Text = "Recent memory locations",
				Style = GetStyle("PopupContentLabelStyle"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Opacity = 0.7
			};
			listsGrid.Add(recentsLabel, 2, 0);

			listViewRecents = new SfListView
			{
				ItemSpacing = new Thickness(1),
				ItemSize = 40,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			listViewRecents.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(Recents), source: this));
			listViewRecents.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Extended;
			listViewRecents.ItemTemplate = CreateRecentItemTemplate();
			listsGrid.Add(listViewRecents, 2, 1);

			grid.Add(listsGrid, 0, 1);
			return grid;
		});
	}

	Style GetStyle(string key)
	{
		// A key in the pop-up's own resources takes precedence over the application's; a value
		// that is not a Style yields null.
		if (Resources.TryGetValue(key, out var value)
			|| (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
		{
			return value as Style;
		}
		return null;
	}
}

/*
 * Shows a Syncfusion pop-up where the user picks a memory location from the connected drive, or
 * types a name, and returns the choice as a BpmResult. The parameterless constructor builds the
 * resources and templates, swaps in a two-column content template and subscribes to drive changes.
 * The locations list's Loaded event does the first fill through RefreshRecents and then
 * RefreshLocations. ShowAsync waits for the pop-up's Closed event, and the OK and Cancel paths
 * write the shared result field before hiding. A second constructor instead fills DisplayRows from
 * a list of BPM values and tracks a selected memory index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using RC600_Editor.Converters;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.Dialogs;

/// <summary>
/// Pop-up used to pick a memory location, either from the list of all
/// known locations, from the recently used ones, or by typing a name
/// into the prompt entry. The caller invokes <see cref="ShowAsync"/>;
/// the returned <see cref="BpmResult"/> indicates whether the user
/// accepted (and, in that case, the name to use) or cancelled.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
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

	/// <summary>
	/// Replaced by ShowAsync on every call; OkButton_Clicked and CancelButton_Clicked fill it in
	/// before hiding, so it must exist before either runs.
	/// </summary>
	BpmResult result;

	/// <summary>
	/// Set to this in InitializeComponent and used as the explicit binding source for the
	/// code-built styles and templates.
	/// </summary>
	MemoryPickerDialog instance;

	/// <summary>
	/// Assigned each time the content template is instantiated, so it stays null until then; the
	/// refresh methods check for that.
	/// </summary>
	SfListView listViewLocations;
	SfListView listViewRecents;

	public MemoryPickerDialog()
	{
		// Must run first: it adds EntryStyle to Resources, which the PromptEntry line below reads.
		// It also sets a content template, which the next-but-one line replaces.
		InitializeComponent();
		// Bindings without an explicit source resolve against the dialog's own properties.
		BindingContext = this;
		ContentTemplate = CreateContentTemplate();

		PromptEntry = new Entry { Style = (Style)Resources["EntryStyle"] };
		// Both commands route through the click handlers, so footer buttons and direct clicks
		// share one path for setting result.
		AcceptCommand = new Command(() => OkButton_Clicked(this, System.EventArgs.Empty));
		DeclineCommand = new Command(() => CancelButton_Clicked(this, System.EventArgs.Empty));

		// The connected drive's memories and recent memories fill the columns; without a drive
		// both stay empty.
		var drive = CommonObjectService.ConnectedDrive;
		// Returning early skips both subscriptions, so the lists fill only when the locations list
		// loads.
		if (drive == null)
			return;

		// Rebuild the recent list whenever the stored recent locations change.
		drive.Recents.CollectionChanged += (s, e) => RefreshRecents();

		// Keep the Locations column in sync with the known-file list.
		var prop = typeof(RcDrive).GetProperty(nameof(RcDrive.MemoryCollection));
		// The handler is only attached when RcDrive declares MemoryCollection, so a
		// missing property leaves the column filled only on load.
		if (prop != null)
		{
			((INotifyPropertyChanged)drive).PropertyChanged += (s, e) =>
			{
				// Reads the currently connected drive rather than the captured one, and ignores
				// notifications for other properties or a null collection.
				if (e.PropertyName == nameof(RcDrive.MemoryCollection)
					&& CommonObjectService.ConnectedDrive?.MemoryCollection != null)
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
		// A fresh result per call means a dialog shown again starts with no earlier value or
		// cancel flag.
		result = new BpmResult();
		var closed = new TaskCompletionSource<bool>();
		// Detaches itself so repeated ShowAsync calls don't stack handlers; TrySetResult tolerates
		// a second Closed event.
		void OnClosed(object sender, System.EventArgs e)
		{
			Closed -= OnClosed;
			closed.TrySetResult(true);
		}
		Closed += OnClosed;
		Show();
		// ConfigureAwait(false) lets the continuation resume off the UI thread, so callers
		// touching UI after the await may need to marshal back.
		await closed.Task
			.ConfigureAwait(false);
		return result;
	}

	void listViewLocations_Loaded(object sender, ListViewLoadedEventArgs e)
	{
		// Recents run first and locations second, so when both lists have items the first location
		// ends up as the selection and entry text.
		RefreshRecents();
		RefreshLocations();
	}

	void OkButton_Clicked(object sender, System.EventArgs e)
	{
		// A null entry becomes empty text, which is then truncated, trimmed and encoded like any
		// name.
		var text = PromptEntry.Text ?? "";
		text = RcDescription.TruncateSafe(text, RcDescription.MaxNameLength);
		// Trimming after truncation removes spaces exposed by the cut; for example, a name cut to
		// "ABC " is stored as "ABC".
		text = text.TrimEnd();
		result.Value = text.Encode();
		Hide();
	}

	void CancelButton_Clicked(object sender, System.EventArgs e)
	{
		result.IsCancelled = true;
		Hide();
	}

	void Button_Clicked(object sender, System.EventArgs e)
	{
		// The clicked chip's memory becomes the selection, and its name fills the entry.
		if (sender is BindableObject { BindingContext: RcFile rc })
		{
			SelectedLocation = rc;
			// Overwrites anything typed, so the OK path then stores this memory's name.
			PromptEntry.Text = rc.Name;
		}
	}

	void DeclineButton_Loaded(object sender, System.EventArgs e)
	{
		(sender as SfButton)?.Focus();
	}

	void DeclineButton_Focused(object sender, FocusEventArgs e)
	{
		// Thickness 3 while focused and 0 when unfocused gives the decline button a visible focus
		// ring through its bound stroke.
		DeclineButtonStrokeThickness = 3;
	}

	void DeclineButton_Unfocused(object sender, FocusEventArgs e)
	{
		DeclineButtonStrokeThickness = 0;
	}

	void RefreshRecents()
	{
		var recents = new List<RcFile>();

		// A missing drive yields an empty list, leaving the previous selection and entry text
		// untouched.
		foreach(var rc in CommonObjectService.ConnectedDrive?.Recents ?? [])
		{
			recents.Add(rc);
		}

		// A new list is assigned and PropertyChanged raised, because List<T> sends no change
		// notifications to the bound SfListView.
		Recents = recents;
		OnPropertyChanged(nameof(Recents));
		
		if (Recents.Count > 0)
		{
			if (listViewLocations != null)
			{
				// Selects the first recent item in the locations list, not the recents list.
				listViewLocations.SelectedItem = Recents[0];
			}
			SelectedLocation = Recents[0];
			PromptEntry.Text = Recents[0].Name;
		}
	}

	void RefreshLocations()
	{
		var locations = new List<RcFile>();

		if (CommonObjectService.ConnectedDrive?.MemoryCollection != null)
		{
			foreach(var rc in CommonObjectService.ConnectedDrive.MemoryCollection)
			{
				locations.Add(rc);
			}
		}

		// Same replace-and-notify pattern as RefreshRecents; an empty or missing collection clears
		// the column without changing the selection.
		Locations = locations;
		OnPropertyChanged(nameof(Locations));

		if (Locations.Count > 0)
		{
			if (listViewLocations != null)
			{
				listViewLocations.SelectedItem = Locations[0];
			}
			SelectedLocation = Locations[0];
			PromptEntry.Text = Locations[0].Name;
		}
	}

	DataTemplate CreateContentTemplate()
	{
		return new DataTemplate(() =>
		{
			// Row 0 holds the message; row 1 holds a three-column grid with the entry above the
			// locations, a separator, and a label above the recents.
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

			// A ContentView, not a ContentPresenter: inside the pop-up a presenter takes the pop-up's
			// own content as its templated parent's and drops the entry.
			var promptPresenter = new ContentView();
			promptPresenter.SetBinding(ContentView.ContentProperty, new Binding(nameof(PromptEntry), source: this));
			listsGrid.Add(promptPresenter, 0, 0);

			listViewLocations = new SfListView
			{
				ItemSpacing = new Thickness(1),
				ItemSize = 40,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			// ItemsSource is rebound on every refresh because the refresh methods replace the
			// whole list and raise PropertyChanged.
			listViewLocations.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(Locations), source: this));
			listViewLocations.SetBinding(SfListView.SelectedItemProperty, new Binding(nameof(SelectedLocation), source: this));
			// The first fill waits for this Loaded event, when the list view exists to receive a
			// selection.
			listViewLocations.Loaded += listViewLocations_Loaded;
			listViewLocations.ItemTemplate = CreateMemoryChipTemplate();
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
			// Spanning both rows runs the separator the full height between the two columns.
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
			// Extended selection lets several recent chips be selected at once, unlike the
			// locations list.
			listViewRecents.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Extended;
			listViewRecents.ItemTemplate = CreateFileChipTemplate();
			listsGrid.Add(listViewRecents, 2, 1);

			grid.Add(listsGrid, 0, 1);
			return grid;
		});
	}

	Style GetStyle(string key)
	{
		// Looks in the dialog's own resources first, then the application's; a missing key or a
		// non-Style value gives null.
		if (Resources.TryGetValue(key, out var value)
			|| (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
		{
			return value as Style;
		}
		return null;
	}

	public bool Result { get; private set; } = false;
	public Entry PromptEntry { get; set; }

	/// <summary>
	/// Builds the dialog's styles and its header, content and footer templates in code. Everything
	/// binds to instance, and the styles are added to Resources before any template or constructor
	/// line looks them up.
	/// </summary>
	private void InitializeComponent()
	{
		instance = this;

		object FindStaticResource(string key) =>
			Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

		this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
		this.SetValue(VisualElement.MinimumWidthRequestProperty, 600d);
		this.SetValue(VisualElement.HeightRequestProperty, 480d);
		this.SetValue(SfPopup.FooterHeightProperty, 60);
		Resources.Add("tintConverter", new TintColourToBrushConverter());

		var styles1 = new Style(typeof(SfButton));
		styles1.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowDeclineButton", source: instance) });
		styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.TextProperty, Value = new Binding("DeclineButtonText", source: instance) });
		styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, Value = new Binding("DeclineCommand", source: instance) });
		styles1.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6d) });
		styles1.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
		styles1.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
		styles1.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
		styles1.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
		styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontSizeProperty, Value = 12d });
		styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
		styles1.Setters.Add(new Setter
		{
			Property = VisualStateManager.VisualStateGroupsProperty,
			Value = new VisualStateGroupList
			{
				new VisualStateGroup
				{
					Name = "CommonStates",
					States =
					{
						new VisualState { Name = "Normal" },
						new VisualState { Name = "Disabled" },
						new VisualState { Name = "PointerOver" },
						new VisualState
						{
							Name = "Hovered",
							Setters =
							{
								new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") },
								new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow },
								new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") },
								new Setter { Property = SfButton.StrokeThicknessProperty, Value = 2d },
							},
						},
					},
				},
			},
		});
		Resources.Add("DeclineButtonStyle", styles1);

		var styles2 = new Style(typeof(global::Syncfusion.Maui.Core.SfChip));
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.CornerRadiusProperty, Value = new CornerRadius(6d) });
		styles2.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.BackgroundProperty, Value = new global::Microsoft.Maui.Controls.Internals.DynamicResource("Blue100Accent") });
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.TextColorProperty, Value = Colors.White });
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.SfChip.SelectionIndicatorColorProperty, Value = Colors.GhostWhite });
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontSizeProperty, Value = 16d });
		styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
		styles2.Setters.Add(new Setter
		{
			Property = VisualStateManager.VisualStateGroupsProperty,
			Value = new VisualStateGroupList
			{
				new VisualStateGroup
				{
					Name = "CommonStates",
					States =
					{
						new VisualState { Name = "Normal" },
						new VisualState { Name = "Disabled" },
						new VisualState { Name = "PointerOver" },
						new VisualState
						{
							Name = "Hovered",
							Setters =
							{
								new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeProperty, Value = Brush.GhostWhite },
								new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeThicknessProperty, Value = 2d },
							},
						},
					},
				},
			},
		});
		Resources.Add("AcceptButtonStyle", styles2);

		var styles3 = new Style(typeof(Entry));
		styles3.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
		styles3.Setters.Add(new Setter { Property = Entry.PlaceholderProperty, Value = "type to search..." });
		Resources.Add("EntryStyle", styles3);

		var dataTemplate1 = new DataTemplate(() =>
		{
			return new Grid
			{
				Padding = new Thickness(30, 0, 0, 30),
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star),
				},
				ColumnSpacing = 10,
				Children =
				{
					new Image
					{
						Aspect = Aspect.AspectFit,
						HorizontalOptions = LayoutOptions.Start,
						StyleId = "banner",
						VerticalOptions = LayoutOptions.Center,
						Source = "banner",
					},
				},
			};
		});
		this.SetValue(SfPopup.HeaderTemplateProperty, dataTemplate1);

		var dataTemplate2 = new DataTemplate(() =>
		{
			var collectionView = new CollectionView
			{
				ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
			};
			collectionView.SetBinding(VisualElement.IsVisibleProperty, new Binding("Items.Count", converter: new Converters.VisibilityConverter(), source: instance));

			var searchCollectionView = new global::RC600_Editor.Controls.SearchCollectionView
			{
				Combo = new Picker
				{
					ItemsSource = new[] { "ALL", "User", "Factory", "Flash", },
					SelectedIndex = 0,
				},
				DefaultPickerIndex = 0,
				ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
			};
			searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.PickerItemTemplateProperty, new Binding("BoundPickerItemsTemplate", source: instance));
			searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.ItemsSourceProperty, new Binding("BoundDialogItems", source: instance));
			searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.UseBackgroundStripesProperty, new Binding("UseBackgroundStripes", source: instance));
			searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.SearchEntryItemPlaceholderTextProperty, new Binding("SearchEntryItemPlaceholderText", source: instance));
			searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.SortingComboSelectedIndexChangedProperty, new Binding("SortingComboSelectedIndexChanged", source: instance));

			var contentGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(new GridLength(40)),
					new RowDefinition(GridLength.Star),
				},
				Children =
				{
					new Grid
					{
						Padding = new Thickness(30, 20),
						Children =
						{
							collectionView,
							new Label
							{
								HorizontalTextAlignment = TextAlignment.Center,
								Padding = new Thickness(10, 0),
								VerticalTextAlignment = TextAlignment.Center,
								FontAttributes = FontAttributes.Bold,
								HorizontalOptions = LayoutOptions.Center,
								VerticalOptions = LayoutOptions.Center,
							},
						},
					},
					new Grid
					{
						Padding = new Thickness(30, 20, 30, 30),
						Children =
						{
							searchCollectionView,
						},
					},
				},
			};
			// The search list fills the star row below the 40-pixel first row.
			contentGrid.SetRow(contentGrid.Children[1], 1);
			return contentGrid;
		});
		this.SetValue(SfPopup.ContentTemplateProperty, dataTemplate2);

		var dataTemplate3 = new DataTemplate(() =>
		{
			var declineButton = new SfButton { Style = (Style)Resources["DeclineButtonStyle"] };
			declineButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("DeclineButtonEnabled", source: instance));
			declineButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.TextProperty, new Binding("DeclineButtonText", converter: new StringUpperCaseConverter(), source: instance));
			declineButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("DeclineCommand", source: instance));

			var acceptChip = new global::Syncfusion.Maui.Core.SfChip
			{
				Style = (Style)Resources["AcceptButtonStyle"],
				Padding = new Thickness(15, 10, 15, 10),
			};
			acceptChip.SetBinding(VisualElement.IsEnabledProperty, new Binding("AcceptButtonEnabled", source: instance));
			acceptChip.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.TextProperty, new Binding("AcceptButtonText", converter: new StringUpperCaseConverter(), source: instance));
			acceptChip.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("AcceptCommand", source: instance));

			var footerGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(new GridLength(60)),
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star),
				},
				Children =
				{
					new StackLayout
					{
						Children =
						{
							new Border
							{
								BackgroundColor = Color.FromArgb("#FFFFFF"),
								Content = new Grid
								{
									ColumnDefinitions =
									{
										new ColumnDefinition(new GridLength(120)),
										new ColumnDefinition(GridLength.Star),
									},
									Padding = new Thickness(30, 20, 20, 20),
									ColumnSpacing = 10,
									Children =
									{
										declineButton,
									},
								},
								HorizontalOptions = LayoutOptions.Fill,
								Padding = new Thickness(-30, -20, -30, -30),
							},
						},
					},
					new Border
					{
						BackgroundColor = Color.FromArgb("#FFFFFF"),
						Content = new Grid
						{
							ColumnDefinitions =
							{
								new ColumnDefinition(new GridLength(120)),
								new ColumnDefinition(GridLength.Star),
							},
							Padding = new Thickness(30, 20, 20, 20),
							ColumnSpacing = 10,
							Children =
							{
								acceptChip,
							},
						},
						HorizontalOptions = LayoutOptions.Fill,
						Padding = new Thickness(-30, -20, -30, -30),
					},
				},
			};
			// The accept border takes the second column, beside the decline button, not over it.
			footerGrid.SetColumn(footerGrid.Children[1], 1);
			return footerGrid;
		});
		this.SetValue(SfPopup.FooterTemplateProperty, dataTemplate3);
	}

	/// <summary>
	/// Each location chip shows the file's StringName, shows a selection indicator from IsSelected,
	/// and sends clicks to Button_Clicked, which reads the chip's BindingContext.
	/// </summary>
	private DataTemplate CreateMemoryChipTemplate()
	{
		return new DataTemplate(() =>
		{
			var chip = new SfChip
			{
				StyleId = "chip",
				Margin = new Thickness(6, 0)
			};
			chip.SetBinding(ButtonBase.TextProperty, nameof(RcFile.StringName));
			chip.SetBinding(SfChip.ShowSelectionIndicatorProperty, nameof(RcFile.IsSelected));
			chip.Clicked += Button_Clicked;

			if (Resources.TryGetValue("AcceptButtonStyle", out var style)
				|| Application.Current?.Resources.TryGetValue("AcceptButtonStyle", out style) == true)
			{
				chip.Style = style as Style;
			}

			return chip;
		});
	}

	/// <summary>
	/// A fixed set of five slot numbers, 1 through 5.
	/// </summary>
	public IReadOnlyList<int> MemorySlots => [1, 2, 3, 4, 5];
	public ObservableCollection<BpmDisplayModel> DisplayRows { get; } = [];
	private readonly Action<int>? onMemoryRequested;
	private readonly Func<int, string>? getStorageDisplayText;

	public MemoryPickerDialog(
		IReadOnlyList<int> bpmValues,
		int currentMemoryIndex,
		Action<int>? onMemoryRequested,
		Func<int, string>? getStorageDisplayText = null,
		Func<int, decimal>? getStoredBpm = null)
	{
		// This path does not create PromptEntry or the commands; only the parameterless
		// constructor does.
		InitializeComponent();
		this.onMemoryRequested = onMemoryRequested;
		this.getStorageDisplayText = getStorageDisplayText;
		SelectedMemoryIndex = currentMemoryIndex;
		RebuildDisplayRows(bpmValues);
	}

	/// <summary>
	/// Defaults to 1. Each change raises PropertyChanged for IsMemoryLocationSelected, because that
	/// computed property has no notification of its own.
	/// </summary>
	public static readonly BindableProperty SelectedMemoryIndexProperty =
		BindableProperty.Create(nameof(SelectedMemoryIndex), typeof(int), typeof(MemoryPickerDialog), 1,
			propertyChanged: (b, o, n) =>
			{
				if (b is MemoryPickerDialog dialog)
					dialog.OnPropertyChanged(nameof(IsMemoryLocationSelected));
			});

	public int SelectedMemoryIndex
	{
		get => (int)GetValue(SelectedMemoryIndexProperty);
		set => SetValue(SelectedMemoryIndexProperty, value);
	}

	/// <summary>
	/// For example, index 0 gives false and 3 gives true.
	/// </summary>
	public bool IsMemoryLocationSelected => SelectedMemoryIndex > 0;

	/// <summary>
	/// A bindable row model, so changes to IsSelected or the heart properties reach bound views
	/// without extra notification code.
	/// </summary>
	public sealed class BpmDisplayModel : BindableObject
	{
		public static readonly BindableProperty DisplayValueProperty =
			BindableProperty.Create(nameof(DisplayValue), typeof(string), typeof(BpmDisplayModel));
		public static readonly BindableProperty ActualBpmProperty =
			BindableProperty.Create(nameof(ActualBpm), typeof(decimal), typeof(BpmDisplayModel));
		public static readonly BindableProperty IsSelectedProperty =
			BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(BpmDisplayModel), false);
		public static readonly BindableProperty ShowHeartProperty =
			BindableProperty.Create(nameof(ShowHeart), typeof(bool), typeof(BpmDisplayModel), false);
		public static readonly BindableProperty HeartGlyphProperty =
			BindableProperty.Create(nameof(HeartGlyph), typeof(string), typeof(BpmDisplayModel), string.Empty);

		public string DisplayValue { get => (string)GetValue(DisplayValueProperty); set => SetValue(DisplayValueProperty, value); }
		public decimal ActualBpm { get => (decimal)GetValue(ActualBpmProperty); set => SetValue(ActualBpmProperty, value); }
		public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
		public bool ShowHeart { get => (bool)GetValue(ShowHeartProperty); set => SetValue(ShowHeartProperty, value); }
		public string HeartGlyph { get => (string)GetValue(HeartGlyphProperty); set => SetValue(HeartGlyphProperty, value); }
	}

	private void RebuildDisplayRows(IEnumerable<int> bpmValues)
	{
		// Clearing first keeps a rebuild from appending to old rows; the ObservableCollection
		// notifies bound views of each change.
		DisplayRows.Clear();
		foreach (int bpmValue in bpmValues)
		{
			// Each int keeps its exact value; for example, 120 becomes DisplayValue "120" and
			// ActualBpm 120m, unselected.
			DisplayRows.Add(new BpmDisplayModel
			{
				DisplayValue = bpmValue.ToString(),
				ActualBpm = bpmValue,
				IsSelected = false
			});
		}
	}

	/// <summary>
	/// Unlike the local helper inside InitializeComponent, this returns null when neither
	/// dictionary has the key, so the "as" casts below yield null instead of failing.
	/// </summary>
	private object? FindStaticResource(string key) =>
		Resources.TryGetValue(key, out var value) ? value
		: Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;

	private DataTemplate CreateDeclineFooterTemplate() => new(() =>
	{
		var footerGrid = new Grid
		{
			Padding = 0,
			BackgroundColor = FindStaticResource("BlackOpacityPoint01") as Color
		};

		var buttonRow = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 6,
			Padding = 0
		};

		var declineButton = new SfButton();
		declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowDeclineButton), source: this));
		declineButton.Style = FindStaticResource("DeclineButtonStyle") as Style;
		declineButton.SetBinding(SfButton.TextProperty, new Binding(nameof(DeclineButtonText), source: this));
		declineButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(DeclineCommand), source: this));
		// The stroke thickness binding is how the focus handlers' 3 and 0 values show up on this
		// button.
		declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(DeclineButtonStrokeThickness), source: this));
		declineButton.Loaded += DeclineButton_Loaded;
		declineButton.Focused += DeclineButton_Focused;
		declineButton.Unfocused += DeclineButton_Unfocused;

		buttonRow.Children.Add(declineButton);
		footerGrid.Children.Add(buttonRow);
		return footerGrid;
	});

	private DataTemplate CreateFileChipTemplate()
	{
		return new DataTemplate(() =>
		{
			var chip = new SfChip
			{
				StyleId = "chip"
			};
			chip.SetBinding(ButtonBase.TextProperty, nameof(RcFile.StringName));
			chip.SetBinding(SfChip.ShowSelectionIndicatorProperty, nameof(RcFile.IsSelected));
			chip.Margin = new Thickness(6d, 0d);
			chip.Clicked += Button_Clicked;
			chip.Style = FindStaticResource("AcceptButtonStyle") as Style;
			// A value set directly on the chip outranks the style's background setter, so recent
			// chips show GreenPanel while keeping the rest of AcceptButtonStyle.
			chip.SetDynamicResource(ButtonBase.BackgroundProperty, "GreenPanel");
			return chip;
		});
	}
}

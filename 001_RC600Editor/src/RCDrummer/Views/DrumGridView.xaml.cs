using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumGridView : ContentView
{
    public DrumGridView()
    {
        InitializeComponent();
        BindableLayout.SetItemTemplate(instrumentRows, new DataTemplate(() => new ls().LoadDataTemplate()));
    }

    private sealed partial class LayoutState
    {
    }

    private sealed partial class ls
    {
        internal object LoadDataTemplate()
        {
            var instrumentRowCellView = new InstrumentRowCellView();
            instrumentRowCellView.SetBinding(VisualElement.IsVisibleProperty, nameof(RcInstrumentRow.IsVisible));
            // Binds to the whole template item, so the cell's data is the row itself.
            instrumentRowCellView.SetBinding(BindableObject.BindingContextProperty, ".");
            // Every instrument row has the same fixed height.
            instrumentRowCellView.HeightRequest = 66.0;
            return instrumentRowCellView;
        }
    }

    private sealed partial class PatternState
    {
        /// <summary>
        /// Does no work itself; field initializers in any partial part still run.
        /// </summary>
        public PatternState()
        {
        }
    }

    // =========================================================================
    // 行データテンプレート
    // =========================================================================

    /// <summary>
    /// 楽器行のデータテンプレート。RcInstrumentRow をバインディング対象にして
    /// カテゴリ色のバーと DrumTrackView を 1 本配置する。
    /// </summary>
    public static DataTemplate DrumRowTemplate { get; } = new DataTemplate(() =>
    {
        // Each row is a fixed 66 units tall, and the track below also requests 66, so the drum
        // track fills the row height exactly.
        var grid = new Grid { HeightRequest = 66.0 };
        // The first column is a fixed 10-unit strip for the category colour bar; the second takes
        // all remaining width for the track.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // The right margin of 2 leaves a small gap between the colour bar and the track, so the
        // bar is 8 units wide when drawn.
        var categoryBar = new BoxView
        {
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 0, 2, 0),
        };
        Grid.SetColumn(categoryBar, 0);
        categoryBar.SetBinding(BoxView.ColorProperty, new Binding("CategoryColor"));
        grid.Children.Add(categoryBar);

        // Start alignment lets the track keep its own width instead of stretching to the star
        // column.
        var track = new DrumTrackView
        {
            HorizontalOptions = LayoutOptions.Start,
            HeightRequest = 66,
        };
        Grid.SetColumn(track, 1);
        // The track's visibility follows the row's IsVisible, so hidden instruments keep their row
        // height but show only the colour bar.
        track.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible") { Mode = BindingMode.OneWay });
        track.SetValue(DrumTrackView.ShowAccentGroupsProperty, true);
        track.SetValue(DrumTrackView.AccentGroupLineBrushProperty, Brush.LightPink);
        track.SetBinding(DrumTrackView.EditModeProperty, new Binding("EditMode"));
        // The bar width, grid mode, bar count and bar window come from the shared Part, so every
        // row draws the same time scale and stays aligned.
        track.SetBinding(DrumTrackView.BarWidthProperty, new Binding("Part.BarWidth") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.GridModeProperty, new Binding("Part.GridMode") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.NumberOfBarsProperty, new Binding("Part.Bars") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.MaxRenderBarsProperty, new Binding("Part.MaxRenderBars") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.BarWindowFromProperty, new Binding("Part.BarWindowFrom") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.NoteValueProperty, new Binding("InstrumentNote") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.VelocityProperty, new Binding("Velocity") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.NotesProperty, new Binding("Notes"));
        // Selected note and selection beats bind with the default mode, so the row reads and
        // writes the Part's shared selection.
        track.SetBinding(DrumTrackView.SelectedNoteProperty, new Binding("Part.SelectedNote"));
        track.SetBinding(DrumTrackView.GrooveLevelProperty, new Binding("GrooveLevel"));
        track.SetValue(DrumTrackView.NoteHeightProperty, 78f);
        // These resource lookups use the indexer, which throws if a key is missing from the
        // application resources.
        track.SetValue(DrumTrackView.BackgroundBrushProperty, Application.Current!.Resources["Gray600"]);
        track.SetValue(DrumTrackView.BarLineBrushProperty, Brush.GhostWhite);
        track.SetValue(DrumTrackView.MajorTickBrushProperty, Application.Current!.Resources["Gray100"]);
        track.SetValue(DrumTrackView.MinorTickBrushProperty, Application.Current!.Resources["Gray200"]);
        track.SetBinding(DrumTrackView.NoteFillBrushProperty, new Binding("CategoryBrush"));
        track.SetValue(DrumTrackView.VelocityValueBrushProperty, Application.Current!.Resources["WhiteOpacityPoint08"]);
        track.SetValue(DrumTrackView.ShowVelocityValueProperty, true);
        track.SetValue(DrumTrackView.ShowBottomSeparatorProperty, true);
        track.SetBinding(DrumTrackView.BottomSeparatorBrushProperty, new Binding("CategoryBrush"));
        track.SetValue(DrumTrackView.BottomSeparatorThicknessProperty, 1f);
        track.SetBinding(DrumTrackView.CurrentPlayTickProperty, new Binding("Part.PlayHeadPosition") { Mode = BindingMode.OneWay });
        track.SetBinding(DrumTrackView.ShowPlaybackLineProperty, new Binding("Part.IsPlaying") { Mode = BindingMode.OneWay });
        track.SetValue(DrumTrackView.PlaybackLineBrushProperty, Brush.LimeGreen);
        track.SetValue(DrumTrackView.PlaybackLineThicknessProperty, 2f);
        track.SetBinding(DrumTrackView.SelectionFromBeatProperty, new Binding("Part.SelectionFromBeat"));
        track.SetBinding(DrumTrackView.SelectionToBeatProperty, new Binding("Part.SelectionToBeat"));
        track.SetValue(DrumTrackView.SelectedBackgroundColorProperty, Application.Current!.Resources["BlueOpacityPoint02"]);
        grid.Children.Add(track);

        return grid;
    });
}

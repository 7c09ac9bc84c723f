using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using RC600_Editor.Classes;
using RC600_Editor.Controls;
using Syncfusion.Maui.DataGrid;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using SoundTouch.Net;
using System.IO;
using System.Net.Http;
using Windows.Devices.Enumeration;
using RC600_Editor.Classes.ExportImport;
using static RC600_Editor.Classes.ExportImport.ExportImportService;
using static RC600_Editor.Classes.SongPerformanceResource;
using static RC600_Editor.Classes.StemCacheHelper;

// Resolve ambiguities between type names
using Colors = Microsoft.Maui.Graphics.Colors;
using Color = Microsoft.Maui.Graphics.Color;
using Colours = Microsoft.Maui.Graphics.Colors;
using MauiImage = Microsoft.Maui.Controls.Image;
using MauiButton = Microsoft.Maui.Controls.Button;
using MauiCheckBox = Microsoft.Maui.Controls.CheckBox;
using MauiSlider = Microsoft.Maui.Controls.Slider;
using MauiStepper = Microsoft.Maui.Controls.Stepper;
using MauiPicker = Microsoft.Maui.Controls.Picker;
using File = System.IO.File;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using Point = Microsoft.Maui.Graphics.Point;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;
using Thickness = Microsoft.Maui.Thickness;
using TextAlignment = Microsoft.Maui.TextAlignment;
using MeltySynth;
using NAudio.Midi;
using Windows.Graphics.Printing;
using Windows.Media.Devices;
using static RC600_Editor.SystemEnums;

namespace RC600_Editor.Views;

/// <summary>
/// Interaction logic for WavStudioPage.xaml
/// </summary>
public partial class WavStudioPage : ContentView, IHostedView
{
    // ========================================================================
    //  PALETTE ITEM TEMPLATE
    // ========================================================================

    private static DataTemplate CreatePaletteItemTemplate()
    {
        // The factory runs once per realized item, so every row gets its own controls; bindings
        // resolve against the item's BindingContext, a PaletteItem.
        return new DataTemplate(() =>
        {
            // Background comes from the item's brush so each clip shows its own colour.
            var border = new Border();
            border.SetBinding(Border.BackgroundProperty, nameof(PaletteItem.BackgroundBrush));

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(PaletteItem.Name));

            var playLevelLabel = new Label();
            playLevelLabel.SetBinding(Label.TextProperty, nameof(PaletteItem.PlayLevel));

            var tempoLabel = new Label();
            tempoLabel.SetBinding(Label.TextProperty, nameof(PaletteItem.Tempo));

            var totalBarsLabel = new Label();
            totalBarsLabel.SetBinding(Label.TextProperty, nameof(PaletteItem.TotalBars));

            var remainingBeatsLabel = new Label();
            remainingBeatsLabel.SetBinding(Label.TextProperty, nameof(PaletteItem.RemainingBeats));

            var durationLabel = new Label();
            // Dotted path binds through the nested WavInfo object; it is a string, so a rename of
            // WavInfo or Duration is not caught at compile time and the label silently stays
            // empty.
            durationLabel.SetBinding(Label.TextProperty, "WavInfo.Duration");

            // IsChecked binds with the property's default mode, so whether ticking the box writes
            // back to IsSelected depends on how PaletteItem declares it.
            var selectedCheckBox = new MauiCheckBox();
            selectedCheckBox.SetBinding(MauiCheckBox.IsCheckedProperty, nameof(PaletteItem.IsSelected));

            var removeButton = new MauiButton();
            // The command comes from the item itself, so removal acts on this row without the page
            // tracking which item was clicked.
            removeButton.SetBinding(MauiButton.CommandProperty, nameof(PaletteItem.RemoveCommand));

            // Child order sets the on-screen column order: name, level, tempo, bars, beats,
            // duration, then the controls.
            border.Content = new HorizontalStackLayout
            {
                Children =
                {
                    nameLabel,
                    playLevelLabel,
                    tempoLabel,
                    totalBarsLabel,
                    remainingBeatsLabel,
                    durationLabel,
                    selectedCheckBox,
                    removeButton
                }
            };

            return border;
        });
    }
}

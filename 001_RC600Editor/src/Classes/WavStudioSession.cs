using CommunityToolkit.Maui.Storage;
using RC600_Editor.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// represents a wav studio session
    /// </summary>
    public class WavStudioSession : INotifyPropertyChanged
    {
        private const string _outputFolderKey = "WavStudioOutputFolder";
        private readonly List<Color> colorPalette = new()
        {
            Color.FromArgb("#1E90FF"), // Strong blue (start)
            Color.FromArgb("#329BFF"),
            Color.FromArgb("#4CA5FF"),
            Color.FromArgb("#66B0FF"),
            Color.FromArgb("#80BBFF"),
            Color.FromArgb("#99C6FF")  // Lighter blue (end)
        };
        private WavSlot _selectedWavSlot;
        private PaletteItem _selectedPaletteItem;
        private string _outputFileName;
        private string _outputFolder;
        private int _bars = 4;
        private int _beats = 0;
        private int _beatsInBar = 4;
        private double _tempo = 120;
        private int _slotsPerRow = 4;
        private bool _showBeats = true;
        private bool _showShowBeats = true;
        private bool _showFolderOnCreation = false;
        private bool _playWavOnCreation = true;
        private ObservableCollection<PaletteItem> _paletteItems;
        private ObservableCollection<WavSlot> _wavSlots;
        private WavFile _wavFile;
        private Exception _lastException;

        /// <summary>
        /// ctor
        /// </summary>
        public WavStudioSession()
        {
            // A single player instance is reused for previewing palette items and playing
            // generated output.
            this.WavFile = new WavFile(default, string.Empty, 1); 
            // Playback follows each track's own play level rather than a single fixed volume.
            this.WavFile.UseTrackPlayLevels = true;
            ImportCommand = new Command(() =>
            {
                // we need to run this in the main thread so that MAUI finds correct root window of the app otherwise Android can crash
                Microsoft.Maui.Controls.Application.Current?.Dispatcher.Dispatch(() => Import());
            }, () =>
            {
                return true;
            });

            RefreshWavsCommand = new Command(() =>
            {
                // we need to run this in the main thread so that MAUI finds correct root window of the app otherwise Android can crash
                Microsoft.Maui.Controls.Application.Current?.Dispatcher.Dispatch(RefreshWavs);
            }, () =>
            {
                return true;
            });

            // restore the last used output folder
            OutputFolder = Preferences.Default.Get<string>(_outputFolderKey, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            GenerateCommand = new Command(() =>
            {
                GenerateWav();
            }, () =>
            {
                return true;
            });
            ClearAllCommand = new Command(() =>
            {
                ClearAll();
            }, () =>
            {
                return true;
            });
            BrowseFolderCommand = new Command(() =>
            {
                BrowseFolder();
            }, () =>
            {
                return true;
            });

            // Gives a default output name from the initial tempo, bars and beats before any
            // sections are generated.
            RefreshOutputFileName();
        }

        /// <summary>
        /// Refreshes RC device wavs
        /// </summary>
        private void RefreshWavs()
        {
            if (CommonObjectService.ViewModel.IsConnected &&
                CommonObjectService.ConnectedDrive.ValidDirectories)
            {
                CommonObjectService.ViewModel.WavStudio.CurrentWavDirectory = new WavDirectory(CommonObjectService.ConnectedDrive.RootFolderPath, true);
                CommonObjectService.ViewModel.WavStudio.CurrentWavDirectory.Refresh();
            }
        }

        /// <summary>
        /// Normalize the WAV file with the specified palette item
        /// </summary>
        /// <param name="pItem"></param>
        public async void NormalizeWav(PaletteItem pItem)
        {
            string justFName = Path.GetFileNameWithoutExtension(pItem.FileName);
            string newFilename = Path.Combine(OutputFolder, justFName + "_nrm.wav");
            WavHelper.NormalizeWavFile(pItem.FileName, newFilename);
            // The normalized copy keeps the source tempo so no BPM prompt is needed; an existing
            // item with the same path is returned instead of a new one.
            await AddPaletteItem(newFilename, pItem.Tempo);
        }

        /// <summary>
        /// Timestretch the WAV file with the specified palette item
        /// </summary>
        /// <param name="pItem"></param>
        public async void TimeStretchWav(PaletteItem pItem)
        {
            string justFName = Path.GetFileNameWithoutExtension(pItem.FileName);
            // The hhmmss suffix gives each stretch its own file; it uses a 12-hour clock, so runs
            // twelve hours apart can produce the same name.
            string newFilename = Path.Combine(OutputFolder, justFName + "_" + DateTime.Now.ToString("hhmmss") + ".wav");
            // A source with no known tempo is assumed to play at the session tempo before
            // stretching.
            if(pItem.Tempo == 0)
            {
                pItem.Tempo = this.Tempo;
            }
            WavHelper.TimeStretchWavFile(pItem, newFilename);
            // The stretched file is registered at the target tempo, not the source tempo.
            await AddPaletteItem(newFilename, pItem.TargetTempo);
        }

        /// <summary>
        /// Refreshes the output file name
        /// </summary>
        private void RefreshOutputFileName()
        {
            // Example: tempo 120, 4 bars, 0 beats gives a name like ws_120_4_0_20240101_0930.wav;
            // the time part uses a 12-hour clock.
            OutputFileName = $"ws_{Tempo}_{Bars}_{Beats}_{DateTime.Now.ToString("yyyyMMdd_hhmm")}.wav";
        }

        /// <summary>
        /// Displays a folder picker dialog for the output folder
        /// </summary>
        private async void BrowseFolder()
        {
            await PickFolder(CancellationToken.None);
        }

        private async Task PickFolder(CancellationToken cancellationToken)
        {
            try
            {
                var folder = await FolderPicker.Default.PickAsync(cancellationToken);
                // A cancelled pick leaves the current output folder unchanged; any picker
                // exception is ignored.
                if(folder.Folder != null)
                {
                    OutputFolder = folder.Folder.Path;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears all wav items from slots
        /// </summary>
        private void ClearAll()
        {
            // Clearing the selected item first keeps the player from pointing at an item that is
            // about to disappear.
            this.SelectedPaletteItem = null;
            PaletteItems.Clear();
            // Resetting to null first makes the later assignment of the first slot raise a change
            // even if it was already selected.
            SelectedWavSlot = null;
            foreach (WavSlot wavSlot in WavSlots)
            {
                wavSlot.PaletteItem = null;
            }
            if (WavSlots.Any()) SelectedWavSlot = WavSlots[0];
            // The collection was cleared directly, so the derived flag needs an explicit
            // notification.
            OnPropertyChanged(nameof(HasPaletteItems));
        }

        /// <summary>
        /// True if there are any palette items
        /// </summary>
        public bool HasPaletteItems
        {
            get
            {
                return this.PaletteItems.Any();
            }
        }

        /// <summary>
        /// Generates the target wav file and saves it to the specified folder
        /// </summary>
        private async void GenerateWav()
        {
            try
            {
                if (WavSlots.Count == 0)
                {
                    return;
                }

                if (!Directory.Exists(OutputFolder))
                {
                    LastException = new DirectoryNotFoundException("Directory not found: " + OutputFolder);
                    return;
                }

                List<WavPart> wavParts = new List<WavPart>();
                // Each slot is evaluated against the previous part so consecutive slots can extend
                // one part; a part is added only when EvaluateSlot returns a new instance.
                WavSlot firstSlot = WavSlots[0];
                
                WavPart wavPart = WavPart.EvaluateSlot(null, firstSlot);
                wavParts.Add(wavPart);
                foreach (WavSlot slot in WavSlots)
                {
                    if (slot == firstSlot) continue;
                    wavPart = WavPart.EvaluateSlot(wavPart, slot);
                    if (!wavParts.Contains(wavPart))
                    {
                        wavParts.Add(wavPart);
                    }
                }

                string targetFileName = Path.Combine(OutputFolder, OutputFileName);
                // If the player still holds the target file, it is released first so the file can
                // be overwritten.
                if (this.WavFile.FileLocation == targetFileName)
                {
                    this.WavFile.Disconnect();
                    this.WavFile.FileLocation = string.Empty;
                }

                // use WAVParts to generate new WAV file
                await WavHelper.ConcatenateWavFiles(wavParts, targetFileName);

                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, "Wav file generated: " + targetFileName);
                // The old palette entry for the same path is dropped so AddPaletteItem creates a
                // fresh item instead of returning the stale one.
                RemovePaletteItem(targetFileName);
                // After ConfigureAwait(false) the rest of this method may run off the UI thread.
                var pItem = await AddPaletteItem(targetFileName, CommonObjectService.ViewModel.WavStudio.Session.Tempo).ConfigureAwait(false);
                // AddPaletteItem can return null when no BPM is supplied; that case lands in the
                // catch block.
                pItem.IsOutputFile = true;
                if (this.ShowFolderOnCreation)
                {
                    await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(this.OutputFolder);
                }
                if (this.PlayWavOnCreation)
                {
                    // AddPaletteItem selected the new item, so the player already points at the
                    // generated file here.
                    this.WavFile.StopAudio();
                    await this.WavFile.PlayAudio();
                }

            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// Displays the WAV import popup and imports the WAV into the palette
        /// </summary>
        private async void Import()
        {
            await PickAndShowNew();
        }

        public async Task<string?> PickAndShowNew()
        {
            try
            {
                string? fileName = await DialogService.ShowWavFilePickerAsync();
                // Only wav, mp3 and m4a files that exist are imported; the picked name is returned
                // even when it is skipped.
                if(fileName != null)
                    if (fileName.EndsWith("wav", StringComparison.OrdinalIgnoreCase) ||
                        fileName.EndsWith("mp3", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith("m4a", StringComparison.OrdinalIgnoreCase))
                        if(File.Exists(fileName))
                        ImportFile(fileName);
                return fileName;
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Imports the specified wav file converting as needed for RC device.
        /// </summary>
        /// <param name="wavFileName"></param>
        private async void ImportFile(string wavFileName)
        {
            try
            {
            // convert source to WAV if not already
            bool converted = false;
            // Non-wav input is first converted to a temporary WAV, which is deleted once the
            // device-format copy exists.
            if (!wavFileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                wavFileName = ConvertToWav(wavFileName);
                if(string.IsNullOrWhiteSpace(wavFileName) || !File.Exists(wavFileName))
                    return;
                converted = true;
            }

            // get wav info for source wav
            WavInfo wavInfo = new WavInfo(wavFileName);
            wavInfo.GetBpm();

            // convert WAV into corrected format if necessary
            if (wavInfo.SampleRate != 44100 || wavInfo.Channels != 2 || wavInfo.BitsPerSample != 32)
            {
                string convertedWavFileName = Path.Combine(Path.GetDirectoryName(wavFileName) ?? throw new InvalidOperationException(), 
                    Path.GetFileNameWithoutExtension(wavFileName) +"_rc.WAV");
                WavConvertor wavConvertor = new WavConvertor();
                bool result = wavConvertor.ConvertWav(wavInfo, wavFileName, convertedWavFileName);
                if (!result)
                {
                    CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error,
                        "could not convert WAV to RC format: " + wavConvertor.LastException.Message, wavConvertor.LastException);
                    return;
                }
                // Both paths pack the final file to 512 before it is added to the palette.
                WavHelper.PackWavFile512(convertedWavFileName);

                //remove the tmp WAV file used to convert wav to rc format
                if (converted)
                {
                    // A WAV that was imported directly is never deleted; only the intermediate
                    // file from ConvertToWav is.
                    File.Delete(wavFileName);
                }
                wavFileName = convertedWavFileName;
                // WavInfo is rebuilt from the converted file; it is not used after this.
                wavInfo = new WavInfo(wavFileName);
                wavInfo.GetBpm();
            }
            else
            {
                WavHelper.PackWavFile512(wavFileName);
            }
            // No BPM is passed, so AddPaletteItem detects it or asks the user.
            await AddPaletteItem(wavFileName);
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Converts any wav supported type to WAV file format (if not already)
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <returns></returns>
        private string ConvertToWav(string sourceFileName)
        {
            string wavFileName = WavHelper.ConvertToWav(sourceFileName);
            if(string.IsNullOrWhiteSpace(wavFileName))
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error,
                    "could not convert " + sourceFileName +" to RC WAV format: " + WavHelper.LastException.Message, WavHelper.LastException);
                // Null tells ImportFile to stop; the error has already been reported.
                return null;
            }
            return wavFileName;
        }

        /// <summary>
        /// the selected PaletteItem
        /// </summary>
        public PaletteItem SelectedPaletteItem
        {
            get
            {
                return _selectedPaletteItem;
            }
            set
            {
                // Reassigning the same item does nothing, so it does not restart or reload the
                // player.
                if (_selectedPaletteItem == value) return;
                _selectedPaletteItem = value;
                if (value != null)
                {
                    // Selecting an item loads it into the player and deselects all other items;
                    // clearing to null leaves selection flags as they were.
                    value.IsSelected = true;
                    SetAudioPlayer(value);
                    foreach (var paletteItem in CommonObjectService.ViewModel.WavStudio.Session.PaletteItems)
                    {
                        if (paletteItem != _selectedPaletteItem)
                        {
                            paletteItem.IsSelected = false;
                        }
                    }
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasPaletteItems));
            }
        }

        /// <summary>
        /// determins whether to show the folder when a wav file is created
        /// </summary>
        public bool ShowFolderOnCreation
        {
            get
            {
                return _showFolderOnCreation;
            }
            set
            {
                _showFolderOnCreation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// determins whether to play the new wav file when created
        /// </summary>
        public bool PlayWavOnCreation
        {
            get
            {
                return _playWavOnCreation;
            }
            set
            {
                _playWavOnCreation = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// the file name for the generated wav file
        /// </summary>
        public string OutputFileName
        {
            get
            {
                return _outputFileName;
            }
            set
            {
                _outputFileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the folder where audio files are located
        /// </summary>
        public string OutputFolder
        {
            get
            {
                return _outputFolder;
            }
            set
            {
                _outputFolder = value;
                UpdateWavStudioOutputFolder();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stores the last used output folder
        /// </summary>
        private void UpdateWavStudioOutputFolder()
        {
            // Each change is written to preferences so the next session restores the folder.
            Preferences.Default.Set(_outputFolderKey, OutputFolder);
        }

        /// <summary>
        /// Sets the play controls to use the new wav palette item
        /// </summary>
        /// <param name="value"></param>
        private void SetAudioPlayer(PaletteItem value)
        {
            if (value != null)
            {
                this.WavFile.StopAudio();
                this.WavFile.FileLocation = value.FileName;
                // Exists is set from disk so the play command can be enabled or disabled to match.
                this.WavFile.Exists = System.IO.File.Exists(value.FileName);
                this.WavFile.PlayVolume = value.PlayLevel;
                (this.WavFile.ActionCommand as Command).ChangeCanExecute();
            }
        }

        /// <summary>
        /// the collection of palette items
        /// </summary>
        public ObservableCollection<PaletteItem> PaletteItems
        {
            get
            {
                return _paletteItems;
            }
            set
            {
                _paletteItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// list of WAV slots in the data model
        /// </summary>
        public ObservableCollection<WavSlot> WavSlots
        {
            get
            {
                return _wavSlots;
            }
            set
            {
                _wavSlots = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the number of slots per row
        /// </summary>
        public int SlotsPerRow
        {
            get
            {
                return _slotsPerRow;
            }
            set
            {

                _slotsPerRow = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the selected wav slot
        /// </summary>
        public WavSlot SelectedWavSlot
        {
            get
            {
                return _selectedWavSlot;
            }
            set
            {
                // Selection is exclusive: every other slot is deselected before this one is marked
                // selected.
                if (_selectedWavSlot == value) return;
                _selectedWavSlot = value;
                if (_selectedWavSlot != null)
                {
                    (_selectedWavSlot?.RemoveCommand as Command).ChangeCanExecute();
                    if (WavSlots != null)
                    {
                        foreach(WavSlot slot in WavSlots)
                        {
                            if (slot != _selectedWavSlot)
                            {
                                slot.IsSelected = false;
                            }
                        }
                    }
                    // Setting IsSelected calls back into this setter, which returns early because
                    // the slot is already selected.
                    _selectedWavSlot.IsSelected = true;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// wav file for playback
        /// </summary>
        public WavFile WavFile
        {
            get
            {
                return _wavFile;
            }
            set
            {
                _wavFile = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// whether to show beats (when false, they are aggregated into bars)
        /// </summary>
        public bool ShowBeats
        {
            get
            {
                return _showBeats;
            }
            set
            {
                // Ignoring unchanged values prevents a rebuild loop, since GenerateWavSections
                // sets ShowBeats itself.
                if (value == _showBeats) return;
                _showBeats = value;
                OnPropertyChanged();
                this.GenerateWavSections();
            }
        }

        /// <summary>
        /// whether to show the show beats checkbox
        /// </summary>
        public bool ShowShowBeats
        {
            get
            {
                return _showShowBeats;
            }
            set
            {
                _showShowBeats = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// number of bars in the wav file
        /// </summary>
        public int Bars
        {
            get
            {
                return _bars;
            }
            set
            {
                // Zero is accepted although the message gives a lower bound of 1; rejected values
                // keep the previous bar count.
                if (value < 0 || value > 128)
                {
                    LastException = new ArgumentOutOfRangeException("Bars must be between 1 and 128");
                }
                else
                {
                    _bars = value;
                    OnPropertyChanged();
                    this.GenerateWavSections();
                }
            }
        }

        /// <summary>
        /// Generates the wav sections based on the bars and beats
        /// </summary>
        private void GenerateWavSections()
        {
            try
            {
                // A partial final bar can only be shown in beat slots, so beats force beat view.
                if (Beats > 0)
                {
                    ShowBeats = true;
                }

                // Example: 4 bars, 4 beats per bar, 2 beats gives 18 beat slots; in bar view the
                // same 4 bars give 4 slots.
                SlotsPerRow = ShowBeats ? BeatsInBar : 4;
                int wavSectionCount = (ShowBeats ? Bars * BeatsInBar : Bars) + Beats;
                string placeHolderPrefix = ShowBeats ? "Beat" : "Bar";
                // Example: at 120 BPM a beat slot lasts 0.5 s, a 4-beat bar slot 2 s, and
                // SlotSamples is 22050 or 88200.
                float slotDuration = (float)(ShowBeats ? 60.0 / Tempo : (60.0 / Tempo) * BeatsInBar);
                Dictionary<(int barNumber, int beatNumber), PaletteItem> preservedPaletteItems = new Dictionary<(int barNumber, int beatNumber), PaletteItem>();

                // preserve existing palette items to be mapped to the new sections
                if (WavSlots != null)
                {
                    foreach (WavSlot wavSlot in WavSlots)
                    {
                        if (wavSlot.HasPaletteItem)
                        {
                            // Items are keyed by bar and beat so they land in the same place after
                            // the layout is rebuilt; in bar view every slot has beat 1, so only
                            // beat-1 items survive a switch to bars.
                            preservedPaletteItems[(wavSlot.BarNumber, wavSlot.BeatNumber)] = wavSlot.PaletteItem;
                        }
                    }
                }

                // Deselecting first keeps the selection logic from touching slots while the
                // collection is cleared.
                SelectedWavSlot = null;

                // now we can assign the new sections
                if (WavSlots == null)
                {
                    WavSlots = new ObservableCollection<WavSlot>();
                }
                else
                {
                    WavSlots.Clear();
                }

                // create section items with preserved palette items when they exist
                for (int i = 0; i < wavSectionCount; i++)
                {
                    int barNumber = ShowBeats ? (i / _beatsInBar) + 1 : i + 1;
                    int beatNumber = ShowBeats ? ((i % _beatsInBar) + 1) : 1;
                    // Each bar takes the next blue shade, restarting after six bars.
                    int colorPos = (barNumber - 1) % colorPalette.Count;
                    Color backgroundColor = colorPalette[colorPos];

                    WavSlot wavSlot = new WavSlot();
                    wavSlot.BarNumber = barNumber;
                    wavSlot.BeatNumber = beatNumber;
                    wavSlot.SlotDuration = slotDuration;
                    wavSlot.SlotSamples = (long)Math.Floor(44100 * slotDuration);
                    wavSlot.Name = $"{placeHolderPrefix} {i + 1}";
                    wavSlot.BackgroundColor = backgroundColor;

                    if (preservedPaletteItems.TryGetValue((barNumber, beatNumber), out PaletteItem paletteItem))
                    {
                        wavSlot.PaletteItem = paletteItem;
                    }

                    WavSlots.Add(wavSlot);
                }

                if (WavSlots.Any()) SelectedWavSlot = WavSlots[0];
                RefreshOutputFileName();
            }
            catch (Exception ex)
            {
                this.LastException = ex;
            }
        }

        /// <summary>
        /// Update palette items with seconds and samples based on tempo
        /// </summary>
        private void UpdatePaletteItems()
        {
            // Creates the collection on first use so later adds and recalculations have a list to
            // work with.
            if (PaletteItems == null) PaletteItems = new ObservableCollection<PaletteItem>();
            foreach (PaletteItem paletteItem in PaletteItems)
            {
                paletteItem.CalculateMeasures(Tempo, BeatsInBar);
            }
        }

        /// <summary>
        /// the number corresponding to the beats in the final bar of the wav
        /// </summary>
        public int Beats
        {
            get
            {
                return _beats;
            }
            set
            {
                // Rejected values keep the previous beat count and only set LastException.
                if (value < 0 || value > _beatsInBar)
                {
                    LastException = new ArgumentOutOfRangeException($"Beats must be between 0 and {_beatsInBar}");
                }
                else
                {
                    _beats = value;
                    OnPropertyChanged();
                    this.GenerateWavSections();
                    // The show-beats option is offered only when there is no partial bar, since
                    // beats force beat view.
                    this.ShowShowBeats = (value == 0);
                }
            }
        }

        /// <summary>
        /// the number of beats in a bar
        /// </summary>
        public int BeatsInBar
        {
            get
            {
                return _beatsInBar;
            }
            set
            {
                // Rejected values keep the previous value and only set LastException.
                if (value < 1 || value > 16)
                {
                    LastException = new ArgumentOutOfRangeException("BeatsInBar must be between 1 and 16");
                }
                else
                {
                    _beatsInBar = value;
                    OnPropertyChanged();
                    this.GenerateWavSections();
                }
            }
        }

        /// <summary>
        /// the beats per minute used in the generated wav file
        /// </summary>
        public double Tempo
        {
            get
            {
                return _tempo;
            }
            set
            {
                // Tempos that round to zero or below, or exceed 300, are rejected; values under 40
                // are accepted despite the message.
                if(Math.Round(value,1) <= 0 || value > 300)
                {
                    LastException = new ArgumentOutOfRangeException("Tempo must be between 40 and 300");
                }
                else
                {
                    // Rounded to one decimal, so 120.04 becomes 120.0; slots are rebuilt and item
                    // measures recalculated.
                    _tempo = Math.Round(value,1);
                    OnPropertyChanged();
                    this.GenerateWavSections();
                    this.UpdatePaletteItems();
                }
            }
        }

        /// <summary>
        /// Command for refresh wavs button
        /// </summary>
        public ICommand RefreshWavsCommand { get; private set; }

        /// <summary>
        /// Command for import button
        /// </summary>
        public ICommand ImportCommand { get; private set; }

        /// <summary>
        /// Command for generate button
        /// </summary>
        public ICommand GenerateCommand { get; private set; }

        /// <summary>
        /// Command for clear all button
        /// </summary>
        public ICommand ClearAllCommand { get; private set; }

        /// <summary>
        /// Command for browse folder button
        /// </summary>
        public ICommand BrowseFolderCommand { get; private set; }

        /// <summary>
        /// the last exception which can be used to detect errors
        /// </summary>
        public Exception LastException
        {
            get
            {
                return _lastException;
            }
            set
            {
                _lastException = value;
                OnPropertyChanged();
                // Any non-null error is also shown to the user as a warning.
                if (value != null)
                {
                    CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Warning, value.Message);
                }
            }
        }

        /// <summary>
        /// property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// raise property changed
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Adds a palette item to this session
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="bpm"></param>
        /// <returns></returns>
        internal async Task<PaletteItem> AddPaletteItem(string fileName, double bpm = 0)
        {
            if (PaletteItems == null) PaletteItems = new ObservableCollection<PaletteItem>();
            // File paths are unique in the palette; a repeat add returns the existing item
            // unchanged.
            if (PaletteItems.Any(p => p.FileName == fileName))
                return PaletteItems.FirstOrDefault(p => p.FileName == fileName);

            PaletteItem pItem = new PaletteItem(fileName);

            // get bmp if it was not specified
            if (bpm == 0)
            {
                double sessionBpm = CommonObjectService.ViewModel.WavStudio.Session.Tempo;
                pItem.WavInfo.GetBpmSuggestions(4);
                if (pItem.WavInfo.SuggestedBpms.Any())
                {
                    // A suggested BPM is used only if it exactly equals the session tempo;
                    // otherwise the user is asked.
                    BpmInfo suggested = pItem.WavInfo.SuggestedBpms.Where(sbpm => sbpm.Bpm == sessionBpm).FirstOrDefault();
                    if (suggested != null) bpm = suggested.Bpm;
                }

                if (bpm == 0)
                {
                    BpmInfo bpmInfo = await CommonObjectService.ViewModel.GetBpmInfo(pItem.WavInfo, "Import " + pItem.WavInfo.Name, Tempo, BeatsInBar);
                    if (bpmInfo == null)
                    {
                        // let user know that the file was not imported because the BPM info was not supplied
                        CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information,
                            "Wav file '" + pItem.WavInfo.Name + "' was not imported as BPM info was not supplied.");
                        // Callers must handle null when the user declines to give a BPM.
                        return null; //File will not be imported, so return null
                    }
                    bpm = bpmInfo.Bpm;
                }
            }

            pItem.Tempo = bpm;
            pItem.CalculateMeasures(this.Tempo, this.BeatsInBar);

            PaletteItems.Add(pItem);
            // The first palette item sets the session tempo, which rebuilds slots and recalculates
            // measures.
            if (PaletteItems.Count == 1)
            {
                this.Tempo = bpm;
            }
            this.SelectedPaletteItem = pItem;
            return pItem;
        }

        /// <summary>
        /// Removes a palette item from the session
        /// </summary>
        /// <param name="fileName"></param>
        internal void RemovePaletteItem(string fileName)
        {
            if (PaletteItems == null) PaletteItems = new ObservableCollection<PaletteItem>();
            PaletteItem paletteItem = PaletteItems.FirstOrDefault(p => p.FileName == fileName);
            // The position is taken before removal so the item now at that place, or the new last
            // item, is selected next.
            int pos = PaletteItems.IndexOf(paletteItem);
            if (paletteItem != null)
            {
                PaletteItems.Remove(paletteItem);
                if (PaletteItems.Count > 0) SelectedPaletteItem = PaletteItems[Math.Min(pos, PaletteItems.Count - 1)];
            }
        }
    }
}

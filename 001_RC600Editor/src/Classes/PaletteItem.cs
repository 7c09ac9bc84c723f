/*
 * Bindable palette entry for one wav file, read into WavInfo when the item is built. Its commands
 * hand remove, normalize and time-stretch work to the session reached through
 * CommonObjectService.ViewModel, and the semitone commands step the target pitch.
 * CalculateMeasures derives beat, bar and sample counts from the wav duration and a BPM; setting
 * TotalBeats then resets the target beat range. Every setter of a time-stretch target asks that
 * command to re-evaluate whether it can run. Selecting an item registers it with the session, and
 * PlayLevel reaches playback only for that selected item.
 */
using RC600_Editor.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RC600_Editor.Classes
{
    public class PaletteItem: INotifyPropertyChanged
    {
        private double _tempo;
        private double _targetBeatTo;
        private Brush _outputFileBackgroundBrush;
        private Brush _backgroundBrush;

        /// <summary>
        /// TimeStretchCommand is created here before anything touches the target setters, because
        /// those setters cast and call it and would fail if it were still null.
        /// </summary>
        public PaletteItem(string fileName)
        {
            FileName = fileName;
            Name = Path.GetFileName(fileName);
            this.WavInfo = new WavInfo(fileName);
            RemoveCommand = new Command(() =>
            {
                Remove();
            }, () => {
                return true;
            });

            ShowInfoCommand = new Command(() =>
            {
                ShowInfo();
            }, () => {
                return true;
            });

            SemitoneUpCommand = new Command(() =>
            {
                TargetPitchSemitones += 1;
            }, () => {
                return true;
            });

            SemitoneDownCommand = new Command(() =>
            {
                TargetPitchSemitones -= 1;
            }, () => {
                return true;
            });

            TimeStretchCommand = new Command(() =>
            {
                TimeStretch();
            }, () => {
                // Enabled only when something would change: the tempo differs from the target, a
                // pitch shift is set, or the beat range is not the full 0 to TotalBeats span.
                return !(_tempo == _targetTempo && _targetPitchSemitones==0 && _targetBeatFrom==0 && _targetBeatTo==TotalBeats);
            });

            NormalizeCommand = new Command(() =>
            {
                Normalize();
            },() => { return true; });
            // Takes the view model's current brush once; later changes to that brush are not
            // followed.
            BackgroundBrush = CommonObjectService.ViewModel.BackgroundBrush;
            _outputFileBackgroundBrush = Brush.DarkGreen;
        }

        private void Normalize()
        {
            CommonObjectService.ViewModel.WavStudio.Session.NormalizeWav(this);
        }


        private void TimeStretch()
        {
            CommonObjectService.ViewModel.WavStudio.Session.TimeStretchWav(this);
        }


        /// <summary>
        /// Example: duration 11 s, BPM 120, 4 beats per bar gives 0.1833 minutes, 22 beats, 5 bars,
        /// 2 remaining beats and a beat duration of 0.5 s.
        /// </summary>
        public void CalculateMeasures(double BPM,int beatsPerBar)
        {
            // Without a wav or with fewer than one beat per bar, every count is zeroed; the
            // TotalBeats setter then also resets the target range.
            if(_wavInfo==null || beatsPerBar<1)
            {
                TotalBeats=0;
                TotalBars=0;
                RemainingBeats=0;
                return;
            }

            // A BPM is only supplied when the wav has none, so an existing BpmInfo keeps its own
            // measure length for the sample figures, while the beat figures below use the BPM
            // argument.
            if(_wavInfo.BpmInfo==null)
                _wavInfo.SetManualBpm(BPM,beatsPerBar,4);
            SampleCount = _wavInfo.SampleCount;
            SamplesPerMeasure = (long)_wavInfo.BpmInfo.MeasureLength;
            // Samples per beat are floored, so for a measure of 88200 samples and 3 beats per bar
            // the result is 29400, and any fraction is dropped.
            SamplesPerBeat = (long)Math.Floor(_wavInfo.BpmInfo.MeasureLength / beatsPerBar);
            var totalMinutes = _wavInfo.Duration / 60.0;
            double beats = totalMinutes * BPM;
            TotalBeats = Math.Round(beats, 2);
            // The cast binds before the division, so 16.67 beats in 4/4 becomes 16 and then 4
            // whole bars; the fractional beat is counted in neither bars nor remaining beats.
            TotalBars = (int)TotalBeats / beatsPerBar;
            Math.DivRem((int)TotalBeats, beatsPerBar, out int remainingBeats);
            RemainingBeats = remainingBeats;
            BeatDuration = 60.0f / (float)BPM;
        }

        public long SampleCount { get; set; }

        public long SamplesPerMeasure { get; set; }

        public long SamplesPerBeat { get; set; }

        /// <summary>
        /// Reports 0 when no wav info is loaded.
        /// </summary>
        public float Duration => (float)(_wavInfo?.Duration ?? 0);

        float _beatDuration = 0;
        public float BeatDuration
        {
            get { return _beatDuration; }
            set
            {
                _beatDuration = value;
                OnPropertyChanged("BeatDuration");
            }
        }


        public double Tempo
        {
            get { return _tempo; }
            set
            {
                _tempo = value;
                // The first positive tempo seeds the target tempo when none has been set, writing
                // the field directly so no TargetTempo notification is raised; a stretch is then
                // only enabled once the target is changed.
                if (_tempo>0 && _targetTempo==0)
                    _targetTempo = _tempo;
                ((Command)(TimeStretchCommand)).ChangeCanExecute();
                OnPropertyChanged("Tempo");
            }
        }

        Color _backgroundColor = Colors.Gold;
        public Color BackgroundColor { 
            get { return _backgroundColor; } 
            set { 
                _backgroundColor = value; 
                OnPropertyChanged("BackgroundColor");
            } 
        }

        private double _targetPitchSemitones = 0;
        public double TargetPitchSemitones
        {
            get { return _targetPitchSemitones; }
            set
            {
                _targetPitchSemitones = value;
                ((Command)(TimeStretchCommand)).ChangeCanExecute();
                OnPropertyChanged("TargetPitchSemitones");
            }
        }

        private double _targetTempo = 0;
        public double TargetTempo
        {
            get { return _targetTempo; }
            set
            {
                _targetTempo = value;
                ((Command)(TimeStretchCommand)).ChangeCanExecute();
                OnPropertyChanged("TargetTempo");
            }
        }

        private double _targetBeatFrom = 0;
        public double TargetBeatFrom
        {
            get { return _targetBeatFrom; }
            set
            {
                _targetBeatFrom = value;
                ((Command)(TimeStretchCommand)).ChangeCanExecute();
                OnPropertyChanged("TargetBeatFrom");
            }
        }

        public double TargetBeatTo
        {
            get { return _targetBeatTo; }
            set
            {
                // Because Clamp applies the minimum last, a TotalBeats of 0 or below 0.1 leaves
                // the end at 0.1; for TotalBeats 60, a value of 75 becomes 60.
                _targetBeatTo = Clamp(value,0.1,TotalBeats);
                ((Command)(TimeStretchCommand)).ChangeCanExecute();
                OnPropertyChanged("TargetBeatTo");
            }
        }

        public Brush BackgroundBrush
        {
            // Output files always show the fixed dark green brush; the assigned brush is only kept
            // for when the item is not an output file.
            get { return _isOutputFile ? _outputFileBackgroundBrush : _backgroundBrush; }
            set { 
                _backgroundBrush = value;
                OnPropertyChanged("BackgroundBrush");

            }
        }

        private int _playLevel = 100;
        public int PlayLevel
        {
            get { return _playLevel; }
            set
            {
                // Values are held to 0 to 100, so 150 becomes 100 and -5 becomes 0.
                _playLevel = Clamp(value, 0, 100);
                // Only the selected item drives the session player's volume; other items just
                // store their level.
                if(CommonObjectService.ViewModel.WavStudio.Session.SelectedPaletteItem == this)
                {
                    CommonObjectService.ViewModel.WavStudio.Session.WavFile.PlayVolume = _playLevel;
                }
                OnPropertyChanged("PlayLevel");
            }
        }

        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        /// <summary>
        /// When min exceeds max this returns min, since Math.Max runs last.
        /// </summary>
        public static double Clamp(double value, double min, double max) => Math.Max(min, Math.Min(max, value));


        private void ShowInfo()
        {
        }

        private void Remove()
        {
            CommonObjectService.ViewModel.WavStudio.Session.RemovePaletteItem(FileName);
        }

        public ICommand RemoveCommand { get; private set; }
        public ICommand ShowInfoCommand { get; private set; }
        public ICommand NormalizeCommand { get; private set; }
        public ICommand TimeStretchCommand { get; private set; }
        public ICommand SemitoneUpCommand { get; private set; }
        public ICommand SemitoneDownCommand { get; private set; }

        /// <summary>
        /// Holds -1 until CalculateMeasures runs, as do the total beat and bar counts, so views can
        /// tell unset from zero.
        /// </summary>
        private int _remainingBeats = -1;

        private string _name;
        public System.Exception LastException;

        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public WavInfo? WavInfo
        {
            get { return _wavInfo; }
            set { _wavInfo = value;
                OnPropertyChanged("WavInfo");
            }
        }

        private double _totalBeats = -1;
        public double TotalBeats
        {
            get { return _totalBeats; }
            set 
            { 
                _totalBeats = value;
                // Reassigning the start to itself raises its notification and re-checks the
                // time-stretch command against the new total.
                TargetBeatFrom = TargetBeatFrom;
                // Resets the range end to the full length each time the total changes, clamped as
                // in the TargetBeatTo setter.
                TargetBeatTo = _totalBeats;
                OnPropertyChanged("TotalBeats");
            }
        }

        private double _totalBars = -1;
        public double TotalBars
        {
            get { return _totalBars; }
            set 
            { 
                _totalBars = value; 
                OnPropertyChanged("TotalBars");
            }
        }

        public int RemainingBeats
        {
            get { return _remainingBeats; }
            set 
            { 
                _remainingBeats = value;
                OnPropertyChanged("RemainingBeats");
            }
        }

        private string? _fileName;
        private WavInfo _wavInfo;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private bool _isSelected=false;
        public bool IsSelected 
        { 
            get { return _isSelected; } 
            set
            {
                _isSelected = value;
                // Only selecting registers the item with the session; deselecting leaves the
                // session's selected item as it was.
                if(_isSelected)
                {
                    CommonObjectService.ViewModel.WavStudio.Session.SelectedPaletteItem = this;
                }
                OnPropertyChanged("IsSelected");
            }
        }

        private bool _isOutputFile=false;
        public bool IsOutputFile { 
            get { return _isOutputFile; } 
            set
            {
                _isOutputFile=value;
                OnPropertyChanged("IsOutputFile");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = "")
    => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

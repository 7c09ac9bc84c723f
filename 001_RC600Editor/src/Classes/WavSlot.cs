using RC600_Editor.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// WavSlot represents a single wav file slot in a WavStudioSession
    /// it contains an instance of a wav palette item, if that slot
    /// contains a wav file
    /// </summary>
    public class WavSlot : INotifyPropertyChanged
    {
        private string _name;
        private PaletteItem _paletteItem;
        private Color _backgroundColor = Colors.Violet;
        private int _barNumber = 0;
        private int _beatNumber = 0;
        private int _playLevelStart = 100;
        private int _playLevelEnd = 100;
        public Exception LastException;
        private bool _playLevelStartEnabled = false;
        private bool _playLevelEndEnabled = false;
        private bool _isSelected = false;
        private bool _hasPaletteItem = false;

        /// <summary>
        /// ctor
        /// </summary>
        public WavSlot()
        {
            // Remove can only execute while the slot holds a palette item; HasPaletteItem
            // refreshes that state when it changes.
            RemoveCommand = new Command(() =>
            {
                Remove();
            }, () =>
            {
                return this.HasPaletteItem;
            });
        }

        private void Remove()
        {
            this.PaletteItem = null;
        }

        /// <summary>
        /// determines whether the slot is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Selecting this slot registers it with the active session, whose setter then
                // clears the selection on every other slot; clearing does not touch the session.
                if (_isSelected)
                {
                    CommonObjectService.ViewModel.WavStudio.Session.SelectedWavSlot = this;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// determines whether to play the sound at the set play level start
        /// and to propagate the value foward to the rest of the slots until
        /// a slot is encountered that has its play level defined
        /// </summary>
        public bool PlayLevelStartEnabled
        {
            get
            {
                return _playLevelStartEnabled;
            }
            set
            {
                _playLevelStartEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// determines whether to play the sound at the set play level end
        /// and to propagate the value foward to the rest of the slots until
        /// a slot is encountered that has its play level defined
        /// </summary>
        public bool PlayLevelEndEnabled
        {
            get
            {
                return _playLevelEndEnabled;
            }
            set
            {
                _playLevelEndEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// defines the play level start
        /// </summary>
        public int PlayLevelStart
        {
            get
            {
                return _playLevelStart;
            }
            set
            {
                _playLevelStart = value;
                // Propagation only runs when this slot defines its own start level; otherwise the
                // value stays local.
                if (PlayLevelStartEnabled)
                {
                    SetPlayLevelsForward(true);
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// propagates the play volume for this slot forward to the rest of the slots in the wav studio session
        /// setting their volume to start or end play level until a slot is encountered that has its play level defined
        /// </summary>
        /// <param name="isStart"></param>
        public void SetPlayLevelsForward(bool isStart)
        {
            // The value being propagated is this slot's start level or end level, chosen by which
            // setter triggered the call.
            int playVolume = isStart ? this.PlayLevelStart : this.PlayLevelEnd;
            // Starting a new level also carries it to this slot's own end level unless the end
            // level is pinned separately.
            if (isStart && !PlayLevelEndEnabled) PlayLevelEnd = playVolume;

            // The walk starts after this slot's position in the session list, so a slot not in the
            // list (IndexOf returns -1) walks every slot from the first.
            int startPos = CommonObjectService.ViewModel.WavStudio.Session.WavSlots.IndexOf(this);
            for(int i = startPos + 1; i < CommonObjectService.ViewModel.WavStudio.Session.WavSlots.Count; i++)
            {
                WavSlot slot = CommonObjectService.ViewModel.WavStudio.Session.WavSlots[i];
                // A slot with its own start level enabled ends the propagation before any of its
                // values are touched.
                if (slot.PlayLevelStartEnabled)
                {
                    break;
                }
                // Assigning only on change avoids raising notifications for slots already at the
                // level.
                if (slot.PlayLevelStart != playVolume) slot.PlayLevelStart = playVolume;
                // A slot with its own end level enabled still takes the propagated start level,
                // but stops the walk before its end level.
                if (slot.PlayLevelEndEnabled)
                {
                    break;
                }
                if (slot.PlayLevelEnd != playVolume) slot.PlayLevelEnd = playVolume;
            }
        }

        /// <summary>
        /// defines the play level end
        /// </summary>
        public int PlayLevelEnd
        {
            get
            {
                return _playLevelEnd;
            }
            set
            {
                _playLevelEnd = value;
                // As with the start level, only a slot that defines its end level pushes it to
                // later slots.
                if (PlayLevelEndEnabled)
                {
                    SetPlayLevelsForward(false);
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the bar number this slot is located
        /// </summary>
        public int BarNumber
        {
            get
            {
                return _barNumber;
            }
            set
            {
                _barNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the beat number this slot is located
        /// </summary>
        public int BeatNumber
        {
            get
            {
                return _beatNumber;
            }
            set
            {
                _beatNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the background color of this slot
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// the name of this slot
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// determines whether this slot has a palette item
        /// </summary>
        public bool HasPaletteItem
        {
            get
            {
                return _hasPaletteItem;
            }
            set
            {
                _hasPaletteItem = value;
                OnPropertyChanged();
                (RemoveCommand as Command).ChangeCanExecute();
            }
        }

        /// <summary>
        /// returns the palette item contained in this slot
        /// </summary>
        public PaletteItem PaletteItem
        {
            get
            {
                return _paletteItem;
            }
            set
            {
                _paletteItem = value;
                // HasPaletteItem must be set before the level settings below so the remove command
                // and bindings reflect the new item.
                HasPaletteItem = value != null;
                // Clearing the item leaves the enabled flags and levels as they were.
                if(HasPaletteItem)
                {
                    // Enabling the start level first makes the following PlayLevelStart assignment
                    // propagate the item's level to later slots.
                    PlayLevelStartEnabled = true;
                    PlayLevelStart = value.PlayLevel;
                    if (!this.PlayLevelEndEnabled)
                    {
                        this.PlayLevelEnd = value.PlayLevel;
                    }
                    // The end level is always set to the item's level, so the conditional
                    // assignment above has no lasting effect on the value.
                    PlayLevelEnd = value.PlayLevel;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// duration of the wav in the palette item
        /// </summary>
        public float WavDuration
        {
            get
            {
                // Returns 0 when the slot is empty or the item has no WavInfo.
                float wavDuration = 0;
                if (HasPaletteItem)
                {
                    if (this.PaletteItem.WavInfo != null)
                    {
                        wavDuration = (float)this.PaletteItem.WavInfo.Duration;
                    }
                }
                return wavDuration;
            }
        }

        /// <summary>
        /// number of samples of the wav in the palette item
        /// </summary>
        public long WavSamples
        {
            get
            {
                // Returns 0 when the slot is empty or the item has no WavInfo.
                long wavSamples = 0;
                if (HasPaletteItem)
                {
                    if (this.PaletteItem.WavInfo != null)
                    {
                        wavSamples = this.PaletteItem.WavInfo.SampleCount;
                    }
                }
                return wavSamples;
            }
        }

        /// <summary>
        /// Command for removing this wav slot
        /// </summary>
        public ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        /// <summary>
        /// Set by the session when slots are built, from tempo and whether slots are beats or bars.
        /// </summary>
        public float SlotDuration { get; internal set; }
        /// <summary>
        /// Sample count of one slot at 44100 Hz, as computed by the session.
        /// </summary>
        public long SlotSamples { get; internal set; }
    }
}

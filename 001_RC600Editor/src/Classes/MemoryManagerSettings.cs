/*
 * Holds the memory manager's ticks, targets and basket as a bindable view model, and copies chosen
 * parts of one selected memory into other memory locations of the connected drive. Each tick is a
 * bool property, and the "_all" properties pass their new value on to the ticks in their group. A
 * handler added in the constructor writes every public settable bool, plus ActionTargets, to a
 * JSON file, but only after Load has set that file's path. UpdateTargets runs Update, which reads
 * the targets, the source fragments for each tick and the basket values from the selected memory,
 * then copies notes, WAV files and XML into each other target in parallel tasks. SyncPush instead
 * starts each clean target's own SyncPush in parallel, and the basket commands store its keys as
 * text in the view model and rebuild the basket from that text.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// Nearly every setter raises PropertyChanged with its name written as a literal string. The
    /// constructor's save handler compares that string with the names in SavedProperties, so the
    /// string in each setter must match the property name exactly. If it differs, bindings are not
    /// told of the change and the settings file is not rewritten for it.
    /// </summary>
    public class MemoryManagerSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The entries the user picked for copying. Update does not use the RcValue held by an
        /// entry: it looks the value up again in selectedMemory by root, parent and name.
        /// ClearBasket also resets the IsBasketValue flag on each held value before removing the
        /// entries.
        /// </summary>
        private ObservableCollection<RcBasketValue> basketValues = new ObservableCollection<RcBasketValue>();
        /// <summary>
        /// True while at least one Track_0n tick is set, because every track setter recomputes it.
        /// When it is false, UpdateMemoryLocationNotes copies all six track notes instead of none.
        /// </summary>
        private bool hasTracksSelected = false;
        /// <summary>
        /// Same rule as hasTracksSelected, but over the sixteen assign ticks; each Assign_nn setter
        /// recomputes it.
        /// </summary>
        private bool hasAssignsSelected = false;
        /// <summary>
        /// When true, GetUpdateInfo ignores every individual tick and takes three whole ranges from
        /// the source instead: the main fragment from &lt;TRACK1&gt; to &lt;/mem&gt;, and both
        /// effect fragments from &lt;SETUP&gt; to their closing root tag.
        /// </summary>
        private bool copyAllSettings = false;

        /// <summary>
        /// Name of the long task that is running. SyncPush and UpdateTargets set it when they start
        /// and set it to string.Empty in their finally blocks.
        /// </summary>
        string _activeTaskName;
        string hardwareName;
        /// <summary>
        /// Assigning a new collection raises "BasketValues" so bindings switch to the new instance.
        /// Adding or removing items is reported by ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<RcBasketValue> BasketValues
        {
            get
            {
                return basketValues;
            }
            set
            {
                basketValues = value;
                OnPropertyChanged("BasketValues");
            }
        }

        /// <summary>
        /// These theme values are read from CommonObjectService on every get. No change event is
        /// raised for them here, so a binding sees a new value only when it reads the property
        /// again.
        /// </summary>
        public Brush BackgroundBrush => CommonObjectService.BackgroundBrush;

        public Color PrimaryHighlightColor => CommonObjectService.PrimaryHighlightColor;

        public Color LabelTextColor => CommonObjectService.LabelTextColor;

        /// <summary>
        /// This property has a public setter, so Save writes it and Load restores it like any tick.
        /// Any later Track_0n setter overwrites it with the OR of the six track fields.
        /// </summary>
        public bool HasTracksSelected
        {
            get { return hasTracksSelected; }
            set
            {
                hasTracksSelected = value;
                OnPropertyChanged("HasTracksSelected");
            }
        }

        /// <summary>
        /// Persisted like HasTracksSelected, and overwritten in the same way by every Assign_nn
        /// setter with the OR of the sixteen assign fields.
        /// </summary>
        public bool HasAssignsSelected
        {
            get { return hasAssignsSelected; }
            set
            {
                hasAssignsSelected = value;
                OnPropertyChanged("HasAssignsSelected");
            }
        }

        /// <summary>
        /// Because this is a public settable bool, it is saved with the ticks. It decides whether
        /// GetUpdateInfo copies whole fragments or only the ticked parts.
        /// </summary>
        public bool CopyAllSettings
        {
            get { return copyAllSettings; }
            set
            {
                copyAllSettings = value;
                OnPropertyChanged("CopyAllSettings");

                // Turning copy-all off also clears IncludeAllWavFiles, whose setter raises its own
                // change event. Turning copy-all on leaves that tick as it was.
                if (!copyAllSettings)
                {
                    IncludeAllWavFiles = false;
                }
            }
        }




        /// <summary>
        /// This is a string property other than ActionTargets, so it is not part of SavedProperties
        /// and is never written to the settings file.
        /// </summary>
        public string ActiveTaskName
        {
            get
            {
                return _activeTaskName;
            }
            set
            {
                _activeTaskName = value;
                // The name is mirrored into the view model only when one exists. Before the view
                // model exists, only this object holds the name.
                if (CommonObjectService.ViewModel != null)
                    CommonObjectService.ViewModel.ActiveTaskName = value;

                OnPropertyChanged("ActiveTaskName");
                // HasActiveTask is computed from ActiveTaskName and has no setter of its own, so
                // its change must be announced here for bindings to refresh.
                OnPropertyChanged("HasActiveTask");
            }
        }

        /// <summary>
        /// True for any name that is not blank. The finally blocks in SyncPush and UpdateTargets
        /// assign string.Empty, which turns it false again.
        /// </summary>
        public bool HasActiveTask => !string.IsNullOrWhiteSpace(ActiveTaskName);

        /// <summary>
        /// When includeAllWavFiles is set, UpdateWavFiles copies tracks 1 to 5, plus track 6 for an
        /// RC-600 source, whatever the track ticks are. includeWavFiles alone copies only the
        /// ticked tracks.
        /// </summary>
        bool includeAllWavFiles = false;
        bool includeWavFiles = false;
        public bool IncludeAllWavFiles
        {
            get { return includeAllWavFiles; }
            // Unlike CopyAllSettings, this setter does not touch any other tick. Update checks it
            // through the property before it queues the WAV step.
            set { includeAllWavFiles = value;
                OnPropertyChanged("IncludeAllWavFiles");
            }
        }

        public bool IncludeWavFiles
        {
            get { return includeWavFiles; }
            set
            {
                // Update and UpdateWavFiles both check this flag. With this flag alone, the set of
                // tracks copied is decided by the Track_0n ticks.
                includeWavFiles = value;
                OnPropertyChanged("IncludeWavFiles");
            }
        }

        /// <summary>
        /// When set, track notes are copied. Which tracks are copied depends on hasTracksSelected,
        /// as UpdateMemoryLocationNotes shows.
        /// </summary>
        bool includeTrackNotes = false;
        public bool IncludeTrackNotes
        {
            get { return includeTrackNotes; }
            set
            {
                includeTrackNotes = value;
                OnPropertyChanged("IncludeTrackNotes");
            }
        }

        /// <summary>
        /// When set, assign notes are copied. Which assigns are copied depends on
        /// hasAssignsSelected.
        /// </summary>
        bool includeAssignNotes = false;
        public bool IncludeAssignNotes
        {
            get { return includeAssignNotes; }
            set
            {
                includeAssignNotes = value;
                OnPropertyChanged("IncludeAssignNotes");
            }
        }

        /// <summary>
        /// When set, the source's EditorNote is copied to every target, with no other tick taking
        /// part.
        /// </summary>
        bool includeSongNotes = false;
        public bool IncludeSongNotes
        {
            get { return includeSongNotes; }
            set
            {
                includeSongNotes = value;
                OnPropertyChanged("IncludeSongNotes");
            }
        }


        /// <summary>
        /// Normally derived from HardwareName. It is also a public settable bool, so it is saved
        /// and loaded on its own.
        /// </summary>
        bool is505 = false;
        public bool Is505
        {
            get { return is505; }
            set { is505 = value; OnPropertyChanged("Is505"); }
        }

        /// <summary>
        /// Set by HardwareName on an exact match, and persisted like Is505.
        /// </summary>
        bool is600 = false;
        public bool Is600
        {
            get { return is600; }
            set { is600 = value; OnPropertyChanged("Is600"); }
        }

        /// <summary>
        /// Comparison is exact and case-sensitive. "RC-600" sets Is600, "RC-505MK2" sets Is505, and
        /// any other name, null included, clears both. The two flags raise their events before
        /// "HardwareName" does, and only the flags reach the settings file.
        /// </summary>
        public string HardwareName
        {
            get { return hardwareName; }
            set
            {
                hardwareName = value;
                Is505 = hardwareName != null && hardwareName.Equals("RC-505MK2");
                Is600 = hardwareName != null && hardwareName.Equals("RC-600");
                OnPropertyChanged("HardwareName");
            }
        }

        /// <summary>
        /// Created once by InitCommands from the constructor. The private setters keep other
        /// classes from replacing them.
        /// </summary>
        public ICommand EmptyBasketCommand { get; private set; }
        public ICommand SaveBasketCommand { get; private set; }
        public ICommand RestoreBasketCommand { get; private set; }
        public ICommand SyncPushCommand { get; private set; }
        public ICommand UpdateTargetsCommand { get; private set; }
        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// Each toggle command calls ToggleAll with its own mode string, which flips one "_all"
        /// group property.
        /// </summary>
        public ICommand ToggleAllAssignsCommand { get; private set; }
        public ICommand ToggleAlliFxBankACommand { get; private set; }
        public ICommand ToggleAlliFxBankBCommand { get; private set; }
        public ICommand ToggleAlliFxBankCCommand { get; private set; }
        public ICommand ToggleAlliFxBankDCommand { get; private set; }
        public ICommand ToggleAlltFxBankACommand { get; private set; }
        public ICommand ToggleAlltFxBankBCommand { get; private set; }
        public ICommand ToggleAlltFxBankCCommand { get; private set; }
        public ICommand ToggleAlltFxBankDCommand { get; private set; }
        public ICommand ToggleAllmode1PedalsCommand { get; private set; }
        public ICommand ToggleAllmode2PedalsCommand { get; private set; }
        public ICommand ToggleAllmode3PedalsCommand { get; private set; }
        public ICommand ToggleAll505PlayPedalsCommand { get; private set; }
        public ICommand ToggleAll505UndoPedalsCommand { get; private set; }
        public ICommand ToggleAllextPedalsCommand { get; private set; }
        public ICommand ToggleAllEqCommand { get; private set; }
        public ICommand ToggleAllLoopCommand { get; private set; }
        public ICommand ToggleAllCommand { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside this class can also raise change events for this object. Every
        /// call runs the constructor's save check, which rewrites the file when the name is a saved
        /// property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // Handlers run synchronously on the caller's thread, so the file write in the save
            // handler happens before the calling setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Memory numbers parsed from actionTargets by GetTargets. The list is refreshed at the
        /// start of every sync push and every update.
        /// </summary>
        private List<int> targets = new List<int>();
        /// <summary>
        /// Source fragments collected once per Update by GetUpdateInfo. All target tasks read this
        /// one list, and UpdateMemoryLocation may write an empty-fragment substitute back into its
        /// entries.
        /// </summary>
        private List<RcXmlFrag> updateInfo = new List<RcXmlFrag>();
        /// <summary>
        /// Backing fields for the Retemplate ticks. Like every public settable bool, their
        /// properties are written to the settings file.
        /// </summary>
        private bool retemplate = false;
        private bool retemplateIncludeTracks = false;
        private bool retemplateIncludeWavs = false;
        private bool retemplateResetNames = false;


        /// <summary>
        /// Backing fields for the loop-level ticks. The update methods read these fields directly,
        /// while ToggleAll and the group setters go through the properties so that change events
        /// are raised.
        /// </summary>
        bool toggle_all = false;
        bool loop_all = false;
        bool master = false;
        bool master_fx = false;
        bool record = false;
        bool play = false;
        bool rhythm = false;
        bool mixer = false;
        bool routing = false;
        bool input = false;
        bool output = false;

        /// <summary>
        /// Each EQ field adds one &lt;EQ_...&gt; span of the main fragment in GetUpdateInfo. eq_all
        /// itself is never read there; it only passes its value on through Eq_all.
        /// </summary>
        bool eq_all = false;
        bool eqMic1 = false;
        bool eqMic2 = false;
        bool eqInst1L = false;
        bool eqInst1R = false;
        bool eqInst2L = false;
        bool eqInst2R = false;
        bool eqMainOutL = false;
        bool eqMainOutR = false;
        bool eqSubOut1L = false;
        bool eqSubOut1R = false;
        bool eqSubOut2L = false;
        bool eqSubOut2R = false;

        /// <summary>
        /// Six track ticks. Each one drives two spans in GetUpdateInfo, the choice of WAV tracks in
        /// UpdateWavFiles, and the choice of track notes.
        /// </summary>
        bool tracks_all = false;
        bool track_01 = false;
        bool track_02 = false;
        bool track_03 = false;
        bool track_04 = false;
        bool track_05 = false;
        bool track_06 = false;

        /// <summary>
        /// Sixteen assign ticks. Each one drives one &lt;ASSIGNn&gt; span and the matching assign
        /// note.
        /// </summary>
        bool assigns_all = false;
        bool assign_01 = false;
        bool assign_02 = false;
        bool assign_03 = false;
        bool assign_04 = false;
        bool assign_05 = false;
        bool assign_06 = false;
        bool assign_07 = false;
        bool assign_08 = false;
        bool assign_09 = false;
        bool assign_10 = false;
        bool assign_11 = false;
        bool assign_12 = false;
        bool assign_13 = false;
        bool assign_14 = false;
        bool assign_15 = false;
        bool assign_16 = false;

        /// <summary>
        /// Input-effect ticks, in four banks of one bank-settings span plus four pedal spans, all
        /// read from the IFx fragment.
        /// </summary>
        bool iFx_all = false;
        bool iFx_BankA_all = false;
        bool iFx_BankA_BankSettings = false;
        bool iFx_BankA_PedalA = false;
        bool iFx_BankA_PedalB = false;
        bool iFx_BankA_PedalC = false;
        bool iFx_BankA_PedalD = false;

        bool iFx_BankB_all = false;
        bool iFx_BankB_BankSettings = false;
        bool iFx_BankB_PedalA = false;
        bool iFx_BankB_PedalB = false;
        bool iFx_BankB_PedalC = false;
        bool iFx_BankB_PedalD = false;

        bool iFx_BankC_all = false;
        bool iFx_BankC_BankSettings = false;
        bool iFx_BankC_PedalA = false;
        bool iFx_BankC_PedalB = false;
        bool iFx_BankC_PedalC = false;
        bool iFx_BankC_PedalD = false;

        bool iFx_BankD_all = false;
        bool iFx_BankD_BankSettings = false;
        bool iFx_BankD_PedalA = false;
        bool iFx_BankD_PedalB = false;
        bool iFx_BankD_PedalC = false;
        bool iFx_BankD_PedalD = false;

        /// <summary>
        /// Track-effect ticks, laid out the same way as the input-effect ticks but read from the
        /// TFx fragment.
        /// </summary>
        bool tFx_all = false;
        bool tFx_BankA_all = false;
        bool tFx_BankA_BankSettings = false;
        bool tFx_BankA_PedalA = false;
        bool tFx_BankA_PedalB = false;
        bool tFx_BankA_PedalC = false;
        bool tFx_BankA_PedalD = false;

        bool tFx_BankB_all = false;
        bool tFx_BankB_BankSettings = false;
        bool tFx_BankB_PedalA = false;
        bool tFx_BankB_PedalB = false;
        bool tFx_BankB_PedalC = false;
        bool tFx_BankB_PedalD = false;

        bool tFx_BankC_all = false;
        bool tFx_BankC_BankSettings = false;
        bool tFx_BankC_PedalA = false;
        bool tFx_BankC_PedalB = false;
        bool tFx_BankC_PedalC = false;
        bool tFx_BankC_PedalD = false;

        bool tFx_BankD_all = false;
        bool tFx_BankD_BankSettings = false;
        bool tFx_BankD_PedalA = false;
        bool tFx_BankD_PedalB = false;
        bool tFx_BankD_PedalC = false;
        bool tFx_BankD_PedalD = false;

        /// <summary>
        /// Play-pedal ticks. Each one maps to an &lt;ICTL1_TRACKn_TRACK&gt; or
        /// &lt;ICTL1_TRACKn_FX&gt; span.
        /// </summary>
        bool play_Pedals_all = false;
        bool play_Pedal1 = false;
        bool play_Pedal2 = false;
        bool play_Pedal3 = false;
        bool play_Pedal4 = false;
        bool play_Pedal5 = false;
        bool play_FxPedal1 = false;
        bool play_FxPedal2 = false;
        bool play_FxPedal3 = false;
        bool play_FxPedal4 = false;
        bool play_FxPedal5 = false;

        /// <summary>
        /// Undo-pedal ticks. Each one maps to an &lt;ICTL2_TRACKn_TRACK&gt; or
        /// &lt;ICTL2_TRACKn_FX&gt; span.
        /// </summary>
        bool undo_Pedals_all = false;
        bool undo_Pedal1 = false;
        bool undo_Pedal2 = false;
        bool undo_Pedal3 = false;
        bool undo_Pedal4 = false;
        bool undo_Pedal5 = false;
        bool undo_FxPedal1 = false;
        bool undo_FxPedal2 = false;
        bool undo_FxPedal3 = false;
        bool undo_FxPedal4 = false;
        bool undo_FxPedal5 = false;

        /// <summary>
        /// Nine pedal ticks per mode. Mode n maps to the &lt;ICTLn_PEDALm&gt; spans.
        /// </summary>
        bool mode1_Pedals_all = false;
        bool mode1_Pedal1 = false;
        bool mode1_Pedal2 = false;
        bool mode1_Pedal3 = false;
        bool mode1_Pedal4 = false;
        bool mode1_Pedal5 = false;
        bool mode1_Pedal6 = false;
        bool mode1_Pedal7 = false;
        bool mode1_Pedal8 = false;
        bool mode1_Pedal9 = false;


        bool mode2_Pedals_all = false;
        bool mode2_Pedal1 = false;
        bool mode2_Pedal2 = false;
        bool mode2_Pedal3 = false;
        bool mode2_Pedal4 = false;
        bool mode2_Pedal5 = false;
        bool mode2_Pedal6 = false;
        bool mode2_Pedal7 = false;
        bool mode2_Pedal8 = false;
        bool mode2_Pedal9 = false;

        bool mode3_Pedals_all = false;
        bool mode3_Pedal1 = false;
        bool mode3_Pedal2 = false;
        bool mode3_Pedal3 = false;
        bool mode3_Pedal4 = false;
        bool mode3_Pedal5 = false;
        bool mode3_Pedal6 = false;
        bool mode3_Pedal7 = false;
        bool mode3_Pedal8 = false;
        bool mode3_Pedal9 = false;

        /// <summary>
        /// External controller ticks. They map to &lt;ECTL_CTL1&gt; to &lt;ECTL_CTL4&gt; and to
        /// &lt;ECTL_EXP1&gt; and &lt;ECTL_EXP2&gt;.
        /// </summary>
        bool ext_Pedals_all = false;
        bool ext_Pedal1 = false;
        bool ext_Pedal2 = false;
        bool ext_Pedal3 = false;
        bool ext_Pedal4 = false;
        bool ext_ExpPedal1 = false;
        bool ext_ExpPedal2 = false;

        /// <summary>
        /// The source memory, captured by UpdateTargets. Update and the note, WAV, basket and XML
        /// helpers all read from it, so they must run only after UpdateTargets has assigned it.
        /// </summary>
        RcFile selectedMemory = null;
        /// <summary>
        /// Raw target text as the user typed it. If it is blank, both SyncPush and UpdateTargets
        /// stop before doing anything.
        /// </summary>
        string actionTargets = null;

        /// <summary>
        /// Cache that maps a basket key to the source's RcValue. Update clears it, GetBasketValues
        /// fills it, and UpdateMemoryLocation adds any key it still lacks.
        /// </summary>
        Dictionary<string, RcValue> basketRcValues = new Dictionary<string, RcValue>();

        /// <summary>
        /// InitCommands runs first, so the commands exist before anything binds to them. The
        /// handler added next saves the whole set on every change to a saved property, but only
        /// once Load has set ConfigFilePath.
        /// </summary>
        public MemoryManagerSettings()
        {
            InitCommands();
            PropertyChanged += (_, e) =>
            {
                // Example: setting Track_03 raises "Track_03" and then "HasTracksSelected". Both
                // names are saved properties, so the file is written twice. A group setter writes
                // it once for each property it reaches.
                if (ConfigFilePath != null && SavedProperties.Any(p => p.Name == e.PropertyName)) Save();
            };
        }

        /// <summary>
        /// The file the ticks and the targets are kept in between starts; null until Load has read
        /// it. Each change is written there again.
        /// </summary>
        public string ConfigFilePath { get; private set; }

        /// <summary>The ticks (the "_all" ones first, as declared) and the targets.</summary>
        private static readonly PropertyInfo[] SavedProperties = typeof(MemoryManagerSettings).GetProperties()
            .Where(p => p.SetMethod?.IsPublic == true && (p.PropertyType == typeof(bool) || p.Name == nameof(ActionTargets))).ToArray();

        /// <summary>
        /// The program's memory manager settings (the view model's, which the basket and the
        /// updates use), with the ticks and targets saved at <paramref name="path"/>.
        /// </summary>
        public static MemoryManagerSettings Load(string path)
        {
            // The view model's instance is reused when there is one, so the ticks loaded here are
            // the ones the basket and updates read. A new instance is created only when no view
            // model is available.
            var settings = CommonObjectService.ViewModel?.MemoryManagerSettings ?? new MemoryManagerSettings();
            // Loading the same path again reads nothing, so the ticks already in memory take
            // precedence over the file.
            if (settings.ConfigFilePath == path) return settings;

            // Clearing the path first keeps the save handler from rewriting the file for every
            // property set while loading.
            settings.ConfigFilePath = null;
            if (File.Exists(path))
            {
                // Names that are not in SavedProperties are ignored. A bool entry must be a JSON
                // boolean and ActionTargets must be a string or null; any other kind makes the
                // JsonElement getter throw out of Load, with the path still null.
                foreach (var (name, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
                {
                    var property = SavedProperties.FirstOrDefault(p => p.Name == name);
                    // Values go through the public setters. An "_all" entry therefore overwrites
                    // its children, and child entries applied after it then set their own saved
                    // values again.
                    property?.SetValue(settings, property.PropertyType == typeof(bool) ? value.GetBoolean() : value.GetString());
                }
            }
            // The path is set last, so saving resumes only once the file has been applied. If the
            // file was missing, the path is still set, and the first change creates the file.
            settings.ConfigFilePath = path;
            return settings;
        }

        /// <summary>
        /// Serializes every saved property by name into one JSON object and replaces the whole
        /// file. Bools are written as true or false, and ActionTargets as a string or null.
        /// </summary>
        private void Save() =>
            File.WriteAllText(ConfigFilePath, JsonSerializer.Serialize(SavedProperties.ToDictionary(p => p.Name, p => p.GetValue(this))));

        /// <summary>
        /// Each action is wrapped in a MAUI Command whose canExecute always returns true, so these
        /// commands never disable their buttons.
        /// </summary>
        private void InitCommands()
        {
            EmptyBasketCommand = new Command(
              execute: () =>
              {
                  // Clears the basket and its flags at once, with no confirmation and nothing kept
                  // for undo.
                  ClearBasket();
              },
              canExecute: () =>
              {
                  return true;
              });

            SaveBasketCommand = new Command(
              execute: () =>
              {
                  // Only the key text is stored, in the view model's SavedBasketValues.
                  // RestoreBasket reads it back from there.
                  SaveBasket();
              },
              canExecute: () =>
              {
                  return true;
              });

            RestoreBasketCommand= new Command(
              execute: () =>
              {
                  // The restored values are looked up in whichever memory is selected at that
                  // moment, not in the memory the basket was saved from.
                  RestoreBasket();
              },
              canExecute: () =>
              {
                  return true;
              });

            SyncPushCommand = new Command(
               execute: () =>
               {
                   // SyncPush is async void, so the command returns at its first await and the
                   // work carries on in the background.
                   SyncPush();
               },
               canExecute: () =>
               {
                   return true;
               });

            UpdateTargetsCommand = new Command(
              execute: () =>
              {
                  // Also async void: the command returns while the confirmation dialog is open.
                  UpdateTargets();
              },
              canExecute: () =>
              {
                  return true;
              });

            ResetCommand = new Command(
               execute: () =>
               {
                   Reset();
               },
               canExecute: () =>
               {
                   return true;
               });

            // The mode strings passed to ToggleAll must match its case labels exactly. A string
            // with no matching case makes the click do nothing.
            ToggleAllAssignsCommand = new Command(
              execute: () => { ToggleAll("assigns"); },
              canExecute: () => { return true; });

            ToggleAlliFxBankACommand = new Command(
              execute: () => { ToggleAll("iFxBankA"); },
              canExecute: () => { return true; });

            ToggleAlliFxBankBCommand = new Command(
              execute: () => { ToggleAll("iFxBankB"); },
              canExecute: () => { return true; });

            ToggleAlliFxBankCCommand = new Command(
              execute: () => { ToggleAll("iFxBankC"); },
              canExecute: () => { return true; });

            ToggleAlliFxBankDCommand = new Command(
               execute: () => { ToggleAll("iFxBankD"); },
               canExecute: () => { return true; });

            ToggleAlltFxBankACommand = new Command(
              execute: () => { ToggleAll("tFxBankA"); },
              canExecute: () => { return true; });

            ToggleAlltFxBankBCommand = new Command(
              execute: () => { ToggleAll("tFxBankB"); },
              canExecute: () => { return true; });

            ToggleAlltFxBankCCommand = new Command(
              execute: () => { ToggleAll("tFxBankC"); },
              canExecute: () => { return true; });

            ToggleAlltFxBankDCommand = new Command(
               execute: () => { ToggleAll("tFxBankD"); },
               canExecute: () => { return true; });

            ToggleAllmode1PedalsCommand = new Command(
             execute: () => { ToggleAll("mode1Pedals"); },
             canExecute: () => { return true; });

            ToggleAllmode2PedalsCommand = new Command(
             execute: () => { ToggleAll("mode2Pedals"); },
             canExecute: () => { return true; });

            ToggleAllmode3PedalsCommand = new Command(
               execute: () => { ToggleAll("mode3Pedals"); },
               canExecute: () => { return true; });

            ToggleAll505PlayPedalsCommand = new Command(
               execute: () => { ToggleAll("505PlayPedals"); },
               canExecute: () => { return true; });

            ToggleAll505UndoPedalsCommand = new Command(
               execute: () => { ToggleAll("505UndoPedals"); },
               canExecute: () => { return true; });

            ToggleAllextPedalsCommand = new Command(
               execute: () => { ToggleAll("extPedals"); },
               canExecute: () => { return true; });

            ToggleAllEqCommand = new Command(
               execute: () => { ToggleAll("eq"); },
               canExecute: () => { return true; });

            ToggleAllLoopCommand = new Command(
              execute: () => { ToggleAll("loop"); },
              canExecute: () => { return true; });

            ToggleAllCommand = new Command(
             execute: () => { ToggleAll("all"); },
             canExecute: () => { return true; });
        }

        /// <summary>
        /// The IsBasketValue flag on each value is cleared before the list is emptied, because once
        /// it is cleared the list no longer reaches those values. Entries with no RcValue are
        /// simply removed.
        /// </summary>
        private void ClearBasket()
        {
            foreach (RcBasketValue b in BasketValues)
            {
                if (b.RcValue != null) b.RcValue.IsBasketValue = false;
            }

            BasketValues.Clear();
        }

        private void RestoreBasket()
        {
            try
            {
                // The stored text is split by the view model's SplitCsv into one key per item.
                System.Collections.Generic.List<string> keyList = CommonObjectService.ViewModel.SplitCsv(CommonObjectService.ViewModel.SavedBasketValues);

                // The basket is emptied before any check, so an empty saved list, or no selected
                // memory, still leaves the basket empty.
                ClearBasket();
                if (keyList != null && keyList.Any())
                {
                    RcFile rcFile = CommonObjectService.ConnectedDrive.SelectedMemoryLocation;
                    // Returns with no message at all, and the basket stays empty.
                    if (rcFile == null) return;

                    foreach (string key in keyList)
                    {
                        // Each key is expected in the form root|parent|name. A key with fewer than
                        // three parts is skipped, and parts after the third are ignored.
                        string[] vals = key.Split('|');

                        if (vals.Length < 3)
                        {
                            continue;
                        }

                        // The lookup runs against the currently selected memory; a key it does not
                        // find there is dropped without a message.
                        RcValue rcValue = rcFile.GetRcValue(vals[0], vals[1], vals[2]);

                        if (rcValue == null)
                        {
                            continue;
                        }
                        // Each value is added through the view model's AddBasketValue, not
                        // straight into BasketValues.
                        CommonObjectService.ViewModel.AddBasketValue(rcValue);
                    }
                }
                // This message appears even when some keys, or all of them, were skipped.
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, "Basket restored.");
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "Error restoring basket.", ex);
            }
        }

        /// <summary>
        /// Joins the keys with ", " and adds a line break after every sixth key. Example: keys a, b
        /// and c build "a, b, c, ", which is cut to "a, b, c". An empty basket stores string.Empty.
        /// </summary>
        private void SaveBasket()
        {
            try
            {
                string savedList = string.Empty;

                if (BasketValues.Any())
                {
                    int cnt = 0;
                    foreach (RcBasketValue rb in BasketValues)
                    {
                        cnt++;
                        savedList += rb.Key + ", ";
                        // cnt counts the keys written so far, so the break follows the sixth, the
                        // twelfth and so on.
                        if (cnt % 6 == 0) savedList += "\r\n";
                    }
                    // Drops the last two characters, which removes the separator after the last
                    // key in the example above.
                    savedList = savedList[..^2];
                }

                CommonObjectService.ViewModel.SavedBasketValues = savedList;
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, "Basket saved.");
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "Error saving basket.", ex);
            }
        }

        /// <summary>
        /// async void command handler: callers cannot await it. Every failure after the checks is
        /// caught and stored in LastException rather than thrown.
        /// </summary>
        public async void SyncPush()
        {
            if (!CommonObjectService.ViewModel.IsConnected)
            {
                // Returns before the dialog and before ActiveTaskName is set, so nothing changes.
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "You need to connect first!");
                return;
            }

            if (string.IsNullOrWhiteSpace(actionTargets))
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "You need to specify at least 1 target location!");
                return;
            }

            string syncPushMsg = LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_SYNC_PUSH_TEXT");
            // The user is asked to confirm before the demo-mode check runs. In demo mode they
            // confirm first and then get the error.
            bool blnSave = await CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_SYNC_PUSH_TITLE"), syncPushMsg, LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));
            if (!blnSave) return;

            if (CommonObjectService.ViewModel.IsDemoMode)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "Update targets is disabled when in demo mode.");
                return;
            }

            try
            {
                // Set inside try, so the finally clears it on every path, including the early
                // return for a target with unsaved changes.
                ActiveTaskName = "Sync Push";
                GetTargets();

                List<RcFile> targetsLocations = [];
                foreach (int memoryNumber in targets)
                {
                    // Target numbers are zero-padded to two digits: 7 becomes MEMORY07 and 12
                    // stays MEMORY12. A number with no matching memory is skipped.
                    string strMemName = $"MEMORY{memoryNumber:00}";
                    var mem = CommonObjectService.ConnectedDrive.GetMemoryByMemoryName(strMemName);

                    if (mem != null)
                    {
                        // A single target with unsaved edits stops the whole push before any task
                        // starts, so no target is pushed at all.
                        if (!mem.IsDirty)
                        {
                            targetsLocations.Add(mem); 
                        }
                        else
                        {
                            string message = string.Format(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UNSAVED_TARGET_TEXT"), strMemName);
                            await CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_UNSAVED_CHANGES_TITLE"), message, LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_OK"));
                            return;
                        }
                    }
                }


                // If no memory was found for any target, nothing is pushed and no completion
                // message appears.
                if (targetsLocations != null && targetsLocations.Any())
                {
                    List<Task> tasks = [];
                    // Ordering by MemoryId only sets the order in which tasks are started. They
                    // run at the same time on the thread pool and may finish in any order.
                    foreach (RcFile mem in targetsLocations.OrderBy(m => m.MemoryId))
                    {
                        tasks.Add(Task.Run(async () =>
                        {
                            await mem.SyncPush();
                        }));
                    }

                        // If any push throws, WhenAll rethrows once all pushes have ended. The
                        // completion alert is then skipped and the exception goes to
                        // LastException.
                        await Task.WhenAll(tasks);

                        // The alert is shown on the main thread but its task is not awaited, so
                        // the finally may clear ActiveTaskName while the alert is still open.
                        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TITLE"), LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_SYNC_PUSH_COMPLETE_TEXT"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_OK"));
                            CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, "sync push complete");
                        });
                }
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.LastException = ex;
            }
            finally
            {
                ActiveTaskName = string.Empty;
            }
        }

        /// <summary>
        /// Checks run in this order: connection, selected memory, unsaved source, targets, demo
        /// mode, then confirmation. Each failing check returns before ActiveTaskName is set.
        /// </summary>
        public async void UpdateTargets()
        {
            if (!CommonObjectService.ViewModel.IsConnected)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "You need to connect first!");
                return;
            }

            if (CommonObjectService.ConnectedDrive.SelectedMemoryLocation == null)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "Please select a memory location!");
                return;
            }

            // Captured before the dirty check and kept in a field, because Update and its helpers
            // read the source from selectedMemory, not from the drive's current selection.
            selectedMemory = CommonObjectService.ConnectedDrive.SelectedMemoryLocation;
            // A source with unsaved edits is refused, because the copy reads the source's
            // fragments and notes as they are held now.
            if (CommonObjectService.ConnectedDrive.SelectedMemoryLocation.IsDirty)
            {
                await CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_UNSAVED_CHANGES_TITLE"), LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UNSAVED_SELECTED_TEXT"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_OK"));
                return;
            }

            if (string.IsNullOrWhiteSpace(actionTargets))
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "You need to specify at least 1 target location!");
                return;
            }

            if (CommonObjectService.ViewModel.IsDemoMode)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, "Update targets is disabled when in demo mode.");
                return;
            }

            // Answering cancel skips the whole block, so nothing is changed.
            bool blnResponse = await CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UPDATE_TITLE"), LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UPDATE_TEXT"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_UPDATE"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_CANCEL"));
            if (blnResponse)
            {
                try
                {
                    ActiveTaskName = "Memory Manager Update Targets";
                    // Update catches its own errors and returns how many targets finished, so this
                    // count can be lower than the number of targets.
                    int updateCount = await Update();
                    // The result alert is dispatched to the UI thread. With no current
                    // Application, nothing is shown.
                    Application.Current?.Dispatcher.Dispatch(() =>
                    {
                        string message = string.Format(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UPDATE_TARGETS_TEXT"), updateCount);
                        CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UPDATE_TARGETS_TITLE"), message, LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_OK"));
                        CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Information, "updates complete");
                    });
                }
                catch (Exception ex)
                {
                    // Failures outside Update, such as the dispatch, are stored for the view model
                    // instead of being thrown from this async void method.
                    CommonObjectService.ViewModel.LastException = ex;
                }
                finally
                {
                    ActiveTaskName = string.Empty;
                }
            }
        }
           
        /// <summary>
        /// Order matters: the targets, then the source fragments, then the basket values are all
        /// read from selectedMemory before any target changes. Every task then works from that same
        /// snapshot.
        /// </summary>
        private async Task<int> Update()
        {
            int updateCount = 0;
            // Cleared so that basket values cached by an earlier run, possibly from another
            // source, are never reused.
            basketRcValues.Clear();

            try
            {
                GetTargets();
                GetUpdateInfo();
                GetBasketValues();

                List<Task> tasks = [];

                foreach (int memoryNumber in targets.OrderBy(i => i))
                {
                    string strMemName = $"MEMORY{memoryNumber:00}";
                    // The source memory is skipped even when the targets list names it.
                    if (strMemName == selectedMemory.MemoryName) continue;
                    RcFile targetMemory = CommonObjectService.ConnectedDrive.GetMemoryByMemoryName(strMemName);

                    if (targetMemory != null)
                    {
                        // Notes are copied synchronously on the calling thread, before this
                        // target's task is queued.
                        if (includeAssignNotes || includeTrackNotes || includeSongNotes)
                        {
                            UpdateMemoryLocationNotes(targetMemory);
                        }

                        // targetMemory is declared inside the loop, so each task captures its own
                        // memory.
                        tasks.Add(Task.Run(async () =>
                        {
                            // WAV files are replaced before the XML is saved for the same target.
                            // If the WAV step throws, that target's XML is not saved.
                            if (IncludeWavFiles || IncludeAllWavFiles) await UpdateWavFiles(targetMemory);
                            await UpdateMemoryLocation(targetMemory);
                            // Interlocked, because several tasks increment the counter at once. It
                            // is reached only when both steps for this target finished without
                            // throwing.
                            Interlocked.Increment(ref updateCount);
                        }));
                    }
                }
                // A failing task makes WhenAll throw once every task has ended. The catch reports
                // it, and the count keeps the targets that succeeded.
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, $"Error during Memory Manager Update: {ex}");
            }


            return updateCount;
        }

        private void UpdateMemoryLocationNotes(RcFile targetMemory)
        {
            try
            {
                // The flag stays raised on the target while notes are copied and is always lowered
                // in finally, even when a copy throws.
                targetMemory.MemoryManagerUpdate = true;
                if (includeSongNotes)
                {
                    targetMemory.EditorNote = selectedMemory.EditorNote;
                }

                if (includeTrackNotes)
                {
                    // Rule for track notes: with no track ticked, every note is copied; with any
                    // ticked, only those. Example: with only Track_02 ticked, Track2Note alone is
                    // copied.
                    if (track_01 || !hasTracksSelected) targetMemory.Track1Note = selectedMemory.Track1Note;
                    if (track_02 || !hasTracksSelected) targetMemory.Track2Note = selectedMemory.Track2Note;
                    if (track_03 || !hasTracksSelected) targetMemory.Track3Note = selectedMemory.Track3Note;
                    if (track_04 || !hasTracksSelected) targetMemory.Track4Note = selectedMemory.Track4Note;
                    if (track_05 || !hasTracksSelected) targetMemory.Track5Note = selectedMemory.Track5Note;
                    if (track_06 || !hasTracksSelected) targetMemory.Track6Note = selectedMemory.Track6Note;
                }

                if (includeAssignNotes)
                {
                    // Same rule for assigns. With Assign_05 and Assign_12 ticked, only those two
                    // notes are copied; with none ticked, all sixteen are.
                    if (assign_01 || !hasAssignsSelected) targetMemory.Assign01Note = selectedMemory.Assign01Note;
                    if (assign_02 || !hasAssignsSelected) targetMemory.Assign02Note = selectedMemory.Assign02Note;
                    if (assign_03 || !hasAssignsSelected) targetMemory.Assign03Note = selectedMemory.Assign03Note;
                    if (assign_04 || !hasAssignsSelected) targetMemory.Assign04Note = selectedMemory.Assign04Note;
                    if (assign_05 || !hasAssignsSelected) targetMemory.Assign05Note = selectedMemory.Assign05Note;
                    if (assign_06 || !hasAssignsSelected) targetMemory.Assign06Note = selectedMemory.Assign06Note;
                    if (assign_07 || !hasAssignsSelected) targetMemory.Assign07Note = selectedMemory.Assign07Note;
                    if (assign_08 || !hasAssignsSelected) targetMemory.Assign08Note = selectedMemory.Assign08Note;
                    if (assign_09 || !hasAssignsSelected) targetMemory.Assign09Note = selectedMemory.Assign09Note;
                    if (assign_10 || !hasAssignsSelected) targetMemory.Assign10Note = selectedMemory.Assign10Note;
                    if (assign_11 || !hasAssignsSelected) targetMemory.Assign11Note = selectedMemory.Assign11Note;
                    if (assign_12 || !hasAssignsSelected) targetMemory.Assign12Note = selectedMemory.Assign12Note;
                    if (assign_13 || !hasAssignsSelected) targetMemory.Assign13Note = selectedMemory.Assign13Note;
                    if (assign_14 || !hasAssignsSelected) targetMemory.Assign14Note = selectedMemory.Assign14Note;
                    if (assign_15 || !hasAssignsSelected) targetMemory.Assign15Note = selectedMemory.Assign15Note;
                    if (assign_16 || !hasAssignsSelected) targetMemory.Assign16Note = selectedMemory.Assign16Note;
                
                }

            }
            catch (Exception el)
            {
                // Errors are reported and not rethrown, so the caller still queues this target's
                // WAV and XML task.
                CommonObjectService.ViewModel.SendNotificationMessage(NotifyMessageLevel.Error, $"Error during Memory Manager Update Notes: {el}");
            }
            finally
            {
                targetMemory.MemoryManagerUpdate = false;
            }
        }

        /// <summary>
        /// Builds the list of track numbers whose WAV files ReplaceWavs copies from the source file
        /// name into the target.
        /// </summary>
        private async Task UpdateWavFiles(RcFile targetMemory)
        {

            // Update already checks these flags before calling. The check here makes a direct call
            // with both flags off do nothing.
            if (!IncludeWavFiles && !IncludeAllWavFiles)
            {
                return;
            }

            List<int> targetWavs = new List<int>();
            string sourceFileName = selectedMemory.FileName;

            // Example: IncludeWavFiles with Track_01 and Track_03 ticked gives [1, 3], and
            // IncludeAllWavFiles gives [1, 2, 3, 4, 5]. With only IncludeWavFiles set and no track
            // ticked, an empty list is passed on.
            if (includeAllWavFiles || (track_01 && includeWavFiles)) targetWavs.Add(1);
            if (includeAllWavFiles || (track_02 && includeWavFiles)) targetWavs.Add(2);
            if (includeAllWavFiles || (track_03 && includeWavFiles)) targetWavs.Add(3);
            if (includeAllWavFiles || (track_04 && includeWavFiles)) targetWavs.Add(4);
            if (includeAllWavFiles || (track_05 && includeWavFiles)) targetWavs.Add(5);
            // Track 6 is considered only when the source memory reports Is600.
            if (selectedMemory.Is600)
            {
                if (includeAllWavFiles || (track_06 && includeWavFiles)) targetWavs.Add(6);
            }
            await targetMemory.ReplaceWavs(sourceFileName, targetWavs);
        }

        /// <summary>
        /// Fills the cache once per Update from the source memory. For duplicate keys the first
        /// entry wins, and keys that no longer resolve are left out, to be looked up again in
        /// UpdateMemoryLocation.
        /// </summary>
        private void GetBasketValues()
        {
            foreach (RcBasketValue rcBasketValue in BasketValues)
            {
                if (!basketRcValues.ContainsKey(rcBasketValue.Key))
                {
                    RcValue rcv = selectedMemory.GetRcValue(rcBasketValue.RootNodeName, rcBasketValue.ParentNodeName, rcBasketValue.Name);
                    
                    if (rcv == null)
                    {
                        continue;
                    }

                    basketRcValues.Add(rcBasketValue.Key, rcv);
                }
            }
        }

        /// <summary>
        /// Starts from the target's three fragments, lays the source spans from updateInfo over
        /// them, then writes the basket values, and finally saves all three together.
        /// </summary>
        private async Task UpdateMemoryLocation(RcFile targetMemory)
        {
            string memFrag = targetMemory.MainFrag;
            string ifxFrag = targetMemory.IFxFrag;
            string tfxFrag = targetMemory.TFxFrag;

            foreach (RcXmlFrag uInfo in updateInfo)
            {
                // A blank source span is replaced by its EmptyStringValue when one is set;
                // otherwise it is skipped and the target keeps its own text. The substitute is
                // stored in the shared entry, so later targets see it as the contents.
                if (string.IsNullOrWhiteSpace(uInfo.Contents))
                {
                    if (!string.IsNullOrWhiteSpace(uInfo.EmptyStringValue))
                    {
                        uInfo.Contents = uInfo.EmptyStringValue;
                    }
                    else
                    {
                        continue;
                    }
                    
                }

                // Entries whose root is not mem, ifx or tfx change nothing.
                if (uInfo.RootNodeName == "mem")
                    memFrag = XmlHelper.ReplaceFragment(memFrag, uInfo.StartFrag, uInfo.EndFrag, 
                        uInfo.StartNode, uInfo.Contents);
                else if (uInfo.RootNodeName == "ifx")
                    ifxFrag = XmlHelper.ReplaceFragment(ifxFrag, uInfo.StartFrag, uInfo.EndFrag,
                        uInfo.StartNode, uInfo.Contents);
                else if (uInfo.RootNodeName == "tfx")
                    tfxFrag = XmlHelper.ReplaceFragment(tfxFrag, uInfo.StartFrag, uInfo.EndFrag,
                        uInfo.StartNode, uInfo.Contents);
            }

            // Basket values are written after the spans, so a basket value inside a copied span
            // wins over the copied text.
            if (BasketValues.Any())
            {

                // bitValues is local to each target. The first basket item for a bitwise node
                // reads the target's current number, and later items for the same node build on
                // the running result.
                Dictionary<string, int> bitValues = [];
                foreach (RcBasketValue basketItem in BasketValues)
                {

                    // A key missing from the cache is looked up in the source and added; a key
                    // that still does not resolve is skipped.
                    if (!basketRcValues.ContainsKey(basketItem.Key))
                    {
                        RcValue rcv = selectedMemory.GetRcValue(basketItem.RootNodeName, basketItem.ParentNodeName, basketItem.Name);
                        
                        if (rcv == null)
                        {
                            continue;
                        }

                        basketRcValues.Add(basketItem.Key, rcv);
                    }

                    RcValue rcValue = basketRcValues[basketItem.Key];

                    string rootNode = rcValue.RootNodeName;
                    string parentNodeName = rcValue.ParentNodeName; 
                    string nodeName = rcValue.Name;
                    // For a plain value this number is written as it is. For a bitwise value it is
                    // first compared with the mask below.
                    int nodeVal = rcValue.Value;
                    bool isBitWise = rcValue.IsBitwise;

                    string startFrag, endFrag;
                    // Each value is written as a full element: a node named X with value 3 becomes
                    // <X>3</X>.
                    startFrag = "<" + nodeName + ">";
                    endFrag = "</" + nodeName + ">";

                    if (isBitWise)
                    {
                        int curBitWiseValue = 0;
                        // Keyed by root, parent and name, so items aimed at the same node share
                        // one running value.
                        string bitKey = $"{rootNode}|{parentNodeName}|{nodeName}";
                        // For a bitwise item, MaxValue serves as the bit mask of that item.
                        int bitVal = rcValue.MaxValue;

                        if (bitValues.ContainsKey(bitKey))
                        {
                            curBitWiseValue = bitValues[bitKey];
                        }
                        else
                        {
                            string cFrag = "";

                            if (rootNode == "mem")
                                cFrag = XmlHelper.GetFragment(memFrag, startFrag, endFrag, parentNodeName);
                            else if (rootNode == "ifx")
                                cFrag = XmlHelper.GetFragment(ifxFrag, startFrag, endFrag, parentNodeName);
                            else if (rootNode == "tfx")
                                cFrag = XmlHelper.GetFragment(tfxFrag, startFrag, endFrag, parentNodeName);

                            // The target's element text is parsed as a 16-bit integer once its
                            // tags are stripped. Text that is not such a number, including an
                            // empty fragment for an unknown root, makes Convert throw, which ends
                            // this target's update before SaveXml.
                            curBitWiseValue = Convert.ToInt16(cFrag.Replace(startFrag, string.Empty).Replace(endFrag, string.Empty));
                            bitValues.Add(bitKey, curBitWiseValue);
                        }

                        // A source value equal to the mask sets the bit; any other value clears
                        // it. Example: the target holds 5; an item with mask 2 and value 2 gives
                        // 5|2 = 7; a second item on the same node, mask 4 and value 0, gives 7 &
                        // ~4 = 3, and 3 is the value written last.
                        if (nodeVal == bitVal)
                        {
                            nodeVal = curBitWiseValue | bitVal;
                        }
                        else
                        {
                            nodeVal = curBitWiseValue & ~bitVal;
                        }

                        // The running value is stored back, so the next item on this node starts
                        // from it instead of re-reading the target.
                        bitValues[bitKey] = nodeVal;
                    }

                    string newVal = $"{startFrag}{nodeVal}{endFrag}";

                    // A one-character parent name under ifx or tfx goes through
                    // ReplaceABCDFragment, which is also given the root name. Every other case,
                    // and every mem value, goes through ReplaceFragment.
                    if (parentNodeName.Length == 1 && rootNode != "mem")
                    {
                        if (rootNode == "ifx")
                            ifxFrag = XmlHelper.ReplaceABCDFragment(ifxFrag, startFrag, endFrag, 
                                parentNodeName, newVal, rootNode);
                        else if (rootNode == "tfx")
                            tfxFrag = XmlHelper.ReplaceABCDFragment(tfxFrag, startFrag, endFrag,
                                parentNodeName, newVal, rootNode);
                    }
                    else
                    {
                        if (rootNode == "mem")
                            memFrag = XmlHelper.ReplaceFragment(memFrag, startFrag, endFrag,
                                parentNodeName, newVal);
                        else if (rootNode == "ifx")
                            ifxFrag = XmlHelper.ReplaceFragment(ifxFrag, startFrag, endFrag,
                                parentNodeName, newVal);
                        else if (rootNode == "tfx")
                            tfxFrag = XmlHelper.ReplaceFragment(tfxFrag, startFrag, endFrag,
                                    parentNodeName, newVal);
                    }
                }
            }

            // SaveXml runs even when no entry changed anything, so every target found is written.
            await targetMemory.SaveXml(memFrag, ifxFrag, tfxFrag);
        }

        /// <summary>
        /// Rebuilds updateInfo from the current ticks. Each ticked item adds one span read from the
        /// source now, and unticked items add nothing.
        /// </summary>
        private void GetUpdateInfo()
        {
            updateInfo.Clear();

            if (copyAllSettings)
            {
                // The ticks are passed as include only to keep AddUpdateInfo's shape: inside this
                // branch copyAllSettings is true, so all three entries are added.
                AddUpdateInfo(copyAllSettings, "mem", "<TRACK1>", "</mem>");
                AddUpdateInfo(copyAllSettings, "ifx", "<SETUP>", "</ifx>");
                AddUpdateInfo(copyAllSettings, "tfx", "<SETUP>", "</tfx>");
            }
            else
            {
                // Each track tick adds two entries. The first is the span from <TRACKn> to </R>.
                // The second is the span from <Y> to </TRACKn>, with <TRACKn> as start node and
                // </TRACKn> as the fallback used when the source span is empty.
                AddUpdateInfo(track_01, "mem", "<TRACK1>", "</R>");
                AddUpdateInfo(track_02, "mem", "<TRACK2>", "</R>");
                AddUpdateInfo(track_03, "mem", "<TRACK3>", "</R>");
                AddUpdateInfo(track_04, "mem", "<TRACK4>", "</R>");
                AddUpdateInfo(track_05, "mem", "<TRACK5>", "</R>");
                AddUpdateInfo(track_06, "mem", "<TRACK6>", "</R>");

                AddUpdateInfo(track_01, "mem", "<Y>", "</TRACK1>", "<TRACK1>", "</TRACK1>");
                AddUpdateInfo(track_02, "mem", "<Y>", "</TRACK2>", "<TRACK2>", "</TRACK2>");
                AddUpdateInfo(track_03, "mem", "<Y>", "</TRACK3>", "<TRACK3>", "</TRACK3>");
                AddUpdateInfo(track_04, "mem", "<Y>", "</TRACK4>", "<TRACK4>", "</TRACK4>");
                AddUpdateInfo(track_05, "mem", "<Y>", "</TRACK5>", "<TRACK5>", "</TRACK5>");
                AddUpdateInfo(track_06, "mem", "<Y>", "</TRACK6>", "<TRACK6>", "</TRACK6>");

                // The master span ends at </B>, while the record, play and rhythm spans end at
                // their own closing tags.
                AddUpdateInfo(master, "mem", "<MASTER>", "</B>");
                AddUpdateInfo(record, "mem", "<REC>", "</REC>");
                AddUpdateInfo(play, "mem", "<PLAY>", "</PLAY>");
                AddUpdateInfo(rhythm, "mem", "<RHYTHM>", "</RHYTHM>");

                // Play pedals, then undo pedals: TRACK entries are for Play_Pedal and Undo_Pedal
                // ticks, FX entries for Play_FxPedal and Undo_FxPedal ticks, and ICTL1 is for
                // play, ICTL2 for undo.
                AddUpdateInfo(play_Pedal1, "mem", "<ICTL1_TRACK1_TRACK>", "</ICTL1_TRACK1_TRACK>");
                AddUpdateInfo(play_Pedal2, "mem", "<ICTL1_TRACK2_TRACK>", "</ICTL1_TRACK2_TRACK>");
                AddUpdateInfo(play_Pedal3, "mem", "<ICTL1_TRACK3_TRACK>", "</ICTL1_TRACK3_TRACK>");
                AddUpdateInfo(play_Pedal4, "mem", "<ICTL1_TRACK4_TRACK>", "</ICTL1_TRACK4_TRACK>");
                AddUpdateInfo(play_Pedal5, "mem", "<ICTL1_TRACK5_TRACK>", "</ICTL1_TRACK5_TRACK>");
                AddUpdateInfo(play_FxPedal1, "mem", "<ICTL1_TRACK1_FX>", "</ICTL1_TRACK1_FX>");
                AddUpdateInfo(play_FxPedal2, "mem", "<ICTL1_TRACK2_FX>", "</ICTL1_TRACK2_FX>");
                AddUpdateInfo(play_FxPedal3, "mem", "<ICTL1_TRACK3_FX>", "</ICTL1_TRACK3_FX>");
                AddUpdateInfo(play_FxPedal4, "mem", "<ICTL1_TRACK4_FX>", "</ICTL1_TRACK4_FX>");
                AddUpdateInfo(play_FxPedal5, "mem", "<ICTL1_TRACK5_FX>", "</ICTL1_TRACK5_FX>");

                AddUpdateInfo(undo_Pedal1, "mem", "<ICTL2_TRACK1_TRACK>", "</ICTL2_TRACK1_TRACK>");
                AddUpdateInfo(undo_Pedal2, "mem", "<ICTL2_TRACK2_TRACK>", "</ICTL2_TRACK2_TRACK>");
                AddUpdateInfo(undo_Pedal3, "mem", "<ICTL2_TRACK3_TRACK>", "</ICTL2_TRACK3_TRACK>");
                AddUpdateInfo(undo_Pedal4, "mem", "<ICTL2_TRACK4_TRACK>", "</ICTL2_TRACK4_TRACK>");
                AddUpdateInfo(undo_Pedal5, "mem", "<ICTL2_TRACK5_TRACK>", "</ICTL2_TRACK5_TRACK>");
                AddUpdateInfo(undo_FxPedal1, "mem", "<ICTL2_TRACK1_FX>", "</ICTL2_TRACK1_FX>");
                AddUpdateInfo(undo_FxPedal2, "mem", "<ICTL2_TRACK2_FX>", "</ICTL2_TRACK2_FX>");
                AddUpdateInfo(undo_FxPedal3, "mem", "<ICTL2_TRACK3_FX>", "</ICTL2_TRACK3_FX>");
                AddUpdateInfo(undo_FxPedal4, "mem", "<ICTL2_TRACK4_FX>", "</ICTL2_TRACK4_FX>");
                AddUpdateInfo(undo_FxPedal5, "mem", "<ICTL2_TRACK5_FX>", "</ICTL2_TRACK5_FX>");

                // The mode ticks map to ICTL1, ICTL2 and ICTL3 pedal spans, which share their
                // prefixes with the play and undo track entries above but are separate elements.
                AddUpdateInfo(mode1_Pedal1, "mem", "<ICTL1_PEDAL1>", "</ICTL1_PEDAL1>");
                AddUpdateInfo(mode1_Pedal2, "mem", "<ICTL1_PEDAL2>", "</ICTL1_PEDAL2>");
                AddUpdateInfo(mode1_Pedal3, "mem", "<ICTL1_PEDAL3>", "</ICTL1_PEDAL3>");
                AddUpdateInfo(mode1_Pedal4, "mem", "<ICTL1_PEDAL4>", "</ICTL1_PEDAL4>");
                AddUpdateInfo(mode1_Pedal5, "mem", "<ICTL1_PEDAL5>", "</ICTL1_PEDAL5>");
                AddUpdateInfo(mode1_Pedal6, "mem", "<ICTL1_PEDAL6>", "</ICTL1_PEDAL6>");
                AddUpdateInfo(mode1_Pedal7, "mem", "<ICTL1_PEDAL7>", "</ICTL1_PEDAL7>");
                AddUpdateInfo(mode1_Pedal8, "mem", "<ICTL1_PEDAL8>", "</ICTL1_PEDAL8>");
                AddUpdateInfo(mode1_Pedal9, "mem", "<ICTL1_PEDAL9>", "</ICTL1_PEDAL9>");

                AddUpdateInfo(mode2_Pedal1, "mem", "<ICTL2_PEDAL1>", "</ICTL2_PEDAL1>");
                AddUpdateInfo(mode2_Pedal2, "mem", "<ICTL2_PEDAL2>", "</ICTL2_PEDAL2>");
                AddUpdateInfo(mode2_Pedal3, "mem", "<ICTL2_PEDAL3>", "</ICTL2_PEDAL3>");
                AddUpdateInfo(mode2_Pedal4, "mem", "<ICTL2_PEDAL4>", "</ICTL2_PEDAL4>");
                AddUpdateInfo(mode2_Pedal5, "mem", "<ICTL2_PEDAL5>", "</ICTL2_PEDAL5>");
                AddUpdateInfo(mode2_Pedal6, "mem", "<ICTL2_PEDAL6>", "</ICTL2_PEDAL6>");
                AddUpdateInfo(mode2_Pedal7, "mem", "<ICTL2_PEDAL7>", "</ICTL2_PEDAL7>");
                AddUpdateInfo(mode2_Pedal8, "mem", "<ICTL2_PEDAL8>", "</ICTL2_PEDAL8>");
                AddUpdateInfo(mode2_Pedal9, "mem", "<ICTL2_PEDAL9>", "</ICTL2_PEDAL9>");

                AddUpdateInfo(mode3_Pedal1, "mem", "<ICTL3_PEDAL1>", "</ICTL3_PEDAL1>");
                AddUpdateInfo(mode3_Pedal2, "mem", "<ICTL3_PEDAL2>", "</ICTL3_PEDAL2>");
                AddUpdateInfo(mode3_Pedal3, "mem", "<ICTL3_PEDAL3>", "</ICTL3_PEDAL3>");
                AddUpdateInfo(mode3_Pedal4, "mem", "<ICTL3_PEDAL4>", "</ICTL3_PEDAL4>");
                AddUpdateInfo(mode3_Pedal5, "mem", "<ICTL3_PEDAL5>", "</ICTL3_PEDAL5>");
                AddUpdateInfo(mode3_Pedal6, "mem", "<ICTL3_PEDAL6>", "</ICTL3_PEDAL6>");
                AddUpdateInfo(mode3_Pedal7, "mem", "<ICTL3_PEDAL7>", "</ICTL3_PEDAL7>");
                AddUpdateInfo(mode3_Pedal8, "mem", "<ICTL3_PEDAL8>", "</ICTL3_PEDAL8>");
                AddUpdateInfo(mode3_Pedal9, "mem", "<ICTL3_PEDAL9>", "</ICTL3_PEDAL9>");

                // External controllers: four CTL spans and two EXP spans, each running from its
                // opening tag to its closing tag.
                AddUpdateInfo(ext_Pedal1, "mem", "<ECTL_CTL1>", "</ECTL_CTL1>");
                AddUpdateInfo(ext_Pedal2, "mem", "<ECTL_CTL2>", "</ECTL_CTL2>");
                AddUpdateInfo(ext_Pedal3, "mem", "<ECTL_CTL3>", "</ECTL_CTL3>");
                AddUpdateInfo(ext_Pedal4, "mem", "<ECTL_CTL4>", "</ECTL_CTL4>");
                AddUpdateInfo(ext_ExpPedal1, "mem", "<ECTL_EXP1>", "</ECTL_EXP1>");
                AddUpdateInfo(ext_ExpPedal2, "mem", "<ECTL_EXP2>", "</ECTL_EXP2>");

                AddUpdateInfo(assign_01, "mem", "<ASSIGN1>", "</ASSIGN1>");
                AddUpdateInfo(assign_02, "mem", "<ASSIGN2>", "</ASSIGN2>");
                AddUpdateInfo(assign_03, "mem", "<ASSIGN3>", "</ASSIGN3>");
                AddUpdateInfo(assign_04, "mem", "<ASSIGN4>", "</ASSIGN4>");
                AddUpdateInfo(assign_05, "mem", "<ASSIGN5>", "</ASSIGN5>");
                AddUpdateInfo(assign_06, "mem", "<ASSIGN6>", "</ASSIGN6>");
                AddUpdateInfo(assign_07, "mem", "<ASSIGN7>", "</ASSIGN7>");
                AddUpdateInfo(assign_08, "mem", "<ASSIGN8>", "</ASSIGN8>");
                AddUpdateInfo(assign_09, "mem", "<ASSIGN9>", "</ASSIGN9>");
                AddUpdateInfo(assign_10, "mem", "<ASSIGN10>", "</ASSIGN10>");
                AddUpdateInfo(assign_11, "mem", "<ASSIGN11>", "</ASSIGN11>");
                AddUpdateInfo(assign_12, "mem", "<ASSIGN12>", "</ASSIGN12>");
                AddUpdateInfo(assign_13, "mem", "<ASSIGN13>", "</ASSIGN13>");
                AddUpdateInfo(assign_14, "mem", "<ASSIGN14>", "</ASSIGN14>");
                AddUpdateInfo(assign_15, "mem", "<ASSIGN15>", "</ASSIGN15>");
                AddUpdateInfo(assign_16, "mem", "<ASSIGN16>", "</ASSIGN16>");

                // Input, output, routing and mixer spans are read only when their own tick is set;
                // Loop_all sets all four.
                AddUpdateInfo(input, "mem", "<INPUT>", "</INPUT>");
                AddUpdateInfo(output, "mem", "<OUTPUT>", "</OUTPUT>");
                AddUpdateInfo(routing, "mem", "<ROUTING>", "</ROUTING>");
                AddUpdateInfo(mixer, "mem", "<MIXER>", "</MIXER>");

                AddUpdateInfo(eqMic1, "mem", "<EQ_MIC1>", "</EQ_MIC1>");
                AddUpdateInfo(eqMic2, "mem", "<EQ_MIC2>", "</EQ_MIC2>");
                AddUpdateInfo(eqInst1L, "mem", "<EQ_INST1L>", "</EQ_INST1L>");
                AddUpdateInfo(eqInst1R, "mem", "<EQ_INST1R>", "</EQ_INST1R>");
                AddUpdateInfo(eqInst2L, "mem", "<EQ_INST2L>", "</EQ_INST2L>");
                AddUpdateInfo(eqInst2R, "mem", "<EQ_INST2R>", "</EQ_INST2R>");
                AddUpdateInfo(eqMainOutL, "mem", "<EQ_MAINOUTL>", "</EQ_MAINOUTL>");
                AddUpdateInfo(eqMainOutR, "mem", "<EQ_MAINOUTR>", "</EQ_MAINOUTR>");
                AddUpdateInfo(eqSubOut1L, "mem", "<EQ_SUBOUT1L>", "</EQ_SUBOUT1L>");
                AddUpdateInfo(eqSubOut1R, "mem", "<EQ_SUBOUT1R>", "</EQ_SUBOUT1R>");
                AddUpdateInfo(eqSubOut2L, "mem", "<EQ_SUBOUT2L>", "</EQ_SUBOUT2L>");
                AddUpdateInfo(eqSubOut2R, "mem", "<EQ_SUBOUT2R>", "</EQ_SUBOUT2R>");
                // master_fx is the last main-fragment item; everything after it reads the effect
                // fragments.
                AddUpdateInfo(master_fx, "mem", "<MASTER_FX>", "</MASTER_FX>");

                // Bank-settings spans run between two markers: from the end of the previous bank's
                // last pedal span (or </SETUP> for bank A) to the partial tag "<AA", "<BA" and so
                // on, which starts the bank's first pedal span.
                AddUpdateInfo(IFx_BankA_BankSettings, "ifx", "</SETUP>", "<AA");
                AddUpdateInfo(IFx_BankB_BankSettings, "ifx", "</AD_REVERSE_REVERB>", "<BA");
                AddUpdateInfo(IFx_BankC_BankSettings, "ifx", "</BD_REVERSE_REVERB>", "<CA");
                AddUpdateInfo(IFx_BankD_BankSettings, "ifx", "</CD_REVERSE_REVERB>", "<DA");

                // Each input-effect pedal span runs from its two-letter tag to the closing tag of
                // that pedal's _REVERSE_REVERB element.
                AddUpdateInfo(IFx_BankA_PedalA, "ifx", "<AA>", "</AA_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankA_PedalB, "ifx", "<AB>", "</AB_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankA_PedalC, "ifx", "<AC>", "</AC_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankA_PedalD, "ifx", "<AD>", "</AD_REVERSE_REVERB>");
                
                AddUpdateInfo(IFx_BankB_PedalA, "ifx", "<BA>", "</BA_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankB_PedalB, "ifx", "<BB>", "</BB_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankB_PedalC, "ifx", "<BC>", "</BC_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankB_PedalD, "ifx", "<BD>", "</BD_REVERSE_REVERB>");

                AddUpdateInfo(IFx_BankC_PedalA, "ifx", "<CA>", "</CA_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankC_PedalB, "ifx", "<CB>", "</CB_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankC_PedalC, "ifx", "<CC>", "</CC_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankC_PedalD, "ifx", "<CD>", "</CD_REVERSE_REVERB>");
                
                AddUpdateInfo(IFx_BankD_PedalA, "ifx", "<DA>", "</DA_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankD_PedalB, "ifx", "<DB>", "</DB_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankD_PedalC, "ifx", "<DC>", "</DC_REVERSE_REVERB>");
                AddUpdateInfo(IFx_BankD_PedalD, "ifx", "<DD>", "</DD_REVERSE_REVERB>");

                // The track-effect banks use the same layout, but their pedal spans end at
                // _VINYL_FLICK closing tags.
                AddUpdateInfo(TFx_BankA_BankSettings, "tfx", "</SETUP>", "<AA");
                AddUpdateInfo(TFx_BankB_BankSettings, "tfx", "</AD_VINYL_FLICK>", "<BA");
                AddUpdateInfo(TFx_BankC_BankSettings, "tfx", "</BD_VINYL_FLICK>", "<CA");
                AddUpdateInfo(TFx_BankD_BankSettings, "tfx", "</CD_VINYL_FLICK>", "<DA");

                AddUpdateInfo(TFx_BankA_PedalA, "tfx", "<AA>", "</AA_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankA_PedalB, "tfx", "<AB>", "</AB_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankA_PedalC, "tfx", "<AC>", "</AC_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankA_PedalD, "tfx", "<AD>", "</AD_VINYL_FLICK>");

                AddUpdateInfo(TFx_BankB_PedalA, "tfx", "<BA>", "</BA_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankB_PedalB, "tfx", "<BB>", "</BB_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankB_PedalC, "tfx", "<BC>", "</BC_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankB_PedalD, "tfx", "<BD>", "</BD_VINYL_FLICK>");

                AddUpdateInfo(TFx_BankC_PedalA, "tfx", "<CA>", "</CA_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankC_PedalB, "tfx", "<CB>", "</CB_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankC_PedalC, "tfx", "<CC>", "</CC_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankC_PedalD, "tfx", "<CD>", "</CD_VINYL_FLICK>");

                AddUpdateInfo(TFx_BankD_PedalA, "tfx", "<DA>", "</DA_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankD_PedalB, "tfx", "<DB>", "</DB_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankD_PedalC, "tfx", "<DC>", "</DC_VINYL_FLICK>");
                AddUpdateInfo(TFx_BankD_PedalD, "tfx", "<DD>", "</DD_VINYL_FLICK>");

            }

        }

        /// <summary>
        /// Reads one span from the source and queues it for every target. An unticked item returns
        /// at once.
        /// </summary>
        private void AddUpdateInfo(bool include, string rootNode, string startFrag, string endFrag, 
            string startNode = null, string emptyStringValue = null)
        {
            if (!include) return;

            string m;
            // Any root other than mem or ifx reads the TFx fragment, while UpdateMemoryLocation
            // ignores unknown roots.
            if (rootNode == "mem") m = selectedMemory.MainFrag;
            else if (rootNode == "ifx") m = selectedMemory.IFxFrag;
            else m = selectedMemory.TFxFrag;

            // Read from the source now, so every target gets the same snapshot even if the source
            // changes later in the run.
            string curFrag = XmlHelper.GetFragment(m, startFrag, endFrag, startNode);
            updateInfo.Add(new RcXmlFrag(rootNode, startFrag, endFrag, startNode, curFrag, emptyStringValue));
        }

        private void GetTargets()
        {
            // Replaces the list as a whole, so numbers from an earlier run never linger.
            targets = CommonObjectService.GetTargets(actionTargets);
        }

        private void Reset()
        {

        }

        /// <summary>
        /// Flips the group flag from its own stored value, not from its children. With Assigns_all
        /// false and Assign_03 ticked by hand, the command sets all sixteen assigns to true. A mode
        /// with no case does nothing.
        /// </summary>
        private void ToggleAll(string mode)
        {
            switch (mode)
            {
                case "assigns":
                    Assigns_all = !Assigns_all;
                    break;
                case "iFxAll":
                    IFx_all = !IFx_all;
                    break;
                case "iFxBankA":
                    IFx_BankA_all = !IFx_BankA_all;
                    break;
                case "iFxBankB":
                    IFx_BankB_all = !IFx_BankB_all;
                    break;
                case "iFxBankC":
                    IFx_BankC_all = !IFx_BankC_all;
                    break;
                case "iFxBankD":
                    IFx_BankD_all = !IFx_BankD_all;
                    break;
                case "tFxAll":
                    TFx_all = !TFx_all;
                    break;
                case "tFxBankA":
                    TFx_BankA_all = !TFx_BankA_all;
                    break;
                case "tFxBankB":
                    TFx_BankB_all = !TFx_BankB_all;
                    break;
                case "tFxBankC":
                    TFx_BankC_all = !TFx_BankC_all;
                    break;
                case "tFxBankD":
                    TFx_BankD_all = !TFx_BankD_all;
                    break;
                case "mode1Pedals":
                    Mode1_Pedals_all = !Mode1_Pedals_all;
                    break;
                case "mode2Pedals":
                    Mode2_Pedals_all = !Mode2_Pedals_all;
                    break;
                case "mode3Pedals":
                    Mode3_Pedals_all = !Mode3_Pedals_all;
                    break;
                case "extPedals":
                    Ext_Pedals_all = !Ext_Pedals_all;
                    break;
                case "505PlayPedals":
                    Play_Pedals_all = !Play_Pedals_all;
                    break;
                case "505UndoPedals":
                    Undo_Pedals_all = !Undo_Pedals_all;
                    break;
                case "eq":
                    Eq_all = !Eq_all;
                    break;
                case "loop":
                    Loop_all = !Loop_all;
                    break;
                case "all":
                    Toggle_all = !Toggle_all;
                    break;
            }
        }

        /// <summary>
        /// ActionTargets is the only property that is not a bool in SavedProperties, so the target
        /// text is restored with the ticks.
        /// </summary>
        public string ActionTargets {
            get { return actionTargets; }
            set { actionTargets = value; OnPropertyChanged("ActionTargets"); }
        }

        /// <summary>
        /// Passes its value to the group flags listed below, and each group setter in turn sets its
        /// own children. One change therefore raises an event, and a file write, for every property
        /// reached.
        /// </summary>
        public bool Toggle_all
        {
            get { return toggle_all; }
            set
            {
                // The field is set first, but its own event comes after all the children's, so the
                // last save of the cascade includes it.
                toggle_all = value;
                Assigns_all = value;
                IFx_all = value;
                TFx_all = value;
                Mode1_Pedals_all = value;
                Mode2_Pedals_all = value;
                Mode3_Pedals_all = value;
                Ext_Pedals_all = value;
                Eq_all = value;
                Loop_all = value;
                OnPropertyChanged("Toggle_all");
            }
        }

        /// <summary>
        /// Sets the loop-level ticks and, through Tracks_all, the six tracks. Master is not among
        /// them.
        /// </summary>
        public bool Loop_all
        {
            get { return loop_all; }
            set
            {
                loop_all = value;
                Master_FX = value;
                Mixer = value;
                Routing = value;
                Input = value;
                Output = value;
                Record = value;
                Play = value;
                Rhythm = value;
                // Tracks_all in turn sets the six track ticks, and each of those recomputes
                // HasTracksSelected.
                Tracks_all = value;
                OnPropertyChanged("Loop_all");
            }
        }

        /// <summary>
        /// Changed only individually: no group setter in this class assigns it.
        /// </summary>
        public bool Master
        {
            get { return master; }
            set { master = value; OnPropertyChanged("Master"); }
        }

        public bool Master_FX
        {
            get { return master_fx; }
            set { master_fx = value; OnPropertyChanged("Master_FX"); }
        }

        public bool Mixer
        {
            get { return mixer; }
            set { mixer = value; OnPropertyChanged("Mixer"); }
        }

        public bool Routing
        {
            get { return routing; }
            set { routing = value; OnPropertyChanged("Routing"); }
        }

        public bool Input
        {
            get { return input; }
            set { input = value; OnPropertyChanged("Input"); }
        }

        public bool Output
        {
            get { return output; }
            set { output = value; OnPropertyChanged("Output"); }
        }

        public bool Record
        {
            get { return record; }
            set { record = value; OnPropertyChanged("Record"); }
        }

        public bool Play
        {
            get { return play; }
            set { play = value; OnPropertyChanged("Play"); }
        }

        public bool Rhythm
        {
            get { return rhythm; }
            set { rhythm = value; OnPropertyChanged("Rhythm"); }
        }

        /// <summary>
        /// Sets all six tracks. After the last one, HasTracksSelected equals the new value.
        /// </summary>
        public bool Tracks_all
        {
            get { return tracks_all; }
            set
            {
                tracks_all = value;
                Track_01 = value;
                Track_02 = value;
                Track_03 = value;
                Track_04 = value;
                Track_05 = value;
                Track_06 = value;
                OnPropertyChanged("Tracks_all");
            }
        }

        /// <summary>
        /// Raises its own event before updating HasTracksSelected, which raises a second event.
        /// That selection flag is used by the note copy.
        /// </summary>
        public bool Track_01
        {
            get { return track_01; }
            set
            {
                track_01 = value;
                OnPropertyChanged("Track_01");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        public bool Track_02
        {
            get { return track_02; }
            set
            {
                track_02 = value;
                OnPropertyChanged("Track_02");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        public bool Track_03
        {
            get { return track_03; }
            set
            {
                track_03 = value;
                OnPropertyChanged("Track_03");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        public bool Track_04
        {
            get { return track_04; }
            set
            {
                track_04 = value;
                OnPropertyChanged("Track_04");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        public bool Track_05
        {
            get { return track_05; }
            set
            {
                track_05 = value;
                OnPropertyChanged("Track_05");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        public bool Track_06
        {
            get { return track_06; }
            set
            {
                track_06 = value;
                OnPropertyChanged("Track_06");
                this.HasTracksSelected = track_01 || track_02 || track_03 || track_04 || track_05 || track_06;
            }
        }

        /// <summary>
        /// Sets all twelve EQ ticks. Eq_all's own event is raised only after them.
        /// </summary>
        public bool Eq_all
        {
            get { return eq_all; }
            set
            {
                eq_all = value;
                EqMic1 = value;
                EqMic2 = value;
                EqInst1L = value;
                EqInst1R = value;
                EqInst2L = value;
                EqInst2R = value;
                EqMainOutL = value;
                EqMainOutR = value;
                EqSubOut1L = value;
                EqSubOut1R = value;
                EqSubOut2L = value;
                EqSubOut2R = value;
                OnPropertyChanged("Eq_all");
            }
        }

        /// <summary>
        /// Ticks the &lt;EQ_MIC1&gt; span; the other EQ ticks below each map to their own
        /// &lt;EQ_...&gt; span in the same way.
        /// </summary>
        public bool EqMic1
        {
            get { return eqMic1; }
            set { eqMic1 = value; OnPropertyChanged("EqMic1"); }
        }

        public bool EqMic2
        {
            get { return eqMic2; }
            set { eqMic2 = value; OnPropertyChanged("EqMic2"); }
        }

        public bool EqInst1L
        {
            get { return eqInst1L; }
            set { eqInst1L = value; OnPropertyChanged("EqInst1L"); }
        }

        public bool EqInst1R
        {
            get { return eqInst1R; }
            set { eqInst1R = value; OnPropertyChanged("EqInst1R"); }
        }

        public bool EqInst2L
        {
            get { return eqInst2L; }
            set { eqInst2L = value; OnPropertyChanged("EqInst2L"); }
        }

        public bool EqInst2R
        {
            get { return eqInst2R; }
            set { eqInst2R = value; OnPropertyChanged("EqInst2R"); }
        }

        public bool EqMainOutL
        {
            get { return eqMainOutL; }
            set { eqMainOutL = value; OnPropertyChanged("EqMainOutL"); }
        }

        public bool EqMainOutR
        {
            get { return eqMainOutR; }
            set { eqMainOutR = value; OnPropertyChanged("EqMainOutR"); }
        }

        public bool EqSubOut1L
        {
            get { return eqSubOut1L; }
            set { eqSubOut1L = value; OnPropertyChanged("EqSubOut1L"); }
        }

        public bool EqSubOut1R
        {
            get { return eqSubOut1R; }
            set { eqSubOut1R = value; OnPropertyChanged("EqSubOut1R"); }
        }

        public bool EqSubOut2L
        {
            get { return eqSubOut2L; }
            set { eqSubOut2L = value; OnPropertyChanged("EqSubOut2L"); }
        }

        public bool EqSubOut2R
        {
            get { return eqSubOut2R; }
            set { eqSubOut2R = value; OnPropertyChanged("EqSubOut2R"); }
        }

        /// <summary>
        /// The retemplate ticks are saved and restored with the rest, because they are public
        /// settable bools.
        /// </summary>
        public bool Retemplate
        {
            get { return retemplate; }
            set { retemplate = value; OnPropertyChanged("Retemplate"); }
        }

        public bool RetemplateIncludeTracks
        {
            get { return retemplateIncludeTracks; }
            set { retemplateIncludeTracks = value; OnPropertyChanged("RetemplateIncludeTracks"); }
        }

        public bool RetemplateIncludeWavs
        {
            get { return retemplateIncludeWavs; }
            set { retemplateIncludeWavs = value; OnPropertyChanged("RetemplateIncludeWavs"); }
        }

        public bool RetemplateResetNames
        {
            get { return retemplateResetNames; }
            set { retemplateResetNames = value; OnPropertyChanged("RetemplateResetNames"); }
        }

        /// <summary>
        /// Sets the four controller and two expression ticks, then raises its own event.
        /// </summary>
        public bool Ext_Pedals_all
        {
            get { return ext_Pedals_all; }
            set
            {
                ext_Pedals_all = value;
                Ext_Pedal1 = value;
                Ext_Pedal2 = value;
                Ext_Pedal3 = value;
                Ext_Pedal4 = value;
                Ext_ExpPedal1 = value;
                Ext_ExpPedal2 = value;
                OnPropertyChanged("Ext_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks the &lt;ECTL_CTL1&gt; span of the main fragment.
        /// </summary>
        public bool Ext_Pedal1
        {
            get { return ext_Pedal1; }
            set { ext_Pedal1 = value; OnPropertyChanged("Ext_Pedal1"); }
        }

        public bool Ext_Pedal2
        {
            get { return ext_Pedal2; }
            set { ext_Pedal2 = value; OnPropertyChanged("Ext_Pedal2"); }
        }

        public bool Ext_Pedal3
        {
            get { return ext_Pedal3; }
            set { ext_Pedal3 = value; OnPropertyChanged("Ext_Pedal3"); }
        }

        public bool Ext_Pedal4
        {
            get { return ext_Pedal4; }
            set { ext_Pedal4 = value; OnPropertyChanged("Ext_Pedal4"); }
        }

        /// <summary>
        /// Ticks the &lt;ECTL_EXP1&gt; span.
        /// </summary>
        public bool Ext_ExpPedal1
        {
            get { return ext_ExpPedal1; }
            set { ext_ExpPedal1 = value; OnPropertyChanged("Ext_ExpPedal1"); }
        }

        public bool Ext_ExpPedal2
        {
            get { return ext_ExpPedal2; }
            set { ext_ExpPedal2 = value; OnPropertyChanged("Ext_ExpPedal2"); }
        }

        //505

        public bool Play_Pedals_all
        {
            get { return play_Pedals_all; }
            set
            {
                // Toggle_all does not set this group; only the 505PlayPedals command or a direct
                // set changes it.
                play_Pedals_all = value;
                Play_Pedal1 = value;
                Play_Pedal2 = value;
                Play_Pedal3 = value;
                Play_Pedal4 = value;
                Play_Pedal5 = value;
                Play_FxPedal1 = value;
                Play_FxPedal2 = value;
                Play_FxPedal3 = value;
                Play_FxPedal4 = value;
                Play_FxPedal5 = value;
                OnPropertyChanged("Play_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks &lt;ICTL1_TRACK1_TRACK&gt;, and the FX variants tick &lt;ICTL1_TRACKn_FX&gt;.
        /// </summary>
        public bool Play_Pedal1
        {
            get { return play_Pedal1; }
            set { play_Pedal1 = value; OnPropertyChanged("Play_Pedal1"); }
        }

        public bool Play_Pedal2
        {
            get { return play_Pedal2; }
            set { play_Pedal2 = value; OnPropertyChanged("Play_Pedal2"); }
        }

        public bool Play_Pedal3
        {
            get { return play_Pedal3; }
            set { play_Pedal3 = value; OnPropertyChanged("Play_Pedal3"); }
        }

        public bool Play_Pedal4
        {
            get { return play_Pedal4; }
            set { play_Pedal4 = value; OnPropertyChanged("Play_Pedal4"); }
        }

        public bool Play_Pedal5
        {
            get { return play_Pedal5; }
            set { play_Pedal5 = value; OnPropertyChanged("Play_Pedal5"); }
        }

        public bool Play_FxPedal1
        {
            get { return play_FxPedal1; }
            set { play_FxPedal1 = value; OnPropertyChanged("Play_FxPedal1"); }
        }

        public bool Play_FxPedal2
        {
            get { return play_FxPedal2; }
            set { play_FxPedal2 = value; OnPropertyChanged("Play_FxPedal2"); }
        }

        public bool Play_FxPedal3
        {
            get { return play_FxPedal3; }
            set { play_FxPedal3 = value; OnPropertyChanged("Play_FxPedal3"); }
        }

        public bool Play_FxPedal4
        {
            get { return play_FxPedal4; }
            set { play_FxPedal4 = value; OnPropertyChanged("Play_FxPedal4"); }
        }

        public bool Play_FxPedal5
        {
            get { return play_FxPedal5; }
            set { play_FxPedal5 = value; OnPropertyChanged("Play_FxPedal5"); }
        }

        public bool Undo_Pedals_all
        {
            get { return undo_Pedals_all; }
            set
            {
                // Like the play group, Toggle_all does not reach it; the 505UndoPedals command
                // flips it.
                undo_Pedals_all = value;
                Undo_Pedal1 = value;
                Undo_Pedal2 = value;
                Undo_Pedal3 = value;
                Undo_Pedal4 = value;
                Undo_Pedal5 = value;
                Undo_FxPedal1 = value;
                Undo_FxPedal2 = value;
                Undo_FxPedal3 = value;
                Undo_FxPedal4 = value;
                Undo_FxPedal5 = value;
                OnPropertyChanged("Undo_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks &lt;ICTL2_TRACK1_TRACK&gt;.
        /// </summary>
        public bool Undo_Pedal1
        {
            get { return undo_Pedal1; }
            set { undo_Pedal1 = value; OnPropertyChanged("Undo_Pedal1"); }
        }

        public bool Undo_Pedal2
        {
            get { return undo_Pedal2; }
            set { undo_Pedal2 = value; OnPropertyChanged("Undo_Pedal2"); }
        }

        public bool Undo_Pedal3
        {
            get { return undo_Pedal3; }
            set { undo_Pedal3 = value; OnPropertyChanged("Undo_Pedal3"); }
        }

        public bool Undo_Pedal4
        {
            get { return undo_Pedal4; }
            set { undo_Pedal4 = value; OnPropertyChanged("Undo_Pedal4"); }
        }

        public bool Undo_Pedal5
        {
            get { return undo_Pedal5; }
            set { undo_Pedal5 = value; OnPropertyChanged("Undo_Pedal5"); }
        }

        public bool Undo_FxPedal1
        {
            get { return undo_FxPedal1; }
            set { undo_FxPedal1 = value; OnPropertyChanged("Undo_FxPedal1"); }
        }

        public bool Undo_FxPedal2
        {
            get { return undo_FxPedal2; }
            set { undo_FxPedal2 = value; OnPropertyChanged("Undo_FxPedal2"); }
        }

        public bool Undo_FxPedal3
        {
            get { return undo_FxPedal3; }
            set { undo_FxPedal3 = value; OnPropertyChanged("Undo_FxPedal3"); }
        }

        public bool Undo_FxPedal4
        {
            get { return undo_FxPedal4; }
            set { undo_FxPedal4 = value; OnPropertyChanged("Undo_FxPedal4"); }
        }

        public bool Undo_FxPedal5
        {
            get { return undo_FxPedal5; }
            set { undo_FxPedal5 = value; OnPropertyChanged("Undo_FxPedal5"); }
        }

        //MODE1
        public bool Mode1_Pedals_all
        {
            get { return mode1_Pedals_all; }
            set
            {
                // Sets all nine mode-1 pedal ticks before raising its own event; Toggle_all
                // reaches it.
                mode1_Pedals_all = value;
                Mode1_Pedal1 = value;
                Mode1_Pedal2 = value;
                Mode1_Pedal3 = value;
                Mode1_Pedal4 = value;
                Mode1_Pedal5 = value;
                Mode1_Pedal6 = value;
                Mode1_Pedal7 = value;
                Mode1_Pedal8 = value;
                Mode1_Pedal9 = value;
                OnPropertyChanged("Mode1_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks &lt;ICTL1_PEDAL1&gt;.
        /// </summary>
        public bool Mode1_Pedal1
        {
            get { return mode1_Pedal1; }
            set { mode1_Pedal1 = value; OnPropertyChanged("Mode1_Pedal1"); }
        }

        public bool Mode1_Pedal2
        {
            get { return mode1_Pedal2; }
            set { mode1_Pedal2 = value; OnPropertyChanged("Mode1_Pedal2"); }
        }

        public bool Mode1_Pedal3
        {
            get { return mode1_Pedal3; }
            set { mode1_Pedal3 = value; OnPropertyChanged("Mode1_Pedal3"); }
        }

        public bool Mode1_Pedal4
        {
            get { return mode1_Pedal4; }
            set { mode1_Pedal4 = value; OnPropertyChanged("Mode1_Pedal4"); }
        }

        public bool Mode1_Pedal5
        {
            get { return mode1_Pedal5; }
            set { mode1_Pedal5 = value; OnPropertyChanged("Mode1_Pedal5"); }
        }

        public bool Mode1_Pedal6
        {
            get { return mode1_Pedal6; }
            set { mode1_Pedal6 = value; OnPropertyChanged("Mode1_Pedal6"); }
        }

        public bool Mode1_Pedal7
        {
            get { return mode1_Pedal7; }
            set { mode1_Pedal7 = value; OnPropertyChanged("Mode1_Pedal7"); }
        }

        public bool Mode1_Pedal8
        {
            get { return mode1_Pedal8; }
            set { mode1_Pedal8 = value; OnPropertyChanged("Mode1_Pedal8"); }
        }

        public bool Mode1_Pedal9
        {
            get { return mode1_Pedal9; }
            set { mode1_Pedal9 = value; OnPropertyChanged("Mode1_Pedal9"); }
        }

        //MODE2
        public bool Mode2_Pedals_all
        {
            get { return mode2_Pedals_all; }
            set
            {
                // Same fan-out for the nine mode-2 pedals.
                mode2_Pedals_all = value;
                Mode2_Pedal1 = value;
                Mode2_Pedal2 = value;
                Mode2_Pedal3 = value;
                Mode2_Pedal4 = value;
                Mode2_Pedal5 = value;
                Mode2_Pedal6 = value;
                Mode2_Pedal7 = value;
                Mode2_Pedal8 = value;
                Mode2_Pedal9 = value;
                OnPropertyChanged("Mode2_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks &lt;ICTL2_PEDAL1&gt;.
        /// </summary>
        public bool Mode2_Pedal1
        {
            get { return mode2_Pedal1; }
            set { mode2_Pedal1 = value; OnPropertyChanged("Mode2_Pedal1"); }
        }

        public bool Mode2_Pedal2
        {
            get { return mode2_Pedal2; }
            set { mode2_Pedal2 = value; OnPropertyChanged("Mode2_Pedal2"); }
        }

        public bool Mode2_Pedal3
        {
            get { return mode2_Pedal3; }
            set { mode2_Pedal3 = value; OnPropertyChanged("Mode2_Pedal3"); }
        }

        public bool Mode2_Pedal4
        {
            get { return mode2_Pedal4; }
            set { mode2_Pedal4 = value; OnPropertyChanged("Mode2_Pedal4"); }
        }

        public bool Mode2_Pedal5
        {
            get { return mode2_Pedal5; }
            set { mode2_Pedal5 = value; OnPropertyChanged("Mode2_Pedal5"); }
        }

        public bool Mode2_Pedal6
        {
            get { return mode2_Pedal6; }
            set { mode2_Pedal6 = value; OnPropertyChanged("Mode2_Pedal6"); }
        }

        public bool Mode2_Pedal7
        {
            get { return mode2_Pedal7; }
            set { mode2_Pedal7 = value; OnPropertyChanged("Mode2_Pedal7"); }
        }

        public bool Mode2_Pedal8
        {
            get { return mode2_Pedal8; }
            set { mode2_Pedal8 = value; OnPropertyChanged("Mode2_Pedal8"); }
        }

        public bool Mode2_Pedal9
        {
            get { return mode2_Pedal9; }
            set { mode2_Pedal9 = value; OnPropertyChanged("Mode2_Pedal9"); }
        }

        //MODE3
        public bool Mode3_Pedals_all
        {
            get { return mode3_Pedals_all; }
            set
            {
                // Same fan-out for the nine mode-3 pedals.
                mode3_Pedals_all = value;
                Mode3_Pedal1 = value;
                Mode3_Pedal2 = value;
                Mode3_Pedal3 = value;
                Mode3_Pedal4 = value;
                Mode3_Pedal5 = value;
                Mode3_Pedal6 = value;
                Mode3_Pedal7 = value;
                Mode3_Pedal8 = value;
                Mode3_Pedal9 = value;
                OnPropertyChanged("Mode3_Pedals_all");
            }
        }

        /// <summary>
        /// Ticks &lt;ICTL3_PEDAL1&gt;.
        /// </summary>
        public bool Mode3_Pedal1
        {
            get { return mode3_Pedal1; }
            set { mode3_Pedal1 = value; OnPropertyChanged("Mode3_Pedal1"); }
        }

        public bool Mode3_Pedal2
        {
            get { return mode3_Pedal2; }
            set { mode3_Pedal2 = value; OnPropertyChanged("Mode3_Pedal2"); }
        }

        public bool Mode3_Pedal3
        {
            get { return mode3_Pedal3; }
            set { mode3_Pedal3 = value; OnPropertyChanged("Mode3_Pedal3"); }
        }

        public bool Mode3_Pedal4
        {
            get { return mode3_Pedal4; }
            set { mode3_Pedal4 = value; OnPropertyChanged("Mode3_Pedal4"); }
        }

        public bool Mode3_Pedal5
        {
            get { return mode3_Pedal5; }
            set { mode3_Pedal5 = value; OnPropertyChanged("Mode3_Pedal5"); }
        }

        public bool Mode3_Pedal6
        {
            get { return mode3_Pedal6; }
            set { mode3_Pedal6 = value; OnPropertyChanged("Mode3_Pedal6"); }
        }

        public bool Mode3_Pedal7
        {
            get { return mode3_Pedal7; }
            set { mode3_Pedal7 = value; OnPropertyChanged("Mode3_Pedal7"); }
        }

        public bool Mode3_Pedal8
        {
            get { return mode3_Pedal8; }
            set { mode3_Pedal8 = value; OnPropertyChanged("Mode3_Pedal8"); }
        }

        public bool Mode3_Pedal9
        {
            get { return mode3_Pedal9; }
            set { mode3_Pedal9 = value; OnPropertyChanged("Mode3_Pedal9"); }
        }

        //ASSIGNS
        public bool Assigns_all
        {
            get { return assigns_all; }
            set
            {
                // The children are set before the field, so while they raise their events
                // assigns_all still holds the old value. The event for Assigns_all itself comes
                // last.
                Assign_01 = value;
                Assign_02 = value;
                Assign_03 = value;
                Assign_04 = value;
                Assign_05 = value;
                Assign_06 = value;
                Assign_07 = value;
                Assign_08 = value;
                Assign_09 = value;
                Assign_10 = value;
                Assign_11 = value;
                Assign_12 = value;
                Assign_13 = value;
                Assign_14 = value;
                Assign_15 = value;
                Assign_16 = value;
                assigns_all = value;
                OnPropertyChanged("Assigns_all");
            }
        }

        public bool Assign_01
        {
            get { return assign_01; }
            set { assign_01 = value; OnPropertyChanged("Assign_01");
                // Recomputed from all sixteen fields after every change, so clearing one assign
                // keeps the flag true while any other assign is still ticked.
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_02
        {
            get { return assign_02; }
            set
            {
                assign_02 = value;
                OnPropertyChanged("Assign_02");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_03
        {
            get { return assign_03; }
            set
            {
                assign_03 = value;
                OnPropertyChanged("Assign_03");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_04
        {
            get { return assign_04; }
            set
            {
                assign_04 = value;
                OnPropertyChanged("Assign_04");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_05
        {
            get { return assign_05; }
            set
            {
                assign_05 = value;
                OnPropertyChanged("Assign_05");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_06
        {
            get { return assign_06; }
            set
            {
                assign_06 = value;
                OnPropertyChanged("Assign_06");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_07
        {
            get { return assign_07; }
            set
            {
                assign_07 = value;
                OnPropertyChanged("Assign_07");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_08
        {
            get { return assign_08; }
            set
            {
                assign_08 = value;
                OnPropertyChanged("Assign_08");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_09
        {
            get { return assign_09; }
            set
            {
                assign_09 = value;
                OnPropertyChanged("Assign_09");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_10
        {
            get { return assign_10; }
            set
            {
                assign_10 = value;
                OnPropertyChanged("Assign_10");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_11
        {
            get { return assign_11; }
            set
            {
                assign_11 = value;
                OnPropertyChanged("Assign_11");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_12
        {
            get { return assign_12; }
            set
            {
                assign_12 = value;
                OnPropertyChanged("Assign_12");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_13
        {
            get { return assign_13; }
            set
            {
                assign_13 = value;
                OnPropertyChanged("Assign_13");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_14
        {
            get { return assign_14; }
            set
            {
                assign_14 = value;
                OnPropertyChanged("Assign_14");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_15
        {
            get { return assign_15; }
            set
            {
                assign_15 = value;
                OnPropertyChanged("Assign_15");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        public bool Assign_16
        {
            get { return assign_16; }
            set
            {
                assign_16 = value;
                OnPropertyChanged("Assign_16");
                this.HasAssignsSelected = assign_01 || assign_02 || assign_03 || assign_04 || assign_05 || assign_06 || assign_07 || assign_08 ||
                    assign_09 || assign_10 || assign_11 || assign_12 || assign_13 || assign_14 || assign_15 || assign_16;
            }
        }

        //IFX
        public bool IFx_all
        {
            get { return iFx_all; }
            set
            {
                // The banks are set before iFx_all, so during their events the group field still
                // holds the old value.
                IFx_BankA_all = value;
                IFx_BankB_all = value;
                IFx_BankC_all = value;
                IFx_BankD_all = value;
                iFx_all = value;
                OnPropertyChanged("IFx_all");
            }
        }

        public bool IFx_BankA_all
        {
            get { return iFx_BankA_all; }
            set
            {
                // The bank-settings tick is set first, then the four pedals, then the bank field
                // and its event.
                IFx_BankA_BankSettings = value;
                IFx_BankA_PedalA = value;
                IFx_BankA_PedalB = value;
                IFx_BankA_PedalC = value;
                IFx_BankA_PedalD = value;
                iFx_BankA_all = value;
                OnPropertyChanged("IFx_BankA_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/SETUP&gt; to "&lt;AA" in the IFx fragment.
        /// </summary>
        public bool IFx_BankA_BankSettings
        {
            get { return iFx_BankA_BankSettings; }
            set { iFx_BankA_BankSettings = value; OnPropertyChanged("IFx_BankA_BankSettings"); }
        }

        /// <summary>
        /// Ticks the span from &lt;AA&gt; to &lt;/AA_REVERSE_REVERB&gt;.
        /// </summary>
        public bool IFx_BankA_PedalA
        {
            get { return iFx_BankA_PedalA; }
            set { iFx_BankA_PedalA = value; OnPropertyChanged("IFx_BankA_PedalA"); }
        }

        public bool IFx_BankA_PedalB
        {
            get { return iFx_BankA_PedalB; }
            set { iFx_BankA_PedalB = value; OnPropertyChanged("IFx_BankA_PedalB"); }
        }

        public bool IFx_BankA_PedalC
        {
            get { return iFx_BankA_PedalC; }
            set { iFx_BankA_PedalC = value; OnPropertyChanged("IFx_BankA_PedalC"); }
        }

        public bool IFx_BankA_PedalD
        {
            get { return iFx_BankA_PedalD; }
            set { iFx_BankA_PedalD = value; OnPropertyChanged("IFx_BankA_PedalD"); }
        }

        public bool IFx_BankB_all
        {
            get { return iFx_BankB_all; }
            set
            {
                IFx_BankB_BankSettings = value;
                IFx_BankB_PedalA = value;
                IFx_BankB_PedalB = value;
                IFx_BankB_PedalC = value;
                IFx_BankB_PedalD = value;
                iFx_BankB_all = value;
                OnPropertyChanged("IFx_BankB_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/AD_REVERSE_REVERB&gt; to "&lt;BA".
        /// </summary>
        public bool IFx_BankB_BankSettings
        {
            get { return iFx_BankB_BankSettings; }
            set { iFx_BankB_BankSettings = value; OnPropertyChanged("IFx_BankB_BankSettings"); }
        }

        public bool IFx_BankB_PedalA
        {
            get { return iFx_BankB_PedalA; }
            set { iFx_BankB_PedalA = value; OnPropertyChanged("IFx_BankB_PedalA"); }
        }

        public bool IFx_BankB_PedalB
        {
            get { return iFx_BankB_PedalB; }
            set { iFx_BankB_PedalB = value; OnPropertyChanged("IFx_BankB_PedalB"); }
        }

        public bool IFx_BankB_PedalC
        {
            get { return iFx_BankB_PedalC; }
            set { iFx_BankB_PedalC = value; OnPropertyChanged("IFx_BankB_PedalC"); }
        }

        public bool IFx_BankB_PedalD
        {
            get { return iFx_BankB_PedalD; }
            set { iFx_BankB_PedalD = value; OnPropertyChanged("IFx_BankB_PedalD"); }
        }

        public bool IFx_BankC_all
        {
            get { return iFx_BankC_all; }
            set
            {
                IFx_BankC_BankSettings = value;
                IFx_BankC_PedalA = value;
                IFx_BankC_PedalB = value;
                IFx_BankC_PedalC = value;
                IFx_BankC_PedalD = value;
                iFx_BankC_all = value;
                OnPropertyChanged("IFx_BankC_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/BD_REVERSE_REVERB&gt; to "&lt;CA".
        /// </summary>
        public bool IFx_BankC_BankSettings
        {
            get { return iFx_BankC_BankSettings; }
            set { iFx_BankC_BankSettings = value; OnPropertyChanged("IFx_BankC_BankSettings"); }
        }

        public bool IFx_BankC_PedalA
        {
            get { return iFx_BankC_PedalA; }
            set { iFx_BankC_PedalA = value; OnPropertyChanged("IFx_BankC_PedalA"); }
        }

        public bool IFx_BankC_PedalB
        {
            get { return iFx_BankC_PedalB; }
            set { iFx_BankC_PedalB = value; OnPropertyChanged("IFx_BankC_PedalB"); }
        }

        public bool IFx_BankC_PedalC
        {
            get { return iFx_BankC_PedalC; }
            set { iFx_BankC_PedalC = value; OnPropertyChanged("IFx_BankC_PedalC"); }
        }

        public bool IFx_BankC_PedalD
        {
            get { return iFx_BankC_PedalD; }
            set { iFx_BankC_PedalD = value; OnPropertyChanged("IFx_BankC_PedalD"); }
        }

        public bool IFx_BankD_all
        {
            get { return iFx_BankD_all; }
            set
            {
                IFx_BankD_BankSettings = value;
                IFx_BankD_PedalA = value;
                IFx_BankD_PedalB = value;
                IFx_BankD_PedalC = value;
                IFx_BankD_PedalD = value;
                iFx_BankD_all = value;
                OnPropertyChanged("IFx_BankD_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/CD_REVERSE_REVERB&gt; to "&lt;DA".
        /// </summary>
        public bool IFx_BankD_BankSettings
        {
            get { return iFx_BankD_BankSettings; }
            set { iFx_BankD_BankSettings = value; OnPropertyChanged("IFx_BankD_BankSettings"); }
        }

        public bool IFx_BankD_PedalA
        {
            get { return iFx_BankD_PedalA; }
            set { iFx_BankD_PedalA = value; OnPropertyChanged("IFx_BankD_PedalA"); }
        }

        public bool IFx_BankD_PedalB
        {
            get { return iFx_BankD_PedalB; }
            set { iFx_BankD_PedalB = value; OnPropertyChanged("IFx_BankD_PedalB"); }
        }

        public bool IFx_BankD_PedalC
        {
            get { return iFx_BankD_PedalC; }
            set { iFx_BankD_PedalC = value; OnPropertyChanged("IFx_BankD_PedalC"); }
        }

        public bool IFx_BankD_PedalD
        {
            get { return iFx_BankD_PedalD; }
            set { iFx_BankD_PedalD = value; OnPropertyChanged("IFx_BankD_PedalD"); }
        }

        //TFX

        public bool TFx_all
        {
            get { return tFx_all; }
            set
            {
                // Unlike IFx_all, this sets its own field before the banks. Its event still comes
                // last.
                tFx_all = value;
                TFx_BankA_all = value;
                TFx_BankB_all = value;
                TFx_BankC_all = value;
                TFx_BankD_all = value;
                OnPropertyChanged("TFx_all");
            }
        }

        public bool TFx_BankA_all
        {
            get { return tFx_BankA_all; }
            set
            {
                // The field comes first here too, then the bank settings and the four pedal ticks.
                tFx_BankA_all = value;
                TFx_BankA_BankSettings = value;
                TFx_BankA_PedalA = value;
                TFx_BankA_PedalB = value;
                TFx_BankA_PedalC = value;
                TFx_BankA_PedalD = value;
                OnPropertyChanged("TFx_BankA_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/SETUP&gt; to "&lt;AA" in the TFx fragment.
        /// </summary>
        public bool TFx_BankA_BankSettings
        {
            get { return tFx_BankA_BankSettings; }
            set { tFx_BankA_BankSettings = value; OnPropertyChanged("TFx_BankA_BankSettings"); }
        }

        /// <summary>
        /// Ticks the span from &lt;AA&gt; to &lt;/AA_VINYL_FLICK&gt;.
        /// </summary>
        public bool TFx_BankA_PedalA
        {
            get { return tFx_BankA_PedalA; }
            set { tFx_BankA_PedalA = value; OnPropertyChanged("TFx_BankA_PedalA"); }
        }

        public bool TFx_BankA_PedalB
        {
            get { return tFx_BankA_PedalB; }
            set { tFx_BankA_PedalB = value; OnPropertyChanged("TFx_BankA_PedalB"); }
        }

        public bool TFx_BankA_PedalC
        {
            get { return tFx_BankA_PedalC; }
            set { tFx_BankA_PedalC = value; OnPropertyChanged("TFx_BankA_PedalC"); }
        }

        public bool TFx_BankA_PedalD
        {
            get { return tFx_BankA_PedalD; }
            set { tFx_BankA_PedalD = value; OnPropertyChanged("TFx_BankA_PedalD"); }
        }

        public bool TFx_BankB_all
        {
            get { return tFx_BankB_all; }
            set
            {
                tFx_BankB_all = value;
                TFx_BankB_BankSettings = value;
                TFx_BankB_PedalA = value;
                TFx_BankB_PedalB = value;
                TFx_BankB_PedalC = value;
                TFx_BankB_PedalD = value;
                OnPropertyChanged("TFx_BankB_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/AD_VINYL_FLICK&gt; to "&lt;BA".
        /// </summary>
        public bool TFx_BankB_BankSettings
        {
            get { return tFx_BankB_BankSettings; }
            set { tFx_BankB_BankSettings = value; OnPropertyChanged("TFx_BankB_BankSettings"); }
        }

        public bool TFx_BankB_PedalA
        {
            get { return tFx_BankB_PedalA; }
            set { tFx_BankB_PedalA = value; OnPropertyChanged("TFx_BankB_PedalA"); }
        }

        public bool TFx_BankB_PedalB
        {
            get { return tFx_BankB_PedalB; }
            set { tFx_BankB_PedalB = value; OnPropertyChanged("TFx_BankB_PedalB"); }
        }

        public bool TFx_BankB_PedalC
        {
            get { return tFx_BankB_PedalC; }
            set { tFx_BankB_PedalC = value; OnPropertyChanged("TFx_BankB_PedalC"); }
        }

        public bool TFx_BankB_PedalD
        {
            get { return tFx_BankB_PedalD; }
            set { tFx_BankB_PedalD = value; OnPropertyChanged("TFx_BankB_PedalD"); }
        }

        public bool TFx_BankC_all
        {
            get { return tFx_BankC_all; }
            set
            {
                tFx_BankC_all = value;
                TFx_BankC_BankSettings = value;
                TFx_BankC_PedalA = value;
                TFx_BankC_PedalB = value;
                TFx_BankC_PedalC = value;
                TFx_BankC_PedalD = value;
                OnPropertyChanged("TFx_BankC_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/BD_VINYL_FLICK&gt; to "&lt;CA".
        /// </summary>
        public bool TFx_BankC_BankSettings
        {
            get { return tFx_BankC_BankSettings; }
            set { tFx_BankC_BankSettings = value; OnPropertyChanged("TFx_BankC_BankSettings"); }
        }

        public bool TFx_BankC_PedalA
        {
            get { return tFx_BankC_PedalA; }
            set { tFx_BankC_PedalA = value; OnPropertyChanged("TFx_BankC_PedalA"); }
        }

        public bool TFx_BankC_PedalB
        {
            get { return tFx_BankC_PedalB; }
            set { tFx_BankC_PedalB = value; OnPropertyChanged("TFx_BankC_PedalB"); }
        }

        public bool TFx_BankC_PedalC
        {
            get { return tFx_BankC_PedalC; }
            set { tFx_BankC_PedalC = value; OnPropertyChanged("TFx_BankC_PedalC"); }
        }

        public bool TFx_BankC_PedalD
        {
            get { return tFx_BankC_PedalD; }
            set { tFx_BankC_PedalD = value; OnPropertyChanged("TFx_BankC_PedalD"); }
        }

        public bool TFx_BankD_all
        {
            get { return tFx_BankD_all; }
            set
            {
                tFx_BankD_all = value;
                TFx_BankD_BankSettings = value;
                TFx_BankD_PedalA = value;
                TFx_BankD_PedalB = value;
                TFx_BankD_PedalC = value;
                TFx_BankD_PedalD = value;
                OnPropertyChanged("TFx_BankD_all");
            }
        }

        /// <summary>
        /// Ticks the span from &lt;/CD_VINYL_FLICK&gt; to "&lt;DA".
        /// </summary>
        public bool TFx_BankD_BankSettings
        {
            get { return tFx_BankD_BankSettings; }
            set { tFx_BankD_BankSettings = value; OnPropertyChanged("TFx_BankD_BankSettings"); }
        }

        public bool TFx_BankD_PedalA
        {
            get { return tFx_BankD_PedalA; }
            set { tFx_BankD_PedalA = value; OnPropertyChanged("TFx_BankD_PedalA"); }
        }

        public bool TFx_BankD_PedalB
        {
            get { return tFx_BankD_PedalB; }
            set { tFx_BankD_PedalB = value; OnPropertyChanged("TFx_BankD_PedalB"); }
        }

        public bool TFx_BankD_PedalC
        {
            get { return tFx_BankD_PedalC; }
            set { tFx_BankD_PedalC = value; OnPropertyChanged("TFx_BankD_PedalC"); }
        }

        /// <summary>
        /// Ticks the span from &lt;DD&gt; to &lt;/DD_VINYL_FLICK&gt;, the last track-effect span.
        /// </summary>
        public bool TFx_BankD_PedalD
        {
            get { return tFx_BankD_PedalD; }
            set { tFx_BankD_PedalD = value; OnPropertyChanged("TFx_BankD_PedalD"); }
        }
    }

}

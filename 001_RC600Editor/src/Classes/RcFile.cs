/*
 * Loads one looper memory or system settings file, turns its XML into an editable tree of section
 * groups, sections, value groups and RcValue objects, and writes changed values back to the XML
 * and to disk. Xml holds the raw text. Fragments and parsed elements for the main root, and for
 * memory files the ifx and tfx roots, are cached from it, and ReLoad and SetThingsNull drop these
 * caches together. BuildStructureAsync matches node definitions to those elements.
 * ReOrderSectionGroups then publishes the sorted tree and the flat AllValues list, which backs the
 * lookup dictionaries. Values exchange changes through messenger broadcasts handled by
 * OnValueBroadcastMessageReceived.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Maui.Controls;
using RC600_Editor.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Math = System.Math;
using Microsoft.Maui.ApplicationModel;
using RC600_Editor.Dialogs;
using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.ViewModels;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Security.Cryptography;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Platform;
using System.IO.Compression;
using static RC600_Editor.Classes.XmlHelper;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// Represents a RC file and provides methods to manage its sections and values.
    /// </summary>
    public partial class RcFile : INotifyPropertyChanged, IRcFile
    {
        #region Private fields

        /// <summary>
        /// Root element names for the two effect sections that only memory files carry. They serve
        /// as the XML tag names, as the start and end markers when fragments are cut from the text,
        /// and as the RootNodeName given to each effect RcValue.
        /// </summary>
        private const string IFxNodeName = "ifx";
        private const string TFxNodeName = "tfx";
        /// <summary>
        /// Set once in the constructor: "sys" for system files and "mem" for memory files. It is
        /// both the tag used to cut MainFrag out of Xml and the root name stored on every
        /// main-section RcValue, so lookups by root must use the same string.
        /// </summary>
        private readonly string _rootNodeName;
        private string _databaseFrag;
        private string _editorNote;
        private string _fileName;
        private string _fileType;
        private string _hardwareName;
        private string _hardwareRevision;
        /// <summary>
        /// _iFxElement and _ifxFrag, like the main and tfx fields beside them, are lazy caches
        /// derived from _xml. ReLoad and SetThingsNull reset them to null, so the next getter call
        /// re-derives them from freshly read text instead of stale content.
        /// </summary>
        private XElement _iFxElement;
        private string _ifxFrag;
        /// <summary>
        /// Is505 and Is600 are set from the database tag's name attribute in GetHardwareDetails.
        /// Only the first one decides TrackCount; GetRouteMap uses the second to decide whether a
        /// sixth track row is added.
        /// </summary>
        private bool _is505;
        private bool _is600;
        private bool _isBeingDragged;
        private bool _isBeingDraggedOver;
        /// <summary>
        /// Backs IsDirty. RcValue_PropertyChanged sets it whenever a hooked value reports itself
        /// dirty, and ReOrderSectionGroups clears it at the end of every build, so a rebuild counts
        /// as clean.
        /// </summary>
        private bool _isDirty;
        private bool _isInitialized;
        private bool _isSelected;
        private bool _isSystemFile;
        private bool _loopPlayback;
        private XElement _mainElement;
        private string _mainFrag;
        /// <summary>
        /// Filled on first access by PopulateMemoryDetails, which assigns a new dictionary each
        /// time it runs; MemoryDetails only calls it while the field is still null.
        /// </summary>
        private Dictionary<string, string> _memoryDetails;
        private string _memoryName;
        private string _memoryNumber;
        /// <summary>
        /// One dispatcher timer for delayed notifications. SendNotificationMessage creates it on
        /// the first delayed call and restarts it on later ones, and MessageTimerTick sends the
        /// message and drops the timer so the next delayed call creates a fresh one.
        /// </summary>
        private Microsoft.Maui.Dispatching.IDispatcherTimer _messageTimer;
        private string _name;
        private string _newName;
        /// <summary>
        /// Play toggle shared by both play commands: each PlayAllWavs call flips it, so one button
        /// press starts playback and the next stops it.
        /// </summary>
        private bool _playAllState;
        private RcValueSectionGroup _selectedSectionGroup;
        private RouteMapItem _selectedRouteMapItem;
        private bool _showWavController;
        private bool _stereoLinkInst1;
        private bool _stereoLinkInst2;
        private bool _stereoLinkMain;
        private bool _stereoLinkMic;
        private bool _stereoLinkSub1;
        private bool _stereoLinkSub2;
        private double _tempo;
        private XElement _tFxElement;
        private string _tfxFrag;
        private string _timeSignature;
        private WavFile _track01WavFile;
        private WavFile _track02WavFile;
        private WavFile _track03WavFile;
        private WavFile _track04WavFile;
        private WavFile _track05WavFile;
        private WavFile _track06WavFile;
        private string _assign01Note;
        private string _assign02Note;
        private string _assign03Note;
        private string _assign04Note;
        private string _assign05Note;
        private string _assign06Note;
        private string _assign07Note;
        private string _assign08Note;
        private string _assign09Note;
        private string _assign10Note;
        private string _assign11Note;
        private string _assign12Note;
        private string _assign13Note;
        private string _assign14Note;
        private string _assign15Note;
        private string _assign16Note;
        private string _track1Note;
        private string _track2Note;
        private string _track3Note;
        private string _track4Note;
        private string _track5Note;
        private string _track6Note;
        private string _dataDir;
        private string _wavDir;
        /// <summary>
        /// One WavFile per track, rebuilt by GetWavs. Each WavFile is handed this same collection,
        /// so clearing or replacing it affects what every track sees.
        /// </summary>
        private Collection<WavFile> _wavFiles;
        /// <summary>
        /// Raw file text. Null means not loaded yet and makes the Xml getter read from disk; an
        /// empty string means loading failed and is returned as is until something resets the field
        /// to null.
        /// </summary>
        private string _xml;
        private readonly RcDrive? _connectedDrive; // Injected or property
        private readonly INotificationService? _notificationService;
        private readonly IDialogService? _dialogService;

        /// <summary>
        /// Falls back to the app-wide connected drive when none was passed in, so instances built
        /// with the one-argument constructor still reach the drive's editor notes, memory list and
        /// system preferences.
        /// </summary>
        private RcDrive ConnectedDrive => _connectedDrive ?? CommonObjectService.ConnectedDrive;
        /// <summary>
        /// Unlike ConnectedDrive these two have no fallback and may be null; LogNotificationMessage
        /// checks the field itself and routes to CommonObjectService when no service was injected.
        /// </summary>
        private INotificationService NotificationService => _notificationService;
        private IDialogService DialogService => _dialogService;
        /// <summary>
        /// Shared definition table keyed by name. Value definitions looked up here are the same
        /// objects for every file, so changing one in place, as UpdateRhythmPattern_USER does,
        /// changes it everywhere.
        /// </summary>
        private Dictionary<string, RcValueDef> RcValueDefs => CommonObjectService.RcValueDefs;

        /// <summary>
        /// isSystemFile picks which definition tree comes back. LoadNodeData awaits this wrapper,
        /// while BuildStructureAsync, GetRcValueSectionGroups and GetRcValue block on the same
        /// lookup with GetResult.
        /// </summary>
        private async Task<XElement> GetNodeDefinitionsAsync(bool isSystemFile)
        {
            return await CommonObjectService.GetNodeDefinitions(isSystemFile);
        }

        // LogNotificationMessage is now delegated to NotificationService or CommonObjectService directly if needed
        private void LogNotificationMessage(NotifyMessageLevel level, string message, Exception? exception = null)
        {
            // Prefers the injected service so messages reach its handlers; without one the message
            // goes to the shared CommonObjectService log, so logging still works for instances
            // built by the shorter constructors.
            if (_notificationService != null)
            {
                _notificationService.SendNotificationMessage(level, message, exception);
            }
            else
            {
                CommonObjectService.LogMessage(level, message, exception);
            }
        }

        /// <summary>
        /// Holds the most recent failure. Nearly every catch block in the class stores its
        /// exception through the LastException property rather than this field, so the error is
        /// also logged.
        /// </summary>
        private Exception _lastException;

        /// <summary>
        /// Three lookup indexes over AllValues, rebuilt together by EnsureAllValuesIndex: by root,
        /// parent and name with case-insensitive comparison, and by Key and TechnicalKey with
        /// ordinal comparison. When two values share a key, the one earlier in AllValues wins.
        /// </summary>
        private Dictionary<(string RootNodeName, string? ParentNodeName, string Name), RcValue> _rcValueByRootParentName;
        private Dictionary<string, RcValue> _rcValueByKey;
        private Dictionary<string, RcValue> _rcValueByTechnicalKey;

        /// <summary>
        /// Created fresh at the start of each BuildStructureAsync run and completed with true on
        /// success, false when MainElement is missing, or the exception on failure, so callers
        /// blocked in EnsureInitialized are released in every case.
        /// </summary>
        private TaskCompletionSource<bool> _initializationTcs;

        #endregion Private fields

        #region Public properties

        /// <summary>
        /// Setting a non-null exception also logs its message at error level, so the many catch
        /// blocks that assign it double as error reporting. Setting null only clears the stored
        /// exception and logs nothing.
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
                if (_lastException != null)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, _lastException.Message);
                }
            }
        }

        #endregion Public properties

        #region Constructor

        /// <summary>
        /// Both short constructors chain into the full one with no notification or dialog service.
        /// The one-argument form also passes no drive, so ConnectedDrive falls back to the shared
        /// drive and GetHardwareDetails cannot copy hardware details to or from a drive.
        /// </summary>
        public RcFile(string fileName, bool performIntegrityChecks = false) : this(fileName, null, performIntegrityChecks) { }
        public RcFile(string fileName, RcDrive connectedDrive, bool performIntegrityChecks = false) : this(fileName, connectedDrive, null, null, performIntegrityChecks) { }

        /// <summary>
        /// _isFirstReload makes the first ReLoad register with the messenger instead of dropping
        /// caches. _isActualReload is true only while a later ReLoad rebuilds; it lets
        /// BuildStructureAsync run even though the file is already initialized, and makes
        /// ReOrderSectionGroups call SendChange instead of BroadcastChange.
        /// </summary>
        private bool _isFirstReload = true;
        private bool _isActualReload = false;

        /// <summary>
        /// Stays -1 until read from the mem element's id attribute. GetWavs and both sync methods
        /// add one and pad to three digits to name track folders, so id 0 maps to folder prefix 001
        /// and id 41 to 042.
        /// </summary>
        private int _memoryId = -1;
        private bool _hasAssociatedEditorWav = false;

        private bool _selectAllWavs = false;

        private string _playAllWavsLabelText = "Play All";

        private string _playSelectedWavsLabelText = "Play Selected";

        /// <summary>
        /// Time signature parts written by the TimeSignature setter and read by
        /// CalculateMeasureLength. The setter writes these fields directly, so Beats and Bars raise
        /// no change notification when a signature is parsed.
        /// </summary>
        private int _beats;

        private int _bars;

        private ObservableCollection<RcValueSectionGroup> _sectionGroups = new();

        private List<RouteMapItem> _routeMapItems = new();

        private bool _useTrackPlayLevels = true;

        /// <summary>
        /// Caches the value lists EvaluateStereoLink relabels, keyed by TRACKn, MixerOutput or
        /// MixerInput. Entries go in with TryAdd, so the first list found for a key stays until
        /// BuildStructureAsync clears both dictionaries at the start of a rebuild.
        /// </summary>
        public readonly Dictionary<string, List<RcValue>> StereoLinkRcValues = new();

        /// <summary>
        /// Sections keyed by their name. A right-channel section is removed from its group when its
        /// pair is linked, and keeping it here is the only way EvaluateStereoLinkSection can find
        /// it again to put it back.
        /// </summary>
        public readonly Dictionary<string, RcValueSection> StereoLinkSections = new();


        /// <summary>
        /// A flat list of all RcValue instances in this file.
        /// </summary>
        public List<RcValue> AllValues
        {
            get;
            set;
        } = new();

        /// <summary>When true, the lookup indexes are rebuilt on next access.</summary>
        private bool _allValuesIndexDirty = true;

        /// <summary>
        /// AllValues is filled by ReOrderSectionGroups and extended by UpdateXmlValues; any code
        /// that adds to or clears it must set _allValuesIndexDirty, or these dictionaries keep
        /// serving old contents. The rebuild runs in one pass and swaps all three in at once;
        /// TryAdd keeps the first value for a repeated key, and a value with a null Key or
        /// TechnicalKey is reachable only through the root, parent and name index.
        /// </summary>
        private void EnsureAllValuesIndex()
        {
            if (!_allValuesIndexDirty && _rcValueByRootParentName != null) return;
            var rootParent = new Dictionary<(string RootNodeName, string? ParentNodeName, string Name), RcValue>(AllValues.Count, RcValueKeyComparer.Instance);
            var key = new Dictionary<string, RcValue>(AllValues.Count, StringComparer.Ordinal);
            var techKey = new Dictionary<string, RcValue>(AllValues.Count, StringComparer.Ordinal);
            foreach (var v in AllValues)
            {
                rootParent.TryAdd((v.RootNodeName, v.ParentNodeName, v.Name), v);
                if (v.Key != null) key.TryAdd(v.Key, v);
                if (v.TechnicalKey != null) techKey.TryAdd(v.TechnicalKey, v);
            }
            _rcValueByRootParentName = rootParent;
            _rcValueByKey = key;
            _rcValueByTechnicalKey = techKey;
            _allValuesIndexDirty = false;
        }

        /// <summary>
        /// Random per instance. The drive selects memory locations by this Guid, and Save, SaveXml,
        /// Revert, SyncPull and AddFxGroupAsync pass it to SetSelectedMemoryLocation right after
        /// clearing the selection with Guid.Empty.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Pushes the flag to every WAV file loaded so far. Files created later by GetWavs do not
        /// inherit it from here, so the setter has to run again after a reload for new tracks to
        /// match.
        /// </summary>
        public bool HasAssociatedEditorWav
        {
            get => _hasAssociatedEditorWav;
            set
            {
                _hasAssociatedEditorWav = value;
                if (WavFiles != null)
                {
                    foreach (var wav in WavFiles)
                    {
                        wav.HasAssociatedEditorWav = _hasAssociatedEditorWav;
                    }
                }
                OnPropertyChanged("HasAssociatedEditorWav");
            }
        }
        /// <summary>
        /// Becomes true the first time IsSelected is set to true, and the IsSelected setter never
        /// clears it. AddFxGroupAsync also sets it on other memories and counts such memories when
        /// it works out the position sent over MIDI.
        /// </summary>
        private bool _hasBeenSelected = false;

        /// <summary>
        /// Note RcValues built by AddNotes. They do not come from the XML; their NoteUpdated
        /// callback routes edits to the note properties, which save to the drive's editor file
        /// instead of the RC file.
        /// </summary>
        public List<RcValue> Notes = new();

        /// <summary>
        /// _isFullyInitialized becomes true only at the end of a successful build and is never
        /// reset afterwards. _isInitializing is true only between the start of a build and the
        /// point where its values are published.
        /// </summary>
        private bool _isFullyInitialized = false;

        private bool _isInitializing = false;

        /// <summary>
        /// Admits one BuildStructureAsync body at a time per instance. The state flags are checked
        /// once before waiting and again after, so a caller that queued behind a completed first
        /// build returns without building a second time.
        /// </summary>
        private readonly SemaphoreSlim _buildStructureLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Holds edited effect values removed from the tree when an effect type changes.
        /// LoadNodeData and GetRcValue reuse a matching instance from here, so an edit survives
        /// switching an effect away and back until ReLoad or a rebuild clears the list.
        /// </summary>
        private List<RcValue> DirtyValues { get; } = new();

        /// <summary>
        /// Set by ValidateMemoryFileAsync: both start false, HasValidXml turns true once a valid
        /// file is found or written, and HadCorruptXml marks that the first check failed.
        /// </summary>
        public bool HasValidXml { get; set; } = false;

        public bool HadCorruptXml { get; set; } = false;


        #region Location notes for Connected drive
        /// <summary>
        /// The sixteen assign notes and six track notes follow one pattern. The getter loads text
        /// from the drive's editor file while the cached note is blank. The setter writes back only
        /// while this location is selected or MemoryManagerUpdate is set; other changes stay in
        /// memory and still raise PropertyChanged.
        /// </summary>
        public string Assign01Note
        {
            get
            {
                // A blank cached note is looked up again on every read, so an empty note costs an
                // editor-file lookup each time; without an editor file an empty string is
                // returned.
                if (string.IsNullOrWhiteSpace(_assign01Note) && ConnectedDrive?.EditorFile != null)
                    _assign01Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN01");
                return _assign01Note ?? string.Empty;
            }
            set
            {
                if (_assign01Note != value)
                {
                    _assign01Note = value;
                    // Write-back guard: an edit made while the location is unselected and outside
                    // a memory manager update updates the field and notifies bindings but is not
                    // stored in the editor file.
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN01", _assign01Note);
                    OnPropertyChanged("Assign01Note");
                }
            }
        }

        public string Assign02Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign02Note) && ConnectedDrive?.EditorFile != null)
                    _assign02Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN02");
                return _assign02Note ?? string.Empty;
            }
            set
            {
                if (_assign02Note != value)
                {
                    _assign02Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN02", _assign02Note);
                    OnPropertyChanged("Assign02Note");
                }
            }
        }

        public string Assign03Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign03Note) && ConnectedDrive?.EditorFile != null)
                    _assign03Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN03");
                return _assign03Note ?? string.Empty;
            }
            set
            {
                if (_assign03Note != value)
                {
                    _assign03Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN03", _assign03Note);
                    OnPropertyChanged("Assign03Note");
                }
            }
        }

        public string Assign04Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign04Note) && ConnectedDrive?.EditorFile != null)
                    _assign04Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN04");
                return _assign04Note ?? string.Empty;
            }
            set
            {
                if (_assign04Note != value)
                {
                    _assign04Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN04", _assign04Note);
                    OnPropertyChanged("Assign04Note");
                }
            }
        }

        public string Assign05Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign05Note) && ConnectedDrive?.EditorFile != null)
                    _assign05Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN05");
                return _assign05Note ?? string.Empty;
            }
            set
            {
                if (_assign05Note != value)
                {
                    _assign05Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN05", _assign05Note);
                    OnPropertyChanged("Assign05Note");
                }
            }
        }

        public string Assign06Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign06Note) && ConnectedDrive?.EditorFile != null)
                    _assign06Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN06");
                return _assign06Note ?? string.Empty;
            }
            set
            {
                if (_assign06Note != value)
                {
                    _assign06Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN06", _assign06Note);
                    OnPropertyChanged("Assign06Note");
                }
            }
        }

        public string Assign07Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign07Note) && ConnectedDrive?.EditorFile != null)
                    _assign07Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN07");
                return _assign07Note ?? string.Empty;
            }
            set
            {
                if (_assign07Note != value)
                {
                    _assign07Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN07", _assign07Note);
                    OnPropertyChanged("Assign07Note");
                }
            }
        }

        public string Assign08Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign08Note) && ConnectedDrive?.EditorFile != null)
                    _assign08Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN08");
                return _assign08Note ?? string.Empty;
            }
            set
            {
                if (_assign08Note != value)
                {
                    _assign08Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN08", _assign08Note);
                    OnPropertyChanged("Assign08Note");
                }
            }
        }

        public string Assign09Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign09Note) && ConnectedDrive?.EditorFile != null)
                    _assign09Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN09");
                return _assign09Note ?? string.Empty;
            }
            set
            {
                if (_assign09Note != value)
                {
                    _assign09Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN09", _assign09Note);
                    OnPropertyChanged("Assign09Note");
                }
            }
        }

        public string Assign10Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign10Note) && ConnectedDrive?.EditorFile != null)
                    _assign10Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN10");
                return _assign10Note ?? string.Empty;
            }
            set
            {
                if (_assign10Note != value)
                {
                    _assign10Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN10", _assign10Note);
                    OnPropertyChanged("Assign10Note");
                }
            }
        }

        public string Assign11Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign11Note) && ConnectedDrive?.EditorFile != null)
                    _assign11Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN11");
                return _assign11Note ?? string.Empty;
            }
            set
            {
                if (_assign11Note != value)
                {
                    _assign11Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN11", _assign11Note);
                    OnPropertyChanged("Assign11Note");
                }
            }
        }

        public string Assign12Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign12Note) && ConnectedDrive?.EditorFile != null)
                    _assign12Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN12");
                return _assign12Note ?? string.Empty;
            }
            set
            {
                if (_assign12Note != value)
                {
                    _assign12Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN12", _assign12Note);
                    OnPropertyChanged("Assign12Note");
                }
            }
        }

        public string Assign13Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign13Note) && ConnectedDrive?.EditorFile != null)
                    _assign13Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN13");
                return _assign13Note ?? string.Empty;
            }
            set
            {
                if (_assign13Note != value)
                {
                    _assign13Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN13", _assign13Note);
                    OnPropertyChanged("Assign13Note");
                }
            }
        }

        public string Assign14Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign14Note) && ConnectedDrive?.EditorFile != null)
                    _assign14Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN14");
                return _assign14Note ?? string.Empty;
            }
            set
            {
                if (_assign14Note != value)
                {
                    _assign14Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN14", _assign14Note);
                    OnPropertyChanged("Assign14Note");
                }
            }
        }

        public string Assign15Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign15Note) && ConnectedDrive?.EditorFile != null)
                    _assign15Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN15");
                return _assign15Note ?? string.Empty;
            }
            set
            {
                if (_assign15Note != value)
                {
                    _assign15Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN15", _assign15Note);
                    OnPropertyChanged("Assign15Note");
                }
            }
        }

        public string Assign16Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_assign16Note) && ConnectedDrive?.EditorFile != null)
                    _assign16Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN16");
                return _assign16Note ?? string.Empty;
            }
            set
            {
                if (_assign16Note != value)
                {
                    _assign16Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationAssignNote(MemoryName, "ASSIGN16", _assign16Note);
                    OnPropertyChanged("Assign16Note");
                }
            }
        }

        #endregion Location notes for Connected drive

        /// <summary>
        /// Gets or sets the database fragment.
        /// </summary>
        /// <value>The database fragment.</value>
        public string DatabaseFrag
        {
            // The end marker is the first ">" after "<database", so only the opening tag is taken.
            // "</database>" is appended so GetHardwareDetails can parse it as an element and read
            // the name and revision attributes; GetHardwareDetails clears the cache again
            // afterwards.
            get
            {
                if (!string.IsNullOrWhiteSpace(_databaseFrag))
                    return _databaseFrag;

                var tempString = GetFragment("<database", ">");
                if (!string.IsNullOrWhiteSpace(tempString))
                {
                    _databaseFrag = tempString + "</database>";
                }
                return _databaseFrag ?? string.Empty;
            }
            set
            {
                _databaseFrag = value;
                OnPropertyChanged("DatabaseFrag");
            }
        }

        /// <summary>
        /// The getter returns the cached note unchanged, possibly null, when it is non-blank or the
        /// drive has no editor file; otherwise a blank cache is filled from the editor file using
        /// GetLocName.
        /// </summary>
        public string EditorNote
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_editorNote) || ConnectedDrive?.EditorFile == null)
                    return _editorNote;

                var locName = GetLocName();
                _editorNote = ConnectedDrive.EditorFile.GetLocationNote(locName);
                return _editorNote ?? string.Empty;
            }
            set
            {
                _editorNote = value;
                // System files write through whenever the drive has an editor file; memory files
                // write only while selected or during a memory manager update, matching the track
                // and assign notes.
                if (ConnectedDrive?.EditorFile != null && (_isSelected || _isSystemFile || MemoryManagerUpdate))
                {
                    var locName = GetLocName();
                    ConnectedDrive?.EditorFile.SetLocationNote(locName, _editorNote);
                }
                OnPropertyChanged("EditorNote");
            }
        }

        /// <summary>
        /// Memory files use MemoryName as is. For system files the last character is dropped, so
        /// the two halves of the pair, whose names the constructor expects to end in 1 and 2, share
        /// one location note.
        /// </summary>
        private string GetLocName()
        {
            return IsMemoryFile ? MemoryName : MemoryName[..^1];
        }

        /// <summary>
        /// FileNameA and FileNameB are both derived in the constructor from the single name passed
        /// in. The integrity checks, sync and healing write or copy both so the pair stays
        /// identical.
        /// </summary>
        public string FileNameA { get; set; }

        public string FileNameB { get; set; }

        /// <summary>
        /// Gets or sets the type of the file.
        /// </summary>
        /// <value>The type of the file.</value>
        public string FileType
        {
            get => _fileType;
            set
            {
                _fileType = value;
                OnPropertyChanged("FileType");
            }
        }

        /// <summary>
        /// Gets or sets the HardwareRevision.
        /// </summary>
        public string HardwareRevision
        {
            get => _hardwareRevision;
            set
            {
                _hardwareRevision = value;
                OnPropertyChanged("HardwareRevision");
            }
        }

        /// <summary>
        /// Gets or sets the i FX element.
        /// </summary>
        /// <value>The i FX element.</value>
        public XElement IFxElement
        {
            // Parsed from IFxFrag on first use. When parsing fails GetElement returns null, and
            // the ??= retries on every later read until a parse succeeds.
            get => _iFxElement ??= GetElement(IFxFrag, IFxNodeName);
            set
            {
                _iFxElement = value;
                OnPropertyChanged("IFxElement");
            }
        }

        /// <summary>
        /// Gets or sets the i FX frag.
        /// </summary>
        /// <value>The i FX frag.</value>
        public string IFxFrag
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_ifxFrag))
                    return _ifxFrag;

                // The fragment runs from the ifx opening tag to its closing tag. The polish below
                // must run before parsing, because XML element names may not begin with a digit or
                // '#'.
                var tempString = GetFragment("<ifx", "</ifx>");

                // some files have a turd
                tempString = TurdPolish(tempString, true);
                _ifxFrag = tempString;
                return _ifxFrag;
            }
            set
            {
                _ifxFrag = value;
                OnPropertyChanged("IFxFrag");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is505].
        /// </summary>
        /// <value><c>true</c> if [is505]; otherwise, <c>false</c>.</value>
        public bool Is505
        {
            get => _is505;
            set
            {
                _is505 = value;
                OnPropertyChanged("Is505");
            }
        }

        public bool Is600
        {
            get => _is600;
            set
            {
                _is600 = value;
                OnPropertyChanged("Is600");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is dirty].
        /// </summary>
        /// <value><c>true</c> if [is dirty]; otherwise, <c>false</c>.</value>
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                // The setter raises notification even when the value does not change, so every
                // dirty report from a value re-queries the Save and Revert commands.
                _isDirty = value;
                OnPropertyChanged("IsDirty");
                // Save and revert are offered while there are changes.
                (SaveCommand as Command)?.ChangeCanExecute();
                (RevertCommand as Command)?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
        public bool IsInitialized
        {
            get => _isInitialized;
            set
            {
                _isInitialized = value;
                OnPropertyChanged("IsInitialized");
            }
        }

        /// <summary>
        /// Every file that the constructor does not class as a system file counts as a memory file,
        /// including files with invalid names.
        /// </summary>
        public bool IsMemoryFile => !_isSystemFile;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is system file.
        /// </summary>
        /// <value><c>true</c> if this instance is system file; otherwise, <c>false</c>.</value>
        public bool IsSystemFile
        {
            get => _isSystemFile;
            set
            {
                _isSystemFile = value;
                OnPropertyChanged("IsSystemFile");
            }
        }

        /// <summary>
        /// Gets or sets the item dragged.
        /// </summary>
        /// <value>The item dragged.</value>
        public ICommand ItemDragged { get; set; }

        /// <summary>
        /// Gets or sets the item dragged over.
        /// </summary>
        /// <value>The item dragged over.</value>
        public ICommand ItemDraggedOver { get; set; }

        /// <summary>
        /// Gets or sets the item drag leave.
        /// </summary>
        /// <value>The item drag leave.</value>
        public ICommand ItemDragLeave { get; set; }

        /// <summary>
        /// Gets or sets the item dropped.
        /// </summary>
        /// <value>The item dropped.</value>
        public ICommand ItemDropped { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [LoopPlayback].
        /// </summary>
        /// <value><c>true</c> if [loop playback]; otherwise, <c>false</c>.</value>
        public bool LoopPlayback
        {
            get => _loopPlayback;
            set
            {
                // Pushes the new loop setting to every loaded WAV file, but only when the value
                // actually changes.
                if (!(_loopPlayback == value))
                {
                    _loopPlayback = value;
                    if (WavFiles != null)
                    {
                        foreach (var wavFile in WavFiles)
                            wavFile.LoopPlayback = _loopPlayback;
                    }
                    OnPropertyChanged("LoopPlayback");
                }
            }
        }


        /// <summary>
        /// Gets or sets the main element.
        /// </summary>
        /// <value>The main element.</value>
        public XElement MainElement
        {
            get
            {
                // Stays null while MainFrag is blank and is retried on each read until a parse
                // succeeds. BuildStructureAsync aborts when it is null, and GetName reports the
                // memory as "null".
                if (_mainElement == null)
                {
                    var mf = MainFrag;
                    if (!string.IsNullOrWhiteSpace(mf))
                    {
                        _mainElement = GetElement(mf, _rootNodeName);
                    }
                }
                return _mainElement;
            }
            set
            {
                _mainElement = value;
                OnPropertyChanged("MainElement");
            }
        }

        public string MainFrag
        {
            get
            {
                // Reading Xml first triggers the disk load. If the text is blank the fragment
                // stays unset and an empty string is returned; otherwise it runs from "<" plus the
                // root name to the matching closing tag.
                if (string.IsNullOrWhiteSpace(_mainFrag))
                {
                    var x = Xml;
                    if (!string.IsNullOrWhiteSpace(x))
                    {
                        _mainFrag = GetFragment($"<{_rootNodeName}", $"</{_rootNodeName}>");
                    }
                }
                return _mainFrag ?? string.Empty;
            }
            set
            {
                _mainFrag = value;
                OnPropertyChanged("MainFrag");
            }
        }

        /// <summary>
        /// Gets the memory details.
        /// </summary>
        /// <value>The memory details.</value>
        public Dictionary<string, string> MemoryDetails
        {
            get
            {
                // Built once; later reads reuse the dictionary. A new dictionary appears only when
                // PopulateMemoryDetails is called directly again.
                if (_memoryDetails == null)
                    PopulateMemoryDetails();

                return _memoryDetails ?? new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Gets or sets the memory number.
        /// </summary>
        /// <value>The memory number.</value>
        public string MemoryNumber
        {
            get => _memoryNumber;
            set
            {
                _memoryNumber = value;
                OnPropertyChanged("MemoryNumber");
            }
        }

        /// <summary>
        /// Gets or sets the new name.
        /// </summary>
        /// <value>The new name.</value>
        public string NewName
        {
            // Falls back to the _name field rather than the Name getter, so it stays null until a
            // name has been read or set.
            get => _newName ?? _name;
            set
            {
                if (_newName != value)
                {
                    // Only a change after NewName already held a value, made while the file is
                    // selected, marks it dirty. The first assignment, such as the one ReLoad
                    // makes, does not.
                    if (!string.IsNullOrEmpty(_newName) && IsSelected)
                        IsDirty = true;

                    _newName = value;
                    OnPropertyChanged("NewName");
                }
            }
        }

        public ICommand PlaySelectedWavsCommand { get; private set; }

        public ICommand PlayAllWavsCommand { get; private set; }


        public string PlayAllWavsLabelText
        {
            get => _playAllWavsLabelText;
            set
            {
                _playAllWavsLabelText = value;
                OnPropertyChanged("PlayAllWavsLabelText");
            }
        }

        public string PlaySelectedWavsLabelText
        {
            get => _playSelectedWavsLabelText;
            set
            {
                _playSelectedWavsLabelText = value;
                OnPropertyChanged("PlaySelectedWavsLabelText");
            }
        }

        public bool SelectAllWavs
        {
            get => _selectAllWavs;
            set
            {
                if (!(_selectAllWavs == value))
                {
                    _selectAllWavs = value;
                    UpdateSelectedWavs();
                    OnPropertyChanged("SelectAllWavs");
                }
            }
        }

        /// <summary>
        /// Tracks with no audio file on disk are always deselected, so selecting all only selects
        /// tracks that actually have audio. The loop uses WavFiles, which is created empty when no
        /// tracks are loaded.
        /// </summary>
        private void UpdateSelectedWavs()
        {
            foreach (var wav in WavFiles)
            {
                if (wav.Exists)
                    wav.IsSelected = _selectAllWavs;
                else
                    wav.IsSelected = false;
            }
        }

        public ICommand RevertCommand { get; set; }

        public ICommand SaveCommand { get; set; }


        public ObservableCollection<RcValueSectionGroup> SectionGroups
        {
            get => _sectionGroups;
            set
            {
                _sectionGroups = value;
                OnPropertyChanged("SectionGroups");
            }
        }

/// <summary>
/// Null assignments return before anything changes, so setting null leaves the current group
/// selected. Otherwise every group's IsSelected is synced so that only the chosen group reports
/// selected.
/// </summary>
public RcValueSectionGroup SelectedSectionGroup
        {
            get => _selectedSectionGroup;
            set
            {
                if (value == null)
                    return;

                _selectedSectionGroup = value;

                try
                {
                    if (_sectionGroups != null)
                    {
                        foreach (var sg in _sectionGroups)
                            sg.IsSelected = (sg == _selectedSectionGroup);
                    }
                }
                catch (Exception ex)
                {
                    LastException = ex;
                }

                OnPropertyChanged("SelectedSectionGroup");
            }
        }

        public List<RouteMapItem> RouteMapItems
        {
            get => _routeMapItems;
            set
            {
                _routeMapItems = value;
                OnPropertyChanged("RouteMapItems");
            }
        }

        public RouteMapItem SelectedRouteMapItem
        {
            get => _selectedRouteMapItem;
            set
            {
                _selectedRouteMapItem = value;
                OnPropertyChanged("SelectedRouteMapItem");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show wav controller].
        /// </summary>
        /// <value><c>true</c> if [show wav controller]; otherwise, <c>false</c>.</value>
        public bool ShowWavController
        {
            get => _showWavController;
            set
            {
                _showWavController = value;
                OnPropertyChanged("ShowWavController");
            }
        }


        public bool StereoLinkInst1
        {
            get => _stereoLinkInst1;
            set
            {
                _stereoLinkInst1 = value;

                OnPropertyChanged("StereoLinkInst1");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stereo link inst2].
        /// </summary>
        /// <value><c>true</c> if [stereo link inst2]; otherwise, <c>false</c>.</value>
        public bool StereoLinkInst2
        {
            get => _stereoLinkInst2;
            set
            {
                _stereoLinkInst2 = value;
                OnPropertyChanged("StereoLinkInst2");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stereo link main].
        /// </summary>
        /// <value><c>true</c> if [stereo link main]; otherwise, <c>false</c>.</value>
        public bool StereoLinkMain
        {
            get => _stereoLinkMain;
            set
            {
                _stereoLinkMain = value;
                OnPropertyChanged("StereoLinkMain");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stereo link mic].
        /// </summary>
        /// <value><c>true</c> if [stereo link mic]; otherwise, <c>false</c>.</value>
        public bool StereoLinkMic
        {
            get => _stereoLinkMic;
            set
            {
                _stereoLinkMic = value;
                OnPropertyChanged("StereoLinkMic");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stereo link sub1].
        /// </summary>
        /// <value><c>true</c> if [stereo link sub1]; otherwise, <c>false</c>.</value>
        public bool StereoLinkSub1
        {
            get => _stereoLinkSub1;
            set
            {
                _stereoLinkSub1 = value;
                OnPropertyChanged("StereoLinkSub1");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stereo link sub2].
        /// </summary>
        /// <value><c>true</c> if [stereo link sub2]; otherwise, <c>false</c>.</value>
        public bool StereoLinkSub2
        {
            get => _stereoLinkSub2;
            set
            {
                _stereoLinkSub2 = value;
                OnPropertyChanged("StereoLinkSub2");
            }
        }

        /// <summary>
        /// Example: a memory named "Intro " with number 05 shows as "Intro (05)", and an unnamed
        /// one as "(unnamed) (05)". System files show MemoryName.
        /// </summary>
        public string StringName
        {
            get
            {
                if (IsMemoryFile)
                {
                    var name = Name;
                    return string.IsNullOrEmpty(name) ? $"(unnamed) ({MemoryNumber})" : name.Trim() + $" ({MemoryNumber})";
                }

                return MemoryName ?? string.Empty;
            }
        }

        public ICommand SyncPullCommand { get; set; }

        public ICommand SyncPushCommand { get; set; }

        /// <summary>
        /// Gets or sets the tempo.
        /// </summary>
        /// <value>The tempo.</value>
        public double Tempo
        {
            get => _tempo;
            set
            {
                _tempo = value;
                OnPropertyChanged("Tempo");
            }
        }

        /// <summary>
        /// Gets or sets the t fx element.
        /// </summary>
        /// <value>The t fx element.</value>
        public XElement TFxElement
        {
            get => _tFxElement ??= GetElement(TFxFrag, TFxNodeName);
            set
            {
                _tFxElement = value;
                OnPropertyChanged("TFxElement");
            }
        }

        /// <summary>
        /// Gets or sets the t fx frag.
        /// </summary>
        /// <value>The t fx frag.</value>
        public string TFxFrag
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_tfxFrag))
                    return _tfxFrag;

                var tempString = GetFragment("<tfx", "</tfx>");

                // some files have a turd
                tempString = TurdPolish(tempString, true);
                _tfxFrag = tempString;
                return _tfxFrag;
            }
            set
            {
                _tfxFrag = value;
                OnPropertyChanged("TFxFrag");
            }
        }

        public int Beats
        {
            get => _beats;
            set
            {
                _beats = value;
                OnPropertyChanged("Beats");
            }
        }

        public int Bars
        {
            get => _bars;
            set
            {
                _bars = value;
                OnPropertyChanged("Bars");
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Order matters: the names, root node and pair names are fixed first, hardware details
        /// next, and only then does BackgroundConstructorStuff check, load and build, because later
        /// steps depend on both the names and TrackCount.
        /// </summary>
        public RcFile(string fileName, RcDrive connectedDrive, INotificationService notificationService, IDialogService dialogService, bool performIntegrityChecks = false)
        {
            _connectedDrive = connectedDrive;
            _notificationService = notificationService;
            _dialogService = dialogService;

            FileName = fileName;
            FileType = Path.GetExtension(FileName);
            MemoryName = Path.GetFileNameWithoutExtension(FileName);
            // Any name starting with s or S counts as a system file. Everything else, including
            // names starting with M, is handled as a memory file.
            IsSystemFile = MemoryName.ToLower().StartsWith('s');

            // Memory names starting with M must be exactly ten characters, because characters 7
            // and 8 become the memory number below. An invalid name only records LastException;
            // the root node, pair names and commands are never set, so the instance is left
            // unbuilt.
            if (MemoryName.StartsWith('M') && MemoryName.Length != 10)
            {
                LastException = new InvalidDataException($"File name {MemoryName} is not valid... skipping file");
            }
            else
            {
                if (IsSystemFile)
                {
                    _rootNodeName = "sys";
                    // System pair names differ in a 1 or 2 just before the extension, memory pairs
                    // in A or B. Swapping that character yields both names from whichever file of
                    // the pair was passed in.
                    FileNameA = fileName.Replace("2" + FileType, "1" + FileType);
                    FileNameB = fileName.Replace("1" + FileType, "2" + FileType);
                }
                else
                {
                    _rootNodeName = "mem";
                    // Example: a ten-character name "abcdef_12X" gives MemoryNumber "12" and
                    // MemoryName "abcdef12", the first six characters followed by the number.
                    MemoryNumber = MemoryName.Substring(7, 2);
                    MemoryName = MemoryName.Substring(0, 6) + MemoryNumber;
                    FileNameA = fileName.Replace("B" + FileType, "A" + FileType);
                    FileNameB = fileName.Replace("A" + FileType, "B" + FileType);
                }
#pragma warning disable CS4014
                if (!IsSystemFile)
                    UpdateTempo();

                // Must run before BackgroundConstructorStuff: it sets TrackCount, which decides
                // how many track WAVs GetWavs builds during the integrity checks and the structure
                // build.
                GetHardwareDetails(connectedDrive);

                BackgroundConstructorStuff(performIntegrityChecks);
#pragma warning restore CS4014
            }
        }

/// <summary>
/// Runs synchronously on the constructor's thread. Integrity checks may rewrite the file pair
/// before ReLoad reads it, commands must exist before bindings query them, and for memory files the
/// validation is then started without being awaited.
/// </summary>
public void BackgroundConstructorStuff(bool performIntegrityChecks)
        {
            IntegrityCheck(performIntegrityChecks);

            SetCommands();

            ReLoad();

            // ValidateMemoryFileAsync is async void, so this call returns at its first await. Any
            // healing it does finishes later and reloads this instance on the main thread.
            if (IsMemoryFile)
                ValidateMemoryFileAsync(this);
        }


        #endregion Constructor



        public string TimeSignature
        {
            get => _timeSignature;
            set
            {
                _timeSignature = value;
                if (!string.IsNullOrWhiteSpace(_timeSignature))
                {
                    if (_timeSignature.Contains('/'))
                    {
                        // Example: "3/4" stores 3 in _beats and 4 in _bars; a part that does not
                        // parse as a short becomes 0. Text without a slash changes the string but
                        // leaves both numbers as they were.
                        var timeParts = _timeSignature.Split('/');
                        if (timeParts.Length >= 2)
                        {
                            short.TryParse(timeParts[0], out var beats);
                            short.TryParse(timeParts[1], out var bars);
                            _beats = beats;
                            _bars = bars;
                        }
                    }
                }

                OnPropertyChanged(nameof(TimeSignature));
            }
        }

        /// <summary>
        /// Track01 to Track06 are assigned by GetWavs from WavFiles by index. Track06 is only
        /// assigned on six-track hardware, and the play and stop helpers check TrackCount before
        /// touching it.
        /// </summary>
        public WavFile Track01WavFile
        {
            get => _track01WavFile;
            set
            {
                if (_track01WavFile != value)
                {
                    _track01WavFile = value;
                    OnPropertyChanged(nameof(Track01WavFile));
                }
            }
        }

        public WavFile Track02WavFile
        {
            get => _track02WavFile;
            set
            {
                if (_track02WavFile != value)
                {
                    _track02WavFile = value;
                    OnPropertyChanged(nameof(Track02WavFile));
                }
            }
        }

        public WavFile Track03WavFile
        {
            get => _track03WavFile;
            set
            {
                if (_track03WavFile != value)
                {
                    _track03WavFile = value;
                    OnPropertyChanged(nameof(Track03WavFile));
                }
            }
        }

        public WavFile Track04WavFile
        {
            get => _track04WavFile;
            set
            {
                if (_track04WavFile != value)
                {
                    _track04WavFile = value;
                    OnPropertyChanged(nameof(Track04WavFile));
                }
            }
        }

        public WavFile Track05WavFile
        {
            get => _track05WavFile;
            set
            {
                if (_track05WavFile != value)
                {
                    _track05WavFile = value;
                    OnPropertyChanged(nameof(Track05WavFile));
                }
            }
        }

        public WavFile Track06WavFile
        {
            get => _track06WavFile;
            set
            {
                if (_track06WavFile != value)
                {
                    _track06WavFile = value;
                    OnPropertyChanged(nameof(Track06WavFile));
                }
            }
        }

        public string Track1Note
        {
            get
            {
                // Lazy-load from .NOTE file if not already populated
                if (string.IsNullOrWhiteSpace(_track1Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track1Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK1");
                }
                return _track1Note ?? string.Empty;
            }
            set
            {
                if (_track1Note != value)
                {
                    _track1Note = value;
                    // Save to .NOTE file, but skip during bulk exit saves to avoid blocking
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK1", _track1Note);
                    OnPropertyChanged(nameof(Track1Note));
                }
            }
        }

        public string Track2Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track2Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track2Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK2");
                }
                return _track2Note ?? string.Empty;
            }
            set
            {
                if (_track2Note != value)
                {
                    _track2Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK2", _track2Note);
                    OnPropertyChanged(nameof(Track2Note));
                }
            }
        }

        public string Track3Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track3Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track3Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK3");
                }
                return _track3Note ?? string.Empty;
            }
            set
            {
                if (_track3Note != value)
                {
                    _track3Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK3", _track3Note);
                    OnPropertyChanged(nameof(Track3Note));
                }
            }
        }

        public string Track4Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track4Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track4Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK4");
                }
                return _track4Note ?? string.Empty;
            }
            set
            {
                if (_track4Note != value)
                {
                    _track4Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK4", _track4Note);
                    OnPropertyChanged(nameof(Track4Note));
                }
            }
        }

        public string Track5Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track5Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track5Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK5");
                }
                return _track5Note ?? string.Empty;
            }
            set
            {
                if (_track5Note != value)
                {
                    _track5Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK5", _track5Note);
                    OnPropertyChanged(nameof(Track5Note));
                }
            }
        }

        public string Track6Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track6Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track6Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK6");
                }
                return _track6Note ?? string.Empty;
            }
            set
            {
                if (_track6Note != value)
                {
                    _track6Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK6", _track6Note);
                    OnPropertyChanged(nameof(Track6Note));
                }
            }
        }

        /// <summary>
        /// Set in GetHardwareDetails: 5 when the hardware name marks the five-track model,
        /// otherwise 6. It stays 0 until GetHardwareDetails runs without an exception.
        /// </summary>
        public int TrackCount { get; set; }

        public bool UseTrackPlayLevels
        {
            get => _useTrackPlayLevels;
            set
            {
                _useTrackPlayLevels = value;
                if (WavFiles != null)
                {
                    foreach (var wf in WavFiles)
                    {
                        wf.UseTrackPlayLevels = _useTrackPlayLevels;
                    }
                }
                OnPropertyChanged(nameof(UseTrackPlayLevels));
            }
        }

        public Collection<WavFile> WavFiles
        {
            get
            {
                // Preserve previously collected WAV files if the backing collection
                // hasn't been initialized yet. Only create a new collection when
                // there is no existing value. This avoids accidentally clearing
                // the WAV list when callers access the property before loading.
                _wavFiles ??= new Collection<WavFile>();
                return _wavFiles;
            }
            set
            {
                _wavFiles = value;
                OnPropertyChanged(nameof(WavFiles));
            }
        }

        public string Xml
        {
            get
            {
                if (_xml == null)
                {
                    // Each failed check logs and caches an empty string, so later reads do not
                    // retry the disk until ReLoad or SetThingsNull resets _xml to null.
                    try
                    {
                        // Validate file path
                        if (string.IsNullOrWhiteSpace(_fileName))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, "Cannot load XML: FileName is null or empty");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Check if file exists
                        if (!File.Exists(_fileName))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File does not exist: {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Check if file is empty
                        var fileInfo = new FileInfo(_fileName);
                        if (fileInfo.Length == 0)
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File is empty (0 bytes): {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Attempt to read file
                        _xml = File.ReadAllText(_fileName);

                        if (string.IsNullOrWhiteSpace(_xml))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File read returned empty content: {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }
                        // Only memory files are checked. Malformed text makes the other file of
                        // the A/B pair be tried; if that file parses its text is used, otherwise
                        // the cache becomes empty. With no other file, the malformed text is kept
                        // and returned.
                        if(IsMemoryFile && !TryValidateXml(_xml))
                        {
                            // FileName is not changed by the fallback, so a later save writes the
                            // other file's content under the primary file's name.
                            var alt = _fileName == FileNameA ? FileNameB : FileNameA;
                            if (!string.IsNullOrWhiteSpace(alt) && File.Exists(alt))
                            {
                                LogNotificationMessage(NotifyMessageLevel.Warning, $"Primary file '{Path.GetFileName(_fileName)}' has malformed XML — attempting fallback to '{Path.GetFileName(alt)}'.");
                                var altXml = File.ReadAllText(alt);
                                if (TryValidateXml(altXml))
                                {
                                    _xml = altXml;
                                    LogNotificationMessage(NotifyMessageLevel.Information, $"Successfully loaded fallback file '{Path.GetFileName(alt)}'.");
                                }
                                else
                                {
                                    LogNotificationMessage(NotifyMessageLevel.Error, $"Both A and B files are malformed for '{Path.GetFileName(_fileName)}'. Load aborted.");
                                    _xml = string.Empty;
                                }
                            }
                            else
                            {
                                LogNotificationMessage(NotifyMessageLevel.Error, $"File '{Path.GetFileName(_fileName)}' has malformed XML and no alternate file is available.");
                            }
                        }
                        return  _xml;
                    }
                    catch (IOException ioEx)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"IO error reading file '{_fileName}': {ioEx.Message}", ioEx);
                        _xml = string.Empty;
                        LastException = ioEx;
                        return _xml;
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"Access denied reading file '{_fileName}': {uaEx.Message}", uaEx);
                        _xml = string.Empty;
                        LastException = uaEx;
                        return _xml;
                    }
                    catch (Exception ex)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to read file: {_fileName}", ex);
                        _xml = string.Empty;
                        LastException = ex;
                        return _xml;
                    }
                }
                return _xml;
            }
            set
            {
                _xml = value;
                OnPropertyChanged(nameof(Xml));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string HardwareName
        {
            get => _hardwareName;
            set
            {
                _hardwareName = value;
                OnPropertyChanged(nameof(HardwareName));
            }
        }

        public bool IsBeingDragged
        {
            get => _isBeingDragged;
            set
            {
                _isBeingDragged = value;
                OnPropertyChanged(nameof(IsBeingDragged));
            }
        }

        public bool IsBeingDraggedOver
        {
            get => _isBeingDraggedOver;
            set
            {
                _isBeingDraggedOver = value;
                OnPropertyChanged(nameof(IsBeingDraggedOver));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Only true is remembered in _hasBeenSelected; deselecting leaves that flag set.
                _isSelected = value;
                if (_isSelected)
                    _hasBeenSelected = true;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool HasBeenSelected
        {
            get => _hasBeenSelected;
            set
            {
                _hasBeenSelected = value;
                OnPropertyChanged(nameof(HasBeenSelected));
            }
        }

        public int MemoryId
        {
            get => _memoryId;
            set
            {
                _memoryId = value;
                OnPropertyChanged(nameof(MemoryId));
            }
        }

        public string MemoryName
        {
            get => _memoryName;
            set
            {
                _memoryName = value;
                OnPropertyChanged(nameof(MemoryName));
            }
        }

        public string Name
        {
            get => _name ?? GetName();
            set
            {
                // The getter parses the name from XML only while _name is null. The setter trims
                // the new name, notifies, and then UpdateName writes its characters into the NAME
                // element and splices it into Xml.
                if (_name != value)
                {
                    _name = value;
                    if (!string.IsNullOrEmpty(_name))
                        _name = _name.Trim();
                    OnPropertyChanged(nameof(Name));
                    UpdateName();
                }
            }
        }

        /// <summary>
        /// UI selection indices are captured before the background work because the reload
        /// afterwards replaces every section object. Selection is therefore restored by position,
        /// not by reference.
        /// </summary>
        public async Task Save()
        {
            var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;

            // CAPTURE UI STATE HERE (On UI Thread)
            int selectedSectionGroupIndex = -1;
            int selectedSectionIndex = -1;

            if (_selectedSectionGroup != null)
            {
                selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
                if (_selectedSectionGroup.SelectedSection != null)
                {
                    selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
                }
            }

            await Task.Run(() =>
            {
                // This code runs on a background thread
                SetMemoryId();
                // A memory rename is capped at twelve characters, the number of slots UpdateName
                // pads to. Assigning Name writes the characters into the XML before
                // UpdateXmlValues runs, so the new name is part of the saved text.
                if (IsMemoryFile)
                    if (Name != NewName)
                    {
                        if (!string.IsNullOrWhiteSpace(NewName) && NewName.Length > 12) NewName = NewName.Substring(0, 12);
                        Name = NewName;
                        NewName = NewName?.Trim();
                    }

                // UpdateXmlValues writes changed values into the parsed elements and splices them
                // into Xml. TurdPolish with false then strips the "SAFE_" markers and turns CRLF
                // into LF before the text goes to disk.
                UpdateXmlValues();
                var xml = TurdPolish(Xml,false);
                try
                {
                    File.WriteAllText(FileName, xml);
                    UpdateSaveCount();
                }
                catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to save file: {FileName}", ex);
                    LastException = ex;
                    // Propagate the error
                    throw new InvalidOperationException($"Cannot save RC file: {ex.Message}", ex);
                }


                SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " saved!");
            });

            // Reload ensures we have the latest file content
            ReLoad();
            if (IsMemoryFile)
                BuildStructure();

            try
            {
                // RESTORE SELECTION (On UI Thread)
                if (isSelectedMemory)
                {
                    // Clearing and then setting the drive's selection makes bound views see a
                    // change even though the same location ends up selected again.
                    ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                    ConnectedDrive.SetSelectedMemoryLocation(Id);
                }

                // The rebuild orders groups and sections by their definition Order values, so the
                // captured positions point at the matching entries in the new collections.
                if (selectedSectionGroupIndex > -1)
                {
                    if (selectedSectionIndex > -1)
                        SectionGroups[selectedSectionGroupIndex].SelectedSection = SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];

                    SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
                }
                else
                {
                    SelectedSectionGroup = null;
                }

                // After a system save, memories that are already built re-attach their
                // system-controlled values so they reflect the new settings.
                if (IsSystemFile)
                    UpdateSystemControlledValues();

            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error reloading saved file: {ex.Message}");
            }
        }

        private void UpdateSystemControlledValues()
        {
            try
            {
                // Only memories that have finished building are touched; memories built later
                // attach system values while they are built.
                var inMemory = RC600_Editor.Services.CommonObjectService.ConnectedDrive.MemoryList.Where(m => m.IsFullyInitialized);
                foreach (var memory in inMemory)
                {
                    var systemControlled = memory.AllValues.Where(rcv => rcv.IsSystemControlled && rcv.SystemRcValue != null);
                    foreach (var rcValue in systemControlled)
                    {
                        rcValue.AttachSystemRcValue();
                    }
                }
            }
            catch (Exception ex) { LastException = ex; }
        }

        public string WavDir
        {
            get
            {
                if (!string.IsNullOrEmpty(_wavDir)) return _wavDir;

                if (string.IsNullOrEmpty(_fileName)) return _wavDir;
                try
                {
                    // Example: a file at root/DATA/name.RC0 gives root/WAVE. With an empty
                    // FileName or no grandparent folder the result stays null.
                    var selecteDir = new DirectoryInfo(_fileName);
                    if (selecteDir.Parent?.Parent != null)
                        _wavDir = Path.Combine(selecteDir.Parent.Parent.FullName, "WAVE");
                }
                catch (Exception ex) { LastException = ex; }

                return _wavDir;
            }
            set
            {
                _wavDir = value;
                OnPropertyChanged(nameof(WavDir));
            }
        }

        /// <summary>
        /// Same derivation as WavDir but with a DATA folder; for a file already inside root/DATA
        /// this is that same folder.
        /// </summary>
        public string DataDir
        {
            get
            {
                if (!string.IsNullOrEmpty(_dataDir)) return _dataDir;

                if (string.IsNullOrEmpty(_fileName)) return _dataDir;
                try 
                { 
                    var selecteDir = new DirectoryInfo(_fileName); 
                    if (selecteDir.Parent?.Parent != null)
                        _dataDir = Path.Combine(selecteDir.Parent.Parent.FullName, "DATA"); 
                } 
                catch (Exception ex) { LastException = ex; }

                return _dataDir;
            }
            set
            {
                _dataDir = value;
                OnPropertyChanged(nameof(DataDir));
            }
        }



        /// <summary>
        /// Loads the values of a newly chosen effect node into the sender's group and section, and
        /// registers the group value in the section, its value groups and Favorites. Sender's drag
        /// and selection flags are cleared during the list changes and then restored. With
        /// broadcastChange, the same load is repeated in every other built memory sharing this
        /// system-controlled value.
        /// </summary>
        private async Task AddFxGroupAsync(RcValue sender, string nodeName, bool broadcastChange)
        {
            int oldIndex = -1;
            bool isBeingDragged = false;
            bool isBeingDraggedOver = false;
            bool isSelected = false;
            // The node's values are built into the sender's group and section; the group value
            // is the first of them.
            await LoadNodeData(sender, nodeName, broadcastChange);
            // groupValue is the first loaded value whose parent is the new node. When LoadNodeData
            // added nothing under that node, everything below is skipped and sender's flags are
            // left as they were.
            var groupValue = sender.ValueGroup?.Values.FirstOrDefault(v => v.ParentNodeName == nodeName);

            if (groupValue != null)
            {
                oldIndex = sender.ValueGroup.Values.IndexOf(sender);
                if (sender.IsBeingDragged)
                {
                    isBeingDragged = sender.IsBeingDragged;
                    sender.IsBeingDragged = false;
                }

                if (sender.IsBeingDraggedOver)
                {
                    isBeingDraggedOver = sender.IsBeingDraggedOver;
                    sender.IsBeingDraggedOver = false;
                }

                if (sender.IsSelected)
                {
                    isSelected = sender.IsSelected;
                    sender.IsSelected = false;
                }

                System.Diagnostics.Debug.WriteLine($"=== ADDING GROUP TO SECTION ===");
                System.Diagnostics.Debug.WriteLine($"Group value: {FileName} - {groupValue.Key}");
                System.Diagnostics.Debug.WriteLine($"Sender: {FileName} - {sender.Key}, SectionGroup: {sender.SectionGroupDisplayName}, Section: {sender.ValueSection?.Name}");

                if (sender.SectionGroupDisplayName != null && sender.ValueSection != null)
                {
                    System.Diagnostics.Debug.WriteLine($"Sender section has {sender.ValueSection.Values.Count} total values, {sender.ValueSection.ValueGroups.Count} groups");
                    System.Diagnostics.Debug.WriteLine($"Sender group has {sender.ValueGroup?.Values.Count ?? 0} values");

                    // Only add the group value to section.Values if the sender's group is NOT the only group.
                    // If the sender's group is the only group, it means the section was initialized with ungrouped values (group.Name=="")
                    // and those values are rendered directly inside the outer ListView Section template, NOT in the inner group ListView.
                    // In that case, adding the group value creates a 2nd type in the outer Section, causing Syncfusion's
                    // DataTemplateSelector to return null (because DataTypeToDataTemplateMappings has no mapping for the new type).
                    var section = sender.ValueSection;
                    bool senderGroupIsOnlyGroup = section.ValueGroups.Count == 1 && sender.ValueGroup != null && section.ValueGroups[0] == sender.ValueGroup;

                    if (!senderGroupIsOnlyGroup)
                    {
                        section.AddValue(groupValue);
                        System.Diagnostics.Debug.WriteLine($"Added group {groupValue.Key} to section.Values (section now has {section.Values.Count} items)");
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine($"Skipped adding group {groupValue.Key} to section.Values — sender's group is the only group (ungrouped section values would create orphaned type entry)");
                    }

                    // Add the group header to ValueGroups if not already present
                    if (section.ValueGroups != null)
                    {
                        // Check if this group value already exists in ValueGroups
                        var existingGroup = section.ValueGroups.FirstOrDefault(g => 
                            g.Values.Any(v => v == groupValue));

                        if (existingGroup == null)
                        {
                            // Only add if the group isn't already present
                            if (!section.ValueGroups.Any(g => g.Values.Contains(groupValue)))
                            {
                                // Insert the new group value into ValueGroups
                                section.ValueGroups.Add(new RcValueGroup(nodeName, section.ValueGroups.Count, new List<RcValue> { groupValue }));
                                System.Diagnostics.Debug.WriteLine($"Added group {groupValue.Key} to ValueGroups (section now has {section.ValueGroups.Count} groups)");
                            }
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine($"Group {groupValue.Key} already exists in ValueGroups");
                        }
                    }

                    // Also add the group value to the "Favorites" group if it exists
                    var favoritesGroup = section.ValueGroups.FirstOrDefault(vg => vg.Name == "Favorites");
                    // Values added to Favorites are flagged IsBasketValue; the Contains check
                    // stops the same instance being added twice.
                    if (favoritesGroup != null)
                    {
                        // Only add if not already present (avoid duplicates)
                        if (!favoritesGroup.Values.Contains(groupValue))
                        {
                            groupValue.IsBasketValue = true;
                            favoritesGroup.Values.Add(groupValue);
                            System.Diagnostics.Debug.WriteLine($"Added to Favorites: {FileName} - {groupValue.Key}");
                        }
                    }
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine($"WARNING: Sender is not in a group/section, group value may not appear!");
                }

                if (isBeingDragged)
                    sender.IsBeingDragged = isBeingDragged;
                if (isBeingDraggedOver)
                    sender.IsBeingDraggedOver = isBeingDraggedOver;

                var shouldRestoreSelection = false;
                var isMemberFile = false;
                if (isSelected)
                {
                    sender.IsSelected = isSelected;
                    isMemberFile = IsMemoryFile;
                    if (isMemberFile)
                    {
                        shouldRestoreSelection = true;
                        System.Diagnostics.Debug.WriteLine($"AddGroupValues: sender memory {IsMemoryFile} and selected={isSelected} Sending RestorSelectedMemoryMessage()");
                        // The selection is cleared and set again, so the selected memory is
                        // selected again once the section layout has changed.
                        RC600_Editor.Services.CommonObjectService.ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                        RC600_Editor.Services.CommonObjectService.ConnectedDrive.SetSelectedMemoryLocation(Id);
                    }
                }

                if (broadcastChange)
                {
                    foreach (var member in ConnectedDrive.MemoryList)
                    {
                        // The change is only pushed to other fully initialized memories that hold
                        // the same system-controlled value. Memories that are not loaded yet pick
                        // it up when they are built.
                        if (!member.IsFullyInitialized ||
                            member == this ||
                            member.SectionGroups == null ||
                            !member.SectionGroups.Any(sg => sg.Sections.Any(
                                f => f.Values.Any(g => g.IsSystemControlled &&
                                                       g.Key == sender.Key))))
                            continue;

                        if(shouldRestoreSelection)
                            member.HasBeenSelected = true;

                        // Finds the first section in that memory holding the shared value and
                        // removes it from its group before the new effect group is loaded there.
                        // The recursive call passes false, so the change is not echoed back to
                        // other memories.
                        var x = (from sg in member.SectionGroups
                            from s in sg.Sections
                            from v in s.Values
                            where v.IsSystemControlled && v.Key == sender.Key
                            select new { sg, s }).FirstOrDefault();
                        if (x == null) continue;
                        var index = x.sg.Sections.IndexOf(x.s);
                        if (index < x.sg.Sections.Count)
                            x.sg.Sections.RemoveAt(index);

                        await member.AddFxGroupAsync(groupValue, nodeName, false);
                        // Reloading drops that memory's caches and rebuilds its tree from disk
                        // after the new group has been added.
                        member.ReLoad();
                        if (!member.IsSystemFile) continue;

                        // For system files a MIDI message is sent using the memory's one-based
                        // position among memories that are built or were selected before, and its
                        // MemoryId.
                        var vs = RC600_Editor.Services.CommonObjectService.ConnectedDrive.MemoryList
                            .Where(m => (m.IsFullyInitialized || m.HasBeenSelected) && 
                                        m.SectionGroups != null)
                            .ToList();

                        MainPage.SendMidi(@"\\cc000," + (1 + vs.IndexOf(member)) + "," + member.MemoryId);    
                    }
                }

                System.Diagnostics.Debug.WriteLine("AddFxGroupAsync() complete");
            }
        }


        /// <summary>
        /// Inserts note RcValues at the top of fixed sections: the song note into the first section
        /// of the first group, track notes into Loop sections 0 to 4 (and 5 on six-track hardware),
        /// and assign notes into Assigns sections 0 to 15. Sections are picked by position, so the
        /// definitions must produce at least that many in that order.
        /// </summary>
        private void AddNotes()
        {
            Notes.Clear();

            // System files don't need Notes - they use SystemNotes for display
            if (IsSystemFile)
            {
                OnPropertyChanged(nameof(EditorNote));
                return;
            }

            // because of how Order is handled in controls.
            var order = -1;
            const string groupName = "RC-Editor Notes";
            var groupDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_GROUPNAME");
            var noteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME");
            var trackNoteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME");
            var assignNoteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME");
            // Each note is created with the first shared value definition and valueType "Note";
            // NoteUpdated is attached as the callback that copies edited text back into the
            // matching note property.
            var rcValueDef = RcValueDefs.First().Value;
            var filename = IsSystemFile ? MemoryName[..^1] : MemoryName;
            var rcValue = new RcValue(MemoryName, noteDisplayName, "EditorNote", filename,
                MemoryName, -1, rcValueDef, "Note")
            { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = EditorNote, NoteUpdated = NoteUpdated };

            Notes.Add(rcValue);
            OnPropertyChanged(nameof(EditorNote));

            // The song note goes to index 0 of both the value group and the section's flat Values
            // list, so it shows first in grouped and flat views alike.
            var group = SectionGroups[0].Sections[0].ValueGroups[0];

            if (group.Values.Count == 0)
                group.Values.Add(rcValue);
            else
                group.Values.Insert(0, rcValue);

            if (SectionGroups[0].Sections[0].Values.Count == 0)
                SectionGroups[0].Sections[0].Values.Add(rcValue);
            else SectionGroups[0].Sections[0].Values.Insert(0, rcValue);

            if (SectionGroups != null)
            {
                // First throws when no group is named Loop; BuildStructureAsync's catch then logs
                // the error and the build fails before _isFullyInitialized is set.
                var sg = SectionGroups.First(sg => sg.Name.Equals("Loop"));
                groupDisplayName = string.Format(trackNoteDisplayName, 1);
                //AdditionalNotes
                var rcValue01 = new RcValue(MemoryName, noteDisplayName, "Track1Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track1Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue01);
                sg.Sections[0].Values.Insert(0, rcValue01);
                sg.Sections[0].ValueGroups[0].Values.Insert(0, rcValue01);
                OnPropertyChanged(nameof(Track1Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 2);
                var rcValue02 = new RcValue(MemoryName, noteDisplayName, "Track2Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track2Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue02);
                sg.Sections[1].Values.Insert(0, rcValue02);
                sg.Sections[1].ValueGroups[0].Values.Insert(0, rcValue02);
                OnPropertyChanged(nameof(Track2Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 3);
                var rcValue03 = new RcValue(MemoryName, noteDisplayName, "Track3Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track3Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue03);
                sg.Sections[2].Values.Insert(0, rcValue03);
                sg.Sections[2].ValueGroups[0].Values.Insert(0, rcValue03);
                OnPropertyChanged(nameof(Track3Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 4);
                var rcValue04 = new RcValue(MemoryName, noteDisplayName, "Track4Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track4Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue04);
                sg.Sections[3].Values.Insert(0, rcValue04);
                sg.Sections[3].ValueGroups[0].Values.Insert(0, rcValue04);
                OnPropertyChanged(nameof(Track4Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 5);
                var rcValue05 = new RcValue(MemoryName, noteDisplayName, "Track5Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track5Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue05);
                sg.Sections[4].Values.Insert(0, rcValue05);
                sg.Sections[4].ValueGroups[0].Values.Insert(0, rcValue05);
                OnPropertyChanged(nameof(Track5Note));

                // The sixth track note exists only on six-track hardware, matching the sixth Loop
                // section that GetWavs links.
                if (TrackCount == 6)
                {
                    groupDisplayName = string.Format(trackNoteDisplayName, 6);
                    var rcValue06 = new RcValue(MemoryName, noteDisplayName, "Track6Note", filename,
                            MemoryName, -1, rcValueDef, "Note")
                    { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track6Note, NoteUpdated = NoteUpdated };

                    Notes.Add(rcValue06);
                    sg.Sections[5].Values.Insert(0, rcValue06);
                    sg.Sections[5].ValueGroups[0].Values.Insert(0, rcValue06);
                    OnPropertyChanged(nameof(Track6Note));
                }
                sg = SectionGroups.First(sg => sg.Name.Equals("Assigns"));

                // i runs from 1 to 16. The note for assign i goes into section i-1 and is named
                // Assign01Note to Assign16Note, matching the cases in NoteUpdated and
                // GetAssignNote.
                for (var i = 1; i < 17; i++)
                {
                    groupDisplayName = string.Format(assignNoteDisplayName, i);
                    var rcValue07 = new RcValue(MemoryName, noteDisplayName, $"Assign{i:00}Note", filename,
                            MemoryName, -1, rcValueDef, "Note")
                    { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = GetAssignNote(i), NoteUpdated = NoteUpdated };

                    sg.Sections[i - 1].Values.Insert(0, rcValue07);
                    sg.Sections[i - 1].ValueGroups[0].Values.Insert(0, rcValue07);
                    OnPropertyChanged($"Assign{i:00}Note");
                }

            }
        }

        /// <summary>
        /// Maps 1 to 16 onto the matching assign note property, which may read from the editor
        /// file; any other number gives an empty string.
        /// </summary>
        private string GetAssignNote(int i)
        {
            var note = string.Empty;
            switch (i)
            {
                case 1:
                    note = Assign01Note;
                    break;
                case 2:
                    note = Assign02Note;
                    break;
                case 3:
                    note = Assign03Note;
                    break;
                case 4:
                    note = Assign04Note;
                    break;
                case 5:
                    note = Assign05Note;
                    break;
                case 6:
                    note = Assign06Note;
                    break;
                case 7:
                    note = Assign07Note;
                    break;
                case 8:
                    note = Assign08Note;
                    break;
                case 9:
                    note = Assign09Note;
                    break;
                case 10:
                    note = Assign10Note;
                    break;
                case 11:
                    note = Assign11Note;
                    break;
                case 12:
                    note = Assign12Note;
                    break;
                case 13:
                    note = Assign13Note;
                    break;
                case 14:
                    note = Assign14Note;
                    break;
                case 15:
                    note = Assign15Note;
                    break;
                case 16:
                    note = Assign16Note;
                    break;
            }

            return note;
        }

        public bool IsFullyInitialized => _isFullyInitialized;
        public bool IsInitializing => _isInitializing;

        /// <summary>
        /// Returns at once when built or when no build is running; otherwise awaits the current
        /// build's completion source, which rethrows a failed build's exception.
        /// </summary>
        private async Task EnsureInitializedAsync()
        {
            if (_isFullyInitialized) return;

            // If another caller is currently initializing, await their completion.
            if (_isInitializing && _initializationTcs != null)
            {
                await _initializationTcs.Task.ConfigureAwait(false); 
                return; 
            }
        }

        /// <summary>
        /// WARNING: This BLOCKS the calling thread while waiting. Never call from UI thread!
        /// This method blocks the calling thread while waiting for initialization to complete.
        /// </summary>
        private void EnsureInitialized()
        {
            // A failed build rethrows its exception here through GetResult. A build that stopped
            // because MainElement was missing completes with false, and this returns normally with
            // the file still not built.
            if (_isFullyInitialized) return;

            // If another caller is currently initializing, we can wait on the TCS synchronously
            if (_isInitializing && _initializationTcs != null)
            {
                // Block until initialization completes
                _initializationTcs.Task.GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Builds the tree in two phases: every section group is collected into sgDict first, and
        /// only then does ReOrderSectionGroups clear and refill the bound collections. The lock,
        /// flags and completion source make sure only one build runs at a time, and that concurrent
        /// callers see its outcome.
        /// </summary>
        public async Task BuildStructureAsync()
        {
            // Diagnostic: measure lock wait and total runtime for easier performance triage.
            var perf = Stopwatch.StartNew();
            var success = false;

            // Validate preconditions FIRST before acquiring lock to avoid timeouts
            // for files that can't be processed anyway
            if (_fileType != ".RC0")
            {
                return;
            }

            // Check initialization state but allow actual reloads to proceed
            if ((_isFullyInitialized || _isInitializing) && !_isActualReload)
            {
                return;
            }

            // Acquire the per-instance lock using the async API so we can await without blocking.
            await _buildStructureLock.WaitAsync().ConfigureAwait(false);
            try
            {
                #region Itialization
                if ((_isFullyInitialized || _isInitializing) && !_isActualReload)
                {
                    // Another thread (much earlier) completed initialization while we waited.
                    return;
                }

                // Note: Don't reset _isFullyInitialized here - set it at the END after all UI updates complete

                // Mark that we're starting initialization
                _isInitializing = true;
                // RunContinuationsAsynchronously keeps waiters' continuations from running inline
                // on this thread while the lock is still held.
                _initializationTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

                // Reset collections
                StereoLinkSections.Clear();
                StereoLinkRcValues.Clear();
                // Old values are unregistered from the messenger and detached from
                // RcValue_PropertyChanged before new ones are made, so stale values stop reacting
                // to broadcasts and stop marking the file dirty.
                UnhookValues();

                // SectionGroup dictionary to hold values collected while parsing.
                // Two-phase approach: collect everything first, then singular Clear() + Add()
                // to prevent NotifyCollectionChangedAction.Reset from crashing Syncfusion TemplatedItemsView.
                var sgDict = new Dictionary<string, RcValueSectionGroup>();

                #endregion
                try
                {
                    if (MainElement == null)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, "BuildStructure aborted: MainElement null for '"+ FileName+ "'"); 
                        _initializationTcs.TrySetResult(false); // fail 
                        return;
                    }

                    // The definitions are fetched once and the main, ifx and tfx subtrees handed
                    // down, so GetRcValueSectionGroups does not look them up again. The call
                    // blocks on the async lookup.
                    var nodeDefinitions = RC600_Editor.Services.CommonObjectService.GetNodeDefinitions(IsSystemFile).GetAwaiter().GetResult();
                    var mainRootDefs    = nodeDefinitions?.Element(_rootNodeName);
                    var ifxRootDefs     = IsMemoryFile ? nodeDefinitions?.Element(IFxNodeName) : null;
                    var tfxRootDefs     = IsMemoryFile ? nodeDefinitions?.Element(TFxNodeName) : null;

                    // All three roots feed the same sgDict, so definitions that place ifx or tfx
                    // values in an existing section group merge into that group.
                    GetRcValueSectionGroups(sgDict, MainElement,  _rootNodeName, mainRootDefs) ;
                    if (IsMemoryFile)
                    {
                        GetRcValueSectionGroups(sgDict, IFxElement,IFxNodeName, ifxRootDefs);
                        GetRcValueSectionGroups(sgDict, TFxElement,TFxNodeName, tfxRootDefs);
                    }

                    // Cleared before ReOrderSectionGroups, so broadcasts fired while publishing
                    // reach OnBroadcastOnChange's FxType case instead of being ignored as
                    // mid-build.
                    _isInitializing = false; 

                    // Publishes the collected groups; this also fires BroadcastOnChange values and
                    // leaves the file initialized and clean.
                    ReOrderSectionGroups(sgDict);


                    if (IsMemoryFile)
                    {
                        GetWavs();
                    }
                    else
                    {
                        // System files record the MASTER preference as SYSTEM in the drive's
                        // preference store.
                        UpdateSystemPreference("MASTER", "SYSTEM");
                    }
                    // The caches are dropped once the tree is built from them, so later XML edits
                    // through UpdateXmlValue apply to elements parsed again from disk.
                    SetThingsNull();
                    AddNotes();



                    // Mark initialization as fully complete
                    _isFullyInitialized = true;



                    // Signal completion. Consumers may await BuildStructureAsync(); the TaskCompletionSource
                    // is an additional signal that initialization completed (success).
                    _initializationTcs.TrySetResult(true);
                    success = true;
                }
                catch (Exception ex)
                {
                    // Errors from any step land here, including the fixed-position lookups in
                    // AddNotes. The completion source carries the exception to EnsureInitialized
                    // callers, and the outer finally still releases the lock.
                    LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
                    // Signal failure to any awaiters. They may catch the exception or otherwise handle it.
                    _initializationTcs.TrySetException(ex);
                }
                finally
                {
                    // Make sure flag is cleared when initialization finishes (success or fail).
                    _isInitializing = false;
                    // Do NOT reset _isActualReload here. ReLoad() controls it via its finally block.
                }

            }
            finally
            {
                // Release semaphore
                var status = success ? "ok" : "fail";

                _buildStructureLock.Release();
            }
        }

        /// <summary>
        /// Blocks the caller until the build finishes. The build awaits only the lock, with
        /// ConfigureAwait(false), so the rest of it runs on a pool thread and does not need the
        /// caller's context.
        /// </summary>
        public void BuildStructure()
        {
            BuildStructureAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// tempo is in tenths of a BPM, and the bars factor cancels out, leaving 60 / bpm * 44100 *
        /// beats samples per measure. Example: tempo 1200 with "4/4" gives 60 / 120 * 44100 * 4 =
        /// 88200. Returns -1 when no time signature is set.
        /// </summary>
        private int CalculateMeasureLength(int tempo)
        {
            // No Time Signature set
            if (string.IsNullOrWhiteSpace(_timeSignature))
                return -1;

            var currentTempo = tempo / 10.0;

            var samples = 60.0 / (currentTempo * _bars) * 44100 * _beats * _bars;

            return Convert.ToInt32(Math.Floor(samples));
        }




        /// <summary>
        /// Files that do not exist are skipped; the deletion itself is left to WavFile.
        /// </summary>
        internal static void DeleteWav(WavFile wFile)
        {
            if (!wFile.Exists) return;

            wFile.DeleteWav();
        }

        internal void DeleteWavs()
        {
            // Builds the track list first when it is empty, so audio on disk is deleted even if
            // GetWavs has not run yet.
            if (WavFiles == null || WavFiles.Count == 0) GetWavs();

            foreach (var wavFile in WavFiles!)
            {
                DeleteWav(wavFile);
            }
        }


        /// <summary>
        /// Disconnects all WAV files from their cached audio data.
        /// This forces NAudio to close all file handles, allowing files to be deleted or overwritten.
        /// Should be called before any file operations (delete, rename, restore).
        /// </summary>
        public void DisconnectWavFiles()
        {
            try
            {
                if (WavFiles == null) return;
                foreach (var wavFile in WavFiles)
                {
                    wavFile.Disconnect();
                }
            }
            catch(Exception ex) { LastException = ex; }
        }

        /// <summary>
        /// Evaluates a specific RcValue's reference to another dynamically linked RcValue.
        /// This method is typically called when a value has changed and may affect the display or state of another value.
        /// </summary>
        /// <param name="sender">The RcValue that triggered the evaluation.</param>
        /// <param name="target">The target RcValue that may need to be updated based on the sender's new value.</param>
        /// <param name="displayVal">The display value of the sender, used for lookup or evaluation purposes.</param>
        private void DynamicValueDefLookUp(RcValue sender, RcValue target, string displayVal)
        {
            try
            {
                // tempo changed, update measure length
                if (sender.BroadcastKey == "Tempo")
                {
                    // While the tempo value is edited, the target follows it as a measure length;
                    // once the tempo is no longer dirty the target goes back to its initial value.
                    // Example: sender 900 with "4/4" gives 60 / 90 * 44100 * 4 = 117600 samples.
                    if (sender.IsDirty)
                    {
                        int measureLength = CalculateMeasureLength(sender.Value);
                        if (measureLength != -1)
                            target.Value = measureLength;
                    }
                    else
                    {
                        target.Value = target.InitialValue;
                    }
                }
                else if (target.BroadcastKey == "PhonesOut")
                {
                    // BroadcastArgument holds "hide:X" or "show:X", compared without regard to
                    // case. The target becomes read-only when the sender's display text equals X
                    // for hide, or differs from X for show. Example: "show:on" with display "ON"
                    // leaves the target editable.
                    var arg = target.BroadcastArgument.ToLowerInvariant();
                    if (arg.StartsWith("hide:"))
                        target.IsReadOnly = arg == "hide:" + displayVal.ToLowerInvariant();
                    else if (arg.StartsWith("show:"))
                        target.IsReadOnly = arg != "show:" + displayVal.ToLowerInvariant();
                }
                // get custom lookup valueDef name, if any, for the sender's current value
                else
                {
                    string lookupDef = null;
                    // A tag on the sender's current value names a definition to swap into the
                    // target, except for SEQ_UPDATE targets. A missing definition hides the
                    // target, and the return skips everything else once a swap or hide was needed.
                    if (sender.ValueDef.Tags.ContainsKey(sender.Value) && target.BroadcastKey != "SEQ_UPDATE")
                    {
                        lookupDef = sender.ValueDef.Tags[sender.Value];
                        // if target ValueDef does not equal the new lookup ValueDef, set lookup dependent target ValueDef and show it
                        if (lookupDef != null && (target.ValueDef.Name != lookupDef || !target.IsVisible))
                        {
                            if (RcValueDefs.TryGetValue(lookupDef, out var valueDef))
                            {
                                target.ValueDef = valueDef;
                                target.IsVisible = true;
                            }
                            else
                            {
                                // hide this value if argument ValueDef is not found
                                target.IsVisible = false;
                            }
                            return;
                        }
                        // if a trigger is off the values should always be 0
                        else if (sender.DisplayValue == "OFF")
                            if (target.DisplayName.Trim() == "Min" || target.DisplayName.Trim() == "Max")
                            {
                                // A sender showing OFF forces targets whose display name is Min or
                                // Max to 0 and hides them; the checks avoid setting a value that
                                // is already in place.
                                if (target.Value != 0)
                                    target.Value = 0;
                                if (target.IsVisible)
                                    target.IsVisible = false;
                            }
                    }

                    // PedalFunction targets named Max are set to 1 whenever the sender is not OFF
                    // and the target holds another value.
                    if (target.BroadcastKey == "PedalFunction")
                        if (target.DisplayName.Trim() == "Max" && sender.DisplayValue != "OFF" && target.Value != 1)
                            target.Value = 1;


                    // exit if the trigger RcValue was off or a custom lookup found for a vrelay
                    if (sender.DisplayValue == "OFF" || (lookupDef != null && target.ValueDef.Name == lookupDef))
                        return;



                    // SEQ_UPDATE targets react only to senders under the same parent node. A
                    // Target sender swaps the definition on all "SEQ Val n" values in the target's
                    // group; an SEQ Max sender shows the first SEQ Max + 1 of them and hides the
                    // rest, so SEQ Max 3 shows indices 0 to 3.
                    if (target.BroadcastKey == "SEQ_UPDATE" && sender.ParentNodeName == target.ParentNodeName)
                    {
                        var seqVals = target.ValueSection.AllValues.Where(v => v.ValueGroup == target.ValueGroup && v.DisplayName.TrimStart().StartsWith("SEQ Val ")).ToList();
                        if (sender.DisplayName == "Target")
                        {
                            lookupDef = sender.ValueDef.Tags[sender.Value];
                            if (lookupDef != null)
                            {
                                if (RcValueDefs.TryGetValue(lookupDef, out var valueDef))
                                    foreach (var v in seqVals)
                                        v.ValueDef = valueDef;
                            }
                        }
                        else if (sender.DisplayName == "SEQ Max")
                        {
                            var maxSeqVal = sender.Value;
                            var seqIndex = 0;
                            foreach (var v in seqVals)
                            {
                                var showVal = seqIndex <= maxSeqVal;
                                if (v.IsVisible != showVal)
                                    v.IsVisible = showVal;
                                seqIndex++;
                            }
                        }
                        return;
                    }
                    // special stuff goes here like TRACK/V-LINK LOOP lookups
                    if (target.BroadcastKey.EndsWith("_LoopMeasure"))
                    {
                        // _LoopMeasure targets take the sender's value capped at 2: sender 0 gives
                        // 0, 1 gives 1, and any larger value gives 2.
                        var value = Math.Min(2, sender.Value);
                        if (target.Value != value)
                            target.Value = value;
                    }
                    // normal lookup based on prefix
                    else
                    {

                        // The target's prefix plus the sender's display text names the definition,
                        // with & written as AND and spaces as underscores. Example: prefix "P_"
                        // and display "A & B" give "P_A_AND_B". A name with no definition hides
                        // the target.
                        string lookup = target.ValueDefLookupPrefix + displayVal;
                        // some symbol clean up hacks
                        lookup = lookup.Replace("&", "AND").Replace(" ", "_");
                        if (RcValueDefs.TryGetValue(lookup, out var valueDef))
                        {
                            if (lookup.Equals("RhythmPattern_USER"))
                            {
                                UpdateRhythmPattern_USER(valueDef);
                            }
                            target.ValueDef = valueDef;
                            target.IsVisible = true;
                        }
                        else
                        {
                            target.IsVisible = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures, such as a sender value with no matching tag, are logged and leave the
                // target as it was.
                LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Overwrites the first 50 display entries of the definition in place, taking user pattern
        /// names where the list has them and "USER 01" to "USER 50" otherwise. Example: with two
        /// user names, slots 0 and 1 take them and slot 2 reads "USER 03". The definition is
        /// shared, so every value using it sees the new names.
        /// </summary>
        public void UpdateRhythmPattern_USER(RcValueDef vDef)
        {
            var upvs = CommonObjectService.ViewModel.UserRhythmPatterns;
            for (int i = 0; i < 50; i++)
            {
                vDef.ValuePairs[i] = upvs is not null && i < upvs.Count ? upvs[i] : $"USER {i + 1:D2}";
            }
        }

        /// <summary>
        /// Asynchronously refreshes the user rhythm patterns by updating the list of user-defined rhythm patterns.
        /// </summary>
        /// <remarks>This method checks if the object is initialized and not currently being initialized before
        /// proceeding with the refresh. The affected values are updated on the main UI thread.</remarks>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public async Task RefreshUserRhythmPatterns()
        {
            // Skipped until a build has completed and while another is still running.
            if (!IsInitialized || IsInitializing)
                return;

            if (RcValueDefs.TryGetValue("RhythmPattern_USER", out var vDef))
            {
                UpdateRhythmPattern_USER(vDef);

                // The definition has already been changed in place; reassigning ValueDef and
                // SelectedDisplayValue on the UI thread makes bound controls read the renamed
                // entries again.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // need to invoke update on main thread
                    var targets = AllValues.Where(v => v.ValueDef.Name == vDef.Name).ToList();
                    foreach (var target in targets)
                    {
                        target.ValueDef = vDef;
                        target.SelectedDisplayValue = vDef.ValuePairs[target.Value];
                    }

                });
            }
        }

        /// <summary>
        /// Evaluates and updates stereo link properties for track-specific RcValues, applying changes to track banks and other
        /// sections based on stereo link settings.
        /// </summary>
        /// <remarks>This method iterates through tracks and updates associated RcValues for stereo linking,
        /// adjusting display visibility and names according to current configuration settings.</remarks>
        private void EvaluateStereoLink()
        {
            try
            {
                // Waits for a build running on another thread before reading SectionGroups; when
                // no build is running this returns at once.
                EnsureInitialized();

                if (SectionGroups == null || SectionGroups.Count == 0)
                    return;


                if (!_isSystemFile)
                {
                    // For each track, the Q values of the first value group in the Loop group's
                    // TRACKn section are read as three left/right pairs. The left entry is renamed
                    // for linked or unlinked mode and the right one hidden while linked.
                    for (var i = 1; i <= TrackCount; i++)
                    {
                        var trackName = "TRACK" + i;
                        StereoLinkRcValues.TryAdd(trackName, SectionGroups.FirstOrDefault(n => n.Name == "Loop")?.Sections.FirstOrDefault(s => s.Name == trackName)?.ValueGroups.FirstOrDefault()?.Values.Where(v => v.Name == "Q").ToList());
                        if (!StereoLinkRcValues.TryGetValue(trackName, out var values) || values == null)
                            continue;

                        // Tracks with fewer than six such values are left unchanged.
                        if (values.Count < 6)
                            continue;

                        values[0].DisplayName = StereoLinkMic ? "Mic" : "Mic 1";
                        values[1].IsVisible = !StereoLinkMic;

                        values[2].DisplayName = StereoLinkInst1 ? "Inst 1" : "Inst 1 Left";
                        values[3].IsVisible = !StereoLinkInst1;

                        values[4].DisplayName = StereoLinkInst2 ? "Inst 2" : "Inst 2 Left";
                        values[5].IsVisible = !StereoLinkInst2;


                    }
                }

                var sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Input");
                if (sectionGroup != null)
                {
                    // Each call renames the left EQ section and removes or reinserts the right one
                    // just after it; see EvaluateStereoLinkSection.
                    EvaluateStereoLinkSection(sectionGroup, "EQ_MIC1", "EQ_MIC2", StereoLinkMic, "EQ: Mic", "EQ: Mic1");

                    EvaluateStereoLinkSection(sectionGroup, "EQ_INST1L", "EQ_INST1R", StereoLinkInst1, "EQ: INST1", "EQ: INST1 Left");

                    EvaluateStereoLinkSection(sectionGroup, "EQ_INST2L", "EQ_INST2R", StereoLinkInst2, "EQ: INST2", "EQ: INST2 Left");
                }


                sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Output");
                if (sectionGroup != null)
                {
                    EvaluateStereoLinkSection(sectionGroup, "EQ_MAINOUTL", "EQ_MAINOUTR", StereoLinkMain, "EQ:Main Out", "EQ:Main Out Left");
                    EvaluateStereoLinkSection(sectionGroup, "EQ_SUBOUT1L", "EQ_SUBOUT1R", StereoLinkSub1, "EQ:Sub1 Out", "EQ:Sub1 Out Left");
                    EvaluateStereoLinkSection(sectionGroup, "EQ_SUBOUT2L", "EQ_SUBOUT2R", StereoLinkSub2, "EQ:Sub2 Out", "EQ:Sub2 Out Left");

                    // Routing sections hold six value groups in left/right order for Main, Sub1
                    // and Sub2. Even-numbered groups are renamed, and the values in odd-numbered
                    // groups are hidden while the pair is linked.
                    var section = sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Routing:Track");
                    if (section is not null)
                    {
                        section.ValueGroups[0].DisplayName = StereoLinkMain ? "Main" : "Main Left";
                        foreach (var val in section.ValueGroups[1].Values)
                        {
                            val.IsVisible = !StereoLinkMain;
                        }
                        section.ValueGroups[2].DisplayName = StereoLinkSub1 ? "Sub1" : "Sub1 Left";
                        foreach (var val in section.ValueGroups[3].Values)
                        {
                            val.IsVisible = !StereoLinkSub1;
                        }
                        section.ValueGroups[4].DisplayName = StereoLinkSub2 ? "Sub2" : "Sub2 Left";
                        foreach (var val in section.ValueGroups[5].Values)
                        {
                            val.IsVisible = !StereoLinkSub2;
                        }
                    }

                    section = sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Routing:Input/Rhythm");
                    if (section is not null)
                    {
                        section.ValueGroups[0].DisplayName = StereoLinkMain ? "Main" : "Main Left";
                        foreach (var val in section.ValueGroups[1].Values)
                        {
                            val.IsVisible = !StereoLinkMain;
                        }
                        section.ValueGroups[2].DisplayName = StereoLinkSub1 ? "Sub1" : "Sub1 Left";
                        foreach (var val in section.ValueGroups[3].Values)
                        {
                            val.IsVisible = !StereoLinkSub1;
                        }
                        section.ValueGroups[4].DisplayName = StereoLinkSub2 ? "Sub2" : "Sub2 Left";
                        foreach (var val in section.ValueGroups[5].Values)
                        {
                            val.IsVisible = !StereoLinkSub2;
                        }
                    }

                }

                sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Mixer");
                if (sectionGroup != null)
                {
                    string stereoLinkKey = "MixerOutput";
                    // Mixer Output's first value group is read as three left/right level pairs,
                    // and Mixer Input's as three mute pairs followed by three level pairs, so they
                    // need at least six and twelve values. A shorter list throws and lands in the
                    // catch below.
                    StereoLinkRcValues.TryAdd(stereoLinkKey, sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Output")?.ValueGroups[0].Values.ToList());
                    var values = StereoLinkRcValues[stereoLinkKey];
                    values[0].DisplayName = StereoLinkMain ? "Main Level" : "Main L: Level";
                    values[1].IsVisible = !StereoLinkMain;

                    values[2].DisplayName = StereoLinkSub1 ? "Sub1 Level" : "Sub1 L: Level";
                    values[3].IsVisible = !StereoLinkSub1;

                    values[4].DisplayName = StereoLinkSub2 ? "Sub2 Level" : "Sub2 L: Level";
                    values[5].IsVisible = !StereoLinkSub2;

                    stereoLinkKey = "MixerInput";
                    StereoLinkRcValues.TryAdd(stereoLinkKey, sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Input")?.ValueGroups[0].Values.ToList());
                    values = StereoLinkRcValues[stereoLinkKey];
                    values[0].DisplayName = StereoLinkMic ? "Mic: Mute" : "Mic 1: Mute";
                    values[1].IsVisible = !StereoLinkMic;

                    values[2].DisplayName = StereoLinkInst1 ? "Inst 1: Mute" : "Inst 1 L: Mute";
                    values[3].IsVisible = !StereoLinkInst1;

                    values[4].DisplayName = StereoLinkInst2 ? "Inst 2: Mute" : "Inst 2 L: Mute";
                    values[5].IsVisible = !StereoLinkInst2;

                    values[6].DisplayName = StereoLinkMic ? "Mic: Level" : "Mic 1: Level";
                    values[7].IsVisible = !StereoLinkMic;

                    values[8].DisplayName = StereoLinkInst1 ? "Inst 1: Level" : "Inst 1 L: Level";
                    values[9].IsVisible = !StereoLinkInst1;

                    values[10].DisplayName = StereoLinkInst2 ? "Inst 2: Level" : "Inst 2 L: Level";
                    values[11].IsVisible = !StereoLinkInst2;
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                LogNotificationMessage(NotifyMessageLevel.Error, $"RcFile.EvaluateStereoLink() Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Caches both sections by name the first time they are found, so the right-hand one can be
        /// located again after it has been removed. Linked hides and removes the right section;
        /// unlinked reinserts it directly after the left one. When the left section was never found
        /// nothing changes.
        /// </summary>
        private void EvaluateStereoLinkSection(RcValueSectionGroup sg, string mainKey, string stereoKey, bool boolStereoLink, string trueDisplayName, string falseDisplayName)
        {
            if (!StereoLinkSections.ContainsKey(mainKey))
            {
                var section = sg.Sections.FirstOrDefault(s => s.Name == mainKey);
                if (section != null)
                    StereoLinkSections.Add(mainKey, section);
            }
            StereoLinkSections.TryGetValue(mainKey, out var section2);
            if (section2 != null)
            {
                section2.DisplayName = boolStereoLink ? trueDisplayName : falseDisplayName;
                if (!StereoLinkSections.ContainsKey(stereoKey))
                {
                    var section = sg.Sections.FirstOrDefault(s => s.Name == stereoKey);
                    if (section != null)
                        StereoLinkSections.Add(stereoKey, section);
                }

                if (StereoLinkSections.ContainsKey(stereoKey))
                {
                    section2 = StereoLinkSections[stereoKey];

                    section2.IsVisible = !boolStereoLink;
                    if (!section2.IsVisible && sg.Sections.Contains(section2))
                        sg.Sections.Remove(section2);

                    if (section2.IsVisible && !sg.Sections.Contains(section2))
                        sg.Sections.Insert(sg.Sections.IndexOf(StereoLinkSections[mainKey]) + 1, section2);
                }
            }
        }

        /// <summary>
        /// Runs when the collector reclaims the instance; it drops the messenger registration and
        /// detaches the values' change handlers.
        /// </summary>
        ~RcFile()
        {
            Unhook();
        }

        /// <summary>
        /// Reads the memory's rhythm beat from RHYTHM F, so "3/4" gives beats 3 and note 4, and
        /// unparsable text keeps 4/4. It then shows a picker for the WAV's tempo. A manual tempo of
        /// -1 returns null, which makes UpdateWavFile drop the import.
        /// </summary>
        private async Task<BpmInfo> GetBpmInfo(WavInfo wavInfo)
        {
            wavInfo.BpmInfo = null;

            var rhythmBeat = GetRcValue("mem", "RHYTHM", "F").DisplayValue; // e.g. "4/4"
            int beats = 4, rhythmNote = 4;
            int slash = rhythmBeat.IndexOf('/');
            if (slash > 0 && slash < rhythmBeat.Length - 1 &&
                int.TryParse(rhythmBeat.Substring(0, slash), out beats) &&
                int.TryParse(rhythmBeat.Substring(slash + 1), out rhythmNote))
            {
                // parsed successfully
            }
            var timeSig = new TimeSignature(beats, rhythmNote);


            var bpmPopup = new BpmPickerDialog()
            {
                HeaderTitle = $"{Name} ({Tempo}BPM@{rhythmBeat})",
                Tempo = Tempo,
                BindingContext = wavInfo,
                MemoryTimeSignature = timeSig
            };

            await RC600_Editor.Services.DialogService.ShowPopupAsync(bpmPopup);

            var manualBpm = bpmPopup.ManualBpm;
            var useManual = false;
            if (Convert.ToInt32(manualBpm) == -1)
                return null;

            // A manual tempo from 40 to 300 overrides a picked entry when the two differ at one
            // decimal place, and is used alone when nothing was picked.
            if (bpmPopup.SelectedItem is BpmInfo {} bpmInfo)
            {
                wavInfo.BpmInfo = bpmInfo;
                if (Math.Round(bpmInfo.Bpm, 1) != Math.Round(manualBpm, 1))
                    if (manualBpm is >= 40 and <= 300)
                        useManual = true;
            }
            else if (manualBpm is >= 40 and <= 300)
                useManual = true;

            if (useManual)
                wavInfo.SetManualBpm(manualBpm, beats, rhythmNote);

            return wavInfo.BpmInfo ?? null;
        }
        /// <summary>
        /// Turns a stored number into display text through the named definition. Bitwise
        /// definitions collapse a positive value to MaxValue when all of MaxValue's bits are set,
        /// else to MinValue: with MaxValue 4, stored 6 gives 4 and stored 2 gives MinValue. Missing
        /// element or definition gives null; a missing child reads as 0.
        /// </summary>
        public static string GetDisplayValue(XElement parentSection, string elementName, string nodeName, string valueDefName)
        {
            var element = parentSection.Element(elementName);
            if (element == null)
                return null;

            var value = Convert.ToInt32(element.Element(nodeName)?.Value);
            if (!CommonObjectService.RcValueDefs.TryGetValue(valueDefName, out var def))
                return null;

            if (def.IsBitwise && value > 0)
            {
                if ((def.MaxValue & value) == def.MaxValue)
                    value = def.MaxValue;
                else
                    value = def.MinValue;
            }

            var displayValue = def.ValuePairs[value];
            return displayValue;
        }

        /// <summary>
        /// Returns a single <see cref="XElement"/> by name from the given fragment.
        /// </summary>
        /// <param name="xmlFrag">The xml fragment to search; the main fragment is used when <see langword="null"/>.</param>
        /// <param name="elementName">The name of the element to search for.</param>
        /// <returns>The first element with the given name; otherwise <see langword="null"/>.</returns>
        public XElement GetElement(string xmlFrag, string elementName)
        {
            // Parse failures and a missing element are logged and give null instead of throwing.
            xmlFrag ??= MainFrag;
            if (string.IsNullOrWhiteSpace(xmlFrag))
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Xml fragment empty for element '{elementName}' in file '{FileName}'");
                return null;
            }
            try
            {
                var mainElement = XElement.Parse(xmlFrag);
                // DescendantsAndSelf lets the fragment's own root match, so asking for the root
                // name returns the parsed fragment itself.
                var element = mainElement.DescendantsAndSelf(elementName).FirstOrDefault();
                if (element == null)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, $"Element '{elementName}' not found in file '{FileName}'");
                }
                return element;
            }
            catch (XmlException ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Malformed XML for element '{elementName}' in file '{FileName}': {ex.Message}");
                return null;
            }
        }

        public string GetFragment(string startString, string endString)
        {
            return XmlHelper.GetFragment(Xml, startString, endString);
        }

        /// <summary>
        /// Polishes first, then requires the main, ifx and tfx fragments to parse. A fragment that
        /// comes back blank is skipped rather than counted as a failure, so only a fragment that
        /// exists and is malformed makes this return false.
        /// </summary>
        private bool TryValidateXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return false;

            try
            {
                // run throught xml turd polisher
                var fixedXml = TurdPolish(xml, true);
                var main = XmlHelper.GetFragment(fixedXml, $"<{_rootNodeName}", $"</{_rootNodeName}>");
                var iWav = XmlHelper.GetFragment(fixedXml, "<ifx", "</ifx>");
                var tWav = XmlHelper.GetFragment(fixedXml, "<tfx", "</tfx>");

                if (!string.IsNullOrWhiteSpace(main)) XElement.Parse(main);
                if (!string.IsNullOrWhiteSpace(iWav)) XElement.Parse(iWav);
                if (!string.IsNullOrWhiteSpace(tWav)) XElement.Parse(tWav);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private void GetHardwareDetails(RcDrive connectedDrive)
        {
            try
            {
                var databaseElement = GetElement(DatabaseFrag, "database");
                if (databaseElement == null)
                    return;

                // The database cache is cleared after reading, so DatabaseFrag will be derived
                // again from current text on its next read.
                HardwareName = databaseElement.Attributes("name").FirstOrDefault()?.Value;
                HardwareRevision = databaseElement.Attributes("revision").FirstOrDefault()?.Value;
                _databaseFrag = null;

                // Is505 alone decides TrackCount: 5 for that hardware name and 6 for any other
                // name, including a missing one.
                Is505 = HardwareName == "RC-505MK2";
                Is600 = HardwareName == "RC-600";
                TrackCount = Is505 ? 5 : 6;

                // The first memory file that carries a hardware name fills in the drive's hardware
                // when the drive has none; system files never set it.
                if (connectedDrive != null && string.IsNullOrWhiteSpace(connectedDrive.HardwareName))
                {
                    // Only set hardware info on the drive if this is a project file, not a system file
                    if (!IsSystemFile && !string.IsNullOrWhiteSpace(HardwareName))
                    {
                        connectedDrive.SetHardware(HardwareName, HardwareRevision);
                    }
                }

                // hack for some reason memory files to not have this info?
                if (string.IsNullOrWhiteSpace(HardwareName) && connectedDrive != null && !string.IsNullOrWhiteSpace(connectedDrive.HardwareName))
                {
                    // Files without their own name inherit the drive's name and revision, and the
                    // flags and track count are recomputed from them.
                    HardwareName = connectedDrive.HardwareName;
                    HardwareRevision = connectedDrive.HardwareRevision;
                    Is505 = HardwareName == "RC-505MK2";
                    Is600 = HardwareName == "RC-600";
                    TrackCount = Is505 ? 5 : 6;
                }

            }
            catch (Exception ex)
            {
                LastException = ex;
            }

        }

        /// <summary>
        /// Retrieves the master tempo value from the main element, if available.
        /// </summary>
        /// <remarks>This method checks for the presence of a "MASTER" element within the main XML structure.
        /// If found, it attempts to retrieve and convert the value of the "A" child element to an integer. If the "MASTER"
        /// element is not found, the method returns -1.</remarks>
        /// <returns>The master tempo as an integer if the "MASTER" element exists and contains a valid "A" child element; otherwise,
        /// -1.</returns>
        public int GetMasterTempo()
        {
            var mainElement = MainElement.Element("MASTER");
            if (mainElement != null)
                return Convert.ToInt32(mainElement.Element("A")?.Value);
            else
                return -1;
        }

        /// <summary>
        /// Same as GetMasterTempo but reads MASTER D: a missing D reads as 0, and a missing MASTER
        /// element gives -1.
        /// </summary>
        public int GetMasterMeasures()
        {
            var mainElement = MainElement.Element("MASTER");
            if (mainElement != null)
                return Convert.ToInt32(mainElement.Element("D")?.Value);
            else
                return -1;
        }

        private string GetName()
        {
            if (IsMemoryFile)
            {
                _name = string.Empty;
                var mainElement = MainElement;
                if (mainElement is null)
                {
                    _name = "null";
                    return _name;
                }
                if (mainElement.Element("NAME") is {} nameElement)
                {
                    foreach (var node in nameElement.Elements())
                    {
                        // Each child of NAME holds one character code; they are joined and the
                        // result trimmed. Example: children 72, 105, 32, 32 give "Hi". A
                        // non-numeric child throws here.
                        var value = int.Parse(node.Value);
                        _name += (char)value;
                    }
                }
            }

            _name = _name?.Trim() ?? string.Empty;
            return _name;
        }

        /// <summary>
        /// Finds and returns an RcValue that matches the specified root node name, parent node name, and name parameters.
        /// </summary>
        /// <remarks>This method provides a lookup mechanism for retrieving RcValue instances based on specific
        /// criteria. Ensure that the provided parameters are accurate to avoid null results.</remarks>
        /// <param name="rootNodeName">The name of the root node to search within.</param>
        /// <param name="parentNodeName">The name of the parent node associated with the desired RcValue.</param>
        /// <param name="name">The name of the RcValue to find.</param>
        /// <returns>The RcValue that matches the specified criteria, or null if no match is found.</returns>
        private RcValue FindRcValue(string rootNodeName, string parentNodeName, string name)
        {
            // All three parts match case-insensitively because the index uses RcValueKeyComparer.
            EnsureAllValuesIndex();
            return _rcValueByRootParentName.TryGetValue((rootNodeName, parentNodeName, name), out var value) ? value : null;
        }

        /// <summary>
        /// Retrieves an RcValue object based on the specified parameters, searching through dirty values or creating a new
        /// one if not found.
        /// </summary>
        /// <remarks>This method can search for RcValue objects that have been marked as dirty, or create new
        /// RcValue instances if they do not exist. If the input parameters do not yield a valid RcValue, the method returns
        /// null.</remarks>
        /// <param name="rootNodeName">The name of the root node to search within.</param>
        /// <param name="parentNodeName">The name of the parent node containing the RcValue.</param>
        /// <param name="name">The name of the RcValue to retrieve.</param>
        /// <returns>An RcValue object that matches the specified criteria, or null if no match is found and creation is not
        /// possible.</returns>
        internal RcValue GetRcValue(string rootNodeName, string parentNodeName, string name)
        {
            // A hit in the index returns at once, and a miss under "mem" returns null. For ifx and
            // tfx, a miss searches the section of the bank's Fx Type value, and failing that
            // builds a detached RcValue from the XML and definitions.
            var rcValue = FindRcValue(rootNodeName, parentNodeName, name);
            if (rcValue != null || rootNodeName == "mem")
                return rcValue;


            try
            {
                // mifx can have multiple track values so need to test each track
                var bankDetails = parentNodeName.Substring(0, 2);
                // The bank is the first two characters of the parent name, so parent "XY_Z"
                // searches bank "XY", compared without regard to case.
                var fxValue = AllValues.FirstOrDefault(rc => rc.RootNodeName.ToLowerInvariant().Equals(rootNodeName.ToLowerInvariant())
                                && rc.ParentNodeName.ToLowerInvariant().Equals(bankDetails.ToLowerInvariant())
                                && rc.DisplayName.Equals("Fx Type"));
                rcValue = fxValue?.ValueSection.AllValues.FirstOrDefault(rc => rc.ParentNodeName == parentNodeName && rc.Name == name);
                if (rcValue != null)
                    return rcValue;

                var value = GetXmlValue(rootNodeName, parentNodeName, name);
                var nodeDefs = CommonObjectService.GetNodeDefinitions(IsSystemFile);
                var xel = nodeDefs.GetAwaiter().GetResult();
                var element = xel.Element(rootNodeName)
                    ?.Elements(parentNodeName)
                    ?.FirstOrDefault()
                    ?.Elements(name)
                    .FirstOrDefault();

                // A parent or node missing from the definitions throws here, and the catch below
                // returns null.
                var defName = element.Element("ValueDef")?.Value;
                RcValueDefs.TryGetValue(defName, out var valueDef);

                int? valueOrder = null;
                if (element.Attribute("valueOrder") is not null)
                    valueOrder = Convert.ToInt32(element.Attribute("valueOrder")?.Value);

                var valueType = "standard";
                if (element.Attribute("valueType") is not null)
                    valueType = element.Attribute("valueType")?.Value;

                var displayName = element.Element("DisplayName")?.Value;

                // A dirty copy kept from an earlier effect change is reused so its edit survives;
                // otherwise a new value is built from the stored XML number and its factory
                // default.
                rcValue = DirtyValues.Find(rc => rc.MemoryName == MemoryName && rc.RootNodeName == rootNodeName
                            && rc.ParentNodeName == parentNodeName && rc.Name == name) ??
                            new RcValue(MemoryName, displayName, name, parentNodeName, rootNodeName, value, valueDef, valueType, GetFactoryDefault(rootNodeName, parentNodeName, name))
                            ;
                rcValue.ValueSection = fxValue?.ValueSection;
                rcValue.ValueGroup = fxValue?.ValueGroup;
                // A reused dirty copy is already subscribed; removing first keeps one handler.
                rcValue.PropertyChanged -= RcValue_PropertyChanged;
                rcValue.PropertyChanged += RcValue_PropertyChanged;
                rcValue.Order = valueOrder ?? 999;

                return rcValue;

            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

       /// <summary>
       /// Walks the file element's children in document order. Each parent with an attributed
       /// definition has its child values placed into the section group, section and value group
       /// the definition names, and a child's own attributes override its parent's. Per-call
       /// compound-key caches make repeated children reuse the same objects, while sgDict carries
       /// groups across the main, ifx and tfx calls.
       /// </summary>
       private void GetRcValueSectionGroups(Dictionary<string, RcValueSectionGroup> sgDict, XElement fileElement, string rootName,
          XElement cachedRootDefinitions = null)
       {
          var sw = Stopwatch.StartNew();
          var totalNodes = 0;
          var matchedNodes = 0;
          var addedValues = 0;

          // Definitions handed down by BuildStructureAsync are used as is; only direct callers
          // that pass none trigger a blocking lookup.
          var rootDefinitions = cachedRootDefinitions;
          if (rootDefinitions == null)
          {
             var node = CommonObjectService.GetNodeDefinitions(IsSystemFile).GetAwaiter().GetResult();
             rootDefinitions = node?.Element(rootName);
          }

          if (rootDefinitions == null)
          {
             CommonObjectService.LogWarning(
                $"[PERF] RcFile.GetRcValueSectionGroups missingDefs file={Path.GetFileName(FileName)} root={rootName}");
             return;
          }

          // Per-call dictionaries (do not mutate RcFile state per instance)
          var sectionGroupByName = new Dictionary<string, RcValueSectionGroup>(StringComparer.Ordinal);
          var sectionByCompoundKey = new Dictionary<string, RcValueSection>(StringComparer.Ordinal);
          var valueGroupByCompoundKey = new Dictionary<string, RcValueGroup>(StringComparer.Ordinal);

          // Mirror the fileElement tree exactly: parents then children, same order as written in XML
          // Build a lookup of defined parent elements (those that have attributes in the definitions)
          var definedParents = rootDefinitions.Elements()
             .Where(x => x.HasAttributes)
             .ToDictionary(x => x.Name.LocalName, x => x, StringComparer.Ordinal);

          foreach (var parentElement in fileElement.Elements())
          {
             totalNodes++;
             var parentName = parentElement.Name.LocalName;

             // Parents absent from the definitions are skipped without a message. A defined parent
             // without sectionGroup or section attributes throws on .Value, which fails the whole
             // build.
             if (!definedParents.TryGetValue(parentName, out var definedParent))
                continue;

             // Build a lookup of defined children by name
             var definedChildren = definedParent.Elements()
                .Where(x => x.HasElements && x.HasAttributes)
                .ToDictionary(x => x.Name.LocalName, x => x, StringComparer.Ordinal);

             var sectionGroupName = definedParent.Attribute("sectionGroup").Value;
             var sectionName = definedParent.Attribute("section").Value;
             var valueGroupName = sectionName;

             if (definedParent.Attribute("valueGroup") != null)
                valueGroupName = definedParent.Attribute("valueGroup").Value;

             // Parents whose valueType is "ignore" are skipped entirely
             var parentValueTypeAttribute = definedParent.Attribute("valueType");
             if (parentValueTypeAttribute != null && parentValueTypeAttribute.Value == "ignore")
                continue;

             // A group first seen here takes its order from this parent's sectionGroupOrder. Later
             // parents naming the same group reuse the existing one, and their order attribute is
             // ignored.
             if (!sectionGroupByName.TryGetValue(sectionGroupName, out var rcValueSectionGroup))
             {
                if (!sgDict.TryGetValue(sectionGroupName, out var rcValueSectionGroup1))
                {
                   rcValueSectionGroup1 = new RcValueSectionGroup
                   {
                      Name = sectionGroupName,
                      Order = int.Parse(definedParent.Attribute("sectionGroupOrder").Value)
                   };

                   sgDict.Add(sectionGroupName, rcValueSectionGroup1);
                }

                sectionGroupByName[sectionGroupName] = rcValueSectionGroup1;
                rcValueSectionGroup = rcValueSectionGroup1;
             }

             // Section and value-group order attributes are optional and pass null on to
             // GetOrAddSection and GetOrAddValueGroup.
             int? sectionOrder = null;
             if (definedParent.Attribute("sectionOrder") != null)
                sectionOrder = Convert.ToInt32(definedParent.Attribute("sectionOrder").Value);

             // Example key: group "Loop" and section "TRACK1" give "Loop|TRACK1"; sections are
             // keyed per group, so equal section names in different groups stay separate.
             var sectionKey = rcValueSectionGroup.Name + "|" + sectionName;
             if (!sectionByCompoundKey.TryGetValue(sectionKey, out var rcValueSection))
             {
                rcValueSection = rcValueSectionGroup.GetOrAddSection(sectionName, parentName, sectionOrder);
                sectionByCompoundKey[sectionKey] = rcValueSection;
             }

             int? valueGroupOrder = null;
             if (definedParent.Attribute("valueGroupOrder") != null)
                valueGroupOrder = Convert.ToInt32(definedParent.Attribute("valueGroupOrder").Value);

             // Section-level copy-paste rights come from the parent definition
             string parentCopyPasteScope = null;
             // canCopyPaste decides whether copyPasteScope is read at all; the section itself
             // takes these settings only when copyPasteLevel is "section".
             if (definedParent.Attribute("canCopyPaste") != null)
             {
                var cp = Convert.ToBoolean(definedParent.Attribute("canCopyPaste").Value);
                if (cp && definedParent.Attribute("copyPasteScope") != null)
                   parentCopyPasteScope = definedParent.Attribute("copyPasteScope").Value;

                // section-level CopyPaste lives in RcValueSection.CanCopyPaste
                if (definedParent.Attribute("copyPasteLevel") != null)
                {
                   var level = definedParent.Attribute("copyPasteLevel").Value;
                   if (!string.IsNullOrWhiteSpace(level) && level.Equals("section", StringComparison.OrdinalIgnoreCase))
                   {
                      rcValueSection.CanCopyPaste = cp;
                      rcValueSection.CopyPasteScope = parentCopyPasteScope;
                   }
                }
             }

             // Process all child elements of this parent
             foreach (var childElement in parentElement.Elements())
             {
                matchedNodes++;

                var parentRootName = childElement.Parent.Name.LocalName;
                var nodeName = childElement.Name.LocalName;
                // Every child must parse as an int, even one with no definition, because parsing
                // happens before the definition check.
                var nodeValue = int.Parse(childElement.Value);

                if (!definedChildren.TryGetValue(nodeName, out var childDefinition))
                   continue;

                if (childDefinition == null || !childDefinition.HasElements || !childDefinition.HasAttributes)
                   continue;

                // Children whose definition has no valueType attribute default to ignore and are
                // skipped.
                var valueType = "ignore";

                // use values from parent if override one doesn't exist, otherwise pick up overrides
                var scope = rcValueSectionGroup;
                var activeSection = sectionName;
                var activeSectionOrder = sectionOrder;
                var activeValueGroupName = valueGroupName;
                var activeValueGroupOrder = valueGroupOrder;

                // A child-level sectionGroup creates that group on demand, ordered by the child's
                // own sectionGroupOrder or else by the count of groups already in sgDict.
                var sectionGroupAttribute = childDefinition.Attribute("sectionGroup");
                if (sectionGroupAttribute != null)
                {
                   var localSectionGroupName = sectionGroupAttribute.Value;
                   if (!sectionGroupByName.TryGetValue(localSectionGroupName, out scope))
                   {
                      if (!sgDict.TryGetValue(localSectionGroupName, out scope))
                      {
                         scope = new RcValueSectionGroup { Name = localSectionGroupName };
                         var cnt = sgDict.Count;

                         if (childDefinition.Attribute("sectionGroupOrder") != null)
                            cnt = int.Parse(childDefinition.Attribute("sectionGroupOrder").Value);

                         scope.Order = cnt;
                         sgDict.Add(localSectionGroupName, scope);
                      }

                      sectionGroupByName[localSectionGroupName] = scope;
                   }
                }

                // Section, section order, value group and value-group order each fall back to the
                // parent's setting when the child gives none.
                var sectionAttribute = childDefinition.Attribute("section");
                if (sectionAttribute != null)
                   activeSection = sectionAttribute.Value;

                var sectionOrderAttribute = childDefinition.Attribute("sectionOrder");
                if (sectionOrderAttribute != null)
                   activeSectionOrder = Convert.ToInt32(sectionOrderAttribute.Value);

                var localSectionKey = scope.Name + "|" + activeSection;
                if (!sectionByCompoundKey.TryGetValue(localSectionKey, out var scopedSection))
                {
                   scopedSection = scope.GetOrAddSection(activeSection, parentName, activeSectionOrder);
                   sectionByCompoundKey[localSectionKey] = scopedSection;
                }

                var valueGroupAttribute = childDefinition.Attribute("valueGroup");
                if (valueGroupAttribute != null)
                   activeValueGroupName = valueGroupAttribute.Value;

                var valueGroupOrderAttribute = childDefinition.Attribute("valueGroupOrder");
                if (valueGroupOrderAttribute != null)
                   activeValueGroupOrder = Convert.ToInt32(valueGroupOrderAttribute.Value);

                // Example key: group "Loop", section "TRACK1" and value group "Q" give
                // "Loop|TRACK1|Q".
                var valueGroupKey = $"{scope.Name}|{scopedSection.SectionName}|{activeValueGroupName}";
                if (!valueGroupByCompoundKey.TryGetValue(valueGroupKey, out var rcValueGroup))
                {
                   rcValueGroup = scopedSection.GetOrAddValueGroup(activeValueGroupName, activeValueGroupOrder);
                   valueGroupByCompoundKey[valueGroupKey] = rcValueGroup;
                }

                int? valueOrder = null;
                if (childDefinition.Attribute("valueOrder") != null)
                   valueOrder = Convert.ToInt32(childDefinition.Attribute("valueOrder").Value);

                var valueTypeAttribute = childDefinition.Attribute("valueType");
                if (valueTypeAttribute != null)
                   valueType = valueTypeAttribute.Value;

                var systemKey = string.Empty;
                var systemKeyAttribute = childDefinition.Attribute("systemKey");
                if (systemKeyAttribute != null)
                   systemKey = systemKeyAttribute.Value;

                var canCP = false;
                string copyPasteScopeValue = null;
                if (childDefinition.Attribute("canCopyPaste") != null)
                {
                   canCP = Convert.ToBoolean(childDefinition.Attribute("canCopyPaste").Value);
                   if (canCP && childDefinition.Attribute("copyPasteScope") != null)
                      copyPasteScopeValue = childDefinition.Attribute("copyPasteScope").Value;
                }

                if (valueType == "ignore")
                   continue;

                if (valueType == "standard" || valueType == "dynamic")
                {
                   var valueDefName = childDefinition.Element("ValueDef").Value;
                   if (!RcValueDefs.TryGetValue(valueDefName, out var valueDef))
                      continue;

                   var displayName = childDefinition.Element("DisplayName").Value;

                   // Initial value comes from the file, and the factory default from the shared
                   // default lookup for this root, parent and node.
                   var newValue = new RcValue(MemoryName,
                      displayName,
                      nodeName,
                      parentRootName,
                      rootName,
                      nodeValue,
                      valueDef,
                      valueType,
                      GetFactoryDefault(rootName, parentRootName, nodeName));

                   newValue.PropertyChanged += RcValue_PropertyChanged;
                   newValue.CanCopyPaste = canCP;
                   newValue.CopyPasteScope = copyPasteScopeValue;

                   if (childDefinition.Attribute("isVisible") != null)
                      newValue.IsVisible = Convert.ToBoolean(childDefinition.Attribute("isVisible").Value);

                   if (childDefinition.Attribute("isReadOnly") != null)
                      newValue.IsReadOnly = Convert.ToBoolean(childDefinition.Attribute("isReadOnly").Value);

                   if (childDefinition.Attribute("lookUpPrefix") != null)
                      newValue.ValueDefLookupPrefix = childDefinition.Attribute("lookUpPrefix").Value;

                   if (childDefinition.Attribute("tag") != null)
                      newValue.Tag = childDefinition.Attribute("tag").Value;

                   if (childDefinition.Attribute("comment") != null)
                      newValue.Comment = childDefinition.Attribute("comment").Value;

                   if (childDefinition.Attribute("broadcastKey") != null)
                      newValue.BroadcastKey = childDefinition.Attribute("broadcastKey").Value;

                   if (childDefinition.Attribute("broadcastArgument") != null)
                      newValue.BroadcastArgument = childDefinition.Attribute("broadcastArgument").Value;

                   if (childDefinition.Attribute("broadcastOnChange") != null)
                      newValue.BroadcastOnChange = Convert.ToBoolean(childDefinition.Attribute("broadcastOnChange").Value);

                   // SystemKey drives SystemControlled: if this control is locked by a preference key, mark it
                   if (!string.IsNullOrWhiteSpace(systemKey))
                   {
                      // The drive's system preference for this key decides IsSystemControlled;
                      // with no drive or no entry the value keeps its default.
                      newValue.SystemKey = systemKey;

                      if (ConnectedDrive?.SystemPrefs.TryGetValue(newValue.SystemKey, out var isSystemControlled) == true)
                         newValue.IsSystemControlled = isSystemControlled;
                   }

                   newValue.GroupName = rcValueGroup.Name;
                   newValue.GroupDisplayName = rcValueGroup.DisplayName;
                   newValue.GroupOrder = rcValueGroup.Order;
                   // Without valueOrder, a value is ordered by its position in the group when it
                   // was added.
                   newValue.Order = valueOrder ?? rcValueGroup.Values.Count;
                   rcValueGroup.Values.Add(newValue);
                   addedValues++;

                   // The section's selected value is reset to its group's first value after every
                   // addition.
                   scopedSection.SelectedValue = rcValueGroup.Values[0];

                   // Only dynamic values are registered with the messenger in this branch, so
                   // standard values never receive broadcasts.
                   if (valueType == "dynamic")
                      WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
                }

                // A bitwise node becomes one RcValue per ValueCollection entry, each owning the
                // bits of its definition's MaxValue mask: the value is the mask when all its bits
                // are set, else 0. Example: node value 5 with masks 1, 2 and 4 gives 1, 0 and 4;
                // UpdateXmlValues later sums them back to 5.
                if (valueType == "bitwise")
                {
                   foreach (var valueNode in childDefinition.Element("ValueCollection").Elements())
                   {
                      var valueDefName = valueNode.Element("ValueDef").Value;
                      if (!RcValueDefs.TryGetValue(valueDefName, out var valueDef))
                         continue;

                      var displayName = valueNode.Element("DisplayName").Value;

                      var i = 0;
                      if ((nodeValue & valueDef.MaxValue) == valueDef.MaxValue)
                         i = valueDef.MaxValue;

                      // Apply factory default for this bit: if the row default has the bit set, bit default = mask
                      int? parentDefault = GetFactoryDefault(rootName, parentRootName, nodeName);
                      int? bitDefault = null;
                      // The same mask rule applies to the node's factory default; with no default,
                      // the bit has none either.
                      if (parentDefault.HasValue)
                      {
                         bitDefault = (parentDefault.Value & valueDef.MaxValue) == valueDef.MaxValue
                            ? valueDef.MaxValue
                            : 0;
                      }

                      var newValue = new RcValue(MemoryName, displayName, nodeName, parentRootName, rootName, i, valueDef, valueType, bitDefault);
                      newValue.PropertyChanged += RcValue_PropertyChanged;
                      newValue.IsBitwise = true;

                      if (valueNode.Attribute("lookUpPrefix") != null)
                         newValue.ValueDefLookupPrefix = valueNode.Attribute("lookUpPrefix").Value;

                      if (valueNode.Attribute("broadcastKey") != null)
                         newValue.BroadcastKey = valueNode.Attribute("broadcastKey").Value;

                      if (valueNode.Attribute("broadcastArgument") != null)
                         newValue.BroadcastArgument = valueNode.Attribute("broadcastArgument").Value;

                      if (valueNode.Attribute("broadcastOnChange") != null)
                         newValue.BroadcastOnChange = Convert.ToBoolean(valueNode.Attribute("broadcastOnChange").Value);

                      // IsVisible is optional on bitwise bits
                      if (valueNode.Elements("IsVisible").FirstOrDefault() != null)
                      {
                         var isVisible = Convert.ToBoolean(valueNode.Element("IsVisible").Value);
                         newValue.IsVisible = isVisible;
                      }

                      // Unlike standard values, bits receive SystemKey only in memory files.
                      if (!string.IsNullOrWhiteSpace(systemKey) && IsMemoryFile)
                      {
                         newValue.SystemKey = systemKey;

                         if (ConnectedDrive?.SystemPrefs.TryGetValue(newValue.SystemKey, out var isSystemControlled) == true)
                            newValue.IsSystemControlled = isSystemControlled;
                      }

                      newValue.GroupName = rcValueGroup.Name;
                      newValue.GroupDisplayName = rcValueGroup.DisplayName;
                      newValue.GroupOrder = rcValueGroup.Order;
                      newValue.Order = valueOrder ?? rcValueGroup.Values.Count;
                      rcValueGroup.Values.Add(newValue);
                      addedValues++;

                      scopedSection.SelectedValue = rcValueGroup.Values[0];

                      // Bits register with the messenger whenever they carry a broadcastKey,
                      // regardless of valueType.
                      if (!string.IsNullOrWhiteSpace(newValue.BroadcastKey))
                         WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
                   }
                }
             }
          }
       }

       /// <summary>
       /// Play level is TRACKn D, read from a built value when one exists and from the XML
       /// otherwise.
       /// </summary>
       public int GetTrackPlayLevel(int trackNumber)
       {
          return GetTrackValue(trackNumber, "D");
       }

       public async Task SetTrackPlayLevel(int trackNumber, int playLevel)
       {
          var parentNodeName = $"TRACK{trackNumber}";

          // The key joins root, parent, node and display name with "|", so track 2 uses
          // "mem|TRACK2|D|Play Level". The write runs on the UI thread and only when the level
          // differs.
          var rcVal = GetRcValueByKey("mem" + "|" + parentNodeName + "|" + "D" + "|" + "Play Level");
          if (rcVal != null)
          {
             if (rcVal.Value != playLevel)
                await MainViewModel.RunOnUiAsync(() => { rcVal.Value = playLevel; } );
          }
       }

       public int GetTrackHasWav(int trackNumber)
       {
          return GetTrackValue(trackNumber, "W");
       }

       public int GetTrackValue(int trackNumber, string elementName)
       {
          var parentNodeName = $"TRACK{trackNumber}";

          // Scans the index for the first entry with this parent and name whatever its root, and
          // falls back to parsing the main fragment when no value is built; a missing node then
          // reads as 0.
          EnsureAllValuesIndex();
          var cachedValue = _rcValueByRootParentName.Where(kvp =>
                kvp.Key.Item3 == elementName &&
                kvp.Key.Item2 == parentNodeName)
             .Select(kvp => kvp.Value)
             .FirstOrDefault();

          var trackValue = cachedValue?.Value
                           ?? Convert.ToInt32(GetElement(MainFrag, parentNodeName).Element(elementName)?.Value);

          return trackValue;
       }

       /// <summary>
       /// Rebuilds WavFiles for a memory file, one entry per track from 1 to TrackCount, in
       /// WAVE/nnn_t where nnn is MemoryId + 1 padded to three digits. Example: MemoryId 4, track 2
       /// gives folder 005_2 and file 005_2.WAV.
       /// </summary>
       public void GetWavs()
       {
          if (IsSystemFile)
             return;

          // Old entries are disconnected before Clear, because afterwards they are no longer
          // reachable here to disconnect.
          DisconnectWavFiles();

          WavFiles.Clear();

          var fileInfo = new DirectoryInfo(FileName);
          if (fileInfo.Parent != null && fileInfo.Parent.Parent != null)
             _wavDir = Path.Combine(fileInfo.Parent.Parent.FullName, "WAVE");

          for (var i = 1; i <= TrackCount; i++)
          {
             var directoryName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + i;
             var directory = Path.Combine(_wavDir, directoryName);
             var fullFileName = Path.Combine(directory, directoryName + ".WAV");
             // When the expected file is missing, the track folder is created if needed and the
             // first non-hidden .WAV in it is used instead, so audio stored under another name is
             // still found.
             if (!File.Exists(fullFileName))
             {
                if (!Directory.Exists(directory))
                {
                   Directory.CreateDirectory(directory);
                }

                // discover the first non-hidden .WAV in the track directory
                var candidate = Directory.EnumerateFiles(directory, "*.WAV")
                   .Where(filePath => (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0)
                   .FirstOrDefault();

                if (candidate != null)
                   fullFileName = candidate; // use discovered file name instead of computed one
             }

             var waveFile = new WavFile(Id, fullFileName, i);

             if (waveFile.LastException != null)
                LastException = waveFile.LastException;

             var playLevel = GetTrackPlayLevel(i);
             waveFile.PlayLevel = playLevel;

             // Each track gets the shared collection, so it can reach its sibling tracks.
             waveFile.WavFiles = _wavFiles;

             var trackHasWav = GetTrackHasWav(i);

             // Track node W equal to 1 with no file on disk puts a warning on that track.
             if (!waveFile.Exists && trackHasWav == 1)
             {
                waveFile.ShowWarning = true;
                waveFile.WarningMessage = "Expected Wav file not found?";
             }

             WavFiles.Add(waveFile);

             var parentNodeName = $"TRACK{i}";
             // Links each track to its Loop section so the section can show and control the
             // track's audio.
             var rcValueSection = SectionGroups?.FirstOrDefault(vs => vs.Name == "Loop")?.Sections?.FirstOrDefault(vs => vs.Name == parentNodeName);

             if (rcValueSection != null)
             {
                waveFile.ValueSection = rcValueSection;
                waveFile.ValueSection.WavFile = waveFile;
                waveFile.ValueSection.IsTrackSection = true;
             }

             waveFile.RcFile = this;
          }

          // The first five entries are always assigned, so WavFiles must hold at least five tracks
          // at this point.
          Track01WavFile = WavFiles[0];
          Track02WavFile = WavFiles[1];
          Track03WavFile = WavFiles[2];
          Track04WavFile = WavFiles[3];
          Track05WavFile = WavFiles[4];
          if (TrackCount == 6)
             Track06WavFile = WavFiles[5];
       }

       private int GetXmlValue(string pRootNodeName, string pNodeName, string nodeName)
       {
          var element = pRootNodeName switch
          {
             _ when pRootNodeName == this._rootNodeName => this.MainElement.Element(pNodeName),
             _ when pRootNodeName == IFxNodeName => this.IFxElement.Element(pNodeName),
             _ when pRootNodeName == TFxNodeName => this.TFxElement.Element(pNodeName),
             _ => throw new Exception("Root node name " + pRootNodeName + " is not recognized")
          };

          // Reads one integer from the main, ifx or tfx element by parent and node name; -1 when
          // either is missing, and an unrecognized root throws.
          if (element == null)
             return -1;

          var nodeElement = element.Element(nodeName);
          if (nodeElement != null)
             return Convert.ToInt32(nodeElement.Value);

          return -1;
       }

       /// <summary>
       /// Builds a healed memory-location XML by pulling a clean fragment for the main body,
       /// IFx, and TFx sections from the factory reset file, patching the &lt;id&gt; element to
       /// match this memory slot, and reassembling into a complete database document.
       ///
       /// The corrupt file's own envelope (header + footer) is preserved so that metadata such
       /// as revision and hardware name survive intact.
       ///
       /// Returns the healed XML string, or null if healing is not possible.
       /// </summary>
       public async Task<string> HealXmlAsync(string corruptXml)
       {
          try
          {
             // Derive hardware name from the file itself — never rely on the shared CommonObjectService
             // static property, which may belong to a different connected drive and would cause us to
             // load the wrong (e.g. RC500) factory defaults while healing an RC600 file.
             string hardwareFromFile = CommonObjectService.GetHardwareNameFromXml(corruptXml)
                                       ?? CommonObjectService.HardwareName;

             // Healing stops when no hardware name is known, since the factory source depends on
             // it.
             if (string.IsNullOrWhiteSpace(hardwareFromFile))
             {
                LogNotificationMessage(NotifyMessageLevel.Warning,
                   "HealXml: hardware name could not be determined — healing aborted to avoid using wrong factory defaults.");
                return null;
             }

             // 1. Obtain factory defaults (from embedded resource or cache).
             string factoryXml = await CommonObjectService.MemoryResetXml(hardwareFromFile);
             if (string.IsNullOrWhiteSpace(factoryXml))
             {
                LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: factory reset XML unavailable.");
                return null;
             }

             // 2. Polish both documents so that the fragment boundaries are unambiguous.
             string polishedFactory = TurdPolish(factoryXml, true);
             string polishedCorrupt  = string.IsNullOrWhiteSpace(corruptXml)
                                        ? null
                                        : TurdPolish(corruptXml, true);

             // 3. Extract clean fragments for each section from the factory source.
             string memFrag = XmlHelper.GetFragment(polishedFactory, "<" + this._rootNodeName + " ", "</" + _rootNodeName + ">");
             // The start markers end with a space, so only a root tag carrying attributes matches,
             // not a longer tag name that begins the same way.
             string ifxFrag = XmlHelper.GetFragment(polishedFactory, $"<{IFxNodeName} ", $"</{IFxNodeName}>");
             string tfxFrag = XmlHelper.GetFragment(polishedFactory, $"<{TFxNodeName} ", $"</{TFxNodeName}>");

             if (string.IsNullOrWhiteSpace(memFrag) || string.IsNullOrWhiteSpace(ifxFrag) || string.IsNullOrWhiteSpace(tfxFrag))
             {
                LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: could not obtain all required fragments — healing aborted.");
                return null;
             }

             // 4. Patch the <id> element in each fragment so it references this memory slot.
             memFrag = CommonObjectService.PatchFragmentId(memFrag, FileName, this._rootNodeName);
             ifxFrag = CommonObjectService.PatchFragmentId(ifxFrag, FileName, IFxNodeName);
             tfxFrag = CommonObjectService.PatchFragmentId(tfxFrag, FileName, TFxNodeName);

             // 5. Reassemble: prefer the corrupt file's envelope (to keep any revision/metadata) but
             //    splice fresh factory fragments in place of the damaged inner content.
             //    If the corrupt file has no parseable envelope fall back to the factory envelope.
             string envelopeSource = polishedCorrupt ?? polishedFactory;

             int rootStart = envelopeSource.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
             int dbEnd     = envelopeSource.IndexOf("</database>",        StringComparison.Ordinal);

             string header, footer;
             // rootStart must be past position 0 so that some header precedes the root; otherwise
             // the factory file's header and footer are used.
             if (rootStart > 0 && dbEnd > rootStart)
             {
                header = envelopeSource[..rootStart];
                footer = envelopeSource[dbEnd..];
             }
             else
             {
                // Fall back: use the factory envelope
                int fRootStart = polishedFactory.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
                int fDbEnd     = polishedFactory.IndexOf("</database>",       StringComparison.Ordinal);
                header = polishedFactory[..fRootStart];
                footer = polishedFactory[fDbEnd..];
             }

             string lf          = "\n";
             // The result is the header, the three fragments and the footer separated by newlines,
             // then unpolished for writing.
             string healedPolished = header + lf + memFrag + lf + ifxFrag + lf + tfxFrag + lf + footer;
             string healed         = TurdPolish(healedPolished, false);

             LogNotificationMessage(NotifyMessageLevel.Information,
                "HealXml: successfully healed '" + Path.GetFileName(FileName) + "'.");
             return healed;
          }
          catch (Exception ex)
          {
             LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: unexpected error — " + ex.Message);
             return null;
          }
       }

       /// <summary>
       /// Passing no track list replaces every track's WAV and, once the file is built, also copies
       /// the source's MASTER values.
       /// </summary>
       public async Task ImportWavs(string sourceFileName)
       {
          await ReplaceWavs(sourceFileName, null);    // replace all wavs
       }

       private void IntegrityCheck(bool performIntegrityChecks)
       {
          try
          {
             if (IsMemoryFile)
             {
                if (performIntegrityChecks)
                {
                   CheckMissingTrackEndTags();
                   IntegrityCheck_FxXml();
                   IntegrityCheck_LooperDataDamaged();
                }
             }

             // Memory files get track end tag repair, effect fragment repair and WAV packing;
             // every file gets the A/B count check. Nothing runs unless checks were requested.
             if (performIntegrityChecks)
             {
                IntegrityCheck_CountValues();
             }
          }
          catch (Exception ex)
          {
             LastException = ex;
          }
       }

       private void CheckMissingTrackEndTags()
       {
          if (!IsMemoryFile)
             return;

          var foundError = false;

          // For each pair of consecutive track tags that are both present, a missing end tag for
          // the earlier track is inserted just before the next track's opening tag; TRACK6 is
          // closed before MASTER.
          if (Xml.IndexOf("<TRACK1>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK2>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK1>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<TRACK2>", "</TRACK1>\r\n<TRACK2>");
             }
          }

          if (Xml.IndexOf("<TRACK2>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK3>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK2>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<TRACK3>", "</TRACK2>\r\n<TRACK3>");
             }
          }

          if (Xml.IndexOf("<TRACK3>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK4>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK3>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<TRACK4>", "</TRACK3>\r\n<TRACK4>");
             }
          }

          if (Xml.IndexOf("<TRACK4>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK5>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK4>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<TRACK5>", "</TRACK4>\r\n<TRACK5>");
             }
          }

          if (Xml.IndexOf("<TRACK5>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK6>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK5>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<TRACK6>", "</TRACK5>\r\n<TRACK6>");
             }
          }

          if (Xml.IndexOf("<TRACK6>", StringComparison.Ordinal) != -1)
          {
             if (Xml.IndexOf("</TRACK6>", StringComparison.Ordinal) == -1)
             {
                foundError = true;
                _xml = _xml.Replace("<MASTER>", "</TRACK6>\r\n<MASTER>");
             }
          }

          // Any repair is written to both A and B files so the pair stays identical.
          if (foundError)
          {
             try
             {
                File.WriteAllText(FileNameA, _xml);
                File.WriteAllText(FileNameB, _xml);

                SendNotificationMessage(NotifyMessageLevel.Information,
                   "Location: " + MemoryName + " check missing track end tags actioned.");
             }
             catch (Exception ex)
             {
                LogNotificationMessage(NotifyMessageLevel.Error,
                   "Failed to write missing track end tags to files: " + FileNameA + ", " + FileNameB, ex);
                this.LastException = ex;
             }
          }
       }

       private void IntegrityCheck_LooperDataDamaged()
       {
          GetWavs();

          var alignment = 512;

          foreach (var wavFile in WavFiles)
          {
             if (wavFile != null && wavFile.Exists)
             {
                var fileInfo = new FileInfo(wavFile.FileLocation);
                var fileSize = fileInfo.Length;

                // Files whose size is not a multiple of 512 are packed. Example: a 1000-byte file
                // leaves 488 over and is packed; a 1024-byte file is left alone.
                var modulo = fileSize % alignment;
                if (modulo > 0)
                {
                   var reminder = alignment - fileSize % alignment;
                   if (reminder == 0)
                      continue;

                   WavHelper.PackWavFile512(wavFile.FileLocation);
                }
             }
          }
       }

        private void IntegrityCheck_FxXml()
        {
            if (!IsMemoryFile) return;

            // The id is needed to patch replacement fragments, and is read from the mem tag if it
            // has not been set yet.
            if (_memoryId == -1)
            {
                string memId = MainElement.Attribute("id")?.Value;

                if (memId != null)
                    MemoryId = int.Parse(memId);
            }

            var ifxOk = true;
            var tfxOk = true;

            // A missing ifx or tfx fragment is replaced by the factory reset fragment with its id
            // changed from 0 to this memory's id. Example: memory id 7 turns <ifx id="0"> into
            // <ifx id="7">.
            var iFragment = GetFragment($"<{IFxNodeName}", $"</{IFxNodeName}>");
            if (string.IsNullOrWhiteSpace(iFragment))
            {
                ifxOk = false;
                try
                {
                    var memReset = CommonObjectService.MemoryResetXml().GetAwaiter().GetResult();
                    iFragment = XmlHelper.GetFragment(memReset, $"<{IFxNodeName}", $"</{IFxNodeName}>");
                    iFragment = iFragment.Replace("<ifx id=\"0\">", $"<ifx id=\"{_memoryId}\">");
                } catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, "Failed to get reset XML for iFrag", ex);
                }
                LastException = new Exception($"{IFxNodeName} fragment was corrupt or missing");
            }

            var tFragment = GetFragment($"<{TFxNodeName}", $"</{TFxNodeName}>");
            if (string.IsNullOrWhiteSpace(tFragment))
            {
                tfxOk = false;
                try
                {
                    var memReset = CommonObjectService.MemoryResetXml().GetAwaiter().GetResult();
                    tFragment = XmlHelper.GetFragment(memReset, $"<{TFxNodeName}", $"</{TFxNodeName}>");
                    tFragment = tFragment.Replace("<tfx id=\"0\">", $"<tfx id=\"{_memoryId}\">");
                } catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, "Failed to get reset XML for tFrag", ex);
                }
                LastException = new Exception($"{TFxNodeName} fragment was corrupt or missing");
            }

            if (ifxOk && tfxOk) return;

            if (!ifxOk)
            {
                // The replacement ifx fragment goes between the end of the mem section and the tfx
                // opening tag, or before </database> when tfx is missing too.
                var startIndex = Xml.IndexOf("</mem>", StringComparison.Ordinal) + 7;

                var endIndex = Xml.IndexOf($"<{TFxNodeName}", StringComparison.Ordinal) - 1;
                if (endIndex < 0)
                    endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal) - 1;

                var a = Xml.Substring(0, startIndex);
                var b = Xml.Substring(endIndex);
                Xml = a + iFragment + b;
            }

            if (!tfxOk)
            {
                // The replacement tfx fragment goes after the ifx section and before </database>.
                var startIndex = Xml.IndexOf($"</{IFxNodeName}>", StringComparison.Ordinal) + 7;
                var endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal) - 1;

                var a = Xml.Substring(0, startIndex);
                var b = Xml.Substring(endIndex);
                Xml = a + tFragment + b;
            }

            // Repaired text is written to both files of the pair.
            try
            {
                File.WriteAllText(FileNameA, Xml);
                File.WriteAllText(FileNameB, Xml);
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to write integrity check XML to files: {FileNameA}, {FileNameB}", ex);
                LastException = ex;
            }
        }

        private void IntegrityCheck_CountValues()
        {
            try
            {
                if (!File.Exists(FileNameA) || !File.Exists(FileNameB))
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, 
                        $"Count values check failed - missing files: A={File.Exists(FileNameA)}, B={File.Exists(FileNameB)}");
                    return;
                }

                var fileAText = File.ReadAllText(FileNameA);
                var fileBText = File.ReadAllText(FileNameB);

                // Main File
                var fileACountVal = XmlHelper.GetFragment(fileAText, "<count>", "</count>");
                var fileBCountVal = XmlHelper.GetFragment(fileBText, "<count>", "</count>");

                // When both files carry the same count, the instance switches to file B, drops its
                // cached text and raises B's count by one in four hex digits: 00FF becomes 0100.
                // Different counts leave both files and FileName unchanged.
                if (fileACountVal == fileBCountVal)
                {
                    _xml = null;
                    _fileName = FileNameB;
                    var unPackedVal = fileBCountVal.Replace("<count>", "").Replace("</count>", "");

                    if (int.TryParse(unPackedVal, System.Globalization.NumberStyles.HexNumber, null, out int numValue))
                    {
                        var numberedVal = $"<count>{numValue += 1:X4}</count>";

                        fileBText = fileBText.Replace(fileBCountVal, numberedVal);

                        File.WriteAllText(FileNameB, fileBText);
                    }
                    else
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, 
                            $"Failed to parse count hex value: {unPackedVal}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Count values integrity check failed", ex);
                LastException = ex;
            }
        }

        private async Task LoadFxValuesAsync(RcValue sender)
        {
            try
            {
                // The tag on the sender's current value names the node to load, as parent,
                // underscore and tag. A value without a tag throws and is reported as a warning
                // below.
                var tagValue = sender.ValueDef.Tags[sender.Value];
                var fxNode = sender.ParentNodeName + "_" + tagValue;

                // Every value after the first four in the sender's group belongs to the old effect
                // and is detached.
                var fxValues = sender.ValueGroup.Values.Skip(4).ToList();

                await MainViewModel.RunOnUiAsync(() =>
                {
                    foreach (var fxVal in fxValues)
                    {
                        if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(fxVal))
                            WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(fxVal);

                        fxVal.PropertyChanged -= RcValue_PropertyChanged;

                        sender.ValueGroup.Values.Remove(fxVal);
                        sender.ValueSection.RemoveValue(fxVal);

                        // Edited values are kept in DirtyValues so switching back to this effect
                        // reuses them.
                        if (fxVal.IsDirty)
                        {
                            if (!DirtyValues.Contains(fxVal))
                                DirtyValues.Add(fxVal);
                        }
                    }
                });

                // AddFxGroupAsync loads the new node's values into the same group without
                // broadcasting to other memories.
                await AddFxGroupAsync(sender, fxNode, false).ConfigureAwait(false);
            } catch (Exception e)
            {
                SendNotificationMessage(NotifyMessageLevel.Warning, MemoryName + ": Error in LoadFxValues:" + e.Message);
            }
        }

        /// <summary>
        /// When set, note setters write to the editor file even for locations that are not
        /// selected.
        /// </summary>
        public bool MemoryManagerUpdate { get; internal set; }

        /// <summary>
        /// Callback handed to each note value; routes the note's text by value name to the matching
        /// property, whose setter stores it in the editor file. Unknown names are ignored.
        /// </summary>
        private void NoteUpdated(RcValue rcValue)
        {
            var controlName = rcValue.Name;
            var controlValue = rcValue.Note;

            switch (controlName)
            {
                case "EditorNote":
                    EditorNote = controlValue;
                    break;
                case "Track1Note":
                    Track1Note = controlValue;
                    break;
                case "Track2Note":
                    Track2Note = controlValue;
                    break;
                case "Track3Note":
                    Track3Note = controlValue;
                    break;
                case "Track4Note":
                    Track4Note = controlValue;
                    break;
                case "Track5Note":
                    Track5Note = controlValue;
                    break;
                case "Track6Note":
                    Track6Note = controlValue;
                    break;
                case "Assign01Note":
                    Assign01Note = controlValue;
                    break;
                case "Assign02Note":
                    Assign02Note = controlValue;
                    break;
                case "Assign03Note":
                    Assign03Note = controlValue;
                    break;
                case "Assign04Note":
                    Assign04Note = controlValue;
                    break;
                case "Assign05Note":
                    Assign05Note = controlValue;
                    break;
                case "Assign06Note":
                    Assign06Note = controlValue;
                    break;
                case "Assign07Note":
                    Assign07Note = controlValue;
                    break;
                case "Assign08Note":
                    Assign08Note = controlValue;
                    break;
                case "Assign09Note":
                    Assign09Note = controlValue;
                    break;
                case "Assign10Note":
                    Assign10Note = controlValue;
                    break;
                case "Assign11Note":
                    Assign11Note = controlValue;
                    break;
                case "Assign12Note":
                    Assign12Note = controlValue;
                    break;
                case "Assign13Note":
                    Assign13Note = controlValue;
                    break;
                case "Assign14Note":
                    Assign14Note = controlValue;
                    break;
                case "Assign15Note":
                    Assign15Note = controlValue;
                    break;
                case "Assign16Note":
                    Assign16Note = controlValue;
                    break;
                default:
                    break;
            }
        }

        public void NotifyStateChanged()
        {
            OnChange?.Invoke();
        }

        public void OnBroadcastOnChange(RcValue sender, string displayVal, string settingName)
        {
            switch (settingName)
            {
                // A new time signature recomputes the measure length from the current tempo.
                // Example: "3/4" at tempo 1000 gives 60 / 100 * 44100 * 3 = 79380.
                case "Beat":
                    if (TimeSignature != sender.DisplayValue)
                    {
                        TimeSignature = sender.DisplayValue;

                        var tempoCtl = GetRcValueByKey("mem|MASTER|A|Tempo");
                        var msrLenCtl = GetRcValueByKey("mem|MASTER|B|Measure Length");
                        var val = CalculateMeasureLength(tempoCtl.Value);

                        if (msrLenCtl.Value != val) 
                            msrLenCtl.Value = val;
                    }

                    break;

                // Value 1 means linked; BroadcastArgument names the input or output pair.
                case "StereoLink":
                    var stereoLinkOn = sender.Value == 1;
                    var fxBank = sender.BroadcastArgument;
                    UpdateStereoLink(fxBank, stereoLinkOn);
                    break;

                case "SystemPrefChanged":
                    UpdateSystemPreference(sender.BroadcastArgument, sender.DisplayValue);
                    break;

                case "FxType":
                    // Ignored during a build. Otherwise the effect fragments are read first, and
                    // the new effect's values load on a pool thread so the caller is not held up.
                    if (_isInitializing) return;

                    _ = TFxFrag;
                    _ = IFxFrag;

                    var nodeName = sender.ParentNodeName;

                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            await LoadFxValuesAsync(sender).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, "LoadFxValuesAsync failed in FxType broadcast", ex);
                        }
                    });
                    break;

                case "Track_Volume":
                    // The track number is the sixth character of the parent name, so TRACK3 gives
                    // 3 and the third WavFile's play level follows the value.
                    var trackRef = Convert.ToInt16(sender.ParentNodeName.Substring(5, 1));
                    var checkVal = _wavFiles != null && _wavFiles.Count >= trackRef;

                    if (checkVal) _wavFiles[(trackRef - 1)].PlayLevel = sender.Value;
                    break;

                case "Assign_Switch":
                    // A section with its assign switch on shows an "(active)" note, and switching
                    // off removes it.
                    var sectionUpdated = sender.ValueSection;
                    if (sectionUpdated == null) return;
                    {
                        if (sender.Value == 0)
                        {
                            sectionUpdated.HasNotificationText = false;
                            sectionUpdated.NotificationText = null;
                            sectionUpdated.NotificationTooltipText = null;
                        }
                        else
                        {
                            sectionUpdated.HasNotificationText = true;
                            sectionUpdated.NotificationText = "(active)";
                            sectionUpdated.NotificationTooltipText = "This assign is active";
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// This is how each value communicates OnChange events.
        /// from https://stackoverflow.com/questions/51937811/how-to-update-common-runtime-shared-data-in-blazor-webassembly
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is given.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void OnValueBroadcastMessageReceived(object recipient, ValueBroadcastMessage message)
        {
            var sender = message.Value.Sender;
            var broadcastKey = message.Value.BroadcastKey;
            var mem = message.Value.MemoryName;

            // The same handler is registered for this file and for its dynamic values, so
            // recipient tells them apart.
            switch (recipient)
            {
                case RcFile:
                {
                    // The file reacts only to broadcasts from its own memory carrying one of the
                    // six keys, and only once values exist.
                    if (recipient == this
                        && mem == MemoryName
                        && AllValues.Any()
                        && (broadcastKey == "StereoLink"
                            || broadcastKey == "SystemPrefChanged"
                            || broadcastKey == "FxType"
                            || broadcastKey == "Track_Volume"
                            || broadcastKey == "Assign_Switch" || broadcastKey == "Beat"))
                        OnBroadcastOnChange(sender, sender.DisplayValue, broadcastKey);

                    break;
                }
                case RcValue selectedValue:
                {
                    // A value reacts only to a sender with the same memory, key and parent node,
                    // and runs DynamicValueDefLookUp with itself as target.
                    if (sender.MemoryName == selectedValue.MemoryName
                        && sender.BroadcastKey == selectedValue.BroadcastKey
                        && sender.ParentNodeName == selectedValue.ParentNodeName)
                        DynamicValueDefLookUp(sender, selectedValue, sender.DisplayValue);

                    break;
                }
            }
        }

        private async Task PlayAllWavs(bool selectedOnly = false)
        {
            // Each call flips the state, relabels both buttons and stops all playback; playback
            // restarts only when the new state is on.
            _playAllState = !_playAllState;

            PlayAllWavsLabelText = _playAllState
                ? LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_STOP_ALL_TEXT")
                : LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_PLAY_ALL_TEXT");

            PlaySelectedWavsLabelText = _playAllState
                ? LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_STOP_ALL_TEXT")
                : LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_PLAY_SELECTED_TEXT");

            StopAllWavs();

            if (!_playAllState) return;

            // Collect existing wav files to start simultaneously
            var existingWavFiles = new List<WavFile>();

            var t1 = Track01WavFile;
            var t2 = Track02WavFile;
            var t3 = Track03WavFile;
            var t4 = Track04WavFile;
            var t5 = Track05WavFile;

            if (t1.Exists && (!selectedOnly || t1.IsSelected)) existingWavFiles.Add(t1);
            if (t2.Exists && (!selectedOnly || t2.IsSelected)) existingWavFiles.Add(t2);
            if (t3.Exists && (!selectedOnly || t3.IsSelected)) existingWavFiles.Add(t3);
            if (t4.Exists && (!selectedOnly || t4.IsSelected)) existingWavFiles.Add(t4);
            if (t5.Exists && (!selectedOnly || t5.IsSelected)) existingWavFiles.Add(t5);

            if (TrackCount == 6)
            {
                var t6 = Track06WavFile;
                if (t6.Exists && (!selectedOnly || t6.IsSelected)) existingWavFiles.Add(t6);
            }

            // If selectedOnly but none are selected, select all existing ones
            if (selectedOnly && existingWavFiles.Count == 0)
            {
                var allWavFiles = new WavFile[] { t1, t2, t3, t4, t5, Track06WavFile };
                existingWavFiles.AddRange(allWavFiles.Where(wf => wf.Exists));
                foreach (var wavFile in existingWavFiles)
                {
                    wavFile.IsSelected = true;
                }
            }

            if (existingWavFiles.Count == 0) return;

            try
            {
                // Tracks are prepared in parallel and then started back to back so that they begin
                // together.
                var prepareTasks = existingWavFiles.Select(wf => wf.PrepareForSyncPlayback()).ToArray();
                await Task.WhenAll(prepareTasks);

                foreach (var wavFile in existingWavFiles)
                {
                    wavFile.StartSyncPlayback();
                }
            }
            catch (Exception)
            {
                // If preparing or starting fails, each track's PlayAudio runs on its own task
                // without the selection filter.
                var pw1 = Task.Run(async () => await Track01WavFile.PlayAudio());
                var pw2 = Task.Run(async () => await Track02WavFile.PlayAudio());
                var pw3 = Task.Run(async () => await Track03WavFile.PlayAudio());
                var pw4 = Task.Run(async () => await Track04WavFile.PlayAudio());
                var pw5 = Task.Run(async () => await Track05WavFile.PlayAudio());
                var pw6 = Task.Run(async () =>
                {
                    if (TrackCount == 6)
                        await Track06WavFile.PlayAudio();
                });

                await Task.WhenAll(pw1, pw2, pw3, pw4, pw5, pw6);
            }
        }

        /// <summary>
        ///     Populate basic memory details for the metadata (track webview control guess best term)
        /// </summary>
        /// <returns>Dictionary of memory details</returns>
        public Dictionary<string, string> PopulateMemoryDetails()
        {
            // In document basket mode only the ID, the name, the configured basket values and the
            // chosen notes are included.
            var docBasketModeOnly = CommonObjectService.ViewModel.DocumentBasketOnly;

            var rhythmGenre = GetDisplayValue(MainElement, "RHYTHM", "A", "RhythmGenre");

            var setLstGrpProgName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_GROUPNAME");
            var songNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME");
            var trackNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME");
            var assignNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME");

            _memoryDetails = new Dictionary<string, string>
            {
                {
                    LocalizationResourceManager.Instance.GetString("GENERAL_TERM_MEMORY_ID"), MemoryNumber
                },
                {
                    LocalizationResourceManager.Instance.GetString("GENERAL_TERM_MEMORY_NAME"), Name
                }
            };

            if (!docBasketModeOnly)
            {
                // Tempo is stored in tenths, so 1205 shows as 120.5.
                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_BPM"), (GetMasterTempo() / 10.0d).ToString(CultureInfo.InvariantCulture));

                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_BEAT"),
                    GetDisplayValue(MainElement, "RHYTHM", "F", "RhythmBeat"));

                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_GENRE"),
                    rhythmGenre);

                // The pattern definition depends on the genre: spaces in the genre's display text
                // become underscores in the definition name.
                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_PATTERN"),
                    GetDisplayValue(MainElement, "RHYTHM", "B", $"RhythmPattern_{rhythmGenre.Replace(' ', '_')}"));

                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_VARIATION"),
                    GetDisplayValue(MainElement, "RHYTHM", "C", "RhythmVariation"));

                _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_KIT"),
                    GetDisplayValue(MainElement, "RHYTHM", "E", "RhythmKit"));
            }

            try
            {
                if (CommonObjectService.ViewModel.MemoryManagerSettings != null && 
                    CommonObjectService.ViewModel.MemoryManagerSettings.BasketValues.Any())
                {
                    XElement xElem = null;

                    foreach (var rcBasketValue in CommonObjectService.ViewModel.MemoryManagerSettings.BasketValues)
                    {
                        // Each basket entry is read from the main, ifx or tfx element matching its
                        // root.
                        if (rcBasketValue.RootNodeName == "mem")
                        {
                            xElem = MainElement;
                        }
                        else if (rcBasketValue.RootNodeName == IFxNodeName)
                        {
                            xElem = IFxElement;
                        }
                        else if (rcBasketValue.RootNodeName == TFxNodeName)
                        {
                            xElem = TFxElement;
                        }

                        try
                        {
                            var val = GetDisplayValue(xElem, rcBasketValue.ParentNodeName, rcBasketValue.Name,
                                rcBasketValue.ValueDefName);

                            // Rhythm Pattern has a dynamic tag
                            if (rcBasketValue.ParentNodeName == "RHYTHM" && rcBasketValue.Name == "B")
                                val = GetDisplayValue(xElem, rcBasketValue.ParentNodeName, rcBasketValue.Name,
                                    $"RhythmPattern_{rhythmGenre.Replace(' ', '_')}");

                            _memoryDetails.Add(rcBasketValue.Key, val);
                        }
                        catch (Exception ex)
                        {
                            _memoryDetails.Add(rcBasketValue.Key, ex.Message);
                            LastException = ex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            // Add Input Fx Details
            if (!docBasketModeOnly)
            {
                // The selected bank's display text is the prefix for the four slot parents, so
                // bank X reads XA to XD.
                var bank = GetDisplayValue(IFxElement, "SETUP", "A", "FxBank");

                _memoryDetails.Add("Input Fx Selected Bank", bank);

                _memoryDetails.Add("iFx Type (A)", GetDisplayValue(IFxElement, $"{bank}A", "C", "iFxType"));
                _memoryDetails.Add("iFx Type (B)", GetDisplayValue(IFxElement, $"{bank}B", "C", "iFxType"));
                _memoryDetails.Add("iFx Type (C)", GetDisplayValue(IFxElement, $"{bank}C", "C", "iFxType"));
                _memoryDetails.Add("iFx Type (D)", GetDisplayValue(IFxElement, $"{bank}D", "C", "iFxType"));

                bank = GetDisplayValue(TFxElement, "SETUP", "A", "FxBank");

                _memoryDetails.Add("Track Fx Selected Bank", bank);

                _memoryDetails.Add("tFx Type (A)", GetDisplayValue(TFxElement, $"{bank}A", "C", "tFxType"));
                _memoryDetails.Add("tFx Type (B)", GetDisplayValue(TFxElement, $"{bank}B", "C", "tFxType"));
                _memoryDetails.Add("tFx Type (C)", GetDisplayValue(TFxElement, $"{bank}C", "C", "tFxType"));
                _memoryDetails.Add("tFx Type (D)", GetDisplayValue(TFxElement, $"{bank}D", "C", "tFxType"));
            }

            // Song, assign and track notes are included outside basket mode, or in basket mode
            // when the matching Include setting is on.
            if (!docBasketModeOnly ||
                (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeSongNotes))
            {
                _memoryDetails.Add(setLstGrpProgName, EditorNote);
            }

            for (var i = 1; i < 17; i++)
            {
                if (!docBasketModeOnly)
                {
                    // Assign Source / Target
                    _memoryDetails.Add($"Assign{i} Source",
                        GetDisplayValue(MainElement, $"ASSIGN{i}", "B", "AssignActionSource"));

                    _memoryDetails.Add($"Assign{i} Target",
                        GetDisplayValue(MainElement, $"ASSIGN{i}", "G", "AssignTargetSource"));
                }

                if (!docBasketModeOnly ||
                    (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeAssignNotes))
                    _memoryDetails.Add(string.Format(assignNoteName, i), GetAssignNote(i));
            }

            if (!docBasketModeOnly ||
                (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeTrackNotes))
            {
                _memoryDetails.Add(string.Format(trackNoteName, 1), Track1Note);
                _memoryDetails.Add(string.Format(trackNoteName, 2), Track2Note);
                _memoryDetails.Add(string.Format(trackNoteName, 3), Track3Note);
                _memoryDetails.Add(string.Format(trackNoteName, 4), Track4Note);
                _memoryDetails.Add(string.Format(trackNoteName, 5), Track5Note);

                if (TrackCount == 6) _memoryDetails.Add(string.Format(trackNoteName, 6), Track6Note);
            }

            return _memoryDetails;
        }

        public RcValue GetRcValueByKey(string key)
        {
            EnsureAllValuesIndex();
            return _rcValueByKey.TryGetValue(key, out var val) ? val : null;
        }

        public RcValue GetRcValueByTechnicalKey(string technicalKey)
        {
            EnsureAllValuesIndex();
            return _rcValueByTechnicalKey.TryGetValue(technicalKey, out var val) ? val : null;
        }

        /// <summary>
        /// A value becoming dirty marks the file dirty. A value becoming clean does not clear it;
        /// that happens when ReOrderSectionGroups or Revert resets the flag.
        /// </summary>
        private void RcValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty")
            {
                var rcVal = sender as RcValue;

                if (rcVal.IsDirty)
                {
                    IsDirty = true;
                }
            }
        }

        private void RebuildXml()
        {
            var startIndex = Xml.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
            var endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal);

            // Text from the root opening tag up to </database> is replaced by the current
            // elements, with ifx and tfx added for memory files; text before the root and from
            // </database> on is kept.
            if (startIndex < 0 || endIndex < 0)
                throw new InvalidOperationException(
                    $"RebuildXml: could not locate <{_rootNodeName}> or </database> in Xml — aborting rebuild.");

            var a = Xml.Substring(0, Xml.IndexOf("<" + _rootNodeName, StringComparison.Ordinal));
            var b = Xml.Substring(Xml.IndexOf("</database>", StringComparison.Ordinal));

            // XElement.ToString writes the escaped tag names, so the "SAFE_" prefix stays until
            // TurdPolish with false strips it before saving.
            var newXml = a + MainElement + Environment.NewLine;

            if (IsMemoryFile)
            {
                newXml += IFxElement + Environment.NewLine;
                newXml += TFxElement + Environment.NewLine;
            }

            newXml += b;

            Xml = newXml;
        }

        /// <summary>
        /// Called after we have loaded the file (memory or system db) to load up the various bits
        /// of data into memory so that we can do fast lookups on stuff the user has changed
        /// between files etc.   Mostly in memory processing, so this call is synchronous.
        /// </summary>
        public void ReLoad()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var callType = _isFirstReload ? "first" : "reload";

            try
            {
                // First call: read the memory id and name, register with the messenger, and build
                // straight away only for system files.
                if (_isFirstReload)
                {
                    if (IsMemoryFile)
                    {
                        if (_memoryId == -1)
                        {
                            string memId = MainElement.Attribute("id")?.Value;
                            if (memId != null)
                                MemoryId = int.Parse(memId);
                        }

                        GetName();
                    }

                    // Check to ensure we unhook this, otherwise we'll leak a heap of memory over time
                    // from old open instances of this file
                    if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(this))
                        WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(this);

                    // Any earlier registration is removed first, so one instance never has two
                    // handlers.
                    WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(this, OnValueBroadcastMessageReceived);

                    _isFirstReload = false;

                    if (_isSystemFile) // SystemFile gets the structure built as it's opened, memory values get created in memorydetail view
                        BuildStructure();
                }
                else
                {
                    // Later calls drop every cache and value and rebuild from disk, then restore
                    // the selected group and section by name.
                    if (IsMemoryFile)
                    {
                        // Not saved in this quasi reload situation, so surface that value here.
                        NewName = Name;
                    }

                    // Save values for re-selection before clearing _xml
                    var currentSelectedSectionGroupName = string.Empty;
                    var currentSelectedSectionName = string.Empty;

                    if (SelectedSectionGroup != null)
                    {
                        currentSelectedSectionGroupName = SelectedSectionGroup.Name;
                        currentSelectedSectionName = SelectedSectionGroup?.SelectedSection.Name;
                    }

                    _isActualReload = true;

                    _xml = null;

                    _mainFrag = null;
                    _ifxFrag = null;
                    _tfxFrag = null;
                    _databaseFrag = null;

                    _mainElement = null;
                    _iFxElement = null;
                    _tFxElement = null;

                    // Reading the effect fragment getters loads Xml from disk again before the
                    // build.
                    _ = TFxFrag;
                    _ = IFxFrag;

                    // Clearing DirtyValues discards kept effect edits, so a reload starts from the
                    // saved file.
                    DirtyValues.Clear();
                    AllValues.Clear();
                    _allValuesIndexDirty = true;

                    BuildStructure();

                    if (!string.IsNullOrWhiteSpace(currentSelectedSectionGroupName))
                    {
                        var selectedSectionGroup =
                            SectionGroups.FirstOrDefault(sg => sg.Name == currentSelectedSectionGroupName);

                        if (selectedSectionGroup != null)
                        {
                            SelectedSectionGroup = selectedSectionGroup;

                            if (!string.IsNullOrWhiteSpace(currentSelectedSectionName))
                            {
                                var selectedSection =
                                    selectedSectionGroup.Sections.FirstOrDefault(s => s.Name == currentSelectedSectionName);

                                if (selectedSection != null)
                                {
                                    selectedSectionGroup.SelectedSection = selectedSection;
                                }
                            }
                        }
                    }

                    _isActualReload = false;
                }
            }
            finally
            {
            }
        }

        public void SendNotificationMessage(NotifyMessageLevel messageLevel, string message, Exception? error = null,
            int delayTimeMs = 0)
        {
            var payLoad = new NotificationMessagePayload(
                messageLevel,
                message,
                error
            );

            // With no delay the message is sent at once; otherwise a timer on the app dispatcher
            // sends it after the delay, and a call while it is pending restarts the wait.
            if (delayTimeMs == 0)
            {
                var m = new NotificationMessage(payLoad);
                WeakReferenceMessenger.Default.Send(m);
            }
            else
            {
                if (Microsoft.Maui.Controls.Application.Current is { Dispatcher: not null })
                {
                    if (_messageTimer == null)
                    {
                        _messageTimer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();
                        _messageTimer.Interval = TimeSpan.FromMilliseconds(delayTimeMs);
                        _messageTimer.Tick += (_, _) => MessageTimerTick(payLoad);
                    }

                    if (_messageTimer != null)
                    {
                        _messageTimer.Stop();
                        _messageTimer.Start();
                    }
                }
            }
        }

        private EventHandler? MessageTimerTick(NotificationMessagePayload payload)
        {
            if (_messageTimer == null) return null;
            _messageTimer.Stop();
            var m = new NotificationMessage(payload);
            WeakReferenceMessenger.Default.Send(m);
            _messageTimer = null;
            return null;
        }

        private void SetCommands()
        {
            SyncPullCommand = new Command(async _ => await SyncPull(),
                _ => CommonObjectService.ViewModel.SyncToLooperDriveAvailable);
            SyncPushCommand = new Command(async _ => await SyncPush(),
                _ => !_isDirty && CommonObjectService.ViewModel.SyncToLooperDriveAvailable);
            // Save and Revert are enabled only while dirty, push and drag and drop only while
            // clean; both play commands go through the PlayAllWavs toggle.
            SaveCommand = new Command(async _ => await Save(), _ => IsDirty);
            RevertCommand = new Command(Revert, () => IsDirty);
            PlayAllWavsCommand = new Command(async _ => await PlayAllWavs(false), _ => true);
            PlaySelectedWavsCommand = new Command(async _ => await PlayAllWavs(true), _ => true);
            ItemDragged = new Command(() => { IsBeingDragged = true; }, () => !IsDirty);
            ItemDraggedOver = new Command(() => { IsBeingDraggedOver = true; }, () => true);
            ItemDragLeave = new Command(() => { IsBeingDraggedOver = false; }, () => true);
            // A memory dropped on this one moves to its place.
            ItemDropped = new Command(async () =>
            {
                IsBeingDraggedOver = false;
                // The memory marked as dragged is moved to this memory's position by the drive.
                var dragged = ConnectedDrive.MemoryCollection.FirstOrDefault(m => m.IsBeingDragged);
                if (dragged == null) return;
                dragged.IsBeingDragged = false;
                await ConnectedDrive.ReorderMemoryLocations(dragged, this);
            }, () => !IsDirty);
        }

        private void SetMemoryId()
        {
            try
            {
                if (IsMemoryFile)
                {
                    // rewrite the id attribute of each root tag with this location's memory id
                    foreach (var nodeName in new[] { "mem", IFxNodeName, TFxNodeName })
                    {
                        // The whole opening tag up to '>' is replaced by one carrying only this
                        // memory's id, so other attributes on it are dropped. Example: id 12 makes
                        // the mem tag <mem id="12">.
                        var tagStart = Xml.IndexOf("<" + nodeName + " ", StringComparison.Ordinal);
                        var tagLength = Xml.Substring(tagStart).IndexOf('>', StringComparison.Ordinal) + 1;
                        var oldTag = Xml.Substring(tagStart, tagLength);
                        Xml = Xml.Replace(oldTag, $"<{nodeName} id=\"{_memoryId}\">");
                    }

                    // The caches are then derived again from the changed text so later element
                    // edits include the new ids.
                    MainFrag = GetFragment("<" + _rootNodeName, "</" + _rootNodeName + ">");
                    MainElement = GetElement(MainFrag, _rootNodeName);
                    IFxFrag = GetFragment("<ifx", "</ifx>");
                    TFxFrag = GetFragment("<tfx", "</tfx>");
                    IFxFrag = TurdPolish(IFxFrag, true);
                    TFxFrag = TurdPolish(TFxFrag, true);
                    IFxElement = GetElement(IFxFrag, IFxNodeName);
                    TFxElement = GetElement(TFxFrag, TFxNodeName);
                }
            }
            catch (Exception e)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, e.Message);
            }
        }

        private void ReOrderSectionGroups(Dictionary<string, RcValueSectionGroup> sgDict)
        {
            var changedValues = new List<RcValue>();

            // Sorts groups, sections, value groups and values by Order, clearing and refilling
            // each collection, rebuilding AllValues and setting each value's back references.
            SectionGroups.Clear();
            AllValues.Clear();
            DirtyValues.Clear();
            _allValuesIndexDirty = true;
            foreach (var rcValueSectionGroup in from g in sgDict.Values orderby g.Order select g)
            {
                var sectionsCopy = rcValueSectionGroup.Sections.ToList();
                var orderedSections = from s in sectionsCopy orderby s.Order select s;
                rcValueSectionGroup.SetSelectedSectionNull();
                rcValueSectionGroup.Sections.Clear();
                foreach (var section in orderedSections)
                {
                    section.SelectedValue = null;
                    rcValueSectionGroup.Sections.Add(section);

                    var vgCopy = section.ValueGroups.ToList();
                    var orderedValueGroups = from s in vgCopy orderby s.Order select s;
                    section.ValueGroups.Clear();
                    section.Values.Clear();
                    foreach (var valueGroup in orderedValueGroups)
                    {
                        section.ValueGroups.Add(valueGroup);
                        var valuesCopy = valueGroup.Values.ToList();
                        var orderedValues = from s in valuesCopy orderby s.Order select s;
                        valueGroup.Values.Clear();
                        foreach (var value in orderedValues)
                        {
                            value.ValueSection = section;
                            value.ValueGroup = valueGroup;
                            valueGroup.Values.Add(value);
                            section.AddValue(value);
                            AllValues.Add(value);
                            _allValuesIndexDirty = true;
                            if (value.BroadcastOnChange)
                            {
                                changedValues.Add(value);
                            }
                        }
                    }
                }

                // we can't bind selectedValue to it in XAML since it is not available until after this point
                if (rcValueSectionGroup.Sections.Count > 0)
                    rcValueSectionGroup.SelectedSection = rcValueSectionGroup.Sections[0];

                SectionGroups.Add(rcValueSectionGroup);
            }

            // Values flagged BroadcastOnChange fire only after all groups are added, so listeners
            // find their targets; reloads use SendChange and first builds BroadcastChange.
            foreach (var value in changedValues)
            {
                if (_isActualReload)
                {
                    value.SendChange();
                }
                else
                {
                    value.BroadcastChange();
                }
            }

            // so that on our side listening for a a broadcast, all the controls will be in place to recieve it
            // we set this selected value after the BroadCast
            if (SectionGroups.Any())
                SelectedSectionGroup = SectionGroups[0];

            // A finished build counts as clean.
            IsInitialized = true;
            IsDirty = false;
        }

        internal async Task ReplaceWavs(string sourceMemoryLocation, List<int>? targetWavs = null)
        {
            // With no track list, a built file first copies the source memory's MASTER A to D into
            // both XML and values, and Tempo becomes A divided by ten.
            if (IsInitialized && targetWavs == null)
            {
                var sourceXml = await File.ReadAllTextAsync(sourceMemoryLocation);
                var masterFrag = XmlHelper.GetFragment(sourceXml, "<MASTER>", "</MASTER>");
                var masterNode = "MASTER";
                var masterEl = GetElement(masterFrag, masterNode);
                if (masterEl != null)
                {
                    this.UpdateXmlValue(_rootNodeName, masterNode, "A", Convert.ToInt32(masterEl.Element("A")?.Value));
                    this.UpdateXmlValue(_rootNodeName, masterNode, "B", Convert.ToInt32(masterEl.Element("B")?.Value));
                    this.UpdateXmlValue(_rootNodeName, masterNode, "C", Convert.ToInt32(masterEl.Element("C")?.Value));
                    this.UpdateXmlValue(_rootNodeName, masterNode, "D", Convert.ToInt32(masterEl.Element("D")?.Value));
                    this.UpdateRcValue(_rootNodeName, masterNode, "A", Convert.ToInt32(masterEl.Element("A")?.Value));
                    this.UpdateRcValue(_rootNodeName, masterNode, "B", Convert.ToInt32(masterEl.Element("B")?.Value));
                    this.UpdateRcValue(_rootNodeName, masterNode, "C", Convert.ToInt32(masterEl.Element("C")?.Value));
                    this.UpdateRcValue(_rootNodeName, masterNode, "D", Convert.ToInt32(masterEl.Element("D")?.Value));

                    Tempo = Convert.ToDouble(masterEl.Element("A")?.Value) / 10;
                }
            }

            if (WavFiles == null || WavFiles.Count == 0) GetWavs();

            if (WavFiles == null) return;

            var sourceDir = Directory.GetParent(sourceMemoryLocation)?.Parent;
            if (sourceDir == null) return;
            var sourcewavDir = Path.Combine(sourceDir.FullName, "WAVE");
            // The source memory number is characters 6 to 8 of its file name without extension.
            var sourceMemoryNo = Path.GetFileNameWithoutExtension(sourceMemoryLocation).Substring(6, 3);
            foreach (var wavFile in WavFiles)
            {
                var trackNo = wavFile.TrackNumber;
                var sourceTrackFolder = Path.Combine(sourcewavDir, sourceMemoryNo + "_" + trackNo);
                if (targetWavs != null && !targetWavs.Contains(trackNo))
                {
                    continue;
                }

                // Each selected track's current file is deleted, then the first .wav in the
                // source's matching folder is copied in.
                if (wavFile.Exists)
                {
                    File.Delete(wavFile.FileLocation);
                }

                var di = new DirectoryInfo(sourceTrackFolder);
                if (!di.Exists)
                {
                    Directory.CreateDirectory(sourceTrackFolder);
                }

                foreach (var file in di.GetFiles())
                {
                    if (file.Extension.ToLower().Equals(".wav"))
                    {
                        if (!Directory.Exists(wavFile.DirectoryName)) Directory.CreateDirectory(wavFile.DirectoryName);
                        File.Copy(file.FullName, Path.Combine(wavFile.DirectoryName, file.Name), true);
                        break;
                    }
                }
            }

            GetWavs();
        }

        internal void ResetName()
        {
            // Example: memory name "ABCDEF12" becomes "Abcdef12".
            NewName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(MemoryName.ToLower().Trim());
            Name = NewName;
        }

        public void Revert()
        {
            // Not awaited: the reload, clean flag, reselection and message run later on the main
            // thread, in that order.
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                ReLoad();
                IsDirty = false;
                ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                ConnectedDrive.SetSelectedMemoryLocation(Id);
                SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " reverted!");
            });
        }

        public async Task SaveXml()
        {
            await SaveXml(MainFrag, IFxFrag, TFxFrag);
        }

        public async Task SaveXml(string memFrag, string ifxFrag, string tfxFrag)
        {
            // Validate all fragments before touching Xml or disk.
            try
            {
                XElement.Parse(memFrag);
                XElement.Parse(ifxFrag);
                XElement.Parse(tfxFrag);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    $"SaveXml: one or more fragments are malformed — save aborted. {ex.Message}", ex);
            }

            // All three fragments are parsed first, so malformed input aborts before Xml or disk
            // is touched.
            MainFrag = memFrag;
            IFxFrag = ifxFrag;
            TFxFrag = tfxFrag;
            MainElement = null;
            IFxElement = null;
            TFxElement = null;
            var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;

            // save current sg/sect to make jumping back easier
            int selectedSectionGroupIndex = -1;
            int selectedSectionIndex = -1;
            if (_selectedSectionGroup != null)
            {
                selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
                if (_selectedSectionGroup.SelectedSection != null)
                    selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
            }

            await Task.Run(() =>
            {
                const string lb = "\n";
                // The new text is the head up to the character before "<mem ", the three
                // fragments, and the footer fragment from </database> to </count>, joined by
                // newlines.
                var head = Xml.Substring(0, Xml.IndexOf("<mem ", StringComparison.Ordinal) - 1);
                var foot = GetFragment("</database>", "</count>");

                // move updated sections into xml
                Xml = head + lb + MainFrag + lb + IFxFrag + lb + TFxFrag + lb + foot;

                // put everything back untidy, because that's what the machine expects:)
                var saveString = TurdPolish(Xml, false);

                File.WriteAllText(FileName, saveString);
                UpdateSaveCount();
                SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " saved!");
            });
            // have to reload as things moved around e.g. Might be better off doing this by
            // re-populating the UI (if SelectedMemoryLocation)
            ReLoad();
            try
            {
                if (isSelectedMemory)
                {
                    ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                    ConnectedDrive.SetSelectedMemoryLocation(Id);
                }

                SelectedSectionGroup = null;
                // A missing selection falls back to the first group and section.
                selectedSectionGroupIndex = Math.Max(0, selectedSectionGroupIndex);
                selectedSectionIndex = Math.Max(0, selectedSectionIndex);
                SectionGroups[selectedSectionGroupIndex].SelectedSection =
                    SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];
                SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
                SetThingsNull();
            }
            catch (Exception e)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Error reloading saved file: " + e.Message);
            }
        }

        public void SetThingsNull()
        {
            // _databaseFrag is not cleared here.
            _xml = null;
            _mainFrag = null;
            _mainElement = null;
            _ifxFrag = null;
            _tfxFrag = null;
            _iFxElement = null;
            _tFxElement = null;
        }

        internal void StopAllWavs()
        {
            if (Track01WavFile == null) return;
            Track01WavFile?.StopAudio();
            Track02WavFile?.StopAudio();
            Track03WavFile?.StopAudio();
            Track04WavFile?.StopAudio();
            Track05WavFile?.StopAudio();
            if (TrackCount == 6)
                Track06WavFile?.StopAudio();
        }

        public async Task SyncPull()
        {
            if (!CommonObjectService.ViewModel.SyncToLooperDriveAvailable)
                return;
            if (!Directory.Exists(CommonObjectService.ViewModel.LooperDriveFolderLocation))
                return;

            // Playing tracks are stopped and disconnected before their files are overwritten.
            if (!_isSystemFile)
            {
                foreach (var wavFile in WavFiles)
                {
                    if (wavFile.Exists)
                    {
                        wavFile.StopAudio();
                        wavFile.Disconnect();
                    }
                }
            }

            var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;

            // save current sg/sect to make jumping back easier
            int selectedSectionGroupIndex = -1;
            int selectedSectionIndex = -1;
            if (_selectedSectionGroup != null)
            {
                selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
                if (_selectedSectionGroup.SelectedSection != null)
                    selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
            }
            try
            {
                // if sp files or .bin exist then do the file copy bit
                if (!string.IsNullOrWhiteSpace(FileNameA) && !string.IsNullOrWhiteSpace(FileNameB))
                {
                    // The pair's A and B files are copied from the looper drive's DATA folder over
                    // the local ones.
                    var sourceFileA = Path.Combine(
                        CommonObjectService.ViewModel.LooperDriveFolderLocation, "DATA", Path.GetFileName(FileNameA));
                    var sourceFileB = Path.Combine(
                        CommonObjectService.ViewModel.LooperDriveFolderLocation, "DATA", Path.GetFileName(FileNameB));
                    File.Copy(sourceFileA, FileNameA, true);
                    File.Copy(sourceFileB, FileNameB, true);
                }

                // Example: MemoryId 9 searches MEMORY010*.*; system files search SYSTEM*.*.
                var searchString = $"MEMORY{MemoryId + 1:000}";
                if (IsSystemFile)
                    searchString = "SYSTEM";

                if (!string.IsNullOrWhiteSpace(FileName))
                {
                    var inf = new RcFileVersionInfo();
                    inf.GetFileVersionInfo(Path.GetDirectoryName(FileName) ?? string.Empty, searchString + "*.*");
                    if (inf.SystemFileName != null)
                        FileName = inf.SystemFileName;
                }

                if (!IsSystemFile)
                {
                    DisconnectWavFiles();
                    var sourceWavDir = Path.Combine(
                        CommonObjectService.ViewModel.LooperDriveFolderLocation, "WAVE");
                    for (var trackNo = 1; trackNo <= TrackCount; trackNo++)
                    {
                        var wName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + trackNo;
                        var sPath = Path.Combine(sourceWavDir, wName);
                        var wPath = Path.Combine(WavDir, wName);
                        // Local WAVs for a track are deleted before the drive's non-hidden WAVs
                        // are copied in, so a track that is empty on the drive ends up empty
                        // locally.
                        if (Directory.Exists(wPath))
                        {
                            foreach (var filePath in Directory.EnumerateFiles(wPath, "*.WAV"))
                                File.Delete(filePath);
                        }
                        else
                            Directory.CreateDirectory(wPath);

                        if (Directory.Exists(sPath))
                        {
                            foreach (var f in Directory.EnumerateFiles(sPath, "*.WAV")
                                .Where(filePath =>
                                    (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0))
                            {
                                var newFileName = Path.Combine(wPath, Path.GetFileName(f));
                                File.Copy(f, newFileName);
                            }
                        }
                    }
                }

                SetThingsNull();

                if (IsMemoryFile)
                    GetName();
                else
                    MemoryName = Path.GetFileNameWithoutExtension(FileName);

                ReLoad();
                OnPropertyChanged(nameof(Name));

                // the observablecollection wont tell a control to redraw unless its changed,
                // so to change it, we force it null THEN set the value;
                if (isSelectedMemory)
                {
                    var source = new CancellationTokenSource();
                    await Task.Delay(TimeSpan.FromSeconds(1.5), source.Token);
                    ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                    ConnectedDrive.SetSelectedMemoryLocation(Id);
                }

                if (selectedSectionGroupIndex > -1)
                {
                    if (selectedSectionIndex > -1)
                        SectionGroups[selectedSectionGroupIndex].SelectedSection =
                            SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];
                    SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
                }
                else
                {
                    // Without a captured selection, the first group and section are selected.
                    SectionGroups[0].SelectedSection = SectionGroups[0].Sections[0];
                    SelectedSectionGroup = SectionGroups[0];
                }
                SendNotificationMessage(NotifyMessageLevel.Information,
                    "sync pull of " + MemoryName + " from looper complete!");

                LogNotificationMessage(NotifyMessageLevel.Information,
                    "sync pull of " + MemoryName + " from looper complete!");
            }
            catch (Exception e)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Error during sync pull from looper: " + e.Message);
            }
        }

        public async Task SyncPush()
        {
            // Pushing is refused while there are unsaved changes.
            if (IsDirty)
            {
                await CommonObjectService.ViewModel.DisplayAlert("push to RC-600", "Please save first, then sync", "ok");
                return;
            }

            var looperDriveLocation = CommonObjectService.ViewModel.LooperDriveFolderLocation;
            if (!CommonObjectService.ViewModel.SyncToLooperDriveAvailable)
                return;
            if (!Directory.Exists(looperDriveLocation)) return;

            try
            {
                if (string.IsNullOrWhiteSpace(FileNameA) || string.IsNullOrWhiteSpace(FileNameB)) return;
                // Clear any orphaned temp files in the destination before copying.
                CommonObjectService.DeleteTempSpDotBin(looperDriveLocation);
                var destFileA = Path.Combine(looperDriveLocation, "DATA", Path.GetFileName(FileNameA));
                var destFileB = Path.Combine(looperDriveLocation, "DATA", Path.GetFileName(FileNameB));
                // The local pair is copied into the drive's DATA folder, then each track's
                // non-hidden WAVs replace that track's WAVs on the drive.
                File.Copy(FileNameA, destFileA, true);
                File.Copy(FileNameB, destFileB, true);

                if (!IsSystemFile)
                {
                    DisconnectWavFiles();
                    var destWavDir = Path.Combine(looperDriveLocation, "WAVE");
                    for (var trackNo = 1; trackNo <= TrackCount; trackNo++)
                    {
                        var wName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + trackNo;
                        var sPath = Path.Combine(WavDir, wName);
                        var wPath = Path.Combine(destWavDir, wName);
                        if (Directory.Exists(wPath))
                        {
                            foreach (var filePath in Directory.EnumerateFiles(wPath, "*.WAV"))
                                File.Delete(filePath);
                        }
                        else
                            Directory.CreateDirectory(wPath);

                        if (Directory.Exists(sPath))
                        {
                            foreach (var f in Directory.EnumerateFiles(sPath, "*.WAV")
                                .Where(filePath =>
                                    (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0))
                            {
                                var newFileName = Path.Combine(wPath, Path.GetFileName(f));
                                File.Copy(f, newFileName);
                            }
                        }
                    }
                }

                SendNotificationMessage(NotifyMessageLevel.Information,
                    "sync push of " + MemoryName + " to looper complete!");
                LogNotificationMessage(NotifyMessageLevel.Information,
                    "sync push of " + MemoryName + " to looper complete!");
            }
            catch (Exception e)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Error during sync push to looper: " + e.Message);
            }
        }

        public override string ToString()
        {
            return StringName;
        }

        // Returns true when all five required tag pairs are present in the string. A truncated
        // or non-XML file on disk will fail this check without crashing the caller.
        private static bool HasRequiredTags(string xml)
        {
            return xml.IndexOf("<database", StringComparison.Ordinal) >= 0
                && xml.IndexOf("</database>", StringComparison.Ordinal) >= 0
                && xml.IndexOf("<mem ", StringComparison.Ordinal) >= 0
                && xml.IndexOf("</mem>", StringComparison.Ordinal) >= 0
                && xml.IndexOf("<ifx ", StringComparison.Ordinal) >= 0
                && xml.IndexOf("</ifx>", StringComparison.Ordinal) >= 0
                && xml.IndexOf("<tfx ", StringComparison.Ordinal) >= 0
                && xml.IndexOf("</tfx>", StringComparison.Ordinal) >= 0
                && xml.IndexOf("<count>", StringComparison.Ordinal) >= 0
                && xml.IndexOf("</count>", StringComparison.Ordinal) >= 0;
        }

        // Validates an existing file's XML content by checking its size and its required tags.
        public static async Task<bool> ValidateMemoryFileXmlAsync(string fileName)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Files smaller than 262000 bytes are rejected before reading. Only tag
                    // presence is checked, not parsing.
                    if (new FileInfo(fileName).Length < 262000) return false;
                    var xml = File.ReadAllText(fileName);
                    return HasRequiredTags(xml);
                }
                catch (Exception ex)
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidateXml failed for file " + fileName + ": " + ex.Message);
                    return false;
                }
            });
        }

        /// <summary>Whether the fragment parses as one XML element.</summary>
        private static bool IsParsableFragment(string fragment)
        {
            try { XElement.Parse(fragment); return true; }
            catch (XmlException) { return false; }
        }

        // Heals a corrupt memory location XML by rebuilding from factory MEMORYXX.xml, using the
        // corrupt file's mem/ifx/tfx tags where they are parseable, and patching the id= attributes.
        public static async Task<string?> HealMemoryFileXmlAsync(string corruptXml, string fileName)
        {
            try
            {
                // Resolve hardware name using the healing file itself first, then fall back to
                // the app-level HardwareName.
                var hardwareFromFile = CommonObjectService.GetHardwareNameFromXml(corruptXml)
                                       ?? CommonObjectService.HardwareName;

                if (string.IsNullOrWhiteSpace(hardwareFromFile))
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
                        "HealSetListEntryXmlAsync: hardware name could not be determined — healing aborted to avoid using wrong factory defaults.");
                    return null;
                }

                var factoryXml = await CommonObjectService.MemoryResetXml(hardwareFromFile);
                if (string.IsNullOrWhiteSpace(factoryXml)) return null;

                var polishedFactory = TurdPolish(factoryXml, true);
                var polishedCorrupt = string.IsNullOrWhiteSpace(corruptXml) ? null : TurdPolish(corruptXml, true);

                // Extract prefers the damaged file's fragment when it parses and falls back to the
                // factory one, so intact sections keep their edits.
                String? Extract(string open, string close)
                {
                    if (polishedCorrupt != null)
                    {
                        var corruptFragment = XmlHelper.GetFragment(polishedCorrupt, open, close);
                        // XElement.Parse matches whole-element boundaries — prevents substring tag injection.
                        if (corruptFragment != null && IsParsableFragment(corruptFragment)) return corruptFragment;
                    }
                    return XmlHelper.GetFragment(polishedFactory, open, close);
                }

                var memFrag = Extract("<mem ", "</mem>");
                var ifxFrag = Extract("<ifx ", "</ifx>");
                var tfxFrag = Extract("<tfx ", "</tfx>");

                if (string.IsNullOrWhiteSpace(memFrag) ||
                    string.IsNullOrWhiteSpace(ifxFrag) ||
                    string.IsNullOrWhiteSpace(tfxFrag)) return null;

                // Each fragment's id is patched for the file being healed.
                memFrag = CommonObjectService.PatchFragmentId(memFrag, fileName, "mem");
                ifxFrag = CommonObjectService.PatchFragmentId(ifxFrag, fileName, IFxNodeName);
                tfxFrag = CommonObjectService.PatchFragmentId(tfxFrag, fileName, TFxNodeName);

                // Prefer the file's own header/footer so its metadata tags are kept; fall back to the
                // factory file's envelope when the corrupt file lacks the <mem ...> opener or the
                // </database> closer.
                var envelopeSource = polishedCorrupt ?? polishedFactory;
                var rootStart = envelopeSource.IndexOf("<mem ", StringComparison.Ordinal);
                var dbEnd = envelopeSource.IndexOf("</database>", StringComparison.Ordinal);

                string header;
                string footer;
                if (rootStart > 0 && dbEnd > rootStart)
                {
                    header = envelopeSource.Substring(0, rootStart);
                    footer = envelopeSource.Substring(dbEnd);
                }
                else
                {
                    // Target file lacks the expected <mem>...</database> envelope, so fall back to
                    // the factory file's envelope.
                    var factoryRootStart = polishedFactory.IndexOf("<mem ", StringComparison.Ordinal);
                    var factoryDbEnd = polishedFactory.IndexOf("</database>", StringComparison.Ordinal);
                    header = polishedFactory.Substring(0, factoryRootStart);
                    footer = polishedFactory.Substring(factoryDbEnd);
                }

                var healed = header + "\n" + memFrag + "\n" + ifxFrag + "\n" + tfxFrag + "\n" + footer;
                return TurdPolish(healed, false);
            }
            catch (Exception ex)
            {
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "HealSetListEntryXmlAsync: " + ex.Message);
                return null;
            }
        }

        #region Private Methods

        /// <summary>
        /// Steps: check the file; quarantine it and copy a valid partner over it; otherwise heal
        /// from the longer of A and B and write the result to both.
        /// </summary>
        public static async void ValidateMemoryFileAsync(IRcFile rcFile)
        {
            if (!rcFile.IsMemoryFile) return;

            var fileName = rcFile.FileName;
            try
            {
                rcFile.HasValidXml = false;
                rcFile.HadCorruptXml = false;

                // ── Step 1: Detect corruption ─────────────────────────
                var isValid = await ValidateMemoryFileXmlAsync(fileName);
                if (isValid)
                {
                    rcFile.HasValidXml = true;
                    return;
                }

                rcFile.HadCorruptXml = true;

                // Move corrupt file to quarantine
                CommonObjectService.QuarantineCorruptFiles(rcFile.DataDir, new[] { fileName });

                var otherFileName = fileName == rcFile.FileNameA ? rcFile.FileNameB : rcFile.FileNameA;

                // ── Step 2: Try the paired file as a drop-in replacement ──
                if (File.Exists(otherFileName))
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
                        $"{Path.GetFileName(fileName)}' is corrupt — trying other file...");
                    isValid = await ValidateMemoryFileXmlAsync(otherFileName);
                    if (isValid)
                    {
                        rcFile.HasValidXml = true;
                        File.Copy(otherFileName, fileName, overwrite: true);
                        return;
                    }
                }

                // ── Step 3: Heal — assemble the best XML we can from partial content ──
                var rawA = File.Exists(rcFile.FileNameA) ? await File.ReadAllTextAsync(rcFile.FileNameA) : null;
                var rawB = File.Exists(rcFile.FileNameB) ? await File.ReadAllTextAsync(rcFile.FileNameB) : null;
                // The longer text is taken as the damaged source, with A chosen on a tie.
                var rawCorrupt = (rawA?.Length ?? 0) >= (rawB?.Length ?? 0) ? rawA : rawB;

                var healedXml = await HealMemoryFileXmlAsync(rawCorrupt, fileName);
                if (string.IsNullOrWhiteSpace(healedXml))
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Error,
                        "ValidateMemoryFileAsync: healing failed for file " + fileName + " — no valid fragments could be recovered.");
                    return;
                }

                // Write the healed XML to both paired files so they stay consistent
                await File.WriteAllTextAsync(fileName, healedXml);
                await File.WriteAllTextAsync(otherFileName, healedXml);

                isValid = await ValidateMemoryFileXmlAsync(fileName);
                if (isValid)
                {
                    rcFile.HasValidXml = true;
                    return;
                }

                CommonObjectService.LogMessage(NotifyMessageLevel.Information,
                    "ValidateMemoryFileAsync: unable to heal file " + fileName + ".");
            }
            catch (Exception ex)
            {
                CommonObjectService.LogMessage(NotifyMessageLevel.Error,
                    "ValidateMemoryFileAsync: error healing file " + fileName + ": " + ex.Message);
            }
            finally
            {
                // After a successful heal the instance reloads on the main thread to pick up the
                // rewritten file.
                if (rcFile.HadCorruptXml && rcFile.HasValidXml)
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Information,
                    "ValidateMemoryFileAsync: healing complete for file " + fileName + ".");
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => rcFile.ReLoad());
                }
            }
        }
        /// <summary>
        /// Escapes every digit or '#' tag start anywhere in the text: "&lt;3&gt;" becomes
        /// "&lt;SAFE_3&gt;" and "&lt;#&gt;" becomes "&lt;SAFE_HASH&gt;". Without polish the markers
        /// are removed and CRLF turned into LF.
        /// </summary>
        public static string TurdPolish_safe(string xmlFrag, bool polish = true)
        {
            if (xmlFrag == null) return null;
            var numbers = "0123456789#";
            string safeStr = "SAFE_";

            if (polish)
            {
                foreach (var n in numbers)
                {
                    string replacement = $"{safeStr}{n}";
                    if (n == '#')
                        replacement = safeStr + "HASH";
                    xmlFrag = xmlFrag.Replace($"<{n}", "<" + replacement);
                    xmlFrag = xmlFrag.Replace($"</{n}", "</" + replacement);
                }
            }
            else
            {
                xmlFrag = xmlFrag.Replace(safeStr + "HASH", "#");
                xmlFrag = xmlFrag.Replace(safeStr, "");
                xmlFrag = xmlFrag.Replace("\r\n", "\n");
            }

            return xmlFrag;
        }


        public static string TurdPolish(string xmlFrag, bool polish = true)
        {
            if (xmlFrag == null) return null;
            if (polish)
            {
                // polish true escapes only inside step slicer blocks; see
                // TurdPolishStepSlicerBlocks.
                return TurdPolishStepSlicerBlocks(xmlFrag, "SAFE_");
            }
            else
            {
                // false strips every "SAFE_HASH" back to "#" and every "SAFE_" prefix, then
                // normalizes line endings. Example: "<SAFE_12>" becomes "<12>".
                return xmlFrag.Replace("SAFE_HASH", "#").Replace("SAFE_", "").Replace("\r\n", "\n");
            }
        }

        // Walks the XML looking for *_STEP_SLICER>...</*_STEP_SLICER> blocks and escapes every tag inside them
        // whose name starts with a digit (0-9) or with '#'.
        private static string TurdPolishStepSlicerBlocks(string xml, string padString)
        {
            // Example: in <AB_STEP_SLICER><1>5</1></AB_STEP_SLICER> the inner tags become <SAFE_1>
            // and </SAFE_1>; text outside blocks is copied unchanged and searches ignore case.
            if (xml.IndexOf("_STEP_SLICER>", StringComparison.OrdinalIgnoreCase) == -1) return xml;

            var sb = new StringBuilder(xml.Length + 128);
            var i = 0;
            while (true)
            {
                var openIdx = xml.IndexOf("_STEP_SLICER>", i, StringComparison.OrdinalIgnoreCase);
                if (openIdx == -1)
                {
                    break;
                }

                // The block's tag name runs from the nearest '<' before the match to the end of
                // "_STEP_SLICER", and is used to find the matching close tag.
                var tagStart = xml.LastIndexOf('<', openIdx);
                var tagName = xml.Substring(tagStart + 1, (openIdx + "_STEP_SLICER>".Length - tagStart - 2));
                var closeTag = $"</{tagName}>";
                var contentStart = openIdx + "_STEP_SLICER>".Length;
                var closeIdx = xml.IndexOf(closeTag, contentStart, StringComparison.OrdinalIgnoreCase);

                if (closeIdx == -1)
                {
                    // no closing tag - leave the rest of the file untouched rather than guess the boundary
                    break;
                }

                sb.Append(xml, i, contentStart - i);
                TurdPolishStepSlicerContent(xml, contentStart, closeIdx - contentStart, padString, sb);

                sb.Append(closeTag);
                // Scanning resumes after the close tag, so the next match is the following block.
                i = closeIdx + closeTag.Length;
            }
            sb.Append(xml, i, xml.Length - i);
            return sb.ToString();
        }

        // Walks the body of a STEP_SLICER block. Digit-initial element names are prefixed with padString,
        // and a leading '#' is written as padString + "HASH".
        private static void TurdPolishStepSlicerContent(string xml, int start, int length, string padString, StringBuilder sb)
        {
            var end = start + length;
            var i = start;
            while (i < end)
            {
                var c = xml[i];
                // Only the first character after '<' or '</' is escaped; the rest of the name is
                // copied, so "<12>" becomes "<SAFE_12>".
                if (c == '<' && i + 1 < end)
                {
                    var next = xml[i + 1];
                    // close tag: </37> -> </SAFE_37>
                    if (next == '/')
                    {
                        if (i + 2 < end)
                        {
                            var afterSlash = xml[i + 2];
                            if (char.IsAsciiDigit(afterSlash))
                            {
                                sb.Append("</").Append(padString).Append(afterSlash);
                                i += 3;
                                continue;
                            }
                            if (afterSlash == '#')
                            {
                                sb.Append("</").Append(padString).Append("HASH");
                                i += 3;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        if (char.IsAsciiDigit(next))
                        {
                            sb.Append('<').Append(padString).Append(next);
                            i += 2;
                            continue;
                        }
                        if (next == '#')
                        {
                            sb.Append('<').Append(padString).Append("HASH");
                            i += 2;
                            continue;
                        }
                    }
                }
                sb.Append(c);
                i++;
            }
        }
        /// <summary>
        /// Drops the file's own messenger registration and then unhooks its values.
        /// </summary>
        public void Unhook()
        {
            try
            {
                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(this))
                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(this);
                UnhookValues();
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// Every value under every section stops receiving broadcasts and stops marking this file
        /// dirty; used before a rebuild and on collection.
        /// </summary>
        public void UnhookValues()
        {
            try
            {
                if (SectionGroups != null)
                {
                    foreach (RcValueSectionGroup g in SectionGroups)
                    {
                        foreach (var s in g.Sections)
                        {
                            foreach (var v in s.AllValues)
                            {
                                // unregister value with messenger
                                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(v))
                                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(v);
                                // unregister value property changed
                                v.PropertyChanged -= RcValue_PropertyChanged;
                                v.Unhook();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        private void UpdateName()
        {
            if (IsMemoryFile)
            {
                var cnt = 0;
                if (MainElement != null)
                {
                    // The name is padded to twelve characters and each character code written into
                    // NAME's children in order. Example: "Hi" writes 72 and 105, then 32 for the
                    // remaining slots. The old NAME fragment in Xml is then swapped for the new
                    // one.
                    var tmpName = _name.PadRight(12);
                    var nameEl = MainElement.Element("NAME");
                    if (nameEl != null)
                    {
                        foreach (var el in nameEl.Elements())
                        {
                            var c = tmpName[cnt];
                            el.Value = Convert.ToString((int)c);
                            cnt++;
                        }
                        var newXml = GetFragment("<NAME>", "</NAME>");
                        var xmlFrag = nameEl.ToString();
                        Xml = Xml.Replace(newXml, xmlFrag);
                    }
                }
            }
        }

        /// <summary>
        /// Updates a built value by root, parent and name, matched without regard to case; a miss
        /// changes nothing.
        /// </summary>
        public void UpdateRcValue(string pRootNodeName, string pNodeName, string nodeName, int value)
        {
            if (AllValues != null)
            {
                EnsureAllValuesIndex();
                if (_rcValueByRootParentName.TryGetValue((pRootNodeName, pNodeName, nodeName), out var rcValue))
                    rcValue.Value = value;
            }
        }

        private void UpdateSaveCount()
        {
            CommonObjectService.ViewModel.UpdateSaveCount(this);
        }

        /// <summary>
        /// Plain and prefixed arguments set the same flag; an unknown argument changes nothing, but
        /// the layout is still re-evaluated.
        /// </summary>
        private void UpdateStereoLink(string arg, bool blnOn)
        {
            switch (arg)
            {
                case "MAIN":
                case "OUTPUT:MAIN":
                    StereoLinkMain = blnOn;
                    break;
                case "SUB1":
                case "OUTPUT:SUB1":
                    StereoLinkSub1 = blnOn;
                    break;
                case "SUB2":
                case "OUTPUT:SUB2":
                    StereoLinkSub2 = blnOn;
                    break;
                case "MIC":
                case "INPUT:MIC":
                    StereoLinkMic = blnOn;
                    break;
                case "INST1":
                case "INPUT:INST1":
                    StereoLinkInst1 = blnOn;
                    break;
                case "INST2":
                case "INPUT:INST2":
                    StereoLinkInst2 = blnOn;
                    break;
            }
            EvaluateStereoLink();
        }

        private static void UpdateSystemPreference(string arg, string value)
        {
            // Only the display text SYSTEM counts as on.
            var blnOn = value == "SYSTEM";
            CommonObjectService.ConnectedDrive.SetSystemPref(arg, blnOn);
        }

        private void UpdateTempo()
        {
            var rcTempo = GetMasterTempo();
            // Tempo is in tenths: 955 sets Tempo to 95.5; a missing MASTER leaves it unchanged.
            if (rcTempo != -1) Tempo = Convert.ToDouble(rcTempo) / 10;
        }

        /// <summary>
        /// Imports audio into one track: converts non-WAV input; converts and packs unless already
        /// 44.1 kHz 32-bit stereo; asks for tempo when none is detected; copies it into the track
        /// folder, trims or loops it to length and packs again; then writes track and master
        /// settings to XML and disk. Intermediates live in a private temp folder deleted in
        /// finally.
        /// </summary>
        internal async Task UpdateWavFile(WavFile wavFile, string wavFileName, WavInfo? overrideWavInfo = null)
        {
            var tempRoot = Path.Combine(Path.GetTempPath(), $"RcImport_{Guid.NewGuid():N}");
            Directory.CreateDirectory(tempRoot);
            var temps = new List<string>();
            try
            {
                // non-wav sources are converted to wav before the rest of the pipeline runs
                if (!wavFileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                {
                    var converted = ConvertToWav(wavFileName);
                    if (string.IsNullOrWhiteSpace(converted) || !File.Exists(converted)) return;
                    var tmp = Path.Combine(tempRoot, Path.GetFileName(converted));
                    File.Move(converted, tmp, overwrite: true);
                    File.Delete(converted);
                    temps.Add(tmp);
                    wavFileName = tmp;
                }
                // use the caller's wav info when supplied
                var wavInfo = overrideWavInfo ?? new WavInfo(wavFileName);
                // The tempo is detected before any conversion, and again after it from the
                // converted file.
                wavInfo.GetBpm();
                // inputs already in RC format (32-bit, stereo, 44.1kHz) skip the convert/pack chain
                var isAlreadyRcPacked =
                    wavInfo.SampleRate == 44100 &&
                    wavInfo.Channels == 2 &&
                    wavInfo.BitsPerSample == 32;
                if (!isAlreadyRcPacked)
                {
                    // convert wav to the required format
                    var rcWavFilename = Path.Combine(tempRoot, Path.GetFileNameWithoutExtension(wavFileName) + "_rc.wav");
                    var wavConvertor = new WavConvertor();
                    var result = wavConvertor.ConvertWav(wavInfo, wavFileName, rcWavFilename);
                    if (!result)
                    {
                        SendNotificationMessage(NotifyMessageLevel.Error, $"could not convert WAV to RC format: {wavConvertor.LastException.Message}", wavConvertor.LastException);
                        return;
                    }
                    // wav file needs to be padded so it can be downloaded to the device
                    WavHelper.PackWavFile512(rcWavFilename);
                    temps.Add(rcWavFilename);
                    if (overrideWavInfo?.Equals(wavInfo) != true) temps.Remove(wavFileName);
                    if (Path.GetDirectoryName(wavFileName) == tempRoot && File.Exists(wavFileName)) File.Delete(wavFileName); // drop the intermediate wav
                    // get info from the new rc-compatible wav
                    wavFileName = rcWavFilename;
                    wavInfo = new WavInfo(wavFileName);
                    wavInfo.GetBpm();
                }

                // capture track spot as wavFile will change
                var trackNumber = wavFile.TrackNumber;
                var newFileName = Path.Combine(wavFile.DirectoryName, Path.GetFileName(wavFileName));
                if (!Directory.Exists(wavFile.DirectoryName)) Directory.CreateDirectory(wavFile.DirectoryName);
                // A missing tempo is asked for; when none is supplied the import stops here.
                var bpmInfo = wavInfo.BpmInfo ?? await GetBpmInfo(wavInfo);
                if (bpmInfo == null)
                {
                    SendNotificationMessage(NotifyMessageLevel.Information, $"Wav file '{wavInfo.Name}' was not imported as BPM info was not supplied.");
                    return;
                }
                if (wavFileName != newFileName)
                {
                    if (wavFile.Exists) DeleteWav(wavFile);
                    File.Copy(wavFileName, newFileName, true);
                }
                // trim or loop the wav file to match the calculated loop length if the wav's natural
                // length doesn't already match it, then finalize the 512-byte block padding
                var fileSamples = Math.Floor(wavInfo.SampleRate * wavInfo.Duration);
                // Example: 44100 Hz over 2.5 s gives 110250 samples. When the computed loop length
                // differs, the file is cut or repeated to that length.
                if (bpmInfo.LoopLength != fileSamples)
                {
                    WavHelper.TrimOrLoopWavFileBySampleLength(newFileName, Convert.ToInt32(bpmInfo.LoopLength));
                }
                // wav file needs to be padded so it can be downloaded to the device
                WavHelper.PackWavFile512(newFileName);

                wavFile.Exists = File.Exists(newFileName);
                wavFile.FileLocation = newFileName;

                var trackNode = $"TRACK{trackNumber}";
                var wavMeasures = Convert.ToInt32(bpmInfo.Measures);
                wavFile.WavInfo = new WavInfo(newFileName) { BpmInfo = bpmInfo };
                wavFile.ActionCommandChangeCanExecute();
                // The J setting is read from XML; once values are built their current J is used
                // instead.
                var currentJValue = GetXmlValue(_rootNodeName, trackNode, "J");

                // only get ValueCount if processing a file
                if (AllValues.Count > 0) currentJValue = GetRcValue(_rootNodeName, trackNode, "J").Value;
                var overrideFree = false;
                // J of 1 asks before replacing, J of 0 replaces without asking, and J above 1
                // always takes the new measures.
                if (currentJValue == 1)
                {

                    var measureMessage = $"Track '{trackNumber}' Loop Measures are currently set to FREE. " +
                                  $"Do you want to set this to the Measure length of the Imported WAV file? ({wavMeasures})?";
                    overrideFree = await CommonObjectService.ViewModel.DisplayAlert("WAV Import - Loop Measures",measureMessage,"Yes","No");
                }

                if (currentJValue == 0) overrideFree = true;
                if (currentJValue > 1 || overrideFree)
                {
                    // The value written is the measure count plus 7, and only when the import ends
                    // on whole measures: 4 measures writes 11.
                    if (bpmInfo.PartialMeasures == 0 && currentJValue != wavMeasures + 7)
                    {
                        UpdateXmlValue(_rootNodeName, trackNode, "J", wavMeasures + 7);
                        if (AllValues.Count > 0) UpdateRcValue(_rootNodeName, trackNode, "J", wavMeasures + 7);
                    }
                }
                // A play level of 0 is raised to 100 so the imported track is audible.
                var currentWavLevel = GetXmlValue(_rootNodeName, trackNode, "D");
                if (currentWavLevel == 0)
                {
                    UpdateXmlValue(_rootNodeName, trackNode, "D", 100);
                    if (AllValues.Count > 0) UpdateRcValue(_rootNodeName, trackNode, "D", 100);
                }
                UpdateXmlValue(_rootNodeName, trackNode, "S", wavMeasures);
                UpdateXmlValue(_rootNodeName, trackNode, "T", bpmInfo.PartialMeasures);
                UpdateXmlValue(_rootNodeName, trackNode, "U", bpmInfo.RcBpm);
                UpdateXmlValue(_rootNodeName, trackNode, "V", Convert.ToInt32(bpmInfo.MeasureLength));
                UpdateXmlValue(_rootNodeName, trackNode, "W", 1);
                UpdateXmlValue(_rootNodeName, trackNode, "X", Convert.ToInt32(bpmInfo.LoopLength));
                if (AllValues.Count > 0)
                {
                    UpdateRcValue(_rootNodeName, trackNode, "S", wavMeasures);
                    UpdateRcValue(_rootNodeName, trackNode, "T", bpmInfo.PartialMeasures);
                    UpdateRcValue(_rootNodeName, trackNode, "U", bpmInfo.RcBpm);
                    UpdateRcValue(_rootNodeName, trackNode, "V", Convert.ToInt32(bpmInfo.MeasureLength));
                    UpdateRcValue(_rootNodeName, trackNode, "W", 1);
                    UpdateRcValue(_rootNodeName, trackNode, "X", Convert.ToInt32(bpmInfo.LoopLength));
                }

                // Master tempo and measure length follow the import when it is the only track with
                // audio, or when every other track with a known tempo has the same tempo value.
                var allSameBpm = true;
                foreach (var wFile in WavFiles.OrderBy(f => f.TrackNumber))
                {
                    if (wFile == wavFile) continue;
                    if (!wFile.Exists) { continue; }
                    if (wFile.WavInfo.BpmInfo == null) wFile.WavInfo.GetBpmFromFileName();
                    if (wFile.WavInfo.BpmInfo != null && wFile.WavInfo.BpmInfo.RcBpm != bpmInfo.RcBpm) allSameBpm = false;
                }

                var existsCount = _wavFiles.Count(f => f.Exists);
                // update the master tempo if the other tracks are not set
                var masterEl = MainElement.Element("MASTER");
                if (masterEl != null)
                {
                    var masterTempo = Convert.ToInt32(masterEl.Element("A")?.Value);
                    var autoLoopLength = Convert.ToInt32(masterEl.Element("C")?.Value);
                    var masterMeasures = Convert.ToInt32(masterEl.Element("D")?.Value);
                    if (existsCount == 1 || allSameBpm)
                    {
                        UpdateXmlValue(_rootNodeName, "MASTER", "A", bpmInfo.RcBpm);
                        UpdateXmlValue(_rootNodeName, "MASTER", "B", Convert.ToInt32(bpmInfo.MeasureLength));

                        UpdateRcValue(_rootNodeName, "MASTER", "A", bpmInfo.RcBpm);
                        UpdateRcValue(_rootNodeName, "MASTER", "B", Convert.ToInt32(bpmInfo.MeasureLength));

                        Tempo = Convert.ToDouble(bpmInfo.RcBpm) / 10;
                        masterTempo = bpmInfo.RcBpm;
                    }
                    // update master length only if not set
                    if (autoLoopLength == 0 && wavMeasures > masterMeasures && masterTempo == bpmInfo.RcBpm)
                    {
                        // Master D grows to the import's measures only when master C is 0, the
                        // import is longer and tempos match.
                        UpdateXmlValue(_rootNodeName, "MASTER", "D", wavMeasures);
                        UpdateRcValue(_rootNodeName, "MASTER", "D", wavMeasures);
                    }
                }

                try
                {
                    RebuildXml();
                }
                catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, $"UpdateXmlValues failed: {ex.Message}");
                    throw;
                }
                // The polished text is written, the save count updated, and the user told where
                // the file went.
                var newXml = TurdPolish(Xml, false);
                await File.WriteAllTextAsync(FileName, newXml);
                UpdateSaveCount();
                var folderName = Path.GetFileName(Path.GetDirectoryName(wavFile.FileLocation));
                var logMessage = $"Wav file [{wavFile.Name}] saved to [{Name.Trim()}] folder [{folderName}]";
                SendNotificationMessage(NotifyMessageLevel.Information, logMessage);
                LogNotificationMessage(NotifyMessageLevel.Information, logMessage);
                await CommonObjectService.ViewModel.DisplayAlert("Import Complete", logMessage, "OK");
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error updating wav file: {ex.Message}", ex);
            }
            finally
            {
                // The temp folder is removed whether the import succeeded or not; errors doing so
                // are ignored.
                try { if (Directory.Exists(tempRoot)) Directory.Delete(tempRoot, true); } catch { }
            }
        }

        private string ConvertToWav(string sourceFileName)
        {
            var wavFile = WavHelper.ConvertToWav(sourceFileName);
            if (string.IsNullOrWhiteSpace(wavFile))
            {
                SendNotificationMessage(NotifyMessageLevel.Error, $"could not convert {sourceFileName} to RC WAV format: {WavHelper.LastException.Message}", WavHelper.LastException);
                return null!;
            }
            return wavFile;
        }

        /// <summary>
        /// Writes only to parsed elements; nothing reaches Xml until RebuildXml. A missing parent
        /// or node is ignored, and an unknown root throws.
        /// </summary>
        public void UpdateXmlValue(string pRootNodeName, string pNodeName, string nodeName, int value)
        {
            XElement? pNodeEl;
            if (pRootNodeName == _rootNodeName)
                pNodeEl = MainElement.Element(pNodeName);
            else if (pRootNodeName == IFxNodeName)
                pNodeEl = IFxElement.Element(pNodeName);
            else if (pRootNodeName == TFxNodeName)
                pNodeEl = TFxElement.Element(pNodeName);
            else
                throw new Exception($"Root node name {pRootNodeName} is not recognized");
            if (pNodeEl != null)
            {
                var nodeEl = pNodeEl.Element(nodeName);
                if (nodeEl != null)
                    nodeEl.Value = value.ToString();
            }
        }

        /// <summary>
        /// Clamps RcValue.Value to its ValueDef bounds before writing it to XML.
        /// Returns true if the value was already valid (no clamp applied), false if it was clamped.
        /// </summary>
        private bool ValidateValueForSave(RcValue rcValue, out int safeValue)
        {
            safeValue = rcValue.Value;
            if (!rcValue.IsStandard)
                return true;

            var min = rcValue.ValueDef.MinValue;
            var max = rcValue.ValueDef.MaxValue;
            if (safeValue >= min && safeValue <= max)
                return true;

            // Only standard values are checked. Example: MinValue 0, MaxValue 127 and value 130
            // log two warnings and yield 127.
            var clamped = Math.Clamp(safeValue, min, max);
            LogNotificationMessage(NotifyMessageLevel.Warning,
                $"Save guard: {MemoryName} [{rcValue.RootNodeName}|{rcValue.ParentNodeName}|{rcValue.Name}] " +
                $"value {safeValue} is outside bounds [{min}..{max}]. Clamping to {clamped}.");
            CommonObjectService.LogWarning(
                $"Save guard clamped: {MemoryName} [{rcValue.TechnicalKey}] {safeValue} -> {clamped}");
            safeValue = clamped;
            return false;
        }

        private void UpdateXmlValues()
        {
            try
            {
                // Collects every standard value differing from its initial value, from DirtyValues
                // and section contents, into AllValues, writes each clamped value to the elements,
                // and rebuilds Xml when anything was written.
                var processedNodeNames = new List<string>();
                var processedCount = 0;

                // ensure any dirty controlled values are also tracked in AllValues for processing/logging
                foreach (var rcv in DirtyValues)
                {
                    // System-controlled values are skipped unless IsSystem is also set, and values
                    // equal to their initial value add nothing.
                    if (rcv.IsSystemControlled && !rcv.IsSystem) continue;
                    if (rcv.Value == rcv.InitialValue) continue;
                    if (AllValues.Contains(rcv)) continue;
                    AllValues.Add(rcv);
                    _allValuesIndexDirty = true;
                }

                // also include standard values that changed directly from their value definition (eg system binding updates)
                foreach (var group in SectionGroups)
                {
                    foreach (var section in group.Sections)
                    {
                        foreach (var trackedValue in section.AllValues.Where(rcv => rcv.IsStandard && rcv.Value != rcv.InitialValue))
                        {
                            if (AllValues.Contains(trackedValue)) continue;
                            AllValues.Add(trackedValue);
                            _allValuesIndexDirty = true;
                        }
                    }
                }

                foreach (var rcValue in AllValues.Where(rcv => rcv.IsStandard && rcv.Value != rcv.InitialValue))
                {
                    var rootNodeName = rcValue.RootNodeName;
                    var pNodeName = rcValue.ParentNodeName;
                    var nodeName = rcValue.Name;
                    var safeValue = rcValue.Value;
                    ValidateValueForSave(rcValue, out safeValue); // clamp to [MinValue..MaxValue] before writing
                    if (rcValue.IsBitwise)
                    {
                        // workaround for bitwise values - handled when processing first value in the group
                        var key = $"{pNodeName}|{nodeName}";
                        // All bits of one node are summed once, at the first changed bit met: bits
                        // 4, 0 and 1 write 5.
                        if (!processedNodeNames.Contains(key))
                        {
                            processedNodeNames.Add(key);
                            var value = AllValues
                                .Where((rcv) => rcv.ParentNodeName == pNodeName && nodeName == rcv.Name)
                                .Sum(rcv => { var s = rcv.Value; ValidateValueForSave(rcv, out s); return s; });
                            UpdateXmlValue(rootNodeName, pNodeName, nodeName, value);
                        }
                    }
                    else
                    {
                        UpdateXmlValue(rootNodeName, pNodeName, nodeName, safeValue);
                    }
                    processedCount++;
                }
                // Xml is rebuilt only when at least one value was written.
                if (processedCount > 0) RebuildXml();
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the fixed route list: five tracks, a sixth when Is600, then six inputs and
        /// rhythm.
        /// </summary>
        public void GetRouteMap()
        {
            RouteMapItems.Clear();
            try
            {
                RouteMapItems.Add(new RouteMapItem("Track", "Track 1", "Output routing for Track 1"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 2", "Output routing for Track 2"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 3", "Output routing for Track 3"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 4", "Output routing for Track 4"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 5", "Output routing for Track 5"));
                if (Is600) RouteMapItems.Add(new RouteMapItem("Track", "Track 6", "Output routing for Track 6"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Mic 1", "Output routing for Mic 1"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Mic 2", "Output routing for Mic 2"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 1 Left", "Output routing for Inst 1 Left"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 1 Right", "Output routing for Inst 1 Right"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 2 Left", "Output routing for Inst 2 Left"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 2 Right", "Output routing for Inst 2 Right"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Rhythm", "Output routing for Rhythm"));
                // Right-hand output columns are hidden for linked outputs, and linked inputs are
                // renamed with their right side hidden.
                foreach (var routeMapItem in RouteMapItems)
                {
                    GetRouteValues(routeMapItem);
                    routeMapItem.ShowMainRight = !StereoLinkMain;
                    routeMapItem.ShowSub1Right = !StereoLinkSub1;
                    routeMapItem.ShowSub2Right = !StereoLinkSub2;
                    if (routeMapItem.Name == "Inst 1 Left" && StereoLinkInst1) routeMapItem.Name = "Inst 1";
                    if (routeMapItem.Name == "Inst 2 Left" && StereoLinkInst2) routeMapItem.Name = "Inst 2";
                    if (routeMapItem.Name == "Inst 1 Right") routeMapItem.IsVisible = !StereoLinkInst1;
                    if (routeMapItem.Name == "Inst 2 Right") routeMapItem.IsVisible = !StereoLinkInst2;
                }
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error getting route map: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Track items use ROUTING nodes A to G and input items H to N, in the order main left and
        /// right, sub1, sub2, phones. Keys end with the item name, so track 1 uses
        /// "mem|ROUTING|A|Track 1". Lookups run before GetRouteMap renames linked items.
        /// </summary>
        private void GetRouteValues(RouteMapItem routeMapItem)
        {
            if (routeMapItem.Section == "Track")
            {
                routeMapItem.RouteMainLeft = GetRcValueByKey($"mem|ROUTING|A|{routeMapItem.Name}");
                routeMapItem.RouteMainRight = GetRcValueByKey($"mem|ROUTING|B|{routeMapItem.Name}");
                routeMapItem.RouteSub1Left = GetRcValueByKey($"mem|ROUTING|C|{routeMapItem.Name}");
                routeMapItem.RouteSub1Right = GetRcValueByKey($"mem|ROUTING|D|{routeMapItem.Name}");
                routeMapItem.RouteSub2Left = GetRcValueByKey($"mem|ROUTING|E|{routeMapItem.Name}");
                routeMapItem.RouteSub2Right = GetRcValueByKey($"mem|ROUTING|F|{routeMapItem.Name}");
                routeMapItem.RoutePhones = GetRcValueByKey($"mem|ROUTING|G|{routeMapItem.Name}");
            }
            else
            {
                routeMapItem.RouteMainLeft = GetRcValueByKey($"mem|ROUTING|H|{routeMapItem.Name}");
                routeMapItem.RouteMainRight = GetRcValueByKey($"mem|ROUTING|I|{routeMapItem.Name}");
                routeMapItem.RouteSub1Left = GetRcValueByKey($"mem|ROUTING|J|{routeMapItem.Name}");
                routeMapItem.RouteSub1Right = GetRcValueByKey($"mem|ROUTING|K|{routeMapItem.Name}");
                routeMapItem.RouteSub2Left = GetRcValueByKey($"mem|ROUTING|L|{routeMapItem.Name}");
                routeMapItem.RouteSub2Right = GetRcValueByKey($"mem|ROUTING|M|{routeMapItem.Name}");
                routeMapItem.RoutePhones = GetRcValueByKey($"mem|ROUTING|N|{routeMapItem.Name}");
            }
        }

        /// <summary>
        /// Blocks on the shared async lookup; any failure gives null, meaning no factory default.
        /// </summary>
        private int? GetFactoryDefault(string rootName, string nodeName, string name)
        {
            try
            {
                var task = CommonObjectService.GetFactoryDefaultValue(rootName, nodeName, name);
                return task.ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch
            {
                return (int?)null;
            }
        }

        /// <summary>
        /// Compares root, parent and name ordinally and case-sensitively, unlike the index
        /// comparer.
        /// </summary>
        internal static bool NodeEquals(RcValue left, RcValue right)
        {
            return left.RootNodeName == right.RootNodeName && left.ParentNodeName == right.ParentNodeName && left.Name == right.Name;
        }

        #endregion Private Methods


        // Single healing path for any XML-stored value fragment.
        private string HealXml(string startTag, string endTag, ref ChildRcNodeXmlValues abe)
        {
            // Returns the damaged text's fragment when it parses, otherwise the factory fragment,
            // logging a warning.
            if (abe.polishedCorrupt != null)
            {
                string corruptFragment = XmlHelper.GetFragment(abe.polishedCorrupt, startTag, endTag);
                if (!string.IsNullOrWhiteSpace(corruptFragment))
                {
                    try { XElement.Parse(corruptFragment); return corruptFragment; }
                    catch { /* corrupt fragment */ }
                }
            }
            // No valid corrupt fragment — use factory content as-is.
            LogNotificationMessage(NotifyMessageLevel.Warning,
                "HealXml: fragment '" + startTag + "' was corrupt — substituting factory default.");
            return XmlHelper.GetFragment(abe.polishedFactory, startTag, endTag);
        }

        // Static counterpart of HealXml.
        private static string HealSetListEntry(string startTag, string endTag, ref SetXmlData abl)
        {
            // Same rule as HealXml, logging through CommonObjectService instead of this instance.
            if (abl.polishedCorrupt != null)
            {
                string corruptFragment = XmlHelper.GetFragment(abl.polishedCorrupt, startTag, endTag);
                if (!string.IsNullOrWhiteSpace(corruptFragment))
                {
                    try { XElement.Parse(corruptFragment); return corruptFragment; }
                    catch { /* corrupt fragment */ }
                }
            }
            CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
                "HealSetListEntry: '" + startTag + "' corrupt — substituting factory default.");
            return XmlHelper.GetFragment(abl.polishedFactory, startTag, endTag);
        }

        /// <summary>
        /// Case-insensitive equality with matching case-insensitive hashes, so keys differing only
        /// in case collide; null parts hash to 0.
        /// </summary>
        private sealed class RcValueKeyComparer : IEqualityComparer<(string, string, string)>
        {
            public static readonly RcValueKeyComparer Instance = new RcValueKeyComparer();
            public bool Equals((string, string, string) x, (string, string, string) y) =>
                string.Equals(x.Item1, y.Item1, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.Item2, y.Item2, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.Item3, y.Item3, StringComparison.OrdinalIgnoreCase);
            public int GetHashCode((string, string, string) obj) =>
                HashCode.Combine(
                    obj.Item1?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0,
                    obj.Item2?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0,
                    obj.Item3?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0);
        }

        /// <summary>
        /// Builds RcValues for one effect node: each child of the file's ifx or tfx element with a
        /// usable definition yields a value, reusing a dirty instance where one exists. On the UI
        /// thread each value is attached to the sender's group and section, an existing value with
        /// the same identity is preferred, and further duplicates are removed.
        /// </summary>
        private async Task LoadNodeData(RcValue sender, string nodeName, bool broadcastChange)
        {
            var rootName = sender.RootNodeName;
            // The node is read from this file's ifx element when the sender's root is ifx,
            // otherwise from tfx.
            var factoryNodeElements = rootName == IFxNodeName ? IFxElement.Elements(nodeName).FirstOrDefault() : TFxElement.Elements(nodeName).FirstOrDefault();
            var nodeDefs = await GetNodeDefinitionsAsync(IsSystemFile).ConfigureAwait(false);
            var xNodeDefs = nodeDefs.Element(rootName)?.Elements(nodeName).FirstOrDefault();
            if (factoryNodeElements != null && xNodeDefs != null)
            {
                List<RcValue> valuesList = new List<RcValue>();
                foreach (var element in factoryNodeElements.Elements())
                {
                    var vName = element.Name.LocalName;
                    // vOrder holds the element's stored number, which becomes the value's initial
                    // value; display order comes from valueOrder.
                    var vOrder = int.Parse(element.Value);
                    var eDef = xNodeDefs.Elements(vName).FirstOrDefault();
                    if (eDef == null) { continue; }
                    if (eDef.HasElements == false) { continue; }
                    var defName = eDef.Element("ValueDef")?.Value;
                    if (defName == null) { continue; }
                    if (RcValueDefs.TryGetValue(defName, out var vDef) == false) { continue; }
                    int? valueOrder = null; if (eDef.Attribute("valueOrder") != null) { valueOrder = Convert.ToInt32(eDef.Attribute("valueOrder")?.Value); }
                    string valueType = "standard"; if (eDef.Attribute("valueType") != null) { valueType = eDef.Attribute("valueType")?.Value; }
                    string displayName = eDef.Element("DisplayName")?.Value;
                    RcValue newValue =
                        DirtyValues.Find(
                            rc => rc.MemoryName == this.MemoryName && rc.RootNodeName == rootName && rc.ParentNodeName == nodeName && rc.Name == vName)
                        ?? new RcValue(this.MemoryName, displayName, vName, nodeName, rootName, vOrder, vDef, valueType, GetFactoryDefault(rootName, nodeName, vName));
                    // Removing first keeps exactly one handler on a reused dirty value.
                    newValue.PropertyChanged -= RcValue_PropertyChanged;
                    newValue.PropertyChanged += RcValue_PropertyChanged;
                    newValue.Order = valueOrder ?? 999;
                    if (eDef.Attribute("isVisible") != null) { newValue.IsVisible = Convert.ToBoolean(eDef.Attribute("isVisible")?.Value); }
                    if (eDef.Attribute("isReadOnly") != null) { newValue.IsReadOnly = Convert.ToBoolean(eDef.Attribute("isReadOnly")?.Value); }
                    if (eDef.Attribute("lookUpPrefix") != null) { newValue.ValueDefLookupPrefix = eDef.Attribute("lookUpPrefix")?.Value; }
                    if (eDef.Attribute("tag") != null) { newValue.Tag = eDef.Attribute("tag")?.Value; }
                    if (eDef.Attribute("comment") != null) { newValue.Comment = eDef.Attribute("comment")?.Value; }
                    if (eDef.Attribute("broadcastKey") != null) { newValue.BroadcastKey = eDef.Attribute("broadcastKey")?.Value; }
                    if (eDef.Attribute("broadcastArgument") != null) { newValue.BroadcastArgument = eDef.Attribute("broadcastArgument")?.Value; }
                    if (eDef.Attribute("broadcastOnChange") != null) { newValue.BroadcastOnChange = Convert.ToBoolean(eDef.Attribute("broadcastOnChange")?.Value); }
                    if (valueType == "dynamic")
                    {
                        if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(newValue))
                        {
                            WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(newValue);
                        }
                        WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
                    }
                    valuesList.Add(newValue);
                }
                await MainViewModel.RunOnUiAsync(() =>
                {
                                foreach (var nv in valuesList.OrderBy(v => v.Order))
                    {
                        nv.ValueGroup = sender.ValueGroup;
                        nv.ValueSection = sender.ValueSection;

                        RcValue canonicalValue =
                            nv.ValueGroup.Values.FirstOrDefault(existing => RcFile.NodeEquals(existing, nv))
                            ?? nv.ValueSection.AllValues.FirstOrDefault(existing => RcFile.NodeEquals(existing, nv));

                        // A value new to this group and section is added; otherwise the existing
                        // one is relinked and the new duplicate detached.
                        if (canonicalValue == null)
                        {
                            nv.ValueGroup.Values.Add(nv);
                            nv.ValueSection.AddValue(nv);
                            canonicalValue = nv;
                        }
                        else
                        {
                            canonicalValue.ValueGroup = nv.ValueGroup;
                            canonicalValue.ValueSection = nv.ValueSection;

                            if (!nv.ValueGroup.Values.Contains(canonicalValue))
                            {
                                nv.ValueGroup.Values.Add(canonicalValue);
                            }

                            nv.ValueSection.AddValue(canonicalValue);

                            if (!ReferenceEquals(canonicalValue, nv))
                            {
                                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(nv))
                                {
                                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(nv);
                                }
                                nv.PropertyChanged -= RcValue_PropertyChanged;
                            }
                        }

                        // Remove any other values that match this identity from this tree location.
                        // FirstOrDefault resolves one instance at a time — duplicates remain in
                        // ValueGroup/ValueSection and must be evicted here before returning.
                        var orphans = nv.ValueGroup.Values
                            .Where(existing => !ReferenceEquals(existing, canonicalValue) &&
                                   NodeEquals(existing, nv))
                            .ToList();
                        foreach (var existing in nv.ValueSection.AllValues.Where(existing => !ReferenceEquals(existing, canonicalValue) &&
                                                                                              NodeEquals(existing, nv))
                                                                          .ToList())
                        {
                            if (!orphans.Contains(existing))
                                orphans.Add(existing);
                        }
                        foreach (var existing in orphans)
                        {
                            if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(existing))
                                WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(existing);
                            existing.PropertyChanged -= RcValue_PropertyChanged;
                            nv.ValueGroup.Values.Remove(existing);
                            nv.ValueSection.RemoveValue(existing);
                        }
                    }

                    // Fire any values flagged to broadcast on change now that each value has had a
                    // chance to replace any duplicate registration under the shared key.
                    if (broadcastChange)
                    {
                        // Broadcasts fire only when requested, in Order sequence, after duplicates
                        // are resolved.
                        foreach (var nv in valuesList.OrderBy(v => v.Order))
                        {
                            if (nv.BroadcastOnChange)
                            {
                                nv.BroadcastChange();
                            }
                        }
                    }
                });
            }
        }

        /// <summary>Corrupt and factory XML snapshots used by HealXml.</summary>
        private struct ChildRcNodeXmlValues
        {
            /// <summary>
            /// Polished copies of the damaged and the factory text that HealXml reads fragments
            /// from.
            /// </summary>
            public string polishedCorrupt;
            public string polishedFactory;
        }

        /// <summary>Corrupt and factory XML snapshots used by HealSetListEntry.</summary>
        private struct SetXmlData
        {
            public string polishedCorrupt;
            public string polishedFactory;
        }
    }
}

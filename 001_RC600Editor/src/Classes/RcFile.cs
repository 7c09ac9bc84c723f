using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Microsoft.Maui.Controls;
using RC600_Editor.Services;

namespace RC600_Editor.Classes
{
    public partial class RcFile : INotifyPropertyChanged, IRcFile
    {
        #region Private fields

        private const string IFxNodeName = "ifx";
        private const string TFxNodeName = "tfx";
        private readonly string _rootNodeName;
        private string _databaseFrag;
        private string _editorNote;
        private string _fileName;
        private string _fileType;
        private string _hardwareName;
        private string _hardwareRevision;
        private XElement _iFxElement;
        private string _ifxFrag;
        private bool _is505;
        private bool _is600;
        private bool _isBeingDragged;
        private bool _isBeingDraggedOver;
        private bool _isDirty;
        private bool _isInitialized;
        private bool _isSelected;
        private bool _isSystemFile;
        private bool _loopPlayback;
        private XElement _mainElement;
        private string _mainFrag;
        private Dictionary<string, string> _memoryDetails;
        private string _memoryName;
        private string _memoryNumber;
        private Microsoft.Maui.Dispatching.IDispatcherTimer _messageTimer;
        private string _name;
        private string _newName;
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
        private Collection<WavFile> _wavFiles;
        private string _xml;
        private readonly RcDrive? _connectedDrive; // Injected or property
        private readonly INotificationService? _notificationService;
        private readonly IDialogService? _dialogService;

        /// <summary>
        /// Falls back to the shared drive when none was passed in.
        /// </summary>
        private RcDrive ConnectedDrive => _connectedDrive ?? CommonObjectService.ConnectedDrive;
        private INotificationService NotificationService => _notificationService;
        private IDialogService DialogService => _dialogService;
        private Dictionary<string, RcValueDef> RcValueDefs => CommonObjectService.RcValueDefs;

        private async Task<XElement> GetNodeDefinitionsAsync(bool isSystemFile)
        {
            return await CommonObjectService.GetNodeDefinitions(isSystemFile);
        }

        // LogNotificationMessage is now delegated to NotificationService or CommonObjectService directly if needed
        private void LogNotificationMessage(NotifyMessageLevel level, string message, Exception? exception = null)
        {
            // Instances built without a notification service, as the two shorter constructors
            // build them, log through CommonObjectService.
            if (_notificationService != null)
            {
                _notificationService.SendNotificationMessage(level, message, exception);
            }
            else
            {
                CommonObjectService.LogMessage(level, message, exception);
            }
        }

        private Exception _lastException;

        private Dictionary<(string RootNodeName, string? ParentNodeName, string Name), RcValue> _rcValueByRootParentName;
        private Dictionary<string, RcValue> _rcValueByKey;
        private Dictionary<string, RcValue> _rcValueByTechnicalKey;

        private TaskCompletionSource<bool> _initializationTcs;

        #endregion Private fields

        #region Public properties

        public Exception LastException
        {
            get
            {
                return _lastException;
            }
            set
            {
                _lastException = value;
                // Only a non-null exception is logged, at Error level. Assigning null clears the
                // field without logging anything.
                if (_lastException != null)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, _lastException.Message);
                }
            }
        }

        #endregion Public properties

        #region Constructor

        /// <summary>
        /// With no drive and no services, ConnectedDrive uses the shared drive, messages go to
        /// CommonObjectService, and DialogService is null.
        /// </summary>
        public RcFile(string fileName, bool performIntegrityChecks = false) : this(fileName, null, performIntegrityChecks) { }
        public RcFile(string fileName, RcDrive connectedDrive, bool performIntegrityChecks = false) : this(fileName, connectedDrive, null, null, performIntegrityChecks) { }

        private bool _isFirstReload = true;
        private bool _isActualReload = false;

        private int _memoryId = -1;
        private bool _hasAssociatedEditorWav = false;

        private bool _selectAllWavs = false;

        private string _playAllWavsLabelText = "Play All";

        private string _playSelectedWavsLabelText = "Play Selected";

        private int _beats;

        private int _bars;

        private ObservableCollection<RcValueSectionGroup> _sectionGroups = new();

        private List<RouteMapItem> _routeMapItems = new();

        private bool _useTrackPlayLevels = true;

        public readonly Dictionary<string, List<RcValue>> StereoLinkRcValues = new();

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
        /// The indexes are rebuilt only when marked dirty or when they have never been built. All
        /// three dictionaries are filled in locals, and the fields are replaced only after all are
        /// complete. On a duplicate key, TryAdd keeps the first value in AllValues order. Values
        /// with a null Key or TechnicalKey can only be found through the root/parent/name index.
        /// Anything that changes AllValues must set _allValuesIndexDirty again, or lookups return
        /// stale entries.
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
        /// Each instance gets a new Guid, so two instances loaded from the same file have different
        /// Ids.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public bool HasAssociatedEditorWav
        {
            get => _hasAssociatedEditorWav;
            // Unlike LoopPlayback, this pushes to every WavFile and raises the notice even when
            // the value is unchanged.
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
        private bool _hasBeenSelected = false;

        public List<RcValue> Notes = new();

        private bool _isFullyInitialized = false;

        private bool _isInitializing = false;

        /// <summary>
        /// Lets only one holder in at a time.
        /// </summary>
        private readonly SemaphoreSlim _buildStructureLock = new SemaphoreSlim(1, 1);

        private List<RcValue> DirtyValues { get; } = new();

        public bool HasValidXml { get; set; } = false;

        public bool HadCorruptXml { get; set; } = false;


        #region Location notes for Connected drive
        /// <summary>
        /// All sixteen assign notes follow one pattern, keyed by MemoryName and "ASSIGN01" to
        /// "ASSIGN16" on the drive's editor file.
        /// </summary>
        public string Assign01Note
        {
            get
            {
                // A blank or whitespace-only note is looked up again on every read while an editor
                // file exists. A null note is returned as an empty string.
                if (string.IsNullOrWhiteSpace(_assign01Note) && ConnectedDrive?.EditorFile != null)
                    _assign01Note = ConnectedDrive.EditorFile.GetLocationAssignNote(MemoryName, "ASSIGN01");
                return _assign01Note ?? string.Empty;
            }
            set
            {
                if (_assign01Note != value)
                {
                    _assign01Note = value;
                    // Edits reach the editor file only while this file is selected or
                    // MemoryManagerUpdate is set. Otherwise the text stays in this instance only.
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
            get
            {
                if (!string.IsNullOrWhiteSpace(_databaseFrag))
                    return _databaseFrag;

                // Ending the search at the first '>' takes only the opening database tag. The
                // closing tag is appended to form an element that keeps its attributes and has no
                // children. A blank result leaves the field unset, so the search repeats on the
                // next read.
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

        public string EditorNote
        {
            get
            {
                // Without an editor file, the cached value is returned as it is, which can be
                // null.
                if (!string.IsNullOrWhiteSpace(_editorNote) || ConnectedDrive?.EditorFile == null)
                    return _editorNote;

                var locName = GetLocName();
                _editorNote = ConnectedDrive.EditorFile.GetLocationNote(locName);
                return _editorNote ?? string.Empty;
            }
            set
            {
                _editorNote = value;
                // System files write their note even when they are not selected. Memory files
                // write it only when selected or during a MemoryManagerUpdate.
                if (ConnectedDrive?.EditorFile != null && (_isSelected || _isSystemFile || MemoryManagerUpdate))
                {
                    var locName = GetLocName();
                    ConnectedDrive?.EditorFile.SetLocationNote(locName, _editorNote);
                }
                OnPropertyChanged("EditorNote");
            }
        }

        /// <summary>
        /// Notes are stored under a name that both variants of a file share. Memory files already
        /// lost their A/B suffix in the constructor. System files drop their last character here,
        /// so "SYSTEM1" and "SYSTEM2" both use "SYSTEM".
        /// </summary>
        private string GetLocName()
        {
            return IsMemoryFile ? MemoryName : MemoryName[..^1];
        }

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
            // Parsed from the fragment on first read. A null result, or assigning null, makes the
            // next read parse again.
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

                // A blank result is not cached, so the search and the clean-up run again on the
                // next read.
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
                _isDirty = value;
                OnPropertyChanged("IsDirty");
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
                // The value is pushed to every WavFile only when it actually changes.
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
                // Parsed only when a main fragment exists. Otherwise null is returned, and parsing
                // is tried again on the next read.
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
                // The search runs only once Xml holds text. _rootNodeName is "mem" or "sys", as
                // chosen in the constructor, so the fragment spans that whole root element.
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
                if (_memoryDetails == null)
                    PopulateMemoryDetails();

                // If PopulateMemoryDetails leaves the field null, every read returns a fresh empty
                // dictionary. Entries added to that dictionary are not kept.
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
            // Falls back to the name read from the file until a new name is set.
            get => _newName ?? _name;
            set
            {
                if (_newName != value)
                {
                    // Only a change away from an earlier non-empty new name, while this file is
                    // selected, marks it dirty. The first assignment during loading therefore does
                    // not.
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

        private void UpdateSelectedWavs()
        {
            // Files that do not exist are always deselected, even when selecting all.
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

public RcValueSectionGroup SelectedSectionGroup
        {
            get => _selectedSectionGroup;
            set
            {
                // Null is ignored, so this setter cannot clear the selection.
                if (value == null)
                    return;

                _selectedSectionGroup = value;

                try
                {
                    if (_sectionGroups != null)
                    {
                        // Leaves exactly the chosen group flagged, compared by reference.
                        foreach (var sg in _sectionGroups)
                            sg.IsSelected = (sg == _selectedSectionGroup);
                    }
                }
                catch (Exception ex)
                {
                    // An error while flagging groups goes to LastException, and the change notice
                    // is still raised afterwards.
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

        public string StringName
        {
            get
            {
                if (IsMemoryFile)
                {
                    var name = Name;
                    // Memory files show the trimmed name followed by the number: name " Intro "
                    // with number "05" gives "Intro (05)". A null or empty name gives "(unnamed)
                    // (05)".
                    return string.IsNullOrEmpty(name) ? $"(unnamed) ({MemoryNumber})" : name.Trim() + $" ({MemoryNumber})";
                }

                // System files show MemoryName, which keeps its trailing digit.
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
            // Parsed from the fragment on first read. A null result, or assigning null, makes the
            // next read parse again.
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

                // A blank result is not cached, so the search and the clean-up run again on the
                // next read.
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

        public RcFile(string fileName, RcDrive connectedDrive, INotificationService notificationService, IDialogService dialogService, bool performIntegrityChecks = false)
        {
            _connectedDrive = connectedDrive;
            _notificationService = notificationService;
            _dialogService = dialogService;

            FileName = fileName;
            // GetExtension keeps the leading dot, and the A/B and 1/2 swaps below match on the
            // letter or digit directly before that dot.
            FileType = Path.GetExtension(FileName);
            MemoryName = Path.GetFileNameWithoutExtension(FileName);
            // The system check ignores case, but the length check below only applies to names that
            // start with an upper-case 'M'.
            IsSystemFile = MemoryName.ToLower().StartsWith('s');

            // A bad memory name only records LastException. The root node, the file pair, hardware
            // details, commands and loading are all skipped, so the instance is left without any
            // of them.
            if (MemoryName.StartsWith('M') && MemoryName.Length != 10)
            {
                LastException = new InvalidDataException($"File name {MemoryName} is not valid... skipping file");
            }
            else
            {
                if (IsSystemFile)
                {
                    _rootNodeName = "sys";
                    // System files pair the same way, keyed on a trailing 1 or 2: "SYSTEM1.ext"
                    // gives FileNameA "SYSTEM1.ext" and FileNameB "SYSTEM2.ext".
                    FileNameA = fileName.Replace("2" + FileType, "1" + FileType);
                    FileNameB = fileName.Replace("1" + FileType, "2" + FileType);
                }
                else
                {
                    _rootNodeName = "mem";
                    // Memory names are 10 characters long. The two characters at index 7 and 8
                    // become MemoryNumber, and the first six characters plus that number become
                    // MemoryName. For "MEMORY001A", MemoryNumber is "01" and MemoryName becomes
                    // "MEMORY01", so the A and B variants of one memory share a single name.
                    MemoryNumber = MemoryName.Substring(7, 2);
                    MemoryName = MemoryName.Substring(0, 6) + MemoryNumber;
                    // Both variant paths are derived by swapping the letter just before the
                    // extension, so both are known whichever variant was opened. With
                    // "MEMORY001A.ext", FileNameA stays the same and FileNameB becomes
                    // "MEMORY001B.ext".
                    FileNameA = fileName.Replace("B" + FileType, "A" + FileType);
                    FileNameB = fileName.Replace("A" + FileType, "B" + FileType);
                }
#pragma warning disable CS4014
                if (!IsSystemFile)
                    UpdateTempo();

                // This receives the drive exactly as passed in, which can be null. It does not go
                // through the shared-drive fallback that ConnectedDrive uses.
                GetHardwareDetails(connectedDrive);

                BackgroundConstructorStuff(performIntegrityChecks);
#pragma warning restore CS4014
            }
        }

/// <summary>
/// The constructor calls this only after the file name has passed the check.
/// ValidateMemoryFileAsync is started for memory files without awaiting its result.
/// </summary>
public void BackgroundConstructorStuff(bool performIntegrityChecks)
        {
            IntegrityCheck(performIntegrityChecks);

            SetCommands();

            ReLoad();

            if (IsMemoryFile)
                ValidateMemoryFileAsync(this);
        }


        #endregion Constructor


    }
}

/*
 * Wraps one integer setting and its value definition (the allowed value-to-label pairs) for data
 * binding, through property change notifications and up/down/revert/reset commands. The Value,
 * ValueIndex, SelectedDisplayValue and IsChecked setters feed into one another. Setting Value
 * refreshes the label, checked, dirty and reset state, and can send a messenger broadcast. Notes
 * skip value handling and instead debounce edits through a dispatcher timer that calls
 * NoteUpdated. When IsSystemControlled is on, the value is mirrored both ways with the matching
 * RcValue in the connected drive's system file, and Unhook/Dispose detach those handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using RC600_Editor.Services;

namespace RC600_Editor.Classes;

public class RcValue : INotifyPropertyChanged, IDisposable
{
    bool _isStandard = true;
    bool _isVisible = true;
    /// <summary>
    /// Starts at the visible row height; the IsVisible setter switches it between VisibleItemHeight
    /// and 0.
    /// </summary>
    int _itemHeight = 40;
    private const int VisibleItemHeight = 40;
    private bool _canCopyPaste;
    private string _copyPasteScope;
    private List<string> _displayValues;
    private string _groupDisplayName;
    private string _groupName;
    private int _groupOrder;
    private string _initialNoteValue;
    private bool _isBasketValue;
    private bool _isDirty;
    private int? _factoryDefaultValue;
    private bool _isNote;
    private bool _isReadOnly;
    private bool _isSystemControlled;
    private bool _isSystem;
    private string _note;
    /// <summary>
    /// Once true, every later Note assignment restarts the debounce timer, even one that sets the
    /// text back to its first value.
    /// </summary>
    private bool noteChanged;
    private string _sectionDisplayName;
    private string _selectedDisplayValue;
    /// <summary>
    /// Created lazily and shared by note edits and value broadcasts; TimerOnTick uses IsNote to
    /// decide which one fires.
    /// </summary>
    private IDispatcherTimer _timer;
    private readonly TimeSpan _timerInterval = TimeSpan.FromMilliseconds(1000);
    /// <summary>
    /// -1 means unset; the ValueIndex getter skips its lookup while _value is -1.
    /// </summary>
    private int _value = -1;
    private RcValueDef _valueDef;
    private RcValueGroup _valueGroup;
    private int _valueIndex = -1;
    private List<int> _values;
    /// <summary>
    /// Zero means the count is not cached yet, so the DisplayValuesCount getter re-reads
    /// _displayValues on each read until the count is non-zero.
    /// </summary>
    private int _displayValuesCount = 0;
    private bool _isChecked = false;
    private bool _isCheckable = false;

    private RcValue _systemRcValue;

    public Exception LastException;
    private bool _canResetToDefault;

    /// <summary>
    /// The first broadcast is sent immediately; later broadcasts are delayed by a timer
    /// </summary>
    public bool IsFirstBroadcast { get; set; } = true;
    /// <summary>
    /// Minimum valid index for this rcvalue, used primarily during validation
    /// </summary>
    public int MinValueIndex { get; set; } = 0;
    /// <summary>
    /// Used to lookup definitions from the RcValue model
    /// </summary>
    public string ValueDefLookupPrefix { get; internal set; } = "";
    /// <summary>
    /// Order matters here: commands first, then the range check, then ValueDef before Value,
    /// because the Value setter reads _valueDef. IsNote is set only after Value, so even a note
    /// gets its initial value stored.
    /// </summary>
    public RcValue(string memoryName, string displayName, string name, string parentNodeName, string rootNodeName, int value, RcValueDef valueDef, string valueType, int? defaultValue = null)
    {
        // The CanExecute delegates read CanIndexUp/CanIndexDown, so RaiseCanExecute must run after
        // every index change for bound buttons to update.
        IndexUpCommand = new Command(IndexUp, () => CanIndexUp);
        IndexDownCommand = new Command(IndexDown, () => CanIndexDown);

        RevertCommand = new Command(Revert, () => true);
        ResetToDefaultCommand = new Command(ResetToDefault, () => true);

        InitialValue = value;
        _factoryDefaultValue = defaultValue;
        // An out-of-range value is kept only for "default" definitions or "dynamic" types, through
        // a three-entry definition around it. For example, 130 with MaxValue 127 and type
        // "dynamic" gives pairs 129/130/131. Any other definition falls back to its DefaultValue.
        if (InitialValue > valueDef.MaxValue)
        {
            if (valueDef.Name.Equals("default", StringComparison.OrdinalIgnoreCase) || valueType.Equals("dynamic", StringComparison.OrdinalIgnoreCase))
                // Construct a single value valuedef
                valueDef = CreateSingleValueValueDef(displayName, InitialValue);
            else
                InitialValue = valueDef.DefaultValue;
        }

        MemoryName = memoryName;
        ValueDef = valueDef;
        ValueType = valueType;
        DisplayName = displayName;
        Name = name;
        ParentNodeName = parentNodeName;
        RootNodeName = rootNodeName;
        // Assigning from the -1 sentinel runs the full Value setter, which fills
        // SelectedDisplayValue and computes IsDirty and CanResetToDefault. If InitialValue is -1
        // nothing changes and those side effects are skipped.
        Value = InitialValue;
        IsSystem = memoryName.Equals("SYSTEM1", StringComparison.OrdinalIgnoreCase) || memoryName.Equals("SYSTEM2", StringComparison.OrdinalIgnoreCase);

        if (valueDef.Name == "Unknown")
            IsReadOnly = true;

        // Clears any dirty state raised while the properties above were being set, so a newly
        // built value starts clean.
        IsDirty = false;

        if (valueType.Equals("Note", StringComparison.InvariantCultureIgnoreCase))
        {
            IsNote = true;
            IsStandard = false;
        }

        // Exactly two value pairs make the setting a checkbox, where checked means MaxValue.
        // _isCheckable is set on the field first so that the IsChecked setter below does not
        // return early.
        _isCheckable = ValueDef.ValuePairs is { Count: 2 };
        if (_isCheckable)
        {
            IsChecked = Value == ValueDef.MaxValue;
        }

        RaiseCanExecute();
    }

    /// <summary>
    /// Asks both commands to re-query their CanExecute. The null checks cover calls made before the
    /// commands exist.
    /// </summary>
    private void RaiseCanExecute()
    {
        if (IndexUpCommand != null)
            ((Command)IndexUpCommand).ChangeCanExecute();

        if (IndexDownCommand != null)
            ((Command)IndexDownCommand).ChangeCanExecute();
    }

    public string BroadcastArgument { get; internal set; }
    public string BroadcastKey { get; internal set; }
    public bool BroadcastOnChange { get; internal set; }


    public bool CanCopyPaste
    {
        get => _canCopyPaste;
        set
        {
            _canCopyPaste = value;
            OnPropertyChanged();
        }
    }

    public bool IsCheckable
    {
        get => _isCheckable;
        set
        {
            _isCheckable = value;
            OnPropertyChanged(); 
        }
    }

    /// <summary>
    /// Checking writes MaxValue and unchecking writes MinValue. The Value setter then finds
    /// _isChecked already in sync, so it raises nothing again. For example, with MinValue 0 and
    /// MaxValue 1, checking sets Value to 1.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (!_isCheckable || _isChecked == value)
                return;

            _isChecked = value;

            if (_isChecked && _value != ValueDef.MaxValue)
            {
                Value = ValueDef.MaxValue;
            }
            else if (!_isChecked && _value != ValueDef.MinValue)
            {
                Value = ValueDef.MinValue;
            }

            OnPropertyChanged();
        }
    }

    public string Comment { get; internal set; }

    public bool CanResetToDefault
    {
        get => _canResetToDefault;
        set
        {
            _canResetToDefault = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Shows the label of the factory default when the constructor was given one.
    /// </summary>
    public string ResetToDefaultTooltipText
    {
        get
        {
            if (_factoryDefaultValue.HasValue)
                return $"Reset to factory default: {GetDisplayValue(_factoryDefaultValue.Value)}";
            return "Reset to factory default (not available)";
        }
    }

    public string CopyPasteScope
    {
        get => _copyPasteScope;
        set
        {
            _copyPasteScope = value;
            OnPropertyChanged();
        }
    }

    public string DefaultDisplayValue => GetDisplayValue(_valueDef.DefaultValue);

    public string DisplayName { get; set; }

    public string DisplayValue => GetDisplayValue(_value);

    /// <summary>
    /// Built lazily from the definition's labels, in the same order as Values, so an index into one
    /// matches the other.
    /// </summary>
    public List<string> DisplayValues
    {
        get
        {
            if (_displayValues == null && _valueDef.ValuePairs != null)
                _displayValues = _valueDef.ValuePairs.Values.ToList();
            return _displayValues;
        }
        set
        {
            _displayValues = value;
            OnPropertyChanged();
        }
    }

    public int DisplayValuesCount
    {
        get
        {
            if (_displayValuesCount == 0)
                _displayValuesCount = _displayValues.Count;
            return _displayValuesCount;
        }
        set
        {
            _displayValuesCount = value;
            OnPropertyChanged();
        }
    }

    public string GroupDisplayName
    {
        get => _groupDisplayName;
        set
        {
            _groupDisplayName = value;
            OnPropertyChanged();
        }
    }

    public string SectionDisplayName
    {
        get => _sectionDisplayName;
        set
        {
            _sectionDisplayName = value;
            OnPropertyChanged();
        }
    }

    public string SectionGroupDisplayName { get; private set; }

    public string GroupName
    {
        get => _groupName;
        set
        {
            _groupName = value;
            OnPropertyChanged();
        }
    }

    public int GroupOrder
    {
        get => _groupOrder;
        set
        {
            _groupOrder = value;
            OnPropertyChanged();
        }
    }

    public ICommand IndexDownCommand { get; private set; }

    public ICommand IndexUpCommand { get; private set; }

    public int InitialValue { get; }

    public bool IsBitwise { get; internal set; }

    /// <summary>View state of the value while its group is swapped (AddFxGroupAsync keeps it).</summary>
    public bool IsBeingDragged { get; set; }
    public bool IsBeingDraggedOver { get; set; }
    public bool IsSelected { get; set; }

    /// <summary>
    /// Raises a notification only on a real change, so the repeated assignments from the Value
    /// setter stay quiet.
    /// </summary>
    public bool IsDirty
    {
        get => _isDirty;
        set
        {
            if (_isDirty != value)
            {
                _isDirty = value;
                OnPropertyChanged();
            }
        }
    }

    public bool IsBasketValue
    {
        get => _isBasketValue;
        set
        {
            _isBasketValue = value;
            OnPropertyChanged();
        }
    }

    public bool IsNote
    {
        get => _isNote;
        set
        {
            _isNote = value;
            OnPropertyChanged();
        }
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            OnPropertyChanged();
        }
    }

    public bool IsStandard
    {
        get => _isStandard;
        set
        {
            _isStandard = value;
            OnPropertyChanged();
        }
    }

    public bool IsSystem
    {
        get => _isSystem;
        set
        {
            _isSystem = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Turning this on links the matching system value and pulls its value. Turning it off unlinks
    /// it and puts back InitialValue. The field is set before either path, so the Value setter
    /// already sees the new mode.
    /// </summary>
    public bool IsSystemControlled
    {
        get => _isSystemControlled;
        set
        {
            if (_isSystemControlled == value)
                return;

            _isSystemControlled = value;
            OnPropertyChanged();

            if (_isSystemControlled)
            {
                AttachSystemRcValue();
            }
            else
            {
                SystemRcValue = null;
                Value = InitialValue;
            }
        }
    }

    /// <summary>
    /// Does nothing without a loaded system file. Otherwise it rewrites "mem|" to "sys|" in Key
    /// (for example "mem|X|Y|Z" becomes "sys|X|Y|Z"). If that finds nothing, it retries with
    /// TechnicalKey, which has no display-name part.
    /// </summary>
    public void AttachSystemRcValue()
    {
        if (!CommonObjectService.ConnectedDrive.HasSystemFile || CommonObjectService.ConnectedDrive.SystemFile == null)
            return;

        var systemFileKey = Key.Replace("mem|", "sys|");
        var systemRcValue = CommonObjectService.ConnectedDrive.SystemFile.GetRcValueByKey(systemFileKey);

        if (systemRcValue == null)
        {
            systemFileKey = TechnicalKey.Replace("mem|", "sys|");
            systemRcValue = CommonObjectService.ConnectedDrive.SystemFile.GetRcValueByTechnicalKey(systemFileKey);
        }

        if (systemRcValue != null)
        {
            SystemRcValue = systemRcValue;
            // The value is read after the link is set. The write-back check in the Value setter
            // then finds the values equal, so nothing is written back to the system value.
            Value = systemRcValue.Value;
        }
        else
        {
            CommonObjectService.LogWarning($"System RcValue with key '{systemFileKey}' not found in System File");
        }
    }

    /// <summary>
    /// Hiding also collapses the row by setting ItemHeight to 0, and showing restores 40.
    /// </summary>
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (_isVisible != value)
            {
                _isVisible = value;
                OnPropertyChanged();
                ItemHeight = _isVisible ? VisibleItemHeight : 0;
            }
        }
    }

    public int ItemHeight
    {
        get => _itemHeight;
        set
        {
            _itemHeight = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old linked value to the new one, so only one
    /// system value drives this one at a time.
    /// </summary>
    public RcValue SystemRcValue
    {
        get => _systemRcValue;
        set
        {
            if (_systemRcValue != null)
            {
                _systemRcValue.PropertyChanged -= SystemRcValueOnPropertyChanged;
            }

            _systemRcValue = value;

            if (_systemRcValue != null)
            {
                _systemRcValue.PropertyChanged += SystemRcValueOnPropertyChanged;
            }
            
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors only Value changes, and only while system control is on. The equality check in the
    /// Value setter stops the mirror from bouncing back.
    /// </summary>
    private void SystemRcValueOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (IsSystemControlled && e.PropertyName == nameof(Value))
        {
            Value = _systemRcValue.Value;
        }
    }

    /// <summary>
    /// Key includes the trimmed display name. TechnicalKey leaves it out and serves as the looser
    /// fallback in AttachSystemRcValue.
    /// </summary>
    public string Key => $"{RootNodeName}|{ParentNodeName}|{Name}|{DisplayName.Trim()}";
    public string TechnicalKey => $"{RootNodeName}|{ParentNodeName}|{Name}";

    public string MaxDisplayValue => GetDisplayValue(_valueDef.MaxValue);

    public int MaxValue => _valueDef.MaxValue;

    /// <summary>
    /// Last valid position in Values, used as the upper bound for IndexUp.
    /// </summary>
    public int MaxValueIndex => Values.Count - 1;

    public string MemoryName { get; set; }

    public string MinDisplayValue => GetDisplayValue(_valueDef.MinValue);

    public int MinValue => _valueDef.MinValue;

    public string Name { get; set; }

    /// <summary>
    /// The first non-null assignment becomes the baseline and starts no timer. A later differing
    /// value restarts the 1000 ms timer, so NoteUpdated fires once, a second after the last edit.
    /// If no Application.Current exists, no timer is created and NoteUpdated is never called from
    /// here.
    /// </summary>
    public string Note
    {
        get => _note;
        set
        {
            if (_initialNoteValue == null)
            {
                _initialNoteValue = value;
                _note = value;
            }

            if (value != _initialNoteValue || noteChanged)
            {
                _note = value;
                noteChanged = true;
                if (_timer == null)
                {
                    if (Microsoft.Maui.Controls.Application.Current != null) _timer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();
                    if (_timer != null)
                    {
                        _timer.Interval = _timerInterval;
                        _timer.Tick += TimerOnTick;
                    }
                }

                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Start();
                }
            }

            OnPropertyChanged();
        }
    }

    public Action<RcValue> NoteUpdated { get; set; }

    public int Order { get; set; }
    public string ParentNodeName { get; set; }
    public ICommand RevertCommand { get; private set; }

    public ICommand ResetToDefaultCommand { get; private set; }

    public string RootNodeName { get; set; }

    /// <summary>
    /// Turns a chosen label back into a value through DisplayValues.IndexOf and ValueIndex. A label
    /// that is not in the list gives -1, which the ValueIndex setter ignores. When the Value setter
    /// assigns the current label, the equality check ends the round trip.
    /// </summary>
    public string SelectedDisplayValue
    {
        get => _selectedDisplayValue;
        set
        {
            if (_isNote)
            {
                return;
            }

            if (value != null && _selectedDisplayValue != value)
            {
                _selectedDisplayValue = value;
                OnPropertyChanged();
                if (_valueDef.ValuePairs != null)
                    ValueIndex = DisplayValues.IndexOf(_selectedDisplayValue);
            }
        }
    }

    public string SystemKey { get; internal set; }
    public string Tag { get; internal set; }

    /// <summary>
    /// Notes ignore assignment. The side effects inside the braces run only on a real change. The
    /// system write-back, dirty flag, reset flag and command refresh below run on every assignment.
    /// </summary>
    public int Value
    {
        get => _value;
        set
        {
            if (_isNote)
            {
                return;
            }

            if (_value != value)
            {
                _value = value;

                // Only a three-pair definition, the shape CreateSingleValueValueDef builds, is
                // re-centred on an out-of-range value. For example, pairs 9/10/11 and Value 12
                // become 11/12/13, so DisplayValue still finds a label.
                if (_value < _valueDef.MinValue || _value > _valueDef.MaxValue)
                    if (_valueDef.ValuePairs.Count == 3)
                        ValueDef = CreateSingleValueValueDef(DisplayName, _value);

                SelectedDisplayValue = DisplayValue;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayValue));

                if (_isCheckable && _isChecked != (_value == ValueDef.MaxValue))
                {
                    _isChecked = _value == ValueDef.MaxValue;
                    OnPropertyChanged(nameof(IsChecked));
                }

                // Broadcasting happens only when the value actually changed. BroadcastChange
                // decides whether to send now or after the delay.
                if (BroadcastOnChange)
                    BroadcastChange();
            }

            // Pushes local edits into the linked system value. The inequality guard keeps the two
            // from updating each other in a loop.
            if (IsSystemControlled && SystemRcValue != null)
            {
                if (SystemRcValue.Value != _value)
                    SystemRcValue.Value = _value;
            }

            // A system-controlled value never changes its dirty flag here, so a value it follows
            // does not count as an edit.
            if (!IsSystemControlled)
                IsDirty = _value != InitialValue;

            CanResetToDefault = _factoryDefaultValue.HasValue && _value != _factoryDefaultValue.Value;

            RaiseCanExecute();
        }
    }

    /// <summary>
    /// Rebuilds Values and DisplayValues in step from the new pairs, so their indexes match. It
    /// then re-derives the selected label for the current _value and raises change events for every
    /// dependent property so that bindings refresh.
    /// </summary>
    public RcValueDef ValueDef
    {
        get => _valueDef;
        set
        {
            _valueDef = value;
            OnPropertyChanged();

            // clear current collections
            Values = null;
            DisplayValues = null;

            // construct value and display values list from valueDef
            Values = _valueDef.ValuePairs.Keys.ToList();
            DisplayValues = _valueDef.ValuePairs.Values.ToList();

            SelectedDisplayValue = DisplayValue;

            OnPropertyChanged(nameof(MinDisplayValue));
            OnPropertyChanged(nameof(MaxDisplayValue));
            OnPropertyChanged(nameof(DefaultDisplayValue));
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(DisplayValue));
            OnPropertyChanged(nameof(SelectedDisplayValue));
            OnPropertyChanged(nameof(MinValue));
            OnPropertyChanged(nameof(MaxValue));
            OnPropertyChanged(nameof(ValueIndex));
            OnPropertyChanged(nameof(MaxValueIndex));
            OnPropertyChanged(nameof(MaxValueIndex));
            OnPropertyChanged(nameof(Values));
            OnPropertyChanged(nameof(DisplayValues));
            OnPropertyChanged(nameof(IsDirty));
        }
    }

    /// <summary>
    /// Copies the group's name, display name and order into bindable properties. Assigning null
    /// clears the link but keeps the last copied values.
    /// </summary>
    public RcValueGroup ValueGroup
    {
        get => _valueGroup;
        set
        {
            _valueGroup = value;
            if (_valueGroup == null)
                return;
            GroupName = _valueGroup.Name;
            GroupDisplayName = _valueGroup.DisplayName;
            GroupOrder = _valueGroup.Order;
        }
    }

    /// <summary>
    /// The getter recomputes the position of Value in Values each time it runs. CanIndexUp and
    /// CanIndexDown read the cached _valueIndex, which is refreshed here or in the setter. The
    /// setter ignores -1, an unchanged index and notes. For example, with Values [0,1,2,5] and
    /// Value 5 the index is 3.
    /// </summary>
    public int ValueIndex
    {
        get
        {
            if (_value != -1 && _values != null)
                _valueIndex = _values.IndexOf(Value);
            return _valueIndex;
        }
        set
        {
            if (_isNote)
            {
                return;
            }

            if (_valueIndex != value && value != -1 && _values != null)
            {
                _valueIndex = value;
                Value = _values[_valueIndex];
                OnPropertyChanged();
            }

            RaiseCanExecute();

        }
    }

    /// <summary>
    /// Lazily built from the definition's keys. Assigning it also refreshes the up/down command
    /// state, because CanIndexUp depends on its count.
    /// </summary>
    public List<int> Values
    {
        get
        {
            if (_values == null && _valueDef.ValuePairs != null)
                _values = _valueDef.ValuePairs.Keys.ToList();
            return _values;
        }
        set
        {
            _values = value;
            OnPropertyChanged();

            RaiseCanExecute();
        }
    }

    private RcValueSection _valueSection;

    public RcValueSection ValueSection
    {
        get
        {
            return _valueSection;
        }
        set
        {
            _valueSection = value;
            if (_valueSection != null)
            {
                SectionDisplayName = _valueSection.DisplayName;
                SectionGroupDisplayName = _valueSection.SectionGroupDisplayName;
            }
        }
    }

    public string ValueType { get; internal set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The first broadcast is sent at once. Later ones restart the 1000 ms timer, so a burst of
    /// changes sends a single message one second after the last one.
    /// </summary>
    public void BroadcastChange()
    {
        if (IsFirstBroadcast)
        {
            IsFirstBroadcast = false;
            SendChange();
        }
        else
        {
            if (_timer == null)
            {
                if (Microsoft.Maui.Controls.Application.Current != null) _timer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();
                if (_timer != null)
                {
                    _timer.Interval = _timerInterval;
                    _timer.Tick += TimerOnTick;
                }
            }

            if (_timer != null)
            {
                _timer.Stop();
                _timer.Start();
            }

        }
    }

    private void CallNoteUpdated()
    {
        NoteUpdated?.Invoke(this);
    }

    /// <summary>
    /// Down is allowed from any index above 0 when the value is editable. This uses the cached
    /// index, like CanIndexUp.
    /// </summary>
    private bool CanIndexDown => !IsReadOnly && _valueIndex > 0;

    public bool CanIndexUp
    {
        get
        {
            if (_values == null)
                return false;

            return !IsReadOnly && _valueIndex < _values.Count - 1;
        }
    }

    /// <summary>
    /// Builds a three-entry definition labelled with plain numbers. Value 50 gives 49→"49", 50→"50"
    /// and 51→"51".
    /// </summary>
    private static RcValueDef CreateSingleValueValueDef(string displayName, int value)
    {
        // Construct a dynamic valuedef
        var valueDefValuePairs = new Dictionary<int, string> { { value - 1, (value - 1).ToString() }, { value, value.ToString() }, { value + 1, (value + 1).ToString() } };
        var valueDef = new RcValueDef(displayName, valueDefValuePairs, value);
        return valueDef;
    }

    /// <summary>
    /// Safety net for instances that were never disposed, so the timer and system-value handlers
    /// are still detached.
    /// </summary>
    ~RcValue()
    {
        Unhook();
    }

    public void Dispose()
    {
        Unhook();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns "undefined" when there are no pairs or the value has no label, so the display
    /// properties never return null.
    /// </summary>
    private string GetDisplayValue(int value)
    {
        if (_valueDef.ValuePairs == null)
            return "undefined";
        return _valueDef.ValuePairs.TryGetValue(value, out var result) ? result : "undefined";
    }

    /// <summary>
    /// Clamped at 0. The ValueIndex setter then changes nothing at the lower edge.
    /// </summary>
    private void IndexDown()
    {
        ValueIndex = Math.Max(_valueIndex - 1, 0);
    }

    /// <summary>
    /// Clamped at the last index. For example, from index 3 of four values it stays 3 and nothing
    /// changes.
    /// </summary>
    private void IndexUp()
    {
        ValueIndex = Math.Min(_valueIndex + 1, _values.Count - 1);
    }

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    private void Revert()
    {
        Value = InitialValue;
    }

    private void ResetToDefault()
    {
        if (_factoryDefaultValue.HasValue)
        {
            Value = _factoryDefaultValue.Value;
        }
    }

    /// <summary>
    /// Sends a message through the default WeakReferenceMessenger. The payload carries this
    /// instance together with MemoryName and BroadcastKey.
    /// </summary>
    internal void SendChange()
    {
        var valueBroadcastMessagePayload = new ValueBroadcastMessagePayload(this, MemoryName, BroadcastKey);
        WeakReferenceMessenger.Default.Send(new ValueBroadcastMessage(valueBroadcastMessagePayload));
    }

    /// <summary>
    /// Stopping first makes each run of the timer fire at most one note update or broadcast.
    /// </summary>
    private void TimerOnTick(object sender, EventArgs e)
    {
        _timer.Stop();

        if (IsNote)
            CallNoteUpdated();
        else
            SendChange();
    }

    /// <summary>
    /// Detaches the timer tick and the system value handler and clears NoteUpdated. Errors are kept in LastException instead of
    /// being thrown.
    /// </summary>
    public void Unhook()
    {
        // Only the timer's handler is removed; a pending tick then calls nothing on this instance.
        try
        {
            if (_timer != null) _timer.Tick -= TimerOnTick;
            if (_systemRcValue != null) _systemRcValue.PropertyChanged -= SystemRcValueOnPropertyChanged;
            NoteUpdated = null;
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }
}

/*
 * Loads an editor XML file, splits its locations block into one element per named location, and
 * writes edits back to disk. Construction reads the file text and restores it from the default
 * editor XML when the locations tags are missing. It then parses the block and fills a name-keyed
 * dictionary and an ordered observable collection, which share the same element instances. Note
 * setters change those shared elements and schedule a delayed save, while MoveLocation saves at
 * once. Each write rebuilds the file from the dictionary's elements alone.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using RC600_Editor.Services;
using Application = Microsoft.Maui.Controls.Application;

namespace RC600_Editor.Classes;

public class RcEditorFile : INotifyPropertyChanged
{
    private const string ROOTNODENAME = "ROOT";
    private const string SYSTEMNODENAME = "SYSTEM";
    private const string LOCATIONSNODENAME = "locations";
    private const string ASSIGNSNODENAME = "ASSIGNS";
    private const string NOTENODENAME = "NOTE";

    /// <summary>
    /// Locations for the Locations page in sorted order, without ROOT and SYSTEM; MoveLocation
    /// pairs its indices with the dictionary's filtered keys.
    /// </summary>
    private readonly ObservableCollection<XElement> _locationCollection = [];
    /// <summary>
    /// Every location keyed by element name, ROOT and SYSTEM included; GetContent serialises these
    /// values, so this dictionary, not MainElement, holds the edits that reach disk.
    /// </summary>
    private readonly Dictionary<string, XElement> _locations = [];
    private readonly TimeSpan _timerInterval = TimeSpan.FromMilliseconds(3000);
    private string _fileName;
    /// <summary>
    /// -1 marks the value as not yet read from the ROOT location.
    /// </summary>
    private int _lastActiveMemory = -1;
    private XElement _mainElement;
    private string _mainFrag = string.Empty;

    /// <summary>
    /// Counts RestoreFile calls from both CheckFile and GetElement; GetElement stops restoring once
    /// this exceeds 2.
    /// </summary>
    private int _restoreCount;
    /// <summary>
    /// Created on the first non-immediate Save and reused, so repeated saves restart one shared
    /// countdown.
    /// </summary>
    private IDispatcherTimer _timer;
    private string _xml;

    public RcEditorFile()
    {
    }

    /// <summary>
    /// FileName must be set before LoadLocations because the lazy Xml getter reads that path.
    /// SetThingsNull then drops the cached text and tree, so a later MainElement read parses a
    /// fresh copy from disk that edits in _locations do not reach.
    /// </summary>
    public RcEditorFile(string fileName)
    {
        FileName = fileName;
        LoadLocations();
        SetThingsNull();
    }

    public string FileName
    {
        get => _fileName;
        set
        {
            _fileName = value;
            OnPropertyChanged();
        }
    }

    public int LastActiveMemory
    {
        get
        {
            if (_lastActiveMemory != -1) return _lastActiveMemory;
            try
            {
                var temp = GetLocationValue(ROOTNODENAME, "LASTEDITEDMEMORY");
                // A missing LASTEDITEDMEMORY node yields an empty string, which Convert.ToInt32
                // rejects with a FormatException; a missing ROOT location throws
                // KeyNotFoundException. Both land in the catch and give 0.
                _lastActiveMemory = Convert.ToInt32(temp);
            }
            catch (Exception ex)
            {
                LastException = ex;
                _lastActiveMemory = 0;
            }

            return _lastActiveMemory;
        }
        set
        {
            // Equal values write nothing; a change is stored under ROOT and schedules a delayed
            // save, without raising PropertyChanged.
            if (_lastActiveMemory == value) return;
            _lastActiveMemory = value;
            SetLocationValue(ROOTNODENAME, "LASTEDITEDMEMORY", _lastActiveMemory.ToString());
        }
    }

    public Exception LastException { get; set; }

    public XElement MainElement
    {
        // Parsed lazily from MainFrag; DescendantsAndSelf lets the fragment's own root element
        // match.
        get => _mainElement ??= GetElement(MainFrag, LOCATIONSNODENAME);
        set
        {
            _mainElement = value;
            OnPropertyChanged();
        }
    }

    public string MainFrag
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_mainFrag)) _mainFrag = GetFragment("<locations", "</locations>");
            return _mainFrag;
        }
        set
        {
            _mainFrag = value;
            OnPropertyChanged();
        }
    }

    public string Xml
    {
        get
        {
            // Null or blank text is reloaded from disk, so setting Xml to null forces a fresh read
            // on the next access.
            if (string.IsNullOrWhiteSpace(_xml)) _xml = File.ReadAllText(_fileName);
            return _xml;
        }
        set
        {
            _xml = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void CheckFile()
    {
        // The opening tag is searched without its closing bracket, so a tag carrying attributes
        // still matches.
        var index = Xml.IndexOf("<locations", StringComparison.Ordinal);

        // RestoreFile writes the default file before it returns, so loading goes on with the
        // restored text. A file missing both tags starts two restores.
        if (index == -1) RestoreFile();
        index = Xml.IndexOf("</locations>", StringComparison.Ordinal);
        if (index == -1) RestoreFile();
    }

    private string GetContent()
    {
        if (_locations == null) return MainElement.ToString();

        // Each location element goes on its own line between new locations tags, in dictionary
        // order; text outside the locations block is not kept.
        var sb = new StringBuilder();
        sb.AppendLine("<locations>");
        foreach (var element in _locations.Values) sb.AppendLine(element.ToString());
        sb.AppendLine("</locations>");
        return sb.ToString();
    }

    public XElement GetElement(string xmlFrag, string elementName)
    {
        // Null falls back to the cached locations fragment.
        xmlFrag ??= MainFrag;

        // ReSharper disable once InvertIf
        if (string.IsNullOrWhiteSpace(xmlFrag) && _restoreCount <= 2)
        {
            // Blank text triggers a restore and a fresh extraction. Because the counter is shared
            // with CheckFile, this passes only at counts 0, 1 and 2, after which blank text
            // reaches XElement.Parse, which throws for it.
            RestoreFile();
            xmlFrag = MainFrag;
        }

        if (xmlFrag != null)
        {
            var main = XElement.Parse(xmlFrag);
            var node = main.DescendantsAndSelf(elementName).FirstOrDefault();

            return node;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    ///     Looks at the start and end index of tags to extract a data chunk.
    /// </summary>
    /// <param name="startString">Starting text.</param>
    /// <param name="endString">Ending text.</param>
    /// <returns>A string containing a portion of the xml document.</returns>
    public string GetFragment(string startString, string endString)
    {
        // ReSharper disable once RedundantArgumentDefaultValue
        return XmlHelper.GetFragment(Xml, startString, endString, null);
    }

    public string GetLocationNote(string locationName)
    {
        // An unknown location throws KeyNotFoundException here, since GetLocationValue has no
        // catch.
        return GetLocationValue(locationName, NOTENODENAME);
    }

    public string GetLocationAssignNote(string locationName, string assignName)
    {
        try
        {
            if (!_locations.ContainsKey(locationName)) return string.Empty;

            // pull the ASSIGNS element from the location
            var assigns = _locations[locationName].Element(ASSIGNSNODENAME)?.Element(assignName);
            // When the named assign is missing, the lookup falls back to the ASSIGNS element
            // itself, so NOTE is then read directly under ASSIGNS.
            if (assigns == null)
            {
                assigns = _locations[locationName].Element(ASSIGNSNODENAME);
                if (assigns == null)
                {
                    // Adds ASSIGN01 to ASSIGN16 with empty notes and looks the name up again. This
                    // changes the tree during a read but schedules no save, so the new elements
                    // reach disk with the next write.
                    AddAssigns(locationName);
                    assigns = _locations[locationName].Element(ASSIGNSNODENAME)?.Element(assignName);
                }
            }

            var longNote = assigns?.Element(NOTENODENAME);
            // A missing assign or note, including a name outside ASSIGN01 to ASSIGN16, gives an
            // empty string.
            var result = longNote?.Value ?? string.Empty;

            return result;
        }
        catch (Exception ex)
        {
            LastException = ex;
        }

        return string.Empty;
    }

    public string GetLocationTrackNote(string locationName, string trackName)
    {
        try
        {
            if (!_locations.ContainsKey(locationName)) return string.Empty;
            // pull the track element from the location
            var location = _locations[locationName].Element("TRACKS")?.Element(trackName);
            return location?.Element(NOTENODENAME)?.Value ?? string.Empty;
        }
        catch (Exception ex)
        {
            LastException = ex;
        }

        return string.Empty;
    }

    private string GetLocationValue(string locationName, string nodeName)
    {
        // The indexer throws KeyNotFoundException for an unknown location; LastActiveMemory and
        // SetLocationValue catch it.
        var location = _locations[locationName];
        return location.Element(nodeName)?.Value ?? string.Empty;
    }

    /// <summary>
    ///     This is the key to the locations system. The main xml is very hard to
    ///     manage. The new format is a dictionary of NAME/ELEMENT where NAME
    ///     is the name of the location/device/control etc are the keys used
    ///     throughout the app. The ELEMENT is the xml text from the main xml document.
    ///     When code among the classes requests a location, it can pull from the dictionary.
    /// </summary>
    private void LoadLocations()
    {
        CheckFile();
        _locationCollection.Clear();
        _locations.Clear();

        var temp = new Dictionary<string, XElement>();
        foreach (var element in MainElement.Elements())
        {
            var key = element.Name.LocalName;
            // MEMORY001 has length 9, so it becomes MEMORY01, and the element is renamed too so
            // saves write the new name. Names of other lengths keep their form.
            if (key.StartsWith("MEMORY0") && key.Length == "MEMORY001".Length)
            {
                key = key.Replace("MEMORY0", "MEMORY");
                element.Name = key;
            }

            // Add throws ArgumentException if two elements end with the same key, such as
            // MEMORY001 and MEMORY01, which stops loading.
            temp.Add(key, element);
        }

        // Keys are sorted with the default string comparer and both containers are filled in this
        // one pass, giving the shared order MoveLocation relies on.
        foreach (var name in temp.Keys.ToList().OrderBy(s => s))
        {
            var isRoot = name == ROOTNODENAME;
            var isSystem = name == SYSTEMNODENAME;
            _locations.Add(name, temp[name]);

            // We don't want root and system in the Locations collection (Locations page)
            if (!isRoot && !isSystem) _locationCollection.Add(temp[name]);
        }
    }

    public void MoveLocation(int oldIndex, int newIndex)
    {
        _locationCollection.Move(oldIndex, newIndex);

        var min = Math.Min(oldIndex, newIndex);
        var max = Math.Max(oldIndex, newIndex);

        var keys = _locations.Keys.Where(k => k != ROOTNODENAME && k != SYSTEMNODENAME).ToList();

        // Key names stay fixed while contents shift. With MEMORY01 to MEMORY03 holding A, B, C,
        // moving 0 to 2 gives B, C, A. B is stored under MEMORY01 and renamed to it, then C under
        // MEMORY02 and A under MEMORY03. Only indices between the two positions change.
        for (var i = min; i <= max; i++)
        {
            var create = keys[i];
            _locations[create] = _locationCollection[i];
            // The tag must match its key because GetContent writes element names, not keys.
            _locations[create].Name = create;
        }

        // immediately save the file!
        Save(true);
    }

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    ///     Restores the file to the default editor XML.
    /// </summary>
    private void RestoreFile()
    {
        _restoreCount++;

        var backupFileName = FileName;

        // Restore the file to the original XML structure.
        var xml = Task.Run(() => CommonObjectService.EditorFileXml()).GetAwaiter().GetResult();
        // The default XML is fetched on the thread pool and waited on synchronously, so the caller
        // blocks until it is written to FileName.
        File.WriteAllText(backupFileName, xml);

        // blank out all the internals.
        Xml = null;
        // MainFrag will be cut again from the re-read file; _mainElement is left as is.
        _mainFrag = null;
    }

    public void Save(bool immediate = false)
    {
        if (immediate)
        {
            WriteFile();
        }
        else
        {
            if (_timer == null)
            {
                // Without a running application no timer is created, and a non-immediate save
                // writes nothing.
                if (Application.Current != null) _timer = Application.Current.Dispatcher.CreateTimer();
                if (_timer != null)
                {
                    _timer.Interval = _timerInterval;
                    _timer.Tick += (_, _) =>
                    {
                        // Stopped on the first tick so each countdown writes once.
                        _timer.Stop();
                        WriteFile();
                    };
                }
            }

            if (_timer != null)
            {
                // Stop then Start restarts the countdown, so a burst of edits gives one write 3000
                // ms after the last one.
                _timer.Stop();
                _timer.Start();
            }
        }
    }

    public void SetLocationNote(string locationName, string value)
    {
        SetLocationValue(locationName, NOTENODENAME, value);
    }

    public void SetLocationTrackNote(string locationName, string trackName, string value)
    {
        if (!_locations.ContainsKey(locationName)) return;

        try
        {
            // pull the track element from the location
            var location = _locations[locationName].Element("TRACKS")?.Element(trackName);
            if (location != null)
            {
                var changed = true;
                // Only a CDATA first child is compared. Any other content is replaced by one CDATA
                // section and counts as a change, even plain text equal to the value.
                var node = location.Element(NOTENODENAME)?.FirstNode;
                if (node is XCData xcData)
                {
                    changed = !xcData.Value.Equals(value, StringComparison.InvariantCulture);
                    // A null value never equals the stored text, so it is saved as the text NULL.
                    if (changed) xcData.Value = value ?? "NULL";
                }
                else
                {
                    // If the track has no NOTE element these calls do nothing, yet changed stays
                    // true and a save is still scheduled.
                    location.Element(NOTENODENAME)?.RemoveAll();
                    location.Element(NOTENODENAME)?.Add(new XCData(value));
                }

                if (changed) Save();
            }
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    private void SetLocationValue(string locationName, string nodeName, string value)
    {
        try
        {
            // An unknown location throws KeyNotFoundException, caught below and kept in
            // LastException.
            var location = _locations[locationName];

            // make sure the node name exists
            if (location.Element(nodeName) == null) location.Add(new XElement(nodeName));

            var element = location.Element(nodeName);
            var changed = true;
            var node = element?.FirstNode;
            if (node is XCData xcData)
            {
                changed = !xcData.Value.Equals(value, StringComparison.InvariantCulture);
                if (changed) xcData.Value = value ?? "NULL";
            }
            else
            {
                // RemoveAll clears attributes as well as children before the CDATA note is added.
                element?.RemoveAll();
                element?.Add(new XCData(value));
            }

            if (changed) Save();
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    public void SetLocationAssignNote(string locationName, string assignName, string value)
    {
        if (!_locations.ContainsKey(locationName)) return;

        try
        {
            // pull the ASSIGNS element from the location
            var assigns = _locations[locationName].Element(ASSIGNSNODENAME)?.Element(assignName);
            if (assigns == null)
            {
                assigns = _locations[locationName].Element(ASSIGNSNODENAME);
                if (assigns == null)
                {
                    AddAssigns(locationName);
                    assigns = _locations[locationName].Element(ASSIGNSNODENAME)?.Element(assignName);
                }
            }

            var changed = true;
            // If no element was found above, this dereference throws NullReferenceException, which
            // ends in LastException with nothing changed.
            var node = assigns.Element(NOTENODENAME)?.FirstNode;
            if (node is XCData xcData)
            {
                changed = !xcData.Value.Equals(value, StringComparison.InvariantCulture);
                if (changed) xcData.Value = value ?? "NULL";
            }
            else
            {
                assigns.Element(NOTENODENAME)?.RemoveAll();
                assigns.Element(NOTENODENAME)?.Add(new XCData(value));
            }

            if (changed) Save();
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    private void AddAssigns(string locationName)
    {
        if (!_locations.ContainsKey(locationName)) return;
        var assigns = new XElement(ASSIGNSNODENAME);
        // i runs from 0 to 15 and the 00 format pads the number, giving ASSIGN01 through ASSIGN16.
        for (var i = 0; i < 16; i++)
        {
            var name = $"ASSIGN{i + 1:00}";
            var assign = new XElement(name);
            assign.Add(new XElement(NOTENODENAME));
            assigns.Add(assign);
        }

        _locations[locationName].Add(assigns);
    }

    /// <summary>
    /// Clears the cached text, fragment and tree so each is rebuilt from disk on its next access.
    /// </summary>
    private void SetThingsNull()
    {
        _xml = null;
        _mainFrag = null;
        _mainElement = null;
    }

    private void WriteFile()
    {
        // Writes only to an existing file; if FileName is gone, nothing is written and no error is
        // raised.
        if (File.Exists(FileName))
        {
            var contents = GetContent();
            File.WriteAllText(FileName, contents);
        }
    }
}

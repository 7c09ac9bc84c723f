/*
 * Represents one memory file of a set list for a MAUI view. The constructor derives the memory
 * name, number and zero-based id from the file name. It locates WAVE and DATA folders beside the
 * file's parent folder, wires the drag and delete commands, reads the display name, and starts XML
 * validation without awaiting it. Save writes Name back into the file's NAME element, ReLoad
 * re-reads it, and the delete command hands the entry back to its owning RcSetList. Each setter
 * raises PropertyChanged so bindings refresh.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Classes;

public class RcSetListEntry : INotifyPropertyChanged, IRcFile
{
    private string _fileName;
    private string _hardwareName;
    private bool _isBeingDragged;
    private bool _isBeingDraggedOver;
    private bool _isSelected;
    private int _memoryId;
    private string _memoryName;
    private string _memoryNumber;
    private string _name;
    private RcSetList _setList;
    private string _wavDir;
    private string _dataDir;

    public string DirectoryPath { get; private set; }

    /// <summary>
    /// Returns true when the XML structure of this file has been validated.
    /// Set asynchronously after instantiation by <see cref="RcFile.ValidateMemoryFileAsync"/>.
    /// </summary>
    public bool HasValidXml { get; set; } = false;

    /// <summary>
    /// Returns true when the file exhibited corrupt XML during validation.
    /// Set asynchronously after instantiation by <see cref="RcFile.ValidateMemoryFileAsync"/>.
    /// </summary>
    public bool HadCorruptXml { get; set; } = false;


    public RcSetListEntry(RcSetList setList, string fileName)
    {
        SetList = setList;
        FileName = fileName;
        // Falls back to an empty string when the path has no parent, so DirectoryPath is never
        // null.
        DirectoryPath = Directory.GetParent(fileName)?.FullName ?? string.Empty;

        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
        // Keeps the first six characters, skips the seventh and appends the next two: for
        // "ABCDEF123X" this gives "ABCDEF23". A base name shorter than nine characters throws
        // ArgumentOutOfRangeException here.
        MemoryName = fileNameWithoutExtension.Substring(0, 6) + fileNameWithoutExtension.Substring(7, 2);
        MemoryNumber = MemoryName.Substring(6);
        // MemoryNumber "23" becomes MemoryId 22. Non-digit characters make Convert.ToInt32 throw
        // FormatException, which aborts construction.
        MemoryId = Convert.ToInt32(MemoryNumber) - 1;
        // The grandparent folder holds the WAVE and DATA folders; when it is null, WavDir and
        // DataDir stay null.
        var parentDirectory = Directory.GetParent(fileName)?.Parent;

        if (parentDirectory != null)
        {
            WavDir = Path.Combine(parentDirectory.FullName, "WAVE");
            DataDir = Path.Combine(parentDirectory.FullName, "DATA");
        }

        // Commands are created before the name is read, and validation starts last, once FileName
        // and the memory fields are set.
        InitCommands();
        GetName();
        // Kick off async XML validation (fire and forget)
        RcFile.ValidateMemoryFileAsync(this);
    }

    public bool IsMemoryFile { get; } = true;

    public void ReLoad()
    {
        GetName();
    }

    public ICommand DeleteCommand { get; set; }

    /// <summary>
    /// Drops the last five characters (the side letter plus ".RC0") and appends "A.RC0", so
    /// "X001B.RC0" maps to "X001A.RC0"; FileNameB does the same with "B".
    /// </summary>
    public string FileNameA
    {
        get
        {
            if (string.IsNullOrEmpty(_fileName))
                return string.Empty;
            else
                return _fileName[..(FileName.Length - 5)] + "A.RC0";
        }
    }

    public string FileNameB
    {
        get
        {
            if (string.IsNullOrEmpty(_fileName))
                return string.Empty;
            else
                return _fileName[..(FileName.Length - 5)] + "B.RC0";
        }
    }

    public ICommand ItemDragged { get; set; }

    public ICommand ItemDraggedOver { get; set; }

    public ICommand ItemDragLeave { get; set; }

    public ICommand ItemDropped { get; set; }

    public string MemoryNumber
    {
        get => _memoryNumber;
        set
        {
            _memoryNumber = value;
            OnPropertyChanged();
        }
    }

    public RcSetList SetList
    {
        get => _setList;
        set
        {
            _setList = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string FileName
    {
        get => _fileName;
        set
        {
            _fileName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Computed lazily and cached in the field. Because GetHardwareName substitutes "unknown" for a
    /// blank result, the lookup runs at most once unless the setter clears it. The lazy fill does
    /// not raise PropertyChanged.
    /// </summary>
    public string HardwareName
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_hardwareName))
                _hardwareName = GetHardwareName();

            return _hardwareName;
        }
        set
        {
            _hardwareName = value;
            OnPropertyChanged();
        }
    }

    public bool IsBeingDragged
    {
        get => _isBeingDragged;
        set
        {
            _isBeingDragged = value;
            OnPropertyChanged();
        }
    }

    public bool IsBeingDraggedOver
    {
        get => _isBeingDraggedOver;
        set
        {
            _isBeingDraggedOver = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    public int MemoryId
    {
        get => _memoryId;
        set
        {
            _memoryId = value;
            OnPropertyChanged();
        }
    }

    public string MemoryName
    {
        get => _memoryName;
        set
        {
            _memoryName = value;
            OnPropertyChanged();
        }
    }


    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Rewrites only the NAME element: it reads the whole file, extracts the NAME fragment, stores
    /// one character code per child element, then replaces the fragment's exact original text and
    /// writes the file back.
    /// </summary>
    public async Task Save()
    {
        var xml = await File.ReadAllTextAsync(FileName);

        var currentNameFrag = XmlHelper.GetFragment(xml, "<NAME>", "</NAME>");

        var nameElement = XElement.Parse(currentNameFrag);

        // Pads to 16 characters so that unused slots receive 32, the code of a space. Longer names
        // are not truncated; only as many characters as there are child elements get written.
        var nameString = _name.PadRight(16);

        int chrIndex = 0;
        foreach (var el in nameElement.Elements())
        {
            var chr = nameString[chrIndex];
            // Each child receives the decimal code of its character, e.g. 'A' is stored as "65".
            el.Value = Convert.ToString((int)chr);
            chrIndex++;
        }

        var newNameFrag = nameElement.ToString();

        // The replacement matches the original fragment text verbatim, so every occurrence of that
        // exact text in the file is swapped.
        xml = xml.Replace(currentNameFrag, newNameFrag);

        await File.WriteAllTextAsync(FileName, xml);
    }

    public string DataDir
    {
        get => _dataDir;
        set
        {
            _dataDir = value;
            OnPropertyChanged();
        }
    }

    public string WavDir
    {
        get => _wavDir;
        set
        {
            _wavDir = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Passes true to the set list's DeleteItem together with this entry; the set list does the
    /// actual removal.
    /// </summary>
    private async Task Delete()
    {
        await _setList.DeleteItem(this, true);
    }

    public string GetHardwareName()
    {
        var memoryName = XmlHelper.GetHardwareName(_fileName);
        return string.IsNullOrWhiteSpace(memoryName) ? "unknown" : memoryName;
    }

    /// <summary>
    /// Sets Name to "unknown" when the file yields a blank name, which also raises PropertyChanged
    /// for the view.
    /// </summary>
    public void GetName()
    {
        var name = XmlHelper.GetName(_fileName);
        Name = string.IsNullOrWhiteSpace(name) ? "unknown" : name;
    }

    /// <summary>
    /// The drag commands only toggle view flags. ItemDragged and ItemDropped set and clear
    /// IsBeingDragged, while ItemDraggedOver and ItemDragLeave set and clear IsBeingDraggedOver.
    /// Every CanExecute returns true.
    /// </summary>
    private void InitCommands()
    {
        DeleteCommand = new Command(async () => await Delete(), () => true);

        ItemDragged = new Command(() =>
        {
            IsBeingDragged = true;
        }, () => true);

        ItemDraggedOver = new Command(() =>
        {
            IsBeingDraggedOver = true;
        }, () => true);

        ItemDragLeave = new Command(() =>
        {
            IsBeingDraggedOver = false;
        }, () => true);

        ItemDropped = new Command(() =>
        {
            IsBeingDragged = false;
        }, () => true);
    }

    /// <summary>
    /// Produces text such as "23 Intro", or "23 unknown" when no name was found.
    /// </summary>
    public override string ToString() => MemoryNumber + " " + Name;

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

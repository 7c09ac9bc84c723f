using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RC600_Editor.Services;

namespace RC600_Editor.Classes;

/// <summary>
/// A set list: memory files gathered in a folder of their own, SETLISTn in the connected location,
/// laid out as the device's (DATA with MEMORYnnnA/B.RC0, WAVE with nnn_t), numbered from 1 in list
/// order. The commands are the set manager's menu; each acts on the selected entry or on the list.
/// </summary>
public class RcSetList : INotifyPropertyChanged
{
    private RcSetListEntry _selectedItem;

    public RcSetList(int number)
    {
        Number = number;
        PasteCommand = new Command(async () => await Paste(await Clipboard.Default.GetTextAsync()));
        LoadSetListCommand = new Command(async () => await LoadIntoDevice(Items));
        LoadSelectedCommand = new Command(async () => await LoadIntoDevice(new[] { SelectedItem }));
        RenameCommand = new Command(async () => await Rename());
        DeleteCommand = new Command(() => SelectedItem?.DeleteCommand.Execute(null));
        DeleteAllCommand = new Command(async () => { foreach (var item in Items.ToList()) await DeleteItem(item, true); });
        ReindexCommand = new Command(Reindex);
        ShiftUpCommand = new Command(() => Shift(-1));
        ShiftDownCommand = new Command(() => Shift(1));
    }

    public int Number { get; }

    public string Name => $"Set list {Number}";

    /// <summary>The set list's folder; null until a location is connected.</summary>
    public string FolderPath { get; private set; }

    public string DataDir => Path.Combine(FolderPath, "DATA");

    public string WavDir => Path.Combine(FolderPath, "WAVE");

    public ObservableCollection<RcSetListEntry> Items { get; } = new();

    public RcSetListEntry SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged();
        }
    }

    public ICommand PasteCommand { get; }
    public ICommand LoadSetListCommand { get; }
    public ICommand LoadSelectedCommand { get; }
    public ICommand RenameCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand DeleteAllCommand { get; }
    public ICommand ReindexCommand { get; }
    public ICommand ShiftUpCommand { get; }
    public ICommand ShiftDownCommand { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Reads the set list kept in the location: one entry per memory, the copy with the higher count.</summary>
    public void Load(string location)
    {
        FolderPath = Path.Combine(location, "SETLIST" + Number);
        Reload();
    }

    private void Reload(int selectNumber = 0)
    {
        Items.Clear();
        if (!Directory.Exists(DataDir)) return;
        var versions = new RcFileVersionInfo();
        versions.GetFileVersionInfo(DataDir);
        foreach (var fileName in versions.MemoryFileNames)
            Items.Add(new RcSetListEntry(this, fileName));
        SelectedItem = Items.FirstOrDefault(i => i.MemoryId + 1 == selectNumber);
    }

    /// <summary>Takes the entry off the list and, when asked, deletes its A and B files and its WAVs.</summary>
    public Task DeleteItem(RcSetListEntry item, bool deleteFiles)
    {
        Items.Remove(item);
        if (deleteFiles)
        {
            foreach (var file in new[] { item.FileNameA, item.FileNameB })
                if (File.Exists(file)) File.Delete(file);
            foreach (var folder in TrackFolders(item.WavDir, item.MemoryId + 1))
                Directory.Delete(folder, true);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Copies the memories whose files the text names, one path a line as the memory list copies
    /// them, to the end of the list: both files of each and its WAVs.
    /// </summary>
    internal async Task Paste(string clipText)
    {
        if (FolderPath == null || string.IsNullOrEmpty(clipText)) return;
        var number = Items.Count == 0 ? 0 : Items.Max(i => i.MemoryId + 1);
        foreach (var fileName in clipText.Split('\n').Select(f => f.Trim()).Where(File.Exists))
        {
            number++;
            // MEMORYnnnA.RC0 in DATA: its pair is MEMORYnnnB.RC0, its WAVs are in WAVE/nnn_t beside DATA.
            var stem = fileName[..^5];
            Directory.CreateDirectory(DataDir);
            foreach (var file in new[] { stem + "A.RC0", stem + "B.RC0" }.Where(File.Exists))
                File.Copy(file, Path.Combine(DataDir, $"MEMORY{number:000}{file[^5..]}"), true);
            var sourceWavDir = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(fileName))!, "WAVE");
            foreach (var folder in TrackFolders(sourceWavDir, int.Parse(Path.GetFileName(stem)[6..])))
                CommonObjectService.CopyDirectory(folder, Path.Combine(WavDir, $"{number:000}{folder[^2..]}"), false, true);
        }
        await MainThread.InvokeOnMainThreadAsync(() => Reload(number));
    }

    /// <summary>Replaces the device's memories from its selected one on with the entries' files.</summary>
    private Task LoadIntoDevice(IEnumerable<RcSetListEntry> entries)
    {
        var drive = CommonObjectService.ViewModel.ConnectedDrive;
        var files = string.Join("\n", entries.Where(e => e != null).Select(e => e.FileName));
        return drive.PasteLocations(drive.SelectedMemoryLocation, files, "setlist");
    }

    private async Task Rename()
    {
        var item = SelectedItem;
        if (item == null) return;
        var name = await DialogService.DisplayPromptAsync(LocalizationResourceManager.Instance.GetString("SETLISTMANAGER_MENU_RENAME"),
            item.MemoryName, maxLength: 16, initialValue: item.Name.Trim());
        if (name == null) return;
        item.Name = name;
        await item.Save();
    }

    /// <summary>Numbers the entries 1, 2, 3... in list order, closing the gaps that deletes leave.</summary>
    private void Reindex()
    {
        var selected = SelectedItem == null ? 0 : Items.IndexOf(SelectedItem) + 1;
        var index = 0;
        foreach (var item in Items.ToList())
            Renumber(item.MemoryId + 1, ++index);
        Reload(selected);
    }

    /// <summary>Swaps the selected entry's number with its neighbour's, so the two change places.</summary>
    private void Shift(int direction)
    {
        var index = SelectedItem == null ? -1 : Items.IndexOf(SelectedItem);
        if (index < 0 || index + direction < 0 || index + direction >= Items.Count) return;
        int number = SelectedItem.MemoryId + 1, other = Items[index + direction].MemoryId + 1;
        Renumber(number, 0);
        Renumber(other, number);
        Renumber(0, other);
        Reload(other);
    }

    /// <summary>Moves a memory's files and WAV folders from one number to another.</summary>
    private void Renumber(int from, int to)
    {
        if (from == to) return;
        foreach (var letter in new[] { "A", "B" })
        {
            var file = Path.Combine(DataDir, $"MEMORY{from:000}{letter}.RC0");
            if (File.Exists(file)) File.Move(file, Path.Combine(DataDir, $"MEMORY{to:000}{letter}.RC0"));
        }
        foreach (var folder in TrackFolders(WavDir, from))
            Directory.Move(folder, Path.Combine(WavDir, $"{to:000}{folder[^2..]}"));
    }

    /// <summary>The memory's track folders nnn_t in a WAVE folder.</summary>
    private static string[] TrackFolders(string wavDir, int number) =>
        wavDir != null && Directory.Exists(wavDir) ? Directory.GetDirectories(wavDir, $"{number:000}_?") : Array.Empty<string>();

    public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The set manager: set lists kept in SETLISTn folders of the connected location, from its own menus.</summary>
public class SetListTests : IClassFixture<ConnectedFolder>
{
    private readonly ConnectedFolder _folder;
    private readonly MainViewModel _viewModel;

    public SetListTests(ConnectedFolder folder)
    {
        _folder = folder;
        _viewModel = folder.Services.GetRequiredService<MainViewModel>();
        _viewModel.NavigateCommand.Execute("SetManagerPage");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("SetManagerPage"));
    }

    /// <summary>Chooses the n-th menu item that shows the key's text: the n-th set list's (the memory list's menu has its own texts).</summary>
    private static void Menu(string key, int n = 1) => HostPlatform.Execute($"click {LocalizationResourceManager.Instance.GetString(key)} {n}");

    private static void Select(RcSetList setList, int index) =>
        HostPlatform.RunOnUi(() => { setList.SelectedItem = setList.Items[index]; return Task.CompletedTask; });

    /// <summary>Answers the question that loading into the device asks.</summary>
    private static void AnswerYes()
    {
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("setlist location"));
        HostPlatform.Execute("click yes");
    }

    private string SetListData(int number) => Path.Combine(_folder.Roland, "SETLIST" + number, "DATA");

    [Fact]
    public void AMemoryAddedToASetListLoadsBackIntoTheDeviceElsewhere()
    {
        var shown = HostPlatform.Show();
        Assert.Contains("Label Text=\"MEMORY099\"", shown);
        Assert.All(Enumerable.Range(1, 10), n => Assert.Contains($"Text=\"Set list {n}\"", shown));

        // Memory 1 (two WAVs) is copied from the memory list and pasted into set list 1.
        HostPlatform.Execute($"click {_folder.Memory(1)}");
        Menu("SETLISTMANAGER_MENU_COPY_LOCATION");
        ConnectedFolder.Until(() => HostPlatform.RunOnUi(() => Clipboard.Default.GetTextAsync()) == _folder.Memory(1).FileName);
        Menu("SETLISTMANAGER_MENU_PASTE_LOCATION", 1);
        ConnectedFolder.Until(() => _viewModel.SetList1.Items.Count == 1);
        Assert.True(File.Exists(Path.Combine(SetListData(1), "MEMORY001A.RC0")) && File.Exists(Path.Combine(SetListData(1), "MEMORY001B.RC0")));
        Assert.True(File.Exists(Path.Combine(_folder.Roland, "SETLIST1", "WAVE", "001_2", "001_2.WAV")));
        Assert.Contains("01 MEMORY001", HostPlatform.Show());

        // Loaded at memory 5: its XML and WAVs are the set list's.
        HostPlatform.Execute($"click {_folder.Memory(5)}");
        Menu("SETLISTMANAGER_MENU_LOAD_SETLIST", 1);
        AnswerYes();
        ConnectedFolder.Until(() => _folder.Memory(5).Name.Trim() == "MEMORY001" && Directory.GetFiles(Path.Combine(_folder.Roland, "WAVE", "005_2")).Length == 1);
    }

    [Fact]
    public void PasteRenameShiftDeleteReindexLoadSelectedAndDeleteAll()
    {
        var setList = _viewModel.SetList4;
        HostPlatform.RunOnUi(() => Clipboard.Default.SetTextAsync(string.Join("\n", new[] { 2, 3, 4 }.Select(m => _folder.Memory(m).FileName))));
        Menu("SETLISTMANAGER_MENU_PASTE_LOCATION", 4);
        ConnectedFolder.Until(() => setList.Items.Count == 3);
        Assert.Equal(new[] { "MEMORY001A.RC0", "MEMORY001B.RC0", "MEMORY002A.RC0", "MEMORY002B.RC0", "MEMORY003A.RC0", "MEMORY003B.RC0" },
            Directory.GetFiles(SetListData(4)).Select(Path.GetFileName).Order());

        // The second entry is renamed in its file, then shifted up to the first place; the last one can't go down.
        Select(setList, 1);
        Menu("SETLISTMANAGER_MENU_RENAME", 4);
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("Entry Text=\"MEMORY003\""));
        HostPlatform.Execute("enter MEMORY003 SONG");
        ConnectedFolder.Until(() => ConnectedFolder.Fragment(File.ReadAllText(setList.Items[1].FileName), "<NAME>", "</NAME>").Contains(">83<"));
        Menu("SETLISTMANAGER_MENU_SHIFT_UP", 4);
        Assert.Equal(new[] { "SONG", "MEMORY002", "MEMORY004" }, setList.Items.Select(i => i.Name));
        Assert.Equal("01", setList.SelectedItem.MemoryNumber);
        Select(setList, 2);
        Menu("SETLISTMANAGER_MENU_SHIFT_DOWN", 4);
        Assert.Equal("MEMORY004", setList.Items[2].Name);

        // A deleted entry leaves a gap that reindexing closes.
        Select(setList, 1);
        Menu("SETLISTMANAGER_MENU_DELETE", 4);
        Assert.False(File.Exists(Path.Combine(SetListData(4), "MEMORY002A.RC0")));
        Menu("SETLISTMANAGER_MENU_REINDEX_LIST", 4);
        Assert.Equal(new[] { "01", "02" }, setList.Items.Select(i => i.MemoryNumber));
        Assert.Equal("MEMORY004", setList.Items[1].Name);
        Assert.False(File.Exists(Path.Combine(SetListData(4), "MEMORY003A.RC0")));

        // The selected entry alone goes into the device's selected memory.
        HostPlatform.Execute($"click {_folder.Memory(10)}");
        Select(setList, 0);
        Menu("SETLISTMANAGER_MENU_LOAD_SELECTED", 4);
        AnswerYes();
        ConnectedFolder.Until(() => _folder.Memory(10).Name.Trim() == "SONG");
        Assert.Equal("MEMORY011", _folder.Memory(11).Name.Trim());

        Menu("SETLISTMANAGER_MENU_DELETE_ALL", 4);
        ConnectedFolder.Until(() => setList.Items.Count == 0);
        Assert.Empty(Directory.GetFiles(SetListData(4)));
    }

    /// <summary>On load each entry is checked: a copy without its closing tags is replaced by its intact pair.</summary>
    [Fact]
    public void ACorruptEntryIsMendedFromItsPairOnLoad()
    {
        var data = Directory.CreateDirectory(SetListData(3)).FullName;
        var b = File.ReadAllText(_folder.Memory(6).FileNameB);
        File.WriteAllText(Path.Combine(data, "MEMORY001B.RC0"), b);
        File.WriteAllText(Path.Combine(data, "MEMORY001A.RC0"), b.Replace("<count>0001</count>", "<count>0002</count>").Replace("</tfx>", "</tf>"));
        HostPlatform.RunOnUi(() => { _viewModel.UpdateSetListConnectedDrive(_folder.Roland); return Task.CompletedTask; });
        ConnectedFolder.Until(() => _viewModel.SetList3.Items.Count == 1 && File.ReadAllText(Path.Combine(data, "MEMORY001A.RC0")) == b);
    }
}

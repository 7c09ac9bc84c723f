/*
 * Drives the memory page's compare menu and the home page's documentation button on a shared
 * folder whose memory 2 was edited, then reads back the workbook the program asked the platform to
 * open. Each test empties the list of opened paths, acts on the UI thread and polls for a path
 * naming the workbook kind before loading its first sheet with ClosedXML. The shared view model's
 * settings are restored after use, since every test of the class sees the same fixture.
 */
using ClosedXML.Excel;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;

namespace RC600_Editor.Tests;

/// <summary>A stand-in looper folder whose memory 2 has another tempo (95.5) than the rest (120).</summary>
public class DocumentFolder : ConnectedFolder, IAsyncLifetime
{
    /// <summary>
    /// Both files of memory 2 in the data folder passed to the callback are rewritten so the tag
    /// reads 955 instead of 1200; every other memory keeps the source value.
    /// </summary>
    Task IAsyncLifetime.InitializeAsync() => ConnectAsync(data =>
    {
        foreach (var file in new[] { "MEMORY002A.RC0", "MEMORY002B.RC0" }.Select(f => Path.Combine(data, f)))
            File.WriteAllText(file, File.ReadAllText(file).Replace("<A>1200</A>", "<A>955</A>"));
    });
}

/// <summary>The compare and documentation workbooks, from the memory page's menu and the home page.</summary>
public class DocumentTests : IClassFixture<DocumentFolder>
{
    private readonly DocumentFolder _folder;
    private readonly MainViewModel _viewModel;

    public DocumentTests(DocumentFolder folder)
    {
        _folder = folder;
        _viewModel = folder.Services.GetRequiredService<MainViewModel>();
        // The opened-paths list outlives a test, so it is emptied under its lock; otherwise
        // Workbook could return a workbook an earlier test produced.
        lock (HostPlatform.Opened) HostPlatform.Opened.Clear();
    }

    private static void Navigate(MainViewModel viewModel, string route)
    {
        viewModel.NavigateCommand.Execute(route);
        // Polls the screen dump until it names the route, so later lookups find the page in place.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains(route));
    }

    private static string Text(string key) => LocalizationResourceManager.Instance.GetString(key);

    /// <summary>Selects the memory, then chooses the item of the memory list's compare menu.</summary>
    private void Compare(string key, int memory = 0)
    {
        // A memory of 0 keeps the current selection, which is what Remove, Run and Clear All act
        // on.
        if (memory > 0) _folder.Select(memory);
        HostPlatform.RunOnUi(() =>
        {
            var page = _folder.Services.GetRequiredService<MemoryPage>();
            // Items are matched by their localized text; if a resource text changes, Single
            // throws.
            var menu = (MenuFlyout)FlyoutBase.GetContextFlyout(page.FindByName<Element>("memoryCollectionContentView"));
            var compare = menu.OfType<MenuFlyoutSubItem>().Single(i => i.Text == Text("MEMORYEDITOR_MENU_COMPARE"));
            ((IMenuItemController)compare.OfType<MenuFlyoutItem>().Single(i => i.Text == Text(key))).Activate();
            return Task.CompletedTask;
        });
    }

    /// <summary>The workbook the launcher was asked to open, once it is: its sheet's used cells, by row.</summary>
    private static List<List<string>> Workbook(string kind)
    {
        string path = null;
        // Takes the latest path that contains the kind as a separate word, captured through the
        // closure.
        ConnectedFolder.Until(() => (path = HostPlatform.Opened.LastOrDefault(o => o.Contains($" {kind} "))) != null);
        Assert.EndsWith(".xlsx", path);
        using var workbook = new XLWorkbook(path);
        // Each row runs from column 1 to its own last used cell, so rows differ in length and
        // blank cells inside a row come back as empty strings.
        return workbook.Worksheet(1).RowsUsed().Select(r => r.Cells(1, r.LastCellUsed().Address.ColumnNumber).Select(c => c.GetString()).ToList()).ToList();
    }

    [Fact]
    public void CompareListsTheFirstMemorysValuesAgainstTheOthersAndMarksWhatDiffers()
    {
        Navigate(_viewModel, "MemoryPage");
        Compare("MEMORYEDITOR_MENU_ADD", 2);
        Compare("MEMORYEDITOR_MENU_SET_FIRST", 1);
        Compare("MEMORYEDITOR_MENU_ADD", 3);
        // Memory 3 is still selected, so Remove takes it out, leaving 1 then 2 with 1 first.
        Compare("MEMORYEDITOR_MENU_REMOVE");
        Assert.Equal(new[] { _folder.Memory(1), _folder.Memory(2) }, _folder.Drive.CompareRcFiles);
        Compare("MEMORYEDITOR_MENU_RUN");

        var rows = Workbook("compare");
        Assert.Equal(new[] { "Group", "Section", "Parameter", _folder.Memory(1).StringName, _folder.Memory(2).StringName, "=" },
            rows.Single(r => r[0].Trim() == "Group").Select(c => c.Trim()));
        var values = rows.SkipWhile(r => r[0].Trim() != "Group").Skip(1).ToList();
        // One value row for each value in all of memory 1's section groups.
        Assert.Equal(_folder.Memory(1).SectionGroups.Sum(g => g.Sections.Sum(s => s.AllValues.Count())), values.Count);
        // The tempo differs, and the measure length the model keeps with it.
        Assert.Equal(new[] { "Tempo|120|95.5|No", "Measure Length|88200|110827|No" },
            values.Where(r => r[5] != "Yes").Select(r => string.Join("|", r.Skip(2))));
        Assert.All(values.Where(r => r[5] == "Yes"), r => Assert.Equal(r[3], r[4]));

        Compare("MEMORYEDITOR_MENU_CLEAR_ALL");
        Assert.Empty(_folder.Drive.CompareRcFiles);
    }

    [Fact]
    public void CompareOfOneMemoryListsItsValuesAlone()
    {
        Navigate(_viewModel, "MemoryPage");
        Compare("MEMORYEDITOR_MENU_CLEAR_ALL");
        Compare("MEMORYEDITOR_MENU_ADD", 2);
        Compare("MEMORYEDITOR_MENU_RUN");

        var rows = Workbook("compare");
        Assert.Equal(new[] { "Group", "Section", "Parameter", _folder.Memory(2).StringName },
            rows.Single(r => r[0].Trim() == "Group").Select(c => c.Trim()));
        // With one memory there is no equality column, so the tempo row ends at that memory's
        // value.
        Assert.Contains(rows, r => r.Count > 3 && r[2] == "Tempo" && r[3] == "95.5" && r.Count == 4);
    }

    /// <summary>Generates the documentation from the home page; its rows, from the header's on.</summary>
    private static List<List<string>> Documentation()
    {
        // Cleared again because the basket test generates twice and must read the second workbook.
        lock (HostPlatform.Opened) HostPlatform.Opened.Clear();
        HostPlatform.Execute("click generateDocumentationButton");
        return Workbook("documentation").SkipWhile(r => r[0] != Text("GENERAL_TERM_MEMORY_ID")).ToList();
    }

    [Fact]
    public void DocumentationListsEachMemorysNameAndTempoOrOnlyTheBasketValues()
    {
        Navigate(_viewModel, "HomePage");
        var rows = Documentation();
        // A header row plus one row for each of the 99 memories.
        Assert.Equal(100, rows.Count);
        int name = rows[0].IndexOf(Text("GENERAL_TERM_MEMORY_NAME")), bpm = rows[0].IndexOf(Text("GENERAL_TERM_BPM"));
        Assert.Equal(Enumerable.Range(1, 99).Select(m => _folder.Memory(m).Name), rows.Skip(1).Select(r => r[name]));
        Assert.Equal(["120", "95.5", "120"], rows.Skip(1).Take(3).Select(r => r[bpm]));

        // Basket only: the id, the name and the basket's tempo; no rhythm or effect details.
        var tempo = _folder.Select(1).AllValues.First(v => v.DisplayName == "Tempo");
        _viewModel.AddBasketValue(tempo);
        // The finally block restores the flag and empties the basket even when an assertion fails,
        // since the view model is shared by the class's tests.
        _viewModel.DocumentBasketOnly = true;
        try
        {
            rows = Documentation();
            Assert.Equal([Text("GENERAL_TERM_MEMORY_ID"), Text("GENERAL_TERM_MEMORY_NAME"), tempo.Key], rows[0].Take(3));
            Assert.DoesNotContain(Text("GENERAL_TERM_BPM"), rows[0]);
            Assert.Equal(["120", "95.5"], rows.Skip(1).Take(2).Select(r => r[2]));
        }
        finally
        {
            _viewModel.DocumentBasketOnly = false;
            _viewModel.MemoryManagerSettings.BasketValues.Clear();
        }
    }
}

using MauiHost;
using RC600_Editor.Classes;
using RC600_Editor.Dialogs;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The program's questions, answered through the host as a user would.</summary>
public class DialogTests
{
    /// <summary>
    /// Opens a dialog on the UI thread, plays the lines, and returns what the caller gets and the
    /// screen as it showed before the first line.
    /// </summary>
    private static (T Answer, string Shown) Answer<T>(Func<Task<T>> open, params string[] lines)
    {
        StartTests.Start();
        Task<T> asked = null;
        HostPlatform.RunOnUi(() => { asked = open(); return Task.CompletedTask; });
        var shown = HostPlatform.Execute("show");
        foreach (var line in lines)
            HostPlatform.Execute(line);
        Assert.True(asked.Wait(5000), HostPlatform.Show());
        return (asked.Result, shown);
    }

    /// <summary>A looper folder that holds memories 1 to 3 only (a full one takes seconds to connect).</summary>
    private static string ThreeMemories()
    {
        var roland = Rc600Device.Rc600Folder.Create(Path.Combine(Path.GetTempPath(), "rc600-dialog-" + Guid.NewGuid().ToString("N")));
        foreach (var file in Directory.GetFiles(Path.Combine(roland, "DATA"), "MEMORY0*.RC0").Where(f => string.CompareOrdinal(Path.GetFileName(f), "MEMORY004") > 0))
            File.Delete(file);
        return roland;
    }

    [Fact]
    public void AlertAnswersYesOrNo()
    {
        var yes = Answer(() => DialogService.DisplayAlert("Delete track?", "Track 1 goes.", "Yes", "No"), "click Yes");
        Assert.True(yes.Answer);
        Assert.Contains("Track 1 goes.", yes.Shown);
        Assert.False(Answer(() => DialogService.DisplayAlert("Delete track?", "Track 1 goes.", "Yes", "No"), "click No").Answer);
    }

    [Fact]
    public void PromptGivesTheTypedTextOrNullWhenCancelled()
    {
        Assert.Equal("Loop 2", Answer(() => DialogService.DisplayPromptAsync("Rename", "New name:", initialValue: "Loop1"), "enter Loop1 Loop 2").Answer);
        Assert.Null(Answer(() => DialogService.DisplayPromptAsync("Rename", "New name:", initialValue: "Loop1"), "click Cancel").Answer);
    }

    [Fact]
    public void ActionSheetGivesTheChosenButtonOrNull()
    {
        Assert.Equal("MIDI", Answer(() => DialogService.DisplayActionSheet("Export", "Export as", "Cancel", "WAV", "MIDI"), "click MIDI").Answer);
        Assert.Null(Answer(() => DialogService.DisplayActionSheet("Export", "Export as", "Cancel", "WAV", "MIDI"), "click Cancel").Answer);
    }

    /// <summary>As the drum editor shows a rhythm file's information: content only, one Close button.</summary>
    [Fact]
    public void ContentDialogShowsItsContentAndCloses()
    {
        ContentDialog dialog = null;
        var closed = Answer(async () =>
        {
            dialog = new ContentDialog { ShowFooter = true, ShowAcceptButton = false, ShowDeclineButton = true, DeclineButtonText = "Close",
                HeaderTitle = "Rhythm File Information", DialogContent = new Label { Text = "Tracks: 12" } };
            await DialogService.ShowPopupAsync(dialog);
            return dialog.Result;
        }, "click Close");
        Assert.Contains("Tracks: 12", closed.Shown);
        Assert.Contains("Rhythm File Information", closed.Shown);
        Assert.False(closed.Answer);
    }

    /// <summary>As RcFile asks a track's tempo: a suggested row chosen and accepted, or an empty entry that can't be.</summary>
    [Fact]
    public void BpmPickerGivesTheChosenRowOrNothing()
    {
        StartTests.Start();
        var path = Path.Combine(Path.GetTempPath(), "rc600-bpm-2s.wav");
        using (var wav = new NAudio.Wave.WaveFileWriter(path, new NAudio.Wave.WaveFormat(44100, 16, 2)))
            wav.Write(new byte[44100 * 4 * 2], 0, 44100 * 4 * 2);
        BpmPickerDialog dialog = null;
        Task<bool> Open() => HostPlatform.RunOnUi(() =>
        {
            dialog = new BpmPickerDialog { HeaderTitle = "Loop1", Tempo = 100, BindingContext = new WavInfo(path), MemoryTimeSignature = new TimeSignature(4, 4) };
            return Task.FromResult(DialogService.ShowPopupAsync(dialog).ContinueWith(t => true));
        });

        var chosen = Open();
        HostPlatform.Execute("click 120 bpm for 1 measures (4/4)");
        HostPlatform.Execute("click ACCEPT");
        Assert.True(chosen.Wait(5000));
        Assert.Equal(120, dialog.ManualBpm);
        Assert.Equal(120, Assert.IsType<BpmInfo>(dialog.SelectedItem).Bpm);

        var declined = Open();
        Assert.DoesNotContain("ACCEPT", HostPlatform.Execute("enter 100.0"));
        HostPlatform.Execute("click Cancel");
        Assert.True(declined.Wait(5000));
        Assert.Equal(-1, dialog.ManualBpm);
    }

    /// <summary>The connection history from the home page: remove takes a path out, a row click connects to it, and the list lasts to the next start.</summary>
    [Fact]
    public void ConnectionHistoryRowIsChosenOrRemovedAndKept()
    {
        var vm = StartTests.Start().Handler.MauiContext.Services.GetRequiredService<MainViewModel>();
        var roland = ThreeMemories();
        vm.ConnectionHistory.Clear();
        vm.ConnectionHistory.Add("/media/RC600");
        vm.ConnectionHistory.Add(roland);
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("HomePage"));

        HostPlatform.Execute("click selectFromHistoryButton");
        HostPlatform.Execute("click remove");
        Assert.Equal(new[] { roland }, vm.ConnectionHistory);
        HostPlatform.Execute($"click {roland}");
        ConnectedFolder.Until(() => vm.ConnectedDrive?.MemoryCollection.Count == 3);

        Assert.Equal(new[] { roland }, StartTests.Start().Handler.MauiContext.Services.GetRequiredService<MainViewModel>().ConnectionHistory);
    }

    /// <summary>The memory picker (nothing in the program opens it): a clicked memory's name or a typed one is accepted, or the pick is declined.</summary>
    [Fact]
    public void MemoryPickerGivesTheChosenMemoryOrCancels()
    {
        var services = StartTests.Start().Handler.MauiContext.Services;
        var roland = ThreeMemories();
        Assert.True(HostPlatform.RunOnUi(() => services.GetRequiredService<IHardwareConnectionService>().ConnectAsync(roland)));
        Task<BpmResult> Open() => HostPlatform.RunOnUi(() => Task.FromResult(new MemoryPickerDialog().ShowAsync()));

        var chosen = Open();
        Assert.Contains("Entry Text=\"MEMORY003\"", HostPlatform.Execute("click MEMORY003 (03)"));
        HostPlatform.Execute("click ACCEPT");
        Assert.True(chosen.Wait(5000));
        Assert.Equal(("MEMORY003", false), (chosen.Result.Value, chosen.Result.IsCancelled));

        // A typed name is cut to the device's 12 characters, trimmed, and kept to what NAME holds.
        var typed = Open();
        HostPlatform.Execute("enter MEMORY001 Über den Wald");
        HostPlatform.Execute("click ACCEPT");
        Assert.True(typed.Wait(5000));
        Assert.Equal("?ber den Wal", typed.Result.Value);

        var declined = Open();
        HostPlatform.Execute("click DECLINE");
        Assert.True(declined.Wait(5000));
        Assert.True(declined.Result.IsCancelled);
    }

    /// <summary>The restore-options dialog offers Restore only once both folders exist, and hands its options on.</summary>
    [Fact]
    public void RestoreOptionsNeedBothFoldersAndAreHandedOn()
    {
        var source = Directory.CreateTempSubdirectory("rc600-src").FullName;
        var target = Directory.CreateTempSubdirectory("rc600-dst").FullName;
        WavStudioEditWavDialog dialog = null;
        var declined = Answer(async () =>
        {
            await DialogService.ShowPopupAsync(dialog = new WavStudioEditWavDialog { SourceFolder = source });
            return dialog.Result;
        }, "click Cancel");
        Assert.DoesNotContain("SfButton Text=\"Restore\"", declined.Shown);
        Assert.False(declined.Answer);

        Assert.True(Answer(async () =>
        {
            await DialogService.ShowPopupAsync(dialog = new WavStudioEditWavDialog { SourceFolder = source, TargetFolder = target });
            return dialog.Result;
        }, "click Restore").Answer);
        Assert.Equal((source, target), (dialog.Options.SourceFolder, dialog.Options.TargetFolder));
    }
}

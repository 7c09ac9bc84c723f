using MauiHost;
using RC600_Editor.Dialogs;
using RC600_Editor.Services;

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
}

/*
 * Builds an SfPopup on the host's UI thread and shows it, then checks the host's rendered page:
 * the popup's message appears, and accepting runs its command and closes it.
 */
using MauiHost;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Tests;

public class SyncfusionViewTests
{
    [Fact]
    public void OpenPopupShowsOverThePageAndClosesOnItsAcceptButton()
    {
        StartTests.Start();
        var accepted = false;
        var popup = HostPlatform.RunOnUi(() => Task.FromResult(new SfPopup
        {
            HeaderTitle = "Delete WAVs",
            Message = "Delete all track WAVs?",
            AcceptButtonText = "Delete",
            AcceptCommand = new Command(() => accepted = true),
        }));

        HostPlatform.RunOnUi(() => { popup.Show(); return Task.CompletedTask; });
        Assert.Contains("Delete all track WAVs?", HostPlatform.Execute("show"));

        // The click finds the button by its AcceptButtonText, Delete.
        Assert.DoesNotContain("Delete all track WAVs?", HostPlatform.Execute("click Delete"));
        Assert.True(accepted);
        Assert.False(popup.IsOpen);
    }
}

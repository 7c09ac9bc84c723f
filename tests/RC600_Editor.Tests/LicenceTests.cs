/*
 * Starts the program with no stored licence, goes from the demo home page to the about page and
 * drives the key and e-mail fields and the unlock and lock buttons, checking notifications, demo
 * mode and SecureStorage. A second class runs file-writing jobs on a shared folder in demo mode
 * and checks each is refused with its message and leaves the files untouched. Every check polls
 * until the expected message arrives.
 */
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The licence on the about page; the licence server here refuses every check.</summary>
public class LicenceTests
{
    /// <summary>
    /// Read on the UI thread; a key that was never written comes back null.
    /// </summary>
    private static string Stored(string key) => HostPlatform.RunOnUi(() => SecureStorage.Default.GetAsync(key));

    /// <summary>Starts the program and opens the about page; returns what the notifications said.</summary>
    private static (MainViewModel, List<string>) OpenAboutPage()
    {
        // No licence is stored when the program starts.
        HostPlatform.Install(StartTests.DataFolder);
        HostPlatform.RunOnUi(() => { SecureStorage.Default.RemoveAll(); return Task.CompletedTask; });
        var services = StartTests.Start().Handler!.MauiContext!.Services;
        var said = new List<string>();
        // Subscribed before any action, so every message of the test is caught.
        services.GetRequiredService<INotificationService>().NotificationSent += (_, e) => said.Add(e.Message);
        // The home page, in demo mode, leads to the about page.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#demoModeLabel"));
        HostPlatform.Execute("click clickToUnlockButton");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#licenceKey"));
        return (services.GetRequiredService<MainViewModel>(), said);
    }

    [Fact]
    public void ATypedKeyIsRefusedAndLockClearsIt()
    {
        var (viewModel, said) = OpenAboutPage();
        HostPlatform.Execute("enter licenceKey KEY-1234");
        HostPlatform.Execute("enter licenceUser buyer@mail.example");
        HostPlatform.Execute("click unlockButton");
        ConnectedFolder.Until(() => said.Any(m => m.Contains("disabled in demo mode")));

        Assert.Contains(said, m => m.StartsWith("License validation network request failed"));
        Assert.True(viewModel.IsDemoMode);
        Assert.Contains("#demoModeLabel", HostPlatform.Show());
        // A refused check still stores the typed key, but neither the enabled flag nor a check
        // date.
        Assert.Equal("KEY-1234", Stored("license_key"));
        Assert.Null(Stored("license_enabled"));
        Assert.Null(Stored("license_check_date"));

        HostPlatform.Execute("click lockButton");
        ConnectedFolder.Until(() => said.Contains("License has been removed successfully"));
        Assert.DoesNotContain("KEY-1234", HostPlatform.Show());
        Assert.Null(Stored("license_key"));
        Assert.Null(Stored("user_email"));
        // Lock removes key and e-mail and writes the enabled flag as the text False.
        Assert.Equal("False", Stored("license_enabled"));
        Assert.True(viewModel.IsDemoMode);
    }

    [Fact]
    public void AnEmptyKeyOrEMailIsRefusedBeforeAnyRequest()
    {
        var (viewModel, said) = OpenAboutPage();
        HostPlatform.Execute("enter licenceKey KEY-1234");
        // The first attempt has a key but no e-mail, the second a key of only a space; each is
        // refused.
        HostPlatform.Execute("click unlockButton");
        HostPlatform.Execute("enter licenceKey  ");
        HostPlatform.Execute("enter licenceUser buyer@mail.example");
        HostPlatform.Execute("click unlockButton");
        ConnectedFolder.Until(() => said.Count(m => m.Contains("disabled in demo mode")) >= 2);

        // Neither attempt reaches the server, and nothing is stored.
        Assert.DoesNotContain(said, m => m.Contains("network request"));
        Assert.Null(Stored("license_key"));
        Assert.Null(Stored("user_email"));
        Assert.True(viewModel.IsDemoMode);
    }
}

/// <summary>The jobs that write files refuse while the program is in demo mode.</summary>
public class DemoGateTests : IClassFixture<ConnectedFolder>
{
    private readonly ConnectedFolder _folder;

    public DemoGateTests(ConnectedFolder folder) => _folder = folder;

    /// <summary>Runs the job, confirms it where it asks, and returns what the program said.</summary>
    private string Refused(Action run, bool confirm = false)
    {
        var viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        // The message is cleared first, so the wait sees only this job's reply.
        HostPlatform.RunOnUi(() => { viewModel.NotificationMessage = null; run(); return Task.CompletedTask; });
        if (confirm)
        {
            // Jobs that ask first show a Yes button, and the gate refuses only after it is
            // clicked.
            ConnectedFolder.Until(() => HostPlatform.Show().Contains("Text=\"Yes\""));
            HostPlatform.Execute("click Yes");
        }
        ConnectedFolder.Until(() => viewModel.NotificationMessage is not null);
        return viewModel.NotificationMessage;
    }

    [Fact]
    public void UpdateTargetsSyncPushAndSavingARhythmTrackRefuse()
    {
        var viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        Assert.True(viewModel.IsDemoMode);
        _folder.Select(1);
        var settings = viewModel.MemoryManagerSettings;
        settings.ActionTargets = "2";
        // Read beforehand so the test can show the target file is unchanged.
        var target = File.ReadAllText(_folder.Memory(2).FileName);

        // The memory manager's update and sync push.
        Assert.Equal("Update targets is disabled when in demo mode.", Refused(() => settings.UpdateTargetsCommand.Execute(null)));
        Assert.Equal(target, File.ReadAllText(_folder.Memory(2).FileName));
        Assert.Equal("Update targets is disabled when in demo mode.", Refused(() => settings.SyncPushCommand.Execute(null), confirm: true));

        // The rhythm editor's single-track save.
        var rhythm = _folder.Drive.RhythmEditor;
        var before = File.ReadAllBytes(rhythm.RhythmFileName);
        Assert.Equal("Demo mode: Saving tracks is disabled.", Refused(() => rhythm.SaveTrackCommand.Execute(rhythm.Tracks[0])));
        Assert.Equal(before, File.ReadAllBytes(rhythm.RhythmFileName));
    }
}

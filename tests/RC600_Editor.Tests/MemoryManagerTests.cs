/*
 * The memory manager page is tested here through HostPlatform clicks and entries. These tests
 * check for the view model's NotificationMessage or for the text of an alert. MemoryManagerTests
 * starts the program itself and keeps the service provider in the static _services field.
 * ViewModel, Open, Notified and Alerted all read that field. The using static line lets
 * MemoryManagerConnectedTests reuse those helpers. Its constructor points _services at its
 * ConnectedFolder's services and opens the page. Because the class fixture is shared, every test
 * in that class works on the same connected folder and the same settings object.
 */
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;
using static RC600_Editor.Tests.MemoryManagerTests;

namespace RC600_Editor.Tests;

/// <summary>The memory manager through its page, from the program's start.</summary>
public class MemoryManagerTests
{
    /// <summary>
    /// Whichever ran last sets the helpers' target: Start, or a connected test's constructor.
    /// </summary>
    internal static IServiceProvider _services;
    internal static MainViewModel ViewModel => _services.GetRequiredService<MainViewModel>();

    /// <summary>
    /// Start returns the program's window, and its handler's MauiContext holds the service
    /// provider.
    /// </summary>
    private static void Start() => _services = StartTests.Start().Handler.MauiContext.Services;

    /// <summary>Navigates to the memory manager (from another page) and waits until its ticks are bound to the settings.</summary>
    internal static void Open()
    {
        var page = _services.GetRequiredService<MemoryManagerPage>();
        // Open waits for the page's BindingContext to be the current settings object. After the
        // settings are replaced, the wait only ends once the page is bound to the new one.
        ViewModel.NavigateCommand.Execute("AboutPage");
        ViewModel.NavigateCommand.Execute("MemoryManagerPage");
        ConnectedFolder.Until(() => page.BindingContext == ViewModel.MemoryManagerSettings && HostPlatform.Show().Contains("MemoryManagerPage"));
    }

    /// <summary>Clicks the page's button and waits for the notification it answers with.</summary>
    internal static void Notified(string button, string message)
    {
        // Clearing the message first means a message that repeats the previous one is still seen
        // as new.
        ViewModel.NotificationMessage = null;
        HostPlatform.Execute($"click {button}");
        ConnectedFolder.Until(() => ViewModel.NotificationMessage == message, 5);
    }

    /// <summary>Clicks the page's button, waits for the alert and answers it.</summary>
    internal static void Alerted(string button, string message, string answer)
    {
        HostPlatform.Execute($"click {button}");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains(message), 5);
        HostPlatform.Execute($"click {answer}");
    }

    [Fact]
    public void PageShowsItsSectionsAndKeepsItsTicksBetweenStarts()
    {
        Start();
        // Removing the saved settings makes the page start from its defaults.
        File.Delete(PathManager.GetMemoryManagerSettingsPath());
        Open();
        var shown = HostPlatform.Show();
        foreach (var name in new[] { "actionTargets", "updateTargetsButton", "syncPushButton", "saveBasketButton", "restoreBasketButton", "emptyBasketButton", "chkExt1ExpPedal1" })
            Assert.Contains("#" + name, shown);
        Assert.Contains("Bank D", shown);

        HostPlatform.Execute("click chkMode3Pedal9");
        HostPlatform.Execute("enter actionTargets 2-3, 5");
        Assert.True(ViewModel.MemoryManagerSettings.Mode3_Pedal9);
        // A change is written to the settings file as JSON straight away, with no save step.
        Assert.Contains("\"ActionTargets\":\"2-3, 5\"", File.ReadAllText(PathManager.GetMemoryManagerSettingsPath()));

        // A second Start reads the settings back from the file, which is what this test checks.
        Start();
        Open();
        Assert.True(ViewModel.MemoryManagerSettings.Mode3_Pedal9);
        Assert.Equal("2-3, 5", ViewModel.MemoryManagerSettings.ActionTargets);
        Assert.Contains("CheckBox #chkMode3Pedal9 [IsChecked]", HostPlatform.Show());
        // Deleting the file again keeps the ticks from reaching later starts.
        File.Delete(PathManager.GetMemoryManagerSettingsPath());
    }

    [Fact]
    public void UpdateAndSyncPushAskToConnectFirst()
    {
        Start();
        Open();
        // With no connection, both buttons stop at the same notification.
        Notified("updateTargetsButton", "You need to connect first!");
        Notified("syncPushButton", "You need to connect first!");
    }
}

/// <summary>The memory manager's jobs on a connected folder.</summary>
public class MemoryManagerConnectedTests : IClassFixture<ConnectedFolder>
{
    private readonly ConnectedFolder _folder;

    public MemoryManagerConnectedTests(ConnectedFolder folder)
    {
        _folder = folder;
        // This points the shared static helpers at the connected program for this class's tests.
        _services = folder.Services;
        Open();
    }

    [Fact]
    public void UpdateTargetsChecksSourceAndTargetsThenStopsAtTheDemoGate()
    {
        var target = File.ReadAllText(_folder.Memory(2).FileName);
        // An empty Guid clears the selected memory, so update targets has no source.
        HostPlatform.RunOnUi(() => { _folder.Drive.SetSelectedMemoryLocation(Guid.Empty); return Task.CompletedTask; });
        Notified("updateTargetsButton", "Please select a memory location!");

        var source = _folder.Select(1);
        HostPlatform.RunOnUi(() => { ConnectedFolder.Value(source, "TRACK1", "D").Value = 50; return Task.CompletedTask; });
        // An unsaved change to the source brings up an alert instead of a notification.
        Alerted("updateTargetsButton", LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_UNSAVED_SELECTED_TEXT"), "OK");
        // The revert clears the change, so the later steps pass the unsaved-changes check.
        HostPlatform.RunOnUi(() => { source.Revert(); return Task.CompletedTask; });

        // An entry with nothing after the name empties the targets field.
        HostPlatform.Execute("enter actionTargets ");
        Notified("updateTargetsButton", "You need to specify at least 1 target location!");
        Notified("syncPushButton", "You need to specify at least 1 target location!");

        HostPlatform.Execute("enter actionTargets 2-3");
        Notified("updateTargetsButton", "Update targets is disabled when in demo mode.");
        // The demo-mode stop leaves the target memory's file exactly as it was.
        Assert.Equal(target, File.ReadAllText(_folder.Memory(2).FileName));

        // The message from the update step is cleared first, so the wait below only sees the
        // push's own message.
        ViewModel.NotificationMessage = null;
        Alerted("syncPushButton", LocalizationResourceManager.Instance.GetString("ALERT_MEMMAN_SYNC_PUSH_TEXT"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"));
        ConnectedFolder.Until(() => ViewModel.NotificationMessage == "Update targets is disabled when in demo mode.", 5);
        // The targets are emptied again, so other tests on the shared fixture start without them.
        HostPlatform.Execute("enter actionTargets ");
    }

    /// <summary>The basket tick beside the value's editor on the memory page.</summary>
    private static CheckBox BasketTick(RcValue value) => HostPlatform.RunOnUi(() => Task.FromResult(
        ((Layout)_services.GetRequiredService<MemoryPage>().FindByName<SectionGroupsView>("sectionGroupsView").FindByName("valueList"))
            .OfType<ValueContentView>().First(v => v.BindingContext == value).FindByName<CheckBox>("basketCheckBox")));

    /// <summary>Ticks or clears the basket tick of the page's n-th value that has one, through the host.</summary>
    private static void Click(int n) => HostPlatform.Execute($"click basketCheckBox {n}");

    [Fact]
    public void BasketValuesTickedOnTheMemoryPageAreSavedEmptiedAndRestoredWhenTheSettingsStartAgain()
    {
        var memory = _folder.Select(1);
        HostPlatform.Execute("click Memory editor");
        // The basket ticks only appear once the memory editor view is shown.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#basketCheckBox"));
        // The test takes these first two non-note values of the selected section to be the ones
        // behind ticks 1 and 2.
        var values = memory.SelectedSectionGroup.SelectedSection.Values.Where(v => !v.IsNote).Take(2).ToArray();
        Click(1);
        Click(2);
        // A cleared tick takes the value out again.
        Click(2);
        Assert.Equal([values[0].Key], ViewModel.MemoryManagerSettings.BasketValues.Select(b => b.Key));
        Click(2);
        // Ticking value 2 again after clearing it leaves both values in the basket, in order. The
        // memory manager page then shows them.
        Open();
        Assert.Equal(values.Select(v => v.Key), ViewModel.MemoryManagerSettings.BasketValues.Select(b => b.Key));
        Assert.Contains(values[1].Key, HostPlatform.Show());

        Notified("saveBasketButton", "Basket saved.");
        // The saved basket is a CSV string of keys, and SplitCsv turns it back into the keys in
        // order.
        Assert.Equal(values.Select(v => v.Key), ViewModel.SplitCsv(ViewModel.SavedBasketValues));
        Assert.Contains(values[0].Key, File.ReadAllText(Path.Combine(StartTests.DataFolder, "preferences.json")));
        // Emptying clears the settings list, each value's basket flag and its tick on the memory
        // page.
        HostPlatform.Execute("click emptyBasketButton");
        Assert.Empty(ViewModel.MemoryManagerSettings.BasketValues);
        Assert.False(values[0].IsBasketValue);
        Assert.False(BasketTick(values[0]).IsChecked);

        // The settings start again, as at a start: the basket comes back from what was saved.
        HostPlatform.RunOnUi(() => { ViewModel.MemoryManagerSettings = new MemoryManagerSettings(); return Task.CompletedTask; });
        Open();
        // The restore rebuilds the basket from the saved CSV. It links each entry back to its
        // RcValue, whose basket flag is set again.
        Notified("restoreBasketButton", "Basket restored.");
        Assert.Equal(values.Select(v => v.Key), ViewModel.MemoryManagerSettings.BasketValues.Select(b => b.Key));
        Assert.True(ViewModel.MemoryManagerSettings.BasketValues[0].RcValue.IsBasketValue);
    }
}

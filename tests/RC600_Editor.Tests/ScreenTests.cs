using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;

namespace RC600_Editor.Tests;

/// <summary>The memory editor's jobs through its screens, from the program's start.</summary>
public class ScreenTests
{
    /// <summary>Clicks the button of the value's editor on the page, as the user does.</summary>
    private static void ClickValueButton(View page, RcValue value, string button) => HostPlatform.RunOnUi(() =>
    {
        var values = (Layout)((SectionGroupsView)page.FindByName("sectionGroupsView")).FindByName("valueList");
        var editor = values.OfType<ValueContentView>().First(v => v.BindingContext == value);
        ((IButtonController)editor.FindByName(button)).SendClicked();
        return Task.CompletedTask;
    });

    [Fact]
    public void PickAFolderSelectChangeAndSaveAMemoryThenASystemValue()
    {
        var services = StartTests.Start().Handler!.MauiContext!.Services;
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("HomePage"));
        // The folder prompt is answered; the memories show.
        HostPlatform.Picks.Enqueue(Rc600Device.Rc600Folder.Create(Path.Combine(Path.GetTempPath(), "rc600-views-" + Guid.NewGuid().ToString("N"))));
        HostPlatform.Execute("click browseForFolderButton");
        // The memory list, not the home page's memory pickers that show first.
        ConnectedFolder.Until(() => HostPlatform.Show() is var screen && screen.Contains("#memoryList") && screen.Contains("Label Text=\"MEMORY099\""));

        // Selecting a memory shows its values; a changed value, a new name and save rewrite its file.
        var viewModel = services.GetRequiredService<MainViewModel>();
        // The drive opens on the memory the device had last; then one is chosen.
        ConnectedFolder.Until(() => viewModel.ConnectedDrive.SelectedMemoryLocation?.IsFullyInitialized == true);
        var memory = viewModel.ConnectedDrive.MemoryCollection[2];
        HostPlatform.Execute($"click {memory}");
        ConnectedFolder.Until(() => memory.IsFullyInitialized && HostPlatform.Show().Contains("Label #valueLabel Text=\"Tempo\""));
        var tempo = memory.SelectedSectionGroup.SelectedSection.Values.First(v => v.DisplayName == "Tempo");
        ClickValueButton(services.GetRequiredService<MemoryPage>(), tempo, "indexUpButton");
        var changed = $"<{tempo.Name}>{tempo.Value}</{tempo.Name}>";
        HostPlatform.Execute("enter memoryName NEW NAME");
        HostPlatform.Execute("click saveButton");
        ConnectedFolder.Until(() => !memory.IsDirty);
        var xml = File.ReadAllText(memory.FileName);
        Assert.Equal(changed, ConnectedFolder.Node(xml, tempo.ParentNodeName, tempo.Name));
        Assert.Equal("NEW NAME", memory.Name);
        // The memory's note is kept in the notes file.
        HostPlatform.Execute("enter memoryNotes a song note");
        ConnectedFolder.Until(() => File.ReadAllText(Path.Combine(Path.GetDirectoryName(memory.FileName)!, "EDITOR.RCE")).Contains("a song note"));

        // The system page, reached through NavigateCommand, saves a changed value.
        viewModel.NavigateCommand.Execute("SystemPage");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("SystemPage"));
        var system = viewModel.ConnectedDrive.SystemFile;
        var setting = system.SelectedSectionGroup.SelectedSection.Values.First(v => v.CanIndexUp && !v.IsNote);
        ClickValueButton(services.GetRequiredService<SystemPage>(), setting, "indexUpButton");
        changed = $"<{setting.Name}>{setting.Value}</{setting.Name}>";
        HostPlatform.Execute("click saveButton");
        ConnectedFolder.Until(() => !system.IsDirty);
        Assert.Equal(changed, ConnectedFolder.Node(File.ReadAllText(system.FileName), setting.ParentNodeName, setting.Name));
    }

    [Fact]
    public void EachRouteOpensItsView()
    {
        var services = StartTests.Start().Handler!.MauiContext!.Services;
        var viewModel = services.GetRequiredService<MainViewModel>();
        var navigation = services.GetRequiredService<INavigationService>();
        foreach (var route in new[] { "MemoryPage", "SystemPage", "MemoryManagerPage", "SetManagerPage", "AudioPage", "DrumPadPage", "WavStudioPage",
                     "CommunityPage", "SettingsPage", "LogView", "WhatsNew", "Video", "AboutPage", "Help", "SettingsView", "HomePage" })
        {
            viewModel.NavigateCommand.Execute(route);
            ConnectedFolder.Until(() => navigation.CurrentView?.GetType().Name[..4] == route[..4]
                && HostPlatform.RunOnUi(() => Task.FromResult(MainPage.Instance.Content)) == navigation.CurrentView);
        }
        // The menu bar's items navigate too.
        HostPlatform.Execute("click About");
        ConnectedFolder.Until(() => navigation.CurrentView is AboutPage);
        HostPlatform.Execute("click Home");
        ConnectedFolder.Until(() => navigation.CurrentView is HomePage);
    }
}

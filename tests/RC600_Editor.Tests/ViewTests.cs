/*
 * These tests check views both standing alone and bound to a connected folder. ViewTests resolves
 * pages from the started app's container, or builds content views directly on the UI thread, and
 * checks that their named XAML controls exist with the expected types and that ValueContentView's
 * flags set visibility. ConnectedViewTests shares one ConnectedFolder fixture across its tests. It
 * switches the memory page into task mode, selects a memory, and checks that the task views bind
 * to the very RcValue objects of that memory. It also checks that toggling a route updates the
 * port, the value and the dirty flag, and that the home page's button reaches the memory manager.
 */
using Microsoft.Extensions.DependencyInjection;
using MauiHost;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;

namespace RC600_Editor.Tests;

public class ViewTests
{
    /// <summary>
    /// Resolving on the UI thread matters because building a page inflates its XAML into UI
    /// elements.
    /// </summary>
    private static T Resolve<T>(Window window) where T : Element =>
        HostPlatform.RunOnUi(() => Task.FromResult(window.Handler.MauiContext.Services.GetRequiredService<T>()));

    /// <summary>
    /// Fails with the view type and the missing name, instead of a null cast further on.
    /// </summary>
    private static object Named(Element view, string name) => view.FindByName(name) ?? throw new Xunit.Sdk.XunitException($"{view.GetType().Name} has no '{name}'");

    [Fact]
    public void ViewsInflateWithTheirNamedControls()
    {
        var window = StartTests.Start();
        Assert.IsType<Button>(Named(Resolve<SystemPage>(window), "saveButton"));
        Assert.IsType<SectionGroupsView>(Named(Resolve<SystemPage>(window), "sectionGroupsView"));
        Assert.IsType<AudioManagerHelpContent>(Named(Resolve<AudioPage>(window), "audioManagerHelp"));
        Assert.IsType<Entry>(Named(Resolve<VideoPage>(window), "searchTerms"));
        Assert.IsType<Label>(Named(Resolve<AboutPage>(window), "currentVersion"));
        Assert.IsType<CheckBox>(Named(Resolve<SettingsView>(window), "useProView"));
        Assert.IsType<CheckBox>(Named(Resolve<SettingsProView>(window), "toggleTheme"));
        Assert.IsType<WebView>(Named(Resolve<WhatsNew>(window), "webView"));
        Assert.IsType<WebView>(Named(Resolve<Help>(window), "webView"));
        // These content views are created with new rather than taken from the container.
        Assert.IsType<CollectionView>(Named(HostPlatform.RunOnUi(() => Task.FromResult(new SetListContentView())), "setListItems"));
        Assert.IsType<VerticalStackLayout>(Named(HostPlatform.RunOnUi(() => Task.FromResult(new WavContentView())), "wavList"));
        Assert.NotNull(HostPlatform.RunOnUi(() => Task.FromResult(new NotConnectedView())).Content);
        Assert.NotNull(HostPlatform.RunOnUi(() => Task.FromResult(new TaskViewSectionCommon())).Content);
        // The content of TaskViewSectionLoopWavs is itself a WavContentView.
        Assert.IsType<WavContentView>(HostPlatform.RunOnUi(() => Task.FromResult(new TaskViewSectionLoopWavs())).Content);
    }

    [Fact]
    public void ValueEditorShowsTheEditorsItsStyleAsksFor()
    {
        // The app is started first, so that Application and its resources exist before a view is
        // constructed.
        StartTests.Start();
        // With the bool editor on and the combobox off, the checkbox is visible and the picker
        // hidden, while the value label still shows.
        var editor = HostPlatform.RunOnUi(() => Task.FromResult(new ValueContentView { ShowBoolEditor = true, ShowCombobox = false }));
        Assert.True(((CheckBox)Named(editor, "boolEditor")).IsVisible);
        Assert.False(((Picker)Named(editor, "comboEditor")).IsVisible);
        Assert.True(((Label)Named(editor, "valueLabel")).IsVisible);
    }
}

/// <summary>The views that show a connected folder: the memory page's task views, the home page's way to the memory manager.</summary>
public class ConnectedViewTests(ConnectedFolder folder) : IClassFixture<ConnectedFolder>
{
    /// <summary>
    /// Single fails if the page holds none or several of the type, so each check targets exactly
    /// one task section.
    /// </summary>
    private static T Shown<T>(View page) => page.GetVisualTreeDescendants().OfType<T>().Single();

    /// <summary>Selects the memory on the memory page in task mode, checks the page, then leaves task mode.</summary>
    private void InTaskMode(int memory, Action<RcFile, MemoryPage> check)
    {
        folder.Services.GetRequiredService<MainViewModel>().NavigateCommand.Execute("MemoryPage");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("taskModeCheck"));
        HostPlatform.Execute("click taskModeCheck");
        // folder.Select selects the numbered memory and returns its RcFile. The finally block
        // turns task mode off again, so the shared fixture's page is back in normal mode for the
        // next test.
        try { check(folder.Select(memory), folder.Services.GetRequiredService<MemoryPage>()); }
        finally { HostPlatform.Execute("click taskModeCheck"); }
    }

    [Fact]
    public void TaskViewsShowTheSelectedMemorysValues() => InTaskMode(2, (memory, page) =>
    {
        Assert.Contains("TaskViewSectionMixer #taskViewSectionMixer", HostPlatform.Show());
        var track1 = HostPlatform.RunOnUi(() => Task.FromResult(((MixerChannelStripView)Shown<TaskViewSectionMixer>(page).FindByName("track1Strip")).LevelRcValue));
        // Assert.Same requires the strip to hold the memory's own RcValue object rather than a
        // copy, so edits made in the strip land in the memory.
        Assert.Same(ConnectedFolder.Value(memory, "TRACK1", "D"), track1);
        var common = HostPlatform.RunOnUi(() => Task.FromResult(Shown<TaskViewSectionCommon>(page).GetVisualTreeDescendants().OfType<ValueContentView>().ToList()));
        // The second editor of the common section is bound to MASTER's value A.
        Assert.Same(ConnectedFolder.Value(memory, "MASTER", "A"), common[1].BindingContext);
        var tracks = HostPlatform.RunOnUi(() => Task.FromResult(Shown<TaskViewSectionTracks>(page)));
        Assert.Same(memory, ((TaskTrackViewModel)((View)tracks.FindByName("Track1View")).BindingContext).Memory);
    });

    [Fact]
    public void ToggledRouteConnectsItsPortAndItsValue() => InTaskMode(3, (memory, page) =>
    {
        var item = HostPlatform.RunOnUi(() => Task.FromResult(Shown<TaskViewSectionRouting>(page).GetVisualTreeDescendants().OfType<RouteMapItemView>()
            .First(v => ((RouteMapItem)v.BindingContext).Name == "Track 1")));
        var map = (RouteMap)item.FindByName("RouteMap");
        // Reads the MainL port afresh on every call, so it sees the state after the toggle.
        bool MainLeft() => map.Ports.Single(p => p.Id == "MainL").Connected;
        var connected = MainLeft();
        // The checkbox is flipped directly on the UI thread. The assertions then require the port,
        // the item's RouteMainLeftBool and the memory's dirty flag to follow.
        HostPlatform.RunOnUi(() => { var box = (CheckBox)item.FindByName("RouteMainLeftBoolCheck"); box.IsChecked = !box.IsChecked; return Task.CompletedTask; });
        Assert.NotEqual(connected, MainLeft());
        Assert.Equal(MainLeft(), ((RouteMapItem)item.BindingContext).RouteMainLeftBool);
        Assert.True(memory.IsDirty);
    });

    [Fact]
    public void HomeButtonOpensTheMemoryManager()
    {
        folder.Services.GetRequiredService<MainViewModel>().NavigateCommand.Execute("HomePage");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("memoryManagerButton"));
        HostPlatform.Execute("click memoryManagerButton");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("MemoryManagerPage"));
    }
}

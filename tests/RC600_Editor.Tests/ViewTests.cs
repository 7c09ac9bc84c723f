using Microsoft.Extensions.DependencyInjection;
using MauiHost;
using RC600_Editor.Views;

namespace RC600_Editor.Tests;

public class ViewTests
{
    private static T Resolve<T>(Window window) where T : Element =>
        HostPlatform.RunOnUi(() => Task.FromResult(window.Handler.MauiContext.Services.GetRequiredService<T>()));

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
        Assert.IsType<CollectionView>(Named(HostPlatform.RunOnUi(() => Task.FromResult(new SetListContentView())), "setListItems"));
        Assert.IsType<CollectionView>(Named(HostPlatform.RunOnUi(() => Task.FromResult(new WavContentView())), "wavList"));
        Assert.NotNull(HostPlatform.RunOnUi(() => Task.FromResult(new NotConnectedView())).Content);
        Assert.NotNull(HostPlatform.RunOnUi(() => Task.FromResult(new TaskViewSectionCommon())).Content);
        Assert.IsType<WavContentView>(HostPlatform.RunOnUi(() => Task.FromResult(new TaskViewSectionLoopWavs())).Content);
    }

    [Fact]
    public void ValueEditorShowsTheEditorsItsStyleAsksFor()
    {
        StartTests.Start();
        var editor = HostPlatform.RunOnUi(() => Task.FromResult(new ValueContentView { ShowBoolEditor = true, ShowCombobox = false }));
        Assert.True(((CheckBox)Named(editor, "boolEditor")).IsVisible);
        Assert.False(((Picker)Named(editor, "comboEditor")).IsVisible);
        Assert.True(((Label)Named(editor, "valueLabel")).IsVisible);
    }
}

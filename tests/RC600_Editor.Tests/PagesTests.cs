/*
 * These tests drive the program's secondary pages through HostPlatform's scripted commands and
 * check the rendered screen text, view-model state, stored preferences and written files. Each
 * test starts the app with StartTests.Start and opens its page from the menu bar with Open.
 * Settings tests remove their Preferences key in a finally block, because a later start reads it
 * back and would otherwise inherit the switched value. The tests share one process-wide app host
 * and preference store, which the assembly's disabled test parallelization keeps from running at
 * the same time.
 */
using System.Globalization;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.Models;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;
using Syncfusion.Maui.Rotator;

namespace RC600_Editor.Tests;

/// <summary>The settings, log, help, what's new, community, video pages and the home page's links.</summary>
public class PagesTests
{
    /// <summary>
    /// Resolves from the container behind the window's handler, so it can only be used on a window
    /// the host has started.
    /// </summary>
    private static T Get<T>(Window window) => window.Handler.MauiContext.Services.GetRequiredService<T>();

    /// <summary>Opens a view through the menu bar's item, as the user does.</summary>
    private static View Open(Window window, string menuItem)
    {
        // The menu item is matched by its visible text, for example "What's new".
        HostPlatform.Execute($"click {menuItem}");
        // Waits until the view chosen by the navigation service is also MainPage's displayed
        // content. MainPage's content is read through RunOnUi because it is a UI element. Without
        // this wait, the assertions could read the previous page's screen.
        ConnectedFolder.Until(() => HostPlatform.RunOnUi(() => Task.FromResult(MainPage.Instance.Content)) == Get<INavigationService>(window).CurrentView);
        return Get<INavigationService>(window).CurrentView;
    }

    [Fact]
    public async Task IntegrityChecksSwitchedOffLastAndLeaveADamagedMemoryAsItIs()
    {
        Open(StartTests.Start(), "Settings");
        // The click flips the stored OnConnectPerformIntegrityChecks preference, which the next
        // connection reads.
        HostPlatform.Execute("click integrityChecks");
        try
        {
            // Connecting restarts the program; a WAV of memory 1 no longer fills whole 512-byte sectors.
            var folder = new ConnectedFolder();
            string wav = null;
            await folder.ConnectAsync(data =>
            {
                // The WAV folder sits beside the data folder handed to the callback, under
                // WAVE/001_1.
                wav = Path.Combine(data, "..", "WAVE", "001_1", "001_1.WAV");
                using var stream = File.Open(wav, FileMode.Append);
                stream.Write(new byte[100]);
            });

            Assert.True(folder.Connected);
            // A remainder of 100 means the 100 appended zero bytes are still there, so nothing
            // trimmed or padded the file during connection.
            Assert.Equal(100, new FileInfo(wav).Length % 512);
            // The connection restarted the program, so the page is opened on the new app's first
            // window. The box still being unchecked shows that the switch lasted across the
            // restart.
            Open((Window)folder.Services.GetRequiredService<IApplication>().Windows[0], "Settings");
            Assert.DoesNotContain("CheckBox #integrityChecks [IsChecked]", HostPlatform.Show());
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.OnConnectPerformIntegrityChecks));
        }
    }

    [Fact]
    public void TheThemeSwitchSetsTheAppsThemeAtOnceAndAtStart()
    {
        Open(StartTests.Start(), "Settings");
        try
        {
            // The screen dump begins with the app's theme attribute, which makes StartsWith enough
            // to read it.
            Assert.StartsWith("Theme=\"Light\"", HostPlatform.Show());
            HostPlatform.Execute("click toggleTheme");
            Assert.StartsWith("Theme=\"Dark\"", HostPlatform.Show());
            // A fresh start has only the stored preference to go on, so "Dark" here proves the
            // choice was persisted.
            StartTests.Start();
            Assert.StartsWith("Theme=\"Dark\"", HostPlatform.Show());
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.ToggleTheme));
        }
    }

    [Fact]
    public void TheLanguageSwitchReachesThePagesTextsAndLasts()
    {
        // The culture of the generated resource class is read by reflection, from a static
        // property of either visibility. This is the culture that page texts are looked up in.
        var culture = typeof(LocalizationResourceManager).Assembly.GetType("RC600_Editor.Resources.Languages.AppResources")!.GetProperty("Culture",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!;
        var heading = (Label)((SettingsPage)Open(StartTests.Start(), "Settings")).Content.FindByName("generalSettings");
        Assert.Equal("General settings", heading.Text);
        // Counts the manager's PropertyChanged events, so the test can require exactly one
        // notification for one language change.
        var switched = 0;
        LocalizationResourceManager.Instance.PropertyChanged += (_, _) => switched++;
        try
        {
            HostPlatform.Execute("enter language de");

            Assert.Equal("de", ((CultureInfo)culture.GetValue(null)).Name);
            Assert.Equal(1, switched);
            // Only the English texts are embedded: the page's text falls back to them.
            Assert.Equal("General settings", heading.Text);
            // The culture is reset to invariant before restarting, so a "de" after the start can
            // only come from the stored Language preference.
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.InvariantCulture);
            StartTests.Start();
            Assert.Equal("de", ((CultureInfo)culture.GetValue(null)).Name);
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.Language));
            // Puts the shared manager back on the machine's culture for the tests that follow.
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.CurrentCulture);
        }
    }

    [Fact]
    public void LogViewShowsWhatTheProgramLoggedItsSwitchStopsLoggingAndItOpensTheLogFolder()
    {
        var window = StartTests.Start();
        var viewModel = Get<MainViewModel>(window);
        Open(window, "Log");
        // There is one log file per day, named with the current date in yyyyMMdd form inside the
        // view model's log folder.
        var log = Path.Combine(viewModel.LogFolderPath, $"Log - {DateTime.Now:yyyyMMdd}.log");
        try
        {
            // The message is raised on the UI thread. The log view shows it as a pipe-separated
            // line that carries the level and the logger name.
            HostPlatform.RunOnUi(() => MainViewModel.RunOnUiAsync(() => viewModel.SendNotificationMessage(NotifyMessageLevel.Information, "logged while on")));
            ConnectedFolder.Until(() => HostPlatform.Show().Contains("|INFORMATION|CommonLogger|logged while on"), 5);

            // After the switch is turned off, the first message stays in the file and the second
            // never reaches it.
            HostPlatform.Execute("click loggingSwitch");
            HostPlatform.RunOnUi(() => MainViewModel.RunOnUiAsync(() => viewModel.SendNotificationMessage(NotifyMessageLevel.Information, "logged while off")));
            Assert.False(viewModel.LoggingEnabled);
            Assert.Contains("logged while on", File.ReadAllText(log));
            Assert.DoesNotContain("logged while off", File.ReadAllText(log));

            // Opened collects every URI the host was asked to open, so it is cleared first to
            // count only this click.
            HostPlatform.Opened.Clear();
            HostPlatform.Execute("click OpenLogFolderButton");
            // The folder path is handed out as a file URI, in the form Uri.ToString gives.
            Assert.Equal([new Uri(viewModel.LogFolderPath).ToString()], HostPlatform.Opened);
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.LoggingEnabled));
        }
    }

    [Fact]
    public void HelpAndWhatsNewShowTheirPagesAndTheVersionTilesOpenTheirLinks()
    {
        var window = StartTests.Start();
        Open(window, "Help");
        Assert.Contains("WebView #webView Url=\"https://www.help-site.example/help.html\"", HostPlatform.Show());
        Open(window, "What's new");
        Assert.Contains("WebView #webView Url=\"https://www.app-updates.example/whatsnew.html\"", HostPlatform.Show());

        var tiles = (SfRotator)Open(window, "Home").FindByName("VersionRotatorView");
        foreach (RcRotatorItem tile in tiles.ItemsSource)
        {
            // The tile is selected on the UI thread before its title is clicked, so the click acts
            // on the rotator's current tile.
            HostPlatform.RunOnUi(() => { tiles.SelectedItem = tile; return Task.CompletedTask; });
            HostPlatform.Opened.Clear();
            HostPlatform.Execute($"click {tile.Title}");
            // Every tile in the rotator is expected to open the same download address.
            Assert.Equal(["https://downloads.example/version-1/"], HostPlatform.Opened);
        }
    }

    [Fact]
    public void CommunityListsWhatTheSessionHolds()
    {
        var window = StartTests.Start();
        // The session values are set before the page opens, so the page binds them on first
        // display.
        var member = new CommunityMember { DisplayName = "Loop Friend", ResourceCount = 1 };
        member.Resources.Add(new CommunityResource { Name = "Beat pack", ShortDescription = "Eight rhythm patterns", ItemNumber = "A-7" });
        var session = Get<CommunitySession>(window);
        session.ActiveCommunityMembers = 3;
        session.SelectedCommunityMember = member;

        Open(window, "Community");

        var screen = HostPlatform.Show();
        // Counts are rendered with a leading space and parentheses; 3 active members shows as "
        // (3)".
        Assert.Contains("Label Text=\" (3)\"", screen);
        Assert.Contains("Label Text=\"Loop Friend\"", screen);
        Assert.Contains("Label Text=\" (1)\"", screen);
        Assert.Contains("Label Text=\"Beat pack\"", screen);
        Assert.Contains("Label Text=\"Eight rhythm patterns\"", screen);
        Assert.Contains("Label Text=\"A-7\"", screen);
    }

    [Fact]
    public void VideoSearchListsTheServicesResultsAndTrustedOnlyKeepsTrustedChannels()
    {
        var window = StartTests.Start();
        Open(window, "Video");
        var videos = Get<VideoTestViewModel>(window);

        // The first click turns the trustedChannelsOnly switch off, so the unfiltered results
        // include channels whose IsTrustedChannel is false.
        HostPlatform.Execute("click trustedChannelsOnly");
        HostPlatform.Execute("enter searchTerms live looping");
        // The search service is expected to return 20 results, all containing the search terms in
        // their titles.
        ConnectedFolder.Until(() => videos.Videos.Count == 20, 5);
        Assert.All(videos.Videos, v => Assert.Contains("live looping", v.Title));
        Assert.Contains(videos.Videos, v => !v.IsTrustedChannel);
        Assert.Contains($"Label Text=\"{videos.Videos[0].Title}\"", HostPlatform.Show());

        // With the switch back on, a second search must leave only results whose IsTrustedChannel
        // is true.
        HostPlatform.Execute("click trustedChannelsOnly");
        HostPlatform.Execute("click searchButton");
        ConnectedFolder.Until(() => videos.Videos.All(v => v.IsTrustedChannel), 5);
    }
}

using System.Globalization;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;

namespace RC600_Editor.Tests;

public class PagesTests
{
    private static T Open<T>(Window window) where T : View => HostPlatform.RunOnUi(async () =>
    {
        var view = window.Handler.MauiContext.Services.GetRequiredService<T>();
        await ((AppShell)window.Page).ShowViewAsync(view);
        return view;
    });

    private static T Get<T>(Window window) => window.Handler.MauiContext.Services.GetRequiredService<T>();

    [Fact]
    public async Task IntegrityChecksSwitchedOffLastAndLeaveADamagedMemoryAsItIs()
    {
        Open<SettingsPage>(StartTests.Start());
        HostPlatform.Execute("click integrityChecks");
        try
        {
            // Connecting restarts the program; a WAV of memory 1 no longer fills whole 512-byte sectors.
            var folder = new ConnectedFolder();
            string wav = null;
            await folder.ConnectAsync(data =>
            {
                wav = Path.Combine(data, "..", "WAVE", "001_1", "001_1.WAV");
                using var stream = File.Open(wav, FileMode.Append);
                stream.Write(new byte[100]);
            });

            Assert.True(folder.Connected);
            Assert.Equal(100, new FileInfo(wav).Length % 512);
            var page = Open<SettingsPage>((Window)folder.Services.GetRequiredService<IApplication>().Windows[0]);
            Assert.False(((CheckBox)page.Content.FindByName("integrityChecks")).IsChecked);
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.OnConnectPerformIntegrityChecks));
        }
    }

    [Fact]
    public void TheLanguageSwitchReachesThePagesTextsAndLasts()
    {
        var culture = typeof(LocalizationResourceManager).Assembly.GetType("RC600_Editor.Resources.Languages.AppResources")!.GetProperty("Culture",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!;
        var page = Open<SettingsPage>(StartTests.Start());
        var heading = (Label)page.Content.FindByName("generalSettings");
        Assert.Equal("General settings", heading.Text);
        var switched = 0;
        LocalizationResourceManager.Instance.PropertyChanged += (_, _) => switched++;
        try
        {
            HostPlatform.Execute("enter language de");

            Assert.Equal("de", ((CultureInfo)culture.GetValue(null)).Name);
            Assert.Equal(1, switched);
            // Only the English texts are embedded: the page's text falls back to them.
            Assert.Equal("General settings", heading.Text);
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.InvariantCulture);
            StartTests.Start();
            Assert.Equal("de", ((CultureInfo)culture.GetValue(null)).Name);
        }
        finally
        {
            Preferences.Default.Remove(nameof(MainViewModel.Language));
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.CurrentCulture);
        }
    }

    [Fact]
    public void VideoSearchListsTheServicesResultsAndTrustedOnlyKeepsTrustedChannels()
    {
        var window = StartTests.Start();
        Open<VideoPage>(window);
        var videos = Get<VideoTestViewModel>(window);

        HostPlatform.Execute("click trustedChannelsOnly");
        HostPlatform.Execute("enter searchTerms live looping");
        ConnectedFolder.Until(() => videos.Videos.Count == 20, 5);
        Assert.All(videos.Videos, v => Assert.Contains("live looping", v.Title));
        Assert.Contains(videos.Videos, v => !v.IsTrustedChannel);
        Assert.Contains($"Label Text=\"{videos.Videos[0].Title}\"", HostPlatform.Show());

        HostPlatform.Execute("click trustedChannelsOnly");
        HostPlatform.Execute("click searchButton");
        ConnectedFolder.Until(() => videos.Videos.All(v => v.IsTrustedChannel), 5);
    }

    [Fact]
    public void HelpAndWhatsNewShowTheirPagesInAWebView()
    {
        var window = StartTests.Start();
        Open<Help>(window);
        Assert.Contains("WebView #webView Url=\"https://www.help-site.example/help.html\"", HostPlatform.Show());
        Open<WhatsNew>(window);
        Assert.Contains("WebView #webView Url=\"https://www.app-updates.example/whatsnew.html\"", HostPlatform.Show());
    }
}

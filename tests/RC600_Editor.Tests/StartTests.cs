using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RC600_Editor.Tests;

public class StartTests
{
    /// <summary>The host's data folder of this test run (its own, so runs side by side don't share settings).</summary>
    internal static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "rc600-tests-" + Environment.ProcessId);

    /// <summary>Starts the program as the host does, its data in a folder of the tests' own.</summary>
    internal static Window Start()
    {
        HostPlatform.Install(DataFolder);
        return HostPlatform.StartApp();
    }

    [Fact]
    public void StartOpensTheShellWithMainPage()
    {
        var window = Start();

        var shell = Assert.IsType<AppShell>(window.Page);
        Assert.Same(shell, HostPlatform.RunOnUi(() => Task.FromResult(Shell.Current)));
        Assert.Same(MainPage.Instance, shell.CurrentPage);
    }

    [Fact]
    public void StartLoadsTheStoredLicenceAndStaysInDemoMode()
    {
        HostPlatform.Install(DataFolder);
        HostPlatform.RunOnUi(async () =>
        {
            await SecureStorage.Default.SetAsync("license_key", "KEY-0001");
            await SecureStorage.Default.SetAsync("user_email", "user@mail.example");
        });
        try
        {
            var licensing = Start().Handler.MauiContext.Services.GetRequiredService<ILicensingService>();

            Assert.Equal("KEY-0001", licensing.LicenseKey);
            Assert.True(licensing.IsDemoMode);
        }
        finally
        {
            HostPlatform.RunOnUi(() => Task.FromResult(SecureStorage.Default.Remove("license_key") && SecureStorage.Default.Remove("user_email")));
        }
    }
}

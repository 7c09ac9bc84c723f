using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using RC600_Editor.Views;

namespace RC600_Editor;

public static class MauiProgram
{
    /// <summary>
    /// Called by the platform at start: registers the services, the view model shared by every
    /// view, and the pages.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<MainViewModel>();
        builder.Services.AddSingleton<IActivityIndicatorService, ActivityIndicatorService>();
        builder.Services.AddSingleton<MainPage>();
        builder.Services.AddSingleton<AppShell>();

        // The routed views (NavigationService resolves them by type).
        builder.Services.AddSingleton<SystemPage>();
        builder.Services.AddSingleton<AudioPage>();
        builder.Services.AddSingleton<VideoPage>();
        builder.Services.AddSingleton<AboutPage>();
        builder.Services.AddSingleton<SettingsView>();
        builder.Services.AddSingleton<SettingsProView>();
        builder.Services.AddSingleton<SettingsPage>();
        builder.Services.AddSingleton<WhatsNew>();
        builder.Services.AddSingleton<Help>();

        return builder.Build();
    }
}

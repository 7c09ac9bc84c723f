using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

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
        builder.Services.AddSingleton<IDialogService, DialogService>();
        builder.Services.AddSingleton<MainPage>();
        builder.Services.AddSingleton<AppShell>();

        return builder.Build();
    }
}

using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.RCDrummer.Classes;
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
        builder.Services.AddSingleton<IDialogService, DialogService>();
        builder.Services.AddSingleton<INotificationService, NotificationService>();
        builder.Services.AddSingleton<ILicensingService, LicensingService>();
        builder.Services.AddSingleton<IHardwareConnectionService, HardwareConnectionService>();
        builder.Services.AddSingleton<IMidiDeviceService, MidiDeviceService>();
        builder.Services.AddSingleton<RcRhythmEditor>();
        builder.Services.AddSingleton<MainPage>();
        builder.Services.AddSingleton<AppShell>();

        // Navigation and the routed views (NavigationService resolves them by type).
        builder.Services.AddSingleton<INavigationService, NavigationService>();
        builder.Services.AddSingleton<HomePage>();
        builder.Services.AddSingleton<MemoryPage>();
        builder.Services.AddSingleton<MemoryManagerPage>();
        builder.Services.AddSingleton<SetManagerPage>();
        builder.Services.AddSingleton<RCDrummer.Views.DrumPadPage>();
        builder.Services.AddSingleton<WavStudioPage>();
        builder.Services.AddSingleton<Community>();
        builder.Services.AddSingleton<LogView>();
        builder.Services.AddSingleton<SystemPage>();
        builder.Services.AddSingleton<AudioPage>();
        builder.Services.AddSingleton<VideoPage>();
        builder.Services.AddSingleton<AboutPage>();
        builder.Services.AddSingleton<SettingsView>();
        builder.Services.AddSingleton<SettingsProView>();
        builder.Services.AddSingleton<SettingsPage>();
        builder.Services.AddSingleton<WhatsNew>();
        builder.Services.AddSingleton<Help>();

        var app = builder.Build();
        // The model reaches the services and the shared view model through CommonObjectService.
        var services = app.Services;
        CommonObjectService.Initialize(services, services.GetRequiredService<IHardwareConnectionService>(),
            services.GetRequiredService<INotificationService>(), services.GetRequiredService<IActivityIndicatorService>(),
            services.GetRequiredService<ILicensingService>(), services.GetRequiredService<IDialogService>());
        CommonObjectService.ViewModel = services.GetRequiredService<MainViewModel>();
        return app;
    }
}

using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor;

public partial class App : Application
{
    private readonly IServiceProvider _services;

    /// <summary>The program's view model, for the views that reach it statically.</summary>
    public static MainViewModel DataContext { get; private set; }

    public App(IServiceProvider services)
    {
        _services = services;
        DataContext = services.GetRequiredService<MainViewModel>();
        InitializeComponent();
        DataContext.ApplyTheme();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = new Window(_services.GetRequiredService<AppShell>());
        // Once the window is there, the program starts on its home page.
        window.Created += async (_, _) => await _services.GetRequiredService<INavigationService>().InitializeAsync();
        return window;
    }

    /// <summary>
    /// Runs once the window is created: loads the stored licence and checks it, so the program
    /// starts in demo mode unless the check passes.
    /// </summary>
    protected override async void OnStart()
    {
        var licensing = _services.GetRequiredService<ILicensingService>();
        await licensing.InitializeAsync();
        await licensing.ValidateLicenseAsync();
    }
}

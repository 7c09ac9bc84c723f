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
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(_services.GetRequiredService<AppShell>());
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

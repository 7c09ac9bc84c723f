using Microsoft.Extensions.DependencyInjection;

namespace RC600_Editor;

public partial class App : Application
{
    private readonly IServiceProvider _services;

    public App(IServiceProvider services)
    {
        _services = services;
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(_services.GetRequiredService<AppShell>());
    }
}

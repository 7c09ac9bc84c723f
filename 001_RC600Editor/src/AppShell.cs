using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor;

/// <summary>
/// The window's Shell: one page, MainPage, that shows the view the program navigates to.
/// </summary>
public class AppShell : Shell
{
    private readonly MainPage _mainPage;

    public AppShell(MainPage mainPage, INavigationService navigationService)
    {
        _mainPage = mainPage;
        FlyoutBehavior = FlyoutBehavior.Disabled;
        Items.Add(new ShellContent { Content = mainPage, Route = nameof(MainPage) });
        // Each route navigated to shows its view.
        navigationService.Navigated += async (_, _) => await ShowViewAsync(navigationService.CurrentView);
    }

    /// <summary>
    /// Shows the view, telling the hosted view that leaves and the one that comes.
    /// </summary>
    public async Task ShowViewAsync(View view)
    {
        if (_mainPage.Content is IHostedView leaving)
            await leaving.OnDeactivatedAsync();
        _mainPage.Content = view;
        if (view is IHostedView coming)
            await coming.OnActivatedAsync();
    }
}

/*
 * Binds the set manager screen to the main view model passed in, and on activation tells its
 * embedded content view that it was navigated to.
 */
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class SetManagerPage : ContentView, IHostedView
{
    private readonly MainViewModel _mainViewModel;


    public SetManagerPage(MainViewModel mainViewModel)
    {
        // A null view model throws here, before InitializeComponent runs.
        _mainViewModel = mainViewModel ?? throw new ArgumentNullException(nameof(mainViewModel));
        InitializeComponent();
        BindingContext = _mainViewModel;
    }

    public Task OnActivatedAsync()
    {
        setManagerContentView.NavigatedTo();

        // No awaited work happens, so a completed task satisfies the Task return.
        return Task.CompletedTask;
    }
}

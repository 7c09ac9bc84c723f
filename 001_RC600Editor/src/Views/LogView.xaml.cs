using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class LogView : ContentView
{
    private readonly MainViewModel _mainViewModel;

    /// <summary>
    /// Fails at construction time if the view model was not supplied, so the click handler never
    /// dereferences null.
    /// </summary>
    public LogView(MainViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel ?? 
            throw new ArgumentNullException(nameof(mainViewModel), "MainViewModel not registered in DI container");

        InitializeComponent();
    }

    private async void OpenLogFolderButton_Clicked(object sender, EventArgs e)
    {
        try
        {
#if WINDOWS
            // Starts the Windows explorer.exe by name.
            var startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
            // If no log folder is set, explorer opens with no argument. ArgumentList passes a path
            // containing spaces as one argument.
            if (!string.IsNullOrEmpty(_mainViewModel.LogFolderPath))
                startInfo.ArgumentList.Add(_mainViewModel.LogFolderPath);
            System.Diagnostics.Process.Start(startInfo);
#else
            // Elsewhere the platform's launcher opens the folder.
            await Launcher.OpenAsync(_mainViewModel.LogFolderPath);
#endif
        }
        catch (Exception ex)
        {
            // Launch failures are reported as error notifications instead of being thrown.
            _mainViewModel.SendNotificationMessage(NotifyMessageLevel.Error, ex.Message, ex);
        }
    }
}

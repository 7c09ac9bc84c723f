// RCDrummer/Views/DrumPadPage.xaml.cs
namespace RC600_Editor.RCDrummer.Views;

using RC600_Editor.Services;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.ViewModels;

public partial class DrumPadPage : ContentView {
	private readonly IDialogService _dialogService;

	public DrumPadPage(IDialogService dialogService) {
		_dialogService = dialogService ?? throw new System.ArgumentNullException(nameof(dialogService), "IDialogService not registered in DI container");
		try {
			InitializeComponent();
			Loaded += DrumPadPage_Loaded;
		} catch (System.Exception ex) {
			// On failure the Loaded handler is never attached, so no editor gets created.
			System.Console.WriteLine($"Error initializing DrumPadPage: {ex.Message}");
		}
	}

	/// <summary>
	/// Each Loaded event builds a new editor with the connected folder's rhythm file, replacing the
	/// one the view model held.
	/// </summary>
	private async void DrumPadPage_Loaded(object? sender, System.EventArgs e) {
		RcRhythmEditor editor;
		try {
			editor = new RcRhythmEditor();
			editor.EnsureInitialized();
			await editor.Load();
		} catch (System.Exception ex) {
			_ = _dialogService.DisplayAlert("Editor error", ex.Message, "OK");
			return;
		}

		// Bind ViewModel to panel and drumpad controls
		if (BindingContext is MainViewModel vm) {
			vm.RhythmEditor = editor;
		}
	}
}

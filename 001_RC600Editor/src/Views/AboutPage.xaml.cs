using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.Views;

/// <summary>About the program (route "AboutPage"): its version and the licence, unlocked or locked here.</summary>
public partial class AboutPage : ContentView, IHostedView
{
    private readonly ILicensingService _licensingService;

    public AboutPage(ILicensingService licensingService)
    {
        _licensingService = licensingService;
        InitializeComponent();
        // The details follow the licence as it is set, checked or removed.
        _licensingService.LicenseChanged += async (_, _) => await OnActivatedAsync();
    }

    /// <summary>Shows the stored licence and whether the program is in demo mode.</summary>
    public async Task OnActivatedAsync()
    {
        licenceKey.Text = _licensingService.LicenseKey;
        licenceUser.Text = _licensingService.LicenseUser;
        purchaseDate.Text = await SecureStorageService.GetAsync("license_purchase_date");
        demoModeLabel.IsVisible = _licensingService.IsDemoMode;
    }

    /// <summary>Stores what the user typed and has it checked by the licence server.</summary>
    private async void OnUnlockClicked(object sender, EventArgs e) => await _licensingService.SetLicenseAsync(licenceKey.Text, licenceUser.Text);

    private async void OnLockClicked(object sender, EventArgs e) => await _licensingService.RemoveLicenseAsync();
}

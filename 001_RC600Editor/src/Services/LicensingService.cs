/*
 * Keeps the editor's license key and buyer email, persists them through SecureStorageService, and
 * decides whether the app runs unlocked or in demo mode. SetLicenseAsync trims and stores both
 * values, then ValidateLicenseAsync sends them to a license server through
 * PerformLicenseValidationAsync. A matching, enabled reply sets the unlocked flag and caches a
 * check date one month ahead, which LoadLicenseFromStorageAsync can accept without going online.
 * InitializeAsync only restores key and user, so IsUnlocked stays false until validation or the
 * cached check runs. Changes reach subscribers through LicenseChanged, and the async methods
 * report exceptions to the notification service instead of rethrowing them.
 */
using CommunityToolkit.Maui.Core.Primitives;
using RC600_Editor.Classes;
using System.Linq;
using System.Net.Http.Json;
using System.Security.Principal;
using System.Text;
using System.Text.Json;

namespace RC600_Editor.Services;

public class LicensingService : ILicensingService
{
    /// <summary>
    /// Only ValidateLicenseAsync, the cached check in LoadLicenseFromStorageAsync and
    /// RemoveLicenseAsync change this flag.
    /// </summary>
    private bool _isUnlocked = false;
    private string _licenseKey;
    private string _licenseUser;
    private readonly INotificationService _notificationService;

    public LicensingService(INotificationService notificationService)
    {
        _notificationService = notificationService;
    }

    public bool IsUnlocked => _isUnlocked;
    public bool IsDemoMode => !_isUnlocked;
    public string LicenseKey => _licenseKey;
    public string LicenseUser => _licenseUser;
    /// <summary>
    /// True whenever both values are present, even if the server has not accepted them; IsUnlocked
    /// is what reflects acceptance.
    /// </summary>
    public bool IsLicensed => !string.IsNullOrEmpty(_licenseKey) && !string.IsNullOrEmpty(_licenseUser);

    public event EventHandler LicenseChanged;

    /// <summary>
    /// Leaves _isUnlocked untouched and raises no LicenseChanged, so callers must validate
    /// afterwards to leave demo mode.
    /// </summary>
    public async Task InitializeAsync()
    {
        try
        {
            _licenseKey = await SecureStorageService.GetAsync("license_key");
            _licenseUser = await SecureStorageService.GetAsync("user_email");
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Error, $"Failed to initialize licensing service", ex);
        }
    }

    public async Task SetLicenseAsync(string licenseKey, string licenseUser)
    {
        try
        {
            // Both fields are overwritten even when the inputs are null or blank, and a null input
            // stays null, so the check below then skips both storage and validation.
            _licenseKey = licenseKey?.Trim();
            _licenseUser = licenseUser?.Trim();

            if (!string.IsNullOrEmpty(_licenseKey) && !string.IsNullOrEmpty(_licenseUser))
            {
                // Store the license data
                await SecureStorageService.SetAsync("license_key", _licenseKey);
                await SecureStorageService.SetAsync("user_email", _licenseUser);

                // Validate the license online
                bool isValid = await ValidateLicenseAsync();
            // The validation result only decides whether a notification is shown; a rejected
            // license stays stored while _isUnlocked stays false.
            if (isValid)
            {
                    _notificationService?.SendNotificationMessage(NotifyMessageLevel.Information, $"RC-Editor licensed to {_licenseUser}");
                }

            }
            
            // Raised even when nothing was stored, and ValidateLicenseAsync has already raised it
            // once on the valid path, so subscribers can see two events for one call.
            OnLicenseChanged();
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Error, $"Failed to set license", ex);
        }
    }

    public async Task RemoveLicenseAsync()
    {
        try
        {
            // Log the license removal attempt
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Warning, $"License removal requested for user: {_licenseUser}");

            // Remove from secure storage
            SecureStorageService.Remove("license_key");
            SecureStorageService.Remove("user_email");
            SecureStorageService.Remove("license_check_date");
            SecureStorageService.Remove("license_purchase_date");
            SecureStorageService.Remove("license_enabled");
            // Writes "False" after the removal, so any later bool.TryParse of this key reads a
            // disabled license; the check date is gone as well, so the cached check cannot pass.
            await SecureStorageService.SetAsync("license_enabled", false.ToString());


            // Clear memory
            _licenseKey = string.Empty;
            // Empty strings and nulls both make IsLicensed false.
            _licenseUser = string.Empty;
            _isUnlocked = false;

            // Notify subscribers
            OnLicenseChanged();

            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Information, $"License has been removed successfully");
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Error, $"Failed to remove license", ex);
        }
    }

    public async Task<bool> ValidateLicenseAsync()
    {
        try
        {
            // Missing data returns early with no network call and no LicenseChanged event.
            if (string.IsNullOrEmpty(_licenseKey) || string.IsNullOrEmpty(_licenseUser))
            {
                _isUnlocked = false;
                return false;
            }

            // Perform network validation
            bool isValid = await PerformLicenseValidationAsync(_licenseKey, _licenseUser);

            _isUnlocked = isValid;
            OnLicenseChanged();

            return isValid;
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Error, $"License validation failed", ex);
            _isUnlocked = false;
            return false;
        }
    }

    private async Task LoadLicenseFromStorageAsync()
    {
        try
        {
            // Load license data
            _licenseKey = await SecureStorageService.GetAsync("license_key");
            _licenseUser = await SecureStorageService.GetAsync("user_email");

            if (!string.IsNullOrEmpty(_licenseKey) && !string.IsNullOrEmpty(_licenseUser))
            {
                _notificationService?.SendNotificationMessage(NotifyMessageLevel.Information, $"License data loaded for user: {_licenseUser}");
            }

            // Check if we have a cached validation result
            string licenseCheckDate = await SecureStorageService.GetAsync("license_check_date");
            string licenseEnabledString = await SecureStorageService.GetAsync("license_enabled");

            if (!string.IsNullOrEmpty(licenseCheckDate) && !string.IsNullOrEmpty(licenseEnabledString))
            {
                // The cached date is stored as yyyy-MM-dd and compared with today's date at
                // midnight, so a date equal to today still passes because of >=.
                if (DateTime.TryParse(licenseCheckDate, out DateTime checkDate) && bool.TryParse(licenseEnabledString, out bool licenseEnabled))
                {
                    // License should be enabled if it's in the future and marked as enabled
                    if (checkDate >= DateTime.Now.Date && licenseEnabled)
                    {
                        _isUnlocked = true;
                        OnLicenseChanged();
                        _notificationService?.SendNotificationMessage(NotifyMessageLevel.Information, $"RC-Editor licensed to {_licenseUser}");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Warning, $"Failed to load license from storage", ex);
        }
    }

    private async Task<bool> PerformLicenseValidationAsync(string licenseKey, string licenseUser)
    {
        try
        {
            // A new client is created for each call and disposed when the method returns.
            using var httpClient = new HttpClient();
            // System.Text.Json keeps these property names unchanged, so the body carries
            // LicenseKey and BuyerEmail.
            var request = new
            {
                LicenseKey = licenseKey,
                BuyerEmail = licenseUser
            };
            var json = JsonSerializer.Serialize(request);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync("https://license-server.example/api/verifylicense", content);

            if (response.IsSuccessStatusCode)
            {
                var resultJson = await response.Content.ReadAsStringAsync();
                var result = JsonSerializer.Deserialize<VerifyLicenseResponse>(resultJson);
 
                // The server must echo back the same key and email, compared case-insensitively
                // after trimming, with Enabled true; the == true comparisons turn a null result or
                // null fields into false.
                bool isValid = result?.LicenseKey?.Trim().Equals(licenseKey.Trim(), StringComparison.OrdinalIgnoreCase) == true &&
                               result?.BuyerEmail?.Trim().Equals(licenseUser.Trim(), StringComparison.OrdinalIgnoreCase) == true &&
                               result?.Enabled == true;

                if (isValid)
                {
                    // Cache the validation result with a one-month expiry from today
                    await SecureStorageService.SetAsync("license_check_date", DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd"));
                    // Enabled is always true here, so this writes "True".
                    await SecureStorageService.SetAsync("license_enabled", result.Enabled.ToString());
                }

                return isValid;
            }

            // A non-success status returns false without a notification and leaves any cached
            // check date in place.
            return false;
        }
        catch (Exception ex)
        {
            _notificationService?.SendNotificationMessage(NotifyMessageLevel.Warning, $"License validation network request failed", ex);

            // Without a response from the licence server the licence cannot be confirmed
            return false;
        }
    }

    /// <summary>
    /// The action text is inserted directly into the informational message.
    /// </summary>
    public void SendDemoNotificationMessage(string action)
    {
        _notificationService?.SendNotificationMessage(NotifyMessageLevel.Information, $"Demo mode: {action} feature disabled. Please purchase a license to enable this functionality.");
    }

    private void OnLicenseChanged()
    {
        // Subscribers run synchronously on the calling thread, before the calling method
        // continues.
        LicenseChanged?.Invoke(this, EventArgs.Empty);
    }
}

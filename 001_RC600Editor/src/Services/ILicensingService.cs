/*
 * Declares the licensing contract: read-only license state and credentials, a LicenseChanged
 * event, async initialize, set, remove and validate operations, and a demo-mode notification hook.
 */
namespace RC600_Editor.Services
{
    public interface ILicensingService
    {
        bool IsUnlocked { get; }
        bool IsDemoMode { get; }
        string LicenseKey { get; }
        string LicenseUser { get; }
        bool IsLicensed { get; }

        event EventHandler LicenseChanged;

        Task InitializeAsync();
        Task SetLicenseAsync(string licenseKey, string licenseUser);
        Task RemoveLicenseAsync();
        Task<bool> ValidateLicenseAsync();
        void SendDemoNotificationMessage(string action);
    }
}

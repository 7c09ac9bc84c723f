// Stand-in for Syncfusion.Maui.Core's LicenseHelper: the licence check a control makes when created.
using System.Diagnostics;

namespace Syncfusion.Maui.Core
{
    public static class LicenseHelper
    {
        /// <summary>
        /// No licence key is registered here, so every control is reported unlicensed (false).
        /// </summary>
        public static bool ValidateLicense(object control, bool isTrial, LicensingPlatform[] platforms)
        {
            Debug.WriteLine($"{control?.GetType().Name}: no licence key is registered; the control is unlicensed.");
            return false;
        }
    }
}

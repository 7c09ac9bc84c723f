// Stand-in for Syncfusion.Licensing's LicensingPlatform: the platforms a licence check names.
namespace Syncfusion.Maui.Core
{
    public enum LicensingPlatform
    {
        Android,
        iOS,
        WinUI,
    }
}

namespace RC600_Editor.Services;

/// <summary>The licence server's answer to a verification.</summary>
public class VerifyLicenseResponse
{
    public string LicenseKey { get; set; }
    public string BuyerEmail { get; set; }
    public bool Enabled { get; set; }
}

using RC600_Editor.Services;

namespace RC600_Editor.Classes;

public static class RcHelpers
{
    /// <summary>
    /// True when the drive is the looper's own (internal) drive: its root is the ROLAND folder of
    /// the looper found among the machine's drives.
    /// </summary>
    public static bool IsRc600IntenalDrive(RcDrive drive)
    {
        var looper = CommonObjectService.ViewModel?.LooperDriveFolderLocation;
        return drive?.RootFolderPath != null && looper != null
            && string.Equals(Path.GetFullPath(drive.RootFolderPath).TrimEnd('/', '\\'), Path.GetFullPath(looper).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
    }
}

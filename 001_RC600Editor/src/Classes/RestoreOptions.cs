/*
 * Carries the choices for copying data files and wave folders from a source folder to a target
 * folder, and turns them into concrete paths. ValidatePaths has to run first: it checks both
 * folders, resolves each one's root, DATA and WAVE subfolders, and builds the lists of memory file
 * names and wave folder names for the chosen locations. The file path properties combine with the
 * resolved DATA folders, so reading them before that throws ArgumentNullException from
 * Path.Combine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RC600_Editor.Services;

namespace RC600_Editor.Classes;

public class RestoreOptions
{
    public Exception LastException = null;
    public string LastErrorMessage;

    public bool ConnectToTarget { get; set; }
    public bool IncludeEditorNotesFile { get; set; }
    public bool IncludeLocationFiles { get; set; }
    public bool IncludeRhythmFile { get; set; }
    public bool IncludeSystemFile { get; set; }
    public bool IncludeWavFiles { get; set; }
    public string SourceDataFolder { get; set; }
    public string SourceEditorFile => Path.Combine(SourceDataFolder, "EDITOR.RCE");
    public string SourceFolder { get; set; } = null;
    public string SourceRhythmFile => Path.Combine(SourceDataFolder, "RHYTHM.RC0");
    public string SourceRootFolder { get; set; }
    public string SourceSystemFile1 => Path.Combine(SourceDataFolder, "SYSTEM1.RC0");
    public string SourceSystemFile2 => Path.Combine(SourceDataFolder, "SYSTEM2.RC0");
    public string SourceWaveFolder { get; set; }
    public string TargetDataFolder { get; set; }
    public string TargetEditorFile => Path.Combine(TargetDataFolder, "EDITOR.RCE");
    public string TargetFolder { get; set; } = null;
    public List<int> TargetLocationList { get; set; }
    public List<string> TargetMemoryFiles { get; set; }
    public string TargetLocations { get; set; } = null;
    public string TargetRhythmFile => Path.Combine(TargetDataFolder, "RHYTHM.RC0");
    public string TargetRootFolder { get; set; }
    public string TargetSystemFile1 => Path.Combine(TargetDataFolder, "SYSTEM1.RC0");
    public string TargetSystemFile2 => Path.Combine(TargetDataFolder, "SYSTEM2.RC0");
    public string TargetWaveFolder { get; set; }
    public List<string> TargetWavFolders { get; set; }

    /// <summary>
    /// Returns early only when a source or target folder is empty or missing. A missing subfolder
    /// sets LastErrorMessage but processing continues, so the message left is that of the last
    /// failing check, and null means every check passed.
    /// </summary>
    public void ValidatePaths()
    {
        LastErrorMessage = null;
        if (string.IsNullOrWhiteSpace(SourceFolder))
        {
            LastErrorMessage = "Source directory cannot be empty";
            return;
        }

        if (!Directory.Exists(SourceFolder))
        {
            LastErrorMessage = SourceFolder + " directory is not accessable!";
            return;
        }

        if (string.IsNullOrWhiteSpace(TargetFolder))
        {
            LastErrorMessage = "Target directory cannot be empty";
            return;
        }

        if (!Directory.Exists(TargetFolder))
        {
            LastErrorMessage = TargetFolder + " directory is not accessable!";
            return;
        }

        // A folder that directly contains DATA is its own root; otherwise the root is its ROLAND
        // subfolder, so a source holding ROLAND\DATA resolves to that ROLAND folder.
        var rootWrkDir = Path.Combine(SourceFolder, "DATA");
        SourceRootFolder = Directory.Exists(rootWrkDir) ? SourceFolder : Path.Combine(SourceFolder, "ROLAND");
        SourceDataFolder = Path.Combine(SourceRootFolder, "DATA");
        SourceWaveFolder = Path.Combine(SourceRootFolder, "WAVE");

        if (!Directory.Exists(SourceRootFolder))
            LastErrorMessage = "Cannot find the ROLAND directory in the source folder!";

        // DATA is required only when some data file is included, and WAVE only when wave files are
        // included.
        if (!Directory.Exists(SourceDataFolder) &&
            (IncludeEditorNotesFile || IncludeLocationFiles || IncludeRhythmFile || IncludeSystemFile))
            LastErrorMessage = "Cannot find the DATA directory in the source folder!";

        if (!Directory.Exists(SourceWaveFolder) && IncludeWavFiles)
            LastErrorMessage = "Cannot find the WAVE directory in the source folder!";

        if (string.IsNullOrWhiteSpace(TargetFolder))
        {
            LastErrorMessage = "Target directory cannot be empty";
            return;
        }

        if (!Directory.Exists(TargetFolder))
        {
            LastErrorMessage = TargetFolder + " directory does not exist!";
            return;
        }

        rootWrkDir = Path.Combine(TargetFolder, "DATA");
        TargetRootFolder = Directory.Exists(rootWrkDir) ? TargetFolder : Path.Combine(TargetFolder, "ROLAND");
        TargetDataFolder = Path.Combine(TargetRootFolder, "DATA");
        TargetWaveFolder = Path.Combine(TargetRootFolder, "WAVE");

        if (!Directory.Exists(TargetRootFolder))
            LastErrorMessage = "Cannot find the ROLAND directory in the connected folder!";

        if (!Directory.Exists(TargetDataFolder) &&
            (IncludeEditorNotesFile || IncludeLocationFiles || IncludeRhythmFile || IncludeSystemFile))
            LastErrorMessage = "Cannot find the DATA directory in the connected folder!";

        if (!Directory.Exists(TargetWaveFolder) && IncludeWavFiles)
            LastErrorMessage = "Cannot find the WAVE directory in the connected folder!";

        // Both lists are rebuilt from scratch on every call.
        TargetMemoryFiles = [];
        TargetWavFolders = [];
        TargetLocationList = CommonObjectService.GetTargets(TargetLocations);
        // When GetTargets returns an empty list, all locations from 1 to 99 are used.
        if (TargetLocationList.Count == 0)
        {
            for (var i = 1; i < 100; i++) TargetLocationList.Add(i);
        }

        // Each location gives two memory file names and six wave folder names: location 7 yields
        // MEMORY007A.RC0, MEMORY007B.RC0 and folders 007_1 through 007_6.
        foreach (var i in TargetLocationList)
        {
            TargetMemoryFiles.Add($"MEMORY{i:000}A.RC0");
            TargetMemoryFiles.Add($"MEMORY{i:000}B.RC0");
            for (var t = 1; t <= 6; t++) TargetWavFolders.Add($"{i:000}_{t}");
        }
    }
}

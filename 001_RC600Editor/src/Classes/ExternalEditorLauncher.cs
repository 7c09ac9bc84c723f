/*
 * Starts a given program with one file as its argument through the shell, storing any start
 * failure in LastException instead of throwing.
 */
using System.Diagnostics;

namespace RC600_Editor.Classes
{
    public class ExternalEditorLauncher
    {
        public void LaunchExternalEditor(string programPath, string filePath)
        {
            try
            {
                // Quoting keeps a path containing spaces as a single argument.
                string quotedFilePath = "\"" + filePath + "\"";
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = programPath,
                    Arguments = quotedFilePath,
                    UseShellExecute = true,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true
                };
                Process process = new Process
                {
                    StartInfo = startInfo
                };
                process.Start();
            }
            catch (Exception ex)
            {
                // LastException is never cleared, so a later successful launch leaves an earlier
                // exception in place.
                LastException = ex;
            }
        }
        public Exception LastException { get; set; }
    }
}

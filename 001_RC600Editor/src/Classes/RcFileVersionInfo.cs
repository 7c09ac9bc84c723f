/*
 * Finds the highest-count copy of each device file in a folder: the SYST file and, for each
 * memory, the A or B file whose count tag holds the highest hex value, along with the RHYTHM and
 * EDITOR.RCE paths. GetFileVersionInfo drives it and calls GetCountDetails once per candidate
 * file. Files whose count can't be read go to ErrorFileNames, which each call clears first.
 */
namespace RC600_Editor.Classes;

internal class RcFileVersionInfo
{
    public string EditorFileName { get; set; }
    public bool HasEditorFile { get; set; }
    /// <summary>
    /// The highest-count SYST file on disk.
    /// </summary>
    public string SystemFileName { get; set; }
    public string RhythmFileName { get; set; }
    public List<string> MemoryFileNames { get; set; }

    public void GetFileVersionInfo(string directoryPath, string searchPattern = null)
    {
        this.ErrorFileNames.Clear();
        // A given searchPattern replaces both the SYST and RHYTHM patterns, and it also skips the
        // memory and editor lookup below.
        IEnumerable<string> systFileNames = Directory.EnumerateFiles(directoryPath, searchPattern ?? "SYST*.RC0").ToList();
        IEnumerable<string> rhyhtFileNames = Directory.EnumerateFiles(directoryPath, searchPattern ?? "RHYTHM.RC0").ToList();
        if (rhyhtFileNames.Count() > 0) { this.RhythmFileName = rhyhtFileNames.First(); }
        var systFileVersions = systFileNames.AsParallel().Select(GetCountDetails).ToList();
        var systFile = systFileVersions.OrderByDescending(t => t.Item1).ThenBy(t => t.Item2).FirstOrDefault();
        if (systFile != null)
        {
            this.SystemFileName = systFileVersions.MaxBy(t => t.Item1)!.Item2;
        }
        if (searchPattern == null)
        {
            IEnumerable<string> memoryFileNames = Directory.EnumerateFiles(directoryPath, "MEMORY*.RC0").ToList();
            var memoryFileVersions = memoryFileNames.AsParallel().Select(GetCountDetails).ToList();
            Dictionary<string, string> memoryFilesList = new Dictionary<string, string>();
            // Sorting by memory number, then count descending, then path descending lets TryAdd
            // keep the highest-count copy of each memory. MEMORY005A with count 3 and MEMORY005B
            // with count 7 both key as MEMORY005, so B wins; on equal counts the B path wins.
            foreach (var memoryFile in memoryFileVersions
                        .OrderBy(t => t.Item3)
                        .ThenByDescending(t => t.Item1)
                        .ThenByDescending(t => t.Item2)
                        )
            {
                var memoryNumber = memoryFile.Item3;
                memoryFilesList.TryAdd(memoryNumber, memoryFile.Item2);
            }
            this.MemoryFileNames = new List<string>();
            foreach (var memoryFile in memoryFilesList)
            {
                this.MemoryFileNames.Add(memoryFile.Value);
            }
            // A count of -1 marks a truncated memory file, a file with no count value, or one that
            // failed to read or parse.
            foreach(var memoryFile in memoryFileVersions.Where(t => t.Item1 == -1))
            {
                this.ErrorFileNames.Add(memoryFile.Item2);
            }
            this.EditorFileName = Path.Combine(directoryPath, "EDITOR.RCE");
            if (File.Exists(this.EditorFileName))
            {
                this.HasEditorFile = true;
            }
        }
    }
    public Tuple<int, string, string> GetCountDetails(string fileName)
    {
        int count = -1;
        var memoryNumber = Path.GetFileNameWithoutExtension(fileName);
        // Drops the last character, the A/B letter, so MEMORY012B gives MEMORY012, the key that
        // pairs a memory's two copies.
        memoryNumber = memoryNumber.Substring(0, memoryNumber.Length - 1);
        var isMemoryFile = memoryNumber.StartsWith("M");

        try
        {
            if (isMemoryFile && new FileInfo(fileName).Length < 262000)
            {
                // A memory file this small is truncated — assign a corrupt count so it sorts last
                // and is never chosen as the authoritative bank copy.
                return new Tuple<int, string, string>(-1, fileName, memoryNumber);
            }
            string xString = File.ReadAllText(fileName);
            var countString = XmlHelper.GetFragment(xString, "<count>", "</count>");
            var endTag = countString.Replace("<count>", "").Replace("</count>", "");
            if (!string.IsNullOrEmpty(endTag))
            {
                // The count is hexadecimal, so <count>001A</count> gives 26.
                count = int.Parse(endTag, System.Globalization.NumberStyles.HexNumber);
            }
            return new Tuple<int, string, string>(count, fileName, memoryNumber);
        }
        catch
        {
            return new Tuple<int, string, string>(count, fileName, memoryNumber);
        }
    }
    public List<string> ErrorFileNames { get; set; } = new List<string>();
}

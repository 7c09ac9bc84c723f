using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using Google.Apis.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Platform;
using RC600_Editor.Messages;
using RC600_Editor.Models;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Core.Carousel;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;
using static RC600_Editor.Classes.XmlHelper;


namespace RC600_Editor.Classes;
public partial class RcFile : INotifyPropertyChanged, IRcFile
{
    public string Xml { get; set; }

    // Single healing path for any XML-stored value fragment.
    private string HealXml(string startTag, string endTag, ref ChildRcNodeXmlValues abe)
    {
        if (abe.polishedCorrupt != null)
        {
            string corruptFragment = XmlHelper.GetFragment(abe.polishedCorrupt, startTag, endTag);
            if (!string.IsNullOrWhiteSpace(corruptFragment))
            {
                try { XElement.Parse(corruptFragment); return corruptFragment; }
                catch { /* corrupt fragment */ }
            }
        }
        // No valid corrupt fragment — use factory content as-is.
        LogNotificationMessage(NotifyMessageLevel.Warning,
            "HealXml: fragment '" + startTag + "' was corrupt — substituting factory default.");
        return XmlHelper.GetFragment(abe.polishedFactory, startTag, endTag);
    }

    // Static counterpart of HealXml.
    private static string HealSetListEntry(string startTag, string endTag, ref SetXmlData abl)
    {
        if (abl.polishedCorrupt != null)
        {
            string corruptFragment = XmlHelper.GetFragment(abl.polishedCorrupt, startTag, endTag);
            if (!string.IsNullOrWhiteSpace(corruptFragment))
            {
                try { XElement.Parse(corruptFragment); return corruptFragment; }
                catch { /* corrupt fragment */ }
            }
        }
        CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
            "HealSetListEntry: '" + startTag + "' corrupt — substituting factory default.");
        return XmlHelper.GetFragment(abl.polishedFactory, startTag, endTag);
    }

    /// <summary>
    /// Makes value keys case-insensitive; the hash uses the same ordinal ignore-case rule so equal
    /// keys always hash alike, and null parts hash as 0.
    /// </summary>
    private sealed class RcValueKeyComparer : IEqualityComparer<(string, string, string)>
    {
        public static readonly RcValueKeyComparer Instance = new RcValueKeyComparer();
        public bool Equals((string, string, string) x, (string, string, string) y) =>
            string.Equals(x.Item1, y.Item1, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(x.Item2, y.Item2, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(x.Item3, y.Item3, StringComparison.OrdinalIgnoreCase);
        public int GetHashCode((string, string, string) obj) =>
            HashCode.Combine(
                obj.Item1?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0,
                obj.Item2?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0,
                obj.Item3?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0);
    }

    /// <summary>
    /// Builds the values of one node from the factory element order and the definitions file, then
    /// attaches them to the sender's group and section on the UI thread.
    /// </summary>
    private async Task LoadNodeData(RcValue sender, string nodeName, bool broadcastChange)
    {
        var rootName = sender.RootNodeName;
        var factoryNodeElements = rootName == IFxNodeName ? IFxElement.Elements(nodeName).FirstOrDefault() : TFxElement.Elements(nodeName).FirstOrDefault();
        var nodeDefs = await GetNodeDefinitionsAsync(IsSystemFile).ConfigureAwait(false);
        var xNodeDefs = nodeDefs.Element(rootName)?.Elements(nodeName).FirstOrDefault();
        if (factoryNodeElements != null && xNodeDefs != null)
        {
            List<RcValue> valuesList = new List<RcValue>();
            foreach (var element in factoryNodeElements.Elements())
            {
                var vName = element.Name.LocalName;
                // The factory element text must be an integer order; a non-numeric value throws
                // and stops loading the whole node.
                var vOrder = int.Parse(element.Value);
                var eDef = xNodeDefs.Elements(vName).FirstOrDefault();
                // Entries lacking a definition, a ValueDef name or a known value definition are
                // skipped silently rather than failing the node.
                if (eDef == null) { continue; }
                if (eDef.HasElements == false) { continue; }
                var defName = eDef.Element("ValueDef")?.Value;
                if (defName == null) { continue; }
                if (RcValueDefs.TryGetValue(defName, out var vDef) == false) { continue; }
                int? valueOrder = null; if (eDef.Attribute("valueOrder") != null) { valueOrder = Convert.ToInt32(eDef.Attribute("valueOrder")?.Value); }
                string valueType = "standard"; if (eDef.Attribute("valueType") != null) { valueType = eDef.Attribute("valueType")?.Value; }
                string displayName = eDef.Element("DisplayName")?.Value;
                // Reuses a value the user already edited so unsaved changes survive a reload; only
                // when none matches is a fresh value made from the factory default.
                RcValue newValue =
                    DirtyValues.Find(
                        rc => rc.MemoryName == this.MemoryName && rc.RootNodeName == rootName && rc.ParentNodeName == nodeName && rc.Name == vName)
                    ?? new RcValue(this.MemoryName, displayName, vName, nodeName, rootName, vOrder, vDef, valueType, GetFactoryDefault(rootName, nodeName, vName));
                // Unsubscribing first keeps a reused value from collecting a second handler on
                // each reload.
                newValue.PropertyChanged -= RcValue_PropertyChanged;
                newValue.PropertyChanged += RcValue_PropertyChanged;
                // Values without valueOrder sort after all ordered ones.
                newValue.Order = valueOrder ?? 999;
                if (eDef.Attribute("isVisible") != null) { newValue.IsVisible = Convert.ToBoolean(eDef.Attribute("isVisible")?.Value); }
                if (eDef.Attribute("isReadOnly") != null) { newValue.IsReadOnly = Convert.ToBoolean(eDef.Attribute("isReadOnly")?.Value); }
                if (eDef.Attribute("lookUpPrefix") != null) { newValue.ValueDefLookupPrefix = eDef.Attribute("lookUpPrefix")?.Value; }
                if (eDef.Attribute("tag") != null) { newValue.Tag = eDef.Attribute("tag")?.Value; }
                if (eDef.Attribute("comment") != null) { newValue.Comment = eDef.Attribute("comment")?.Value; }
                if (eDef.Attribute("broadcastKey") != null) { newValue.BroadcastKey = eDef.Attribute("broadcastKey")?.Value; }
                if (eDef.Attribute("broadcastArgument") != null) { newValue.BroadcastArgument = eDef.Attribute("broadcastArgument")?.Value; }
                if (eDef.Attribute("broadcastOnChange") != null) { newValue.BroadcastOnChange = Convert.ToBoolean(eDef.Attribute("broadcastOnChange")?.Value); }
                if (valueType == "dynamic")
                {
                    // Unregister before Register because the messenger rejects a second
                    // registration of the same recipient and message type.
                    if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(newValue))
                    {
                        WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(newValue);
                    }
                    WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
                }
                valuesList.Add(newValue);
            }
            // Collection changes happen on the UI thread because the group and section lists back
            // bound controls.
            await MainViewModel.RunOnUiAsync(() =>
            {
                            foreach (var nv in valuesList.OrderBy(v => v.Order))
                {
                    nv.ValueGroup = sender.ValueGroup;
                    nv.ValueSection = sender.ValueSection;

                    // Looks in the group first, then the whole section, so a value already shown
                    // elsewhere in the section is moved rather than duplicated.
                    RcValue canonicalValue =
                        nv.ValueGroup.Values.FirstOrDefault(existing => RcFile.MatchesNodeValueIdentity(existing, nv))
                        ?? nv.ValueSection.AllValues.FirstOrDefault(existing => RcFile.MatchesNodeValueIdentity(existing, nv));

                    if (canonicalValue == null)
                    {
                        nv.ValueGroup.Values.Add(nv);
                        nv.ValueSection.AddValue(nv);
                        canonicalValue = nv;
                    }
                    else
                    {
                        canonicalValue.ValueGroup = nv.ValueGroup;
                        canonicalValue.ValueSection = nv.ValueSection;

                        if (!nv.ValueGroup.Values.Contains(canonicalValue))
                        {
                            nv.ValueGroup.Values.Add(canonicalValue);
                        }

                        // AddValue is called even for existing values, so it is expected to
                        // tolerate one already present.
                        nv.ValueSection.AddValue(canonicalValue);

                        // When an older instance wins, the new one is detached from the messenger
                        // and change events so it stops reacting to broadcasts and edits.
                        if (!ReferenceEquals(canonicalValue, nv))
                        {
                            if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(nv))
                            {
                                WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(nv);
                            }
                            nv.PropertyChanged -= RcValue_PropertyChanged;
                        }
                    }

                    // Remove any other values that match this identity from this tree location.
                    // FirstOrDefault resolves one instance at a time — duplicates remain in
                    // ValueGroup/ValueSection and must be evicted here before returning.
                    var orphans = nv.ValueGroup.Values
                        .Where(existing => !ReferenceEquals(existing, canonicalValue) &&
                               MatchesNodeValueIdentity(existing, nv))
                        .ToList();
                    foreach (var existing in nv.ValueSection.AllValues.Where(existing => !ReferenceEquals(existing, canonicalValue) &&
                                                                                          MatchesNodeValueIdentity(existing, nv))
                                                                      .ToList())
                    {
                        // A value present in both lists is added once so it is unregistered and
                        // removed only a single time.
                        if (!orphans.Contains(existing))
                            orphans.Add(existing);
                    }
                    foreach (var existing in orphans)
                    {
                        if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(existing))
                            WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(existing);
                        existing.PropertyChanged -= RcValue_PropertyChanged;
                        nv.ValueGroup.Values.Remove(existing);
                        nv.ValueSection.RemoveValue(existing);
                    }
                }

                // Fire any values flagged to broadcast on change now that each value has had a
                // chance to replace any duplicate registration under the shared key.
                if (broadcastChange)
                {
                    foreach (var nv in valuesList.OrderBy(v => v.Order))
                    {
                        if (nv.BroadcastOnChange)
                        {
                            nv.BroadcastChange();
                        }
                    }
                }
            });
        }
    }

    /// <summary>Corrupt and factory XML snapshots used by HealXml.</summary>
    private struct ChildRcNodeXmlValues
    {
        public string polishedCorrupt;
        public string polishedFactory;
    }

    /// <summary>Corrupt and factory XML snapshots used by HealSetListEntry.</summary>
    private struct SetXmlData
    {
        public string polishedCorrupt;
        public string polishedFactory;
    }
}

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
        // Cleared first so repeated calls on the same instance do not pile up error names from
        // earlier scans.
        this.ErrorFileNames.Clear();
        IEnumerable<string> systFileNames = Directory.EnumerateFiles(directoryPath, searchPattern ?? "SYST*.RC0").ToList();
        IEnumerable<string> rhyhtFileNames = Directory.EnumerateFiles(directoryPath, searchPattern ?? "RHYTHM.RC0").ToList();
        if (rhyhtFileNames.Count() > 0) { this.RhythmFileName = rhyhtFileNames.First(); }
        var systFileVersions = systFileNames.AsParallel().Select(GetCountDetails).ToList();
        var systFile = systFileVersions.OrderByDescending(t => t.Item1).ThenBy(t => t.Item2).FirstOrDefault();
        if (systFile != null)
        {
            // Takes the highest count over all system files; the sorted lookup above only confirms
            // the list is not empty.
            this.SystemFileName = systFileVersions.MaxBy(t => t.Item1)!.Item2;
        }
        // A custom pattern replaces both the system and rhythm patterns, and memory files and the
        // editor file are then skipped entirely.
        if (searchPattern == null)
        {
            IEnumerable<string> memoryFileNames = Directory.EnumerateFiles(directoryPath, "MEMORY*.RC0").ToList();
            var memoryFileVersions = memoryFileNames.AsParallel().Select(GetCountDetails).ToList();
            Dictionary<string, string> memoryFilesList = new Dictionary<string, string>();
            // Sorting by bank, then by count descending, puts the highest-count copy of each bank
            // first, and TryAdd keeps only that first entry. Ties on count fall to the descending
            // file name.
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
            // Every memory copy with count -1 is listed, including one whose bank still got a
            // valid sibling copy picked above.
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
        // Drops the last character of the file name, so "MEMORY012A" becomes "MEMORY012" and both
        // copies of one bank share a key.
        memoryNumber = memoryNumber.Substring(0, memoryNumber.Length - 1);
        var isMemoryFile = memoryNumber.StartsWith("M");

        try
        {
            // Only names starting with "M" get the size check; system and rhythm files go straight
            // to parsing.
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
                // The count is stored as hex, so "<count>1A</count>" yields 26. A malformed value
                // throws and falls into the catch, leaving the count at -1.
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

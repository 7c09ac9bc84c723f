using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Controls;
using RC600_Editor.Enums;
using RC600_Editor.Helpers;
using RC600_Editor.Services;
using RC600_Editor.Services.Messages;
using Timer = System.Timers.Timer;

namespace RC600_Editor.Classes;

public partial class RcFile : INotifyPropertyChanged, IRcFile
{
    public void SendNotificationMessage(NotifyMessageLevel messageLevel, string message, Exception? error = null,
        int delayTimeMs = 0)
    {
        var payLoad = new NotificationMessagePayload(
            messageLevel,
            message,
            error
        );

        if (delayTimeMs == 0)
        {
            var m = new NotificationMessage(payLoad);
            WeakReferenceMessenger.Default.Send(m);
        }
        else
        {
            if (Microsoft.Maui.Controls.Application.Current is { Dispatcher: not null })
            {
                // Only one timer exists at a time; while it is pending a new call restarts it but
                // keeps the first payload and interval, because the Tick handler captured them.
                if (_messageTimer == null)
                {
                    _messageTimer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();
                    _messageTimer.Interval = TimeSpan.FromMilliseconds(delayTimeMs);
                    _messageTimer.Tick += (_, _) => MessageTimerTick(payLoad);
                }

                if (_messageTimer != null)
                {
                    _messageTimer.Stop();
                    _messageTimer.Start();
                }
            }
        }
    }

    private EventHandler? MessageTimerTick(NotificationMessagePayload payload)
    {
        if (_messageTimer == null) return null;
        _messageTimer.Stop();
        var m = new NotificationMessage(payload);
        WeakReferenceMessenger.Default.Send(m);
        // Clearing the timer lets the next delayed call create a fresh one with its own payload.
        _messageTimer = null;
        return null;
    }

    private void SetCommands()
    {
        SyncPullCommand = new Command(async _ => await SyncPull(),
            _ => CommonObjectService.ViewModel.SyncToLooperDriveAvailable);
        SyncPushCommand = new Command(async _ => await SyncPush(),
            _ => !_isDirty && CommonObjectService.ViewModel.SyncToLooperDriveAvailable);
        SaveCommand = new Command(async _ => await Save(), _ => IsDirty);
        // Revert, Save and drag only run while dirty or clean as their checks require, so
        // reordering never happens over unsaved edits.
        RevertCommand = new Command(Revert, () => IsDirty);
        PlayAllWavsCommand = new Command(async _ => await PlayAllWavs(false), _ => true);
        PlaySelectedWavsCommand = new Command(async _ => await PlayAllWavs(true), _ => true);
        ItemDragged = new Command(() => { IsBeingDragged = true; }, () => !IsDirty);
        ItemDraggedOver = new Command(() => { IsBeingDraggedOver = true; }, () => true);
        ItemDragLeave = new Command(() => { IsBeingDraggedOver = false; }, () => true);
        ItemDropped = new Command(() => { IsBeingDragged = false; }, () => !IsDirty);
    }

    private void SetMemoryId()
    {
        try
        {
            if (IsMemoryFile)
            {
                // rewrite the id attribute of each root tag with this location's memory id
                foreach (var nodeName in new[] { "mem", IFxNodeName, TFxNodeName })
                {
                    // If a root tag is missing, IndexOf returns -1 and Substring throws; the catch
                    // below logs the error and leaves the later fragments unset.
                    var tagStart = Xml.IndexOf("<" + nodeName + " ", StringComparison.Ordinal);
                    var tagLength = Xml.Substring(tagStart).IndexOf('>', StringComparison.Ordinal) + 1;
                    var oldTag = Xml.Substring(tagStart, tagLength);
                    // Replace swaps every identical copy of the old tag, and any other attributes
                    // on the tag are dropped, leaving only id.
                    Xml = Xml.Replace(oldTag, $"<{nodeName} id=\"{_memoryId}\">");
                }

                MainFrag = GetFragment("<" + _rootNodeName, "</" + _rootNodeName + ">");
                MainElement = GetElement(MainFrag, _rootNodeName);
                IFxFrag = GetFragment("<ifx", "</ifx>");
                TFxFrag = GetFragment("<tfx", "</tfx>");
                // Fragments are tidied before parsing because the file on disk keeps the untidy
                // layout the device expects.
                IFxFrag = TurdPolish(IFxFrag, true);
                TFxFrag = TurdPolish(TFxFrag, true);
                IFxElement = GetElement(IFxFrag, IFxNodeName);
                TFxElement = GetElement(TFxFrag, TFxNodeName);
            }
        }
        catch (Exception e)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, e.Message);
        }
    }

    private void ReOrderSectionGroups(Dictionary<string, RcValueSectionGroup> sgDict)
    {
        var changedValues = new List<RcValue>();

        // Every collection is emptied and refilled in Order at each level, so ordering is rebuilt
        // from scratch on every load.
        SectionGroups.Clear();
        AllValues.Clear();
        DirtyValues.Clear();
        _allValuesIndexDirty = true;
        foreach (var rcValueSectionGroup in from g in sgDict.Values orderby g.Order select g)
        {
            var sectionsCopy = rcValueSectionGroup.Sections.ToList();
            var orderedSections = from s in sectionsCopy orderby s.Order select s;
            rcValueSectionGroup.SetSelectedSectionNull();
            rcValueSectionGroup.Sections.Clear();
            foreach (var section in orderedSections)
            {
                // Selections are cleared while items are removed and re-added so no stale selected
                // item points into a cleared list.
                section.SelectedValue = null;
                rcValueSectionGroup.Sections.Add(section);

                var vgCopy = section.ValueGroups.ToList();
                var orderedValueGroups = from s in vgCopy orderby s.Order select s;
                section.ValueGroups.Clear();
                section.Values.Clear();
                foreach (var valueGroup in orderedValueGroups)
                {
                    section.ValueGroups.Add(valueGroup);
                    var valuesCopy = valueGroup.Values.ToList();
                    var orderedValues = from s in valuesCopy orderby s.Order select s;
                    valueGroup.Values.Clear();
                    foreach (var value in orderedValues)
                    {
                        value.ValueSection = section;
                        value.ValueGroup = valueGroup;
                        valueGroup.Values.Add(value);
                        section.AddValue(value);
                        AllValues.Add(value);
                        _allValuesIndexDirty = true;
                        if (value.BroadcastOnChange)
                        {
                            changedValues.Add(value);
                        }
                    }
                }
            }

            // we can't bind selectedValue to it in XAML since it is not available until after this point
            if (rcValueSectionGroup.Sections.Count > 0)
                rcValueSectionGroup.SelectedSection = rcValueSectionGroup.Sections[0];

            SectionGroups.Add(rcValueSectionGroup);
        }

        // Change broadcasts go out only after every value is placed, so listeners see the whole
        // structure; a real reload sends changes, other loads only broadcast.
        foreach (var value in changedValues)
        {
            if (_isActualReload)
            {
                value.SendChange();
            }
            else
            {
                value.BroadcastChange();
            }
        }

        // so that on our side listening for a a broadcast, all the controls will be in place to recieve it
        // we set this selected value after the BroadCast
        if (SectionGroups.Any())
            SelectedSectionGroup = SectionGroups[0];

        IsInitialized = true;
        // Loading counts as clean, so freshly built values do not enable Save or Revert.
        IsDirty = false;
    }

    internal async Task ReplaceWavs(string sourceMemoryLocation, List<int>? targetWavs = null)
    {
        // MASTER values are copied only for a full replace; a partial track copy keeps this
        // memory's own tempo settings.
        if (IsInitialized && targetWavs == null)
        {
            var sourceXml = await File.ReadAllTextAsync(sourceMemoryLocation);
            var masterFrag = XmlHelper.GetFragment(sourceXml, "<MASTER>", "</MASTER>");
            var masterNode = "MASTER";
            var masterEl = GetElement(masterFrag, masterNode);
            if (masterEl != null)
            {
                this.UpdateXmlValue(_rootNodeName, masterNode, "A", Convert.ToInt32(masterEl.Element("A")?.Value));
                this.UpdateXmlValue(_rootNodeName, masterNode, "B", Convert.ToInt32(masterEl.Element("B")?.Value));
                this.UpdateXmlValue(_rootNodeName, masterNode, "C", Convert.ToInt32(masterEl.Element("C")?.Value));
                this.UpdateXmlValue(_rootNodeName, masterNode, "D", Convert.ToInt32(masterEl.Element("D")?.Value));
                this.UpdateRcValue(_rootNodeName, masterNode, "A", Convert.ToInt32(masterEl.Element("A")?.Value));
                this.UpdateRcValue(_rootNodeName, masterNode, "B", Convert.ToInt32(masterEl.Element("B")?.Value));
                this.UpdateRcValue(_rootNodeName, masterNode, "C", Convert.ToInt32(masterEl.Element("C")?.Value));
                this.UpdateRcValue(_rootNodeName, masterNode, "D", Convert.ToInt32(masterEl.Element("D")?.Value));

                // MASTER A is stored in tenths, so a value of 1200 gives a tempo of 120.
                Tempo = Convert.ToDouble(masterEl.Element("A")?.Value) / 10;
            }
        }

        if (WavFiles == null || WavFiles.Count == 0) GetWavs();

        if (WavFiles == null) return;

        var sourceDir = Directory.GetParent(sourceMemoryLocation)?.Parent;
        if (sourceDir == null) return;
        var sourcewavDir = Path.Combine(sourceDir.FullName, "WAVE");
        // Characters 6 to 8 of the file name hold the memory number, so MEMORY012A gives 012; a
        // name shorter than 9 characters throws.
        var sourceMemoryNo = Path.GetFileNameWithoutExtension(sourceMemoryLocation).Substring(6, 3);
        foreach (var wavFile in WavFiles)
        {
            var trackNo = wavFile.TrackNumber;
            var sourceTrackFolder = Path.Combine(sourcewavDir, sourceMemoryNo + "_" + trackNo);
            if (targetWavs != null && !targetWavs.Contains(trackNo))
            {
                continue;
            }

            if (wavFile.Exists)
            {
                // The target wav is deleted even when the source track has no wav, which leaves
                // that track empty.
                File.Delete(wavFile.FileLocation);
            }

            var di = new DirectoryInfo(sourceTrackFolder);
            if (!di.Exists)
            {
                // A missing source folder is created empty so GetFiles does not throw; no file is
                // then copied.
                Directory.CreateDirectory(sourceTrackFolder);
            }

            foreach (var file in di.GetFiles())
            {
                if (file.Extension.ToLower().Equals(".wav"))
                {
                    if (!Directory.Exists(wavFile.DirectoryName)) Directory.CreateDirectory(wavFile.DirectoryName);
                    File.Copy(file.FullName, Path.Combine(wavFile.DirectoryName, file.Name), true);
                    // Only the first .wav found in each source track folder is copied.
                    break;
                }
            }
        }

        GetWavs();
    }

    internal void ResetName()
    {
        // The name is lower-cased first so ToTitleCase also changes words that were all caps.
        NewName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(MemoryName.ToLower().Trim());
        Name = NewName;
    }

    public void Revert()
    {
        // The reload runs on the main thread because it rebuilds bound collections.
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            ReLoad();
            IsDirty = false;
            ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
            ConnectedDrive.SetSelectedMemoryLocation(Id);
            SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " reverted!");
        });
    }

    public async Task SaveXml()
    {
        await SaveXml(MainFrag, IFxFrag, TFxFrag);
    }

    public async Task SaveXml(string memFrag, string ifxFrag, string tfxFrag)
    {
        // Validate all fragments before touching Xml or disk.
        try
        {
            // All three fragments parse before any field or file changes, so a malformed fragment
            // leaves both the in-memory state and the disk untouched.
            XElement.Parse(memFrag);
            XElement.Parse(ifxFrag);
            XElement.Parse(tfxFrag);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(
                $"SaveXml: one or more fragments are malformed — save aborted. {ex.Message}", ex);
        }

        MainFrag = memFrag;
        IFxFrag = ifxFrag;
        TFxFrag = tfxFrag;
        // Cached elements are cleared so they are rebuilt from the new fragments instead of the
        // old ones.
        MainElement = null;
        IFxElement = null;
        TFxElement = null;
        var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;

        // save current sg/sect to make jumping back easier
        int selectedSectionGroupIndex = -1;
        int selectedSectionIndex = -1;
        if (_selectedSectionGroup != null)
        {
            selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
            if (_selectedSectionGroup.SelectedSection != null)
                selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
        }

        await Task.Run(() =>
        {
            const string lb = "\n";
            // The "- 1" drops the single character just before "<mem ", which the joined lb
            // newline then replaces; if "<mem " is absent, IndexOf gives -1 and Substring throws.
            var head = Xml.Substring(0, Xml.IndexOf("<mem ", StringComparison.Ordinal) - 1);
            // The footer runs from </database> through </count>, so anything after </count> in the
            // file is dropped on save.
            var foot = GetFragment("</database>", "</count>");

            // move updated sections into xml
            Xml = head + lb + MainFrag + lb + IFxFrag + lb + TFxFrag + lb + foot;

            // put everything back untidy, because that's what the machine expects:)
            var saveString = TurdPolish(Xml, false);

            File.WriteAllText(FileName, saveString);
            UpdateSaveCount();
            SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " saved!");
        });
        // have to reload as things moved around e.g. Might be better off doing this by
        // re-populating the UI (if SelectedMemoryLocation)
        ReLoad();
        try
        {
            if (isSelectedMemory)
            {
                // Setting Guid.Empty first forces a real change, so bound controls redraw even
                // though the same Id is then set again.
                ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                ConnectedDrive.SetSelectedMemoryLocation(Id);
            }

            SelectedSectionGroup = null;
            // A missing selection (-1) falls back to the first group and section; an index past
            // the end of the rebuilt lists throws and is only logged.
            selectedSectionGroupIndex = Math.Max(0, selectedSectionGroupIndex);
            selectedSectionIndex = Math.Max(0, selectedSectionIndex);
            SectionGroups[selectedSectionGroupIndex].SelectedSection =
                SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];
            SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
            SetThingsNull();
        }
        catch (Exception e)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, "Error reloading saved file: " + e.Message);
        }
    }

    public void SetThingsNull()
    {
        _xml = null;
        _mainFrag = null;
        _mainElement = null;
        _ifxFrag = null;
        _tfxFrag = null;
        _iFxElement = null;
        _tFxElement = null;
    }

    internal void StopAllWavs()
    {
        // Track 1 is used as a marker: if it is null, no track is stopped.
        if (Track01WavFile == null) return;
        Track01WavFile?.StopAudio();
        Track02WavFile?.StopAudio();
        Track03WavFile?.StopAudio();
        Track04WavFile?.StopAudio();
        Track05WavFile?.StopAudio();
        // Track 6 is stopped only for six-track hardware.
        if (TrackCount == 6)
            Track06WavFile?.StopAudio();
    }

    public async Task SyncPull()
    {
        if (!CommonObjectService.ViewModel.SyncToLooperDriveAvailable)
            return;
        if (!Directory.Exists(CommonObjectService.ViewModel.LooperDriveFolderLocation))
            return;

        if (!_isSystemFile)
        {
            foreach (var wavFile in WavFiles)
            {
                if (wavFile.Exists)
                {
                    wavFile.StopAudio();
                    wavFile.Disconnect();
                }
            }
        }

        var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;

        // save current sg/sect to make jumping back easier
        int selectedSectionGroupIndex = -1;
        int selectedSectionIndex = -1;
        if (_selectedSectionGroup != null)
        {
            selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
            if (_selectedSectionGroup.SelectedSection != null)
                selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
        }
        // if sp files or .bin exist then do the file copy bit
        if (!string.IsNullOrWhiteSpace(FileNameA) && !string.IsNullOrWhiteSpace(FileNameB))
        {
            var sourceFileA = Path.Combine(
                CommonObjectService.ViewModel.LooperDriveFolderLocation, "DATA", Path.GetFileName(FileNameA));
            var sourceFileB = Path.Combine(
                CommonObjectService.ViewModel.LooperDriveFolderLocation, "DATA", Path.GetFileName(FileNameB));
            File.Copy(sourceFileA, FileNameA, true);
            File.Copy(sourceFileB, FileNameB, true);
        }

        // MemoryId is zero-based while device names are one-based, so id 0 searches for MEMORY001.
        var searchString = $"MEMORY{MemoryId + 1:000}";
        if (IsSystemFile)
            searchString = "SYSTEM";

        if (!string.IsNullOrWhiteSpace(FileName))
        {
            var inf = new RcFileVersionInfo();
            inf.GetFileVersionInfo(Path.GetDirectoryName(FileName) ?? string.Empty, searchString + "*.*");
            if (inf.SystemFileName != null)
                FileName = inf.SystemFileName;
        }

        if (!IsSystemFile)
        {
            DisconnectWavFiles();
            var sourceWavDir = Path.Combine(
                CommonObjectService.ViewModel.LooperDriveFolderLocation, "WAVE");
            for (var trackNo = 1; trackNo <= TrackCount; trackNo++)
            {
                var wName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + trackNo;
                var sPath = Path.Combine(sourceWavDir, wName);
                var wPath = Path.Combine(WavDir, wName);
                if (Directory.Exists(wPath))
                {
                    // Existing wavs are deleted first so a track that is empty on the source also
                    // ends up empty here.
                    foreach (var filePath in Directory.EnumerateFiles(wPath, "*.WAV"))
                        File.Delete(filePath);
                }
                else
                    Directory.CreateDirectory(wPath);

                if (Directory.Exists(sPath))
                {
                    // Hidden wavs are skipped so hidden entries on the drive are not copied as
                    // tracks.
                    foreach (var f in Directory.EnumerateFiles(sPath, "*.WAV")
                        .Where(filePath =>
                            (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0))
                    {
                        var newFileName = Path.Combine(wPath, Path.GetFileName(f));
                        // Copy does not overwrite, which relies on the delete above having emptied
                        // the folder.
                        File.Copy(f, newFileName);
                    }
                }
            }
        }

        SetThingsNull();

        if (IsMemoryFile)
            GetName();
        else
            MemoryName = Path.GetFileNameWithoutExtension(FileName);

        BuildStructure();

        try
        {
            // the observablecollection wont tell a control to redraw unless its changed,
            // so to change it, we force it null THEN set the value;
            if (isSelectedMemory)
            {
                var source = new CancellationTokenSource();
                // The delay gives the rebuilt structure time to settle before the selection is
                // reset to force a redraw.
                await Task.Delay(TimeSpan.FromSeconds(1.5), source.Token);
                ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                ConnectedDrive.SetSelectedMemoryLocation(Id);
            }

            if (selectedSectionGroupIndex > -1)
            {
                if (selectedSectionIndex > -1)
                    SectionGroups[selectedSectionGroupIndex].SelectedSection =
                        SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];
                SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
            }
            else
            {
                // With no earlier selection the first group and section are chosen; empty lists
                // throw and are only logged.
                SectionGroups[0].SelectedSection = SectionGroups[0].Sections[0];
                SelectedSectionGroup = SectionGroups[0];
            }
            SendNotificationMessage(NotifyMessageLevel.Information,
                "sync pull of " + MemoryName + " from looper complete!");

            LogNotificationMessage(NotifyMessageLevel.Information,
                "sync pull of " + MemoryName + " from looper complete!");
        }
        catch (Exception e)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, "Error during sync pull from looper: " + e.Message);
        }
    }

    public async Task SyncPush()
    {
        // Pushing is refused while dirty so the drive never gets files that lag behind the editor.
        if (IsDirty)
        {
            await CommonObjectService.ViewModel.DisplayAlert("push to RC-600", "Please save first, then sync", "ok");
            return;
        }

        var looperDriveLocation = CommonObjectService.ViewModel.LooperDriveFolderLocation;
        if (!CommonObjectService.ViewModel.SyncToLooperDriveAvailable)
            return;
        if (!Directory.Exists(looperDriveLocation)) return;

        try
        {
            // Without both A and B file names nothing is pushed, neither data nor wavs.
            if (string.IsNullOrWhiteSpace(FileNameA) || string.IsNullOrWhiteSpace(FileNameB)) return;
            // Clear any orphaned temp files in the destination before copying.
            CommonObjectService.DeleteTempSpDotBin(looperDriveLocation);
            var destFileA = Path.Combine(looperDriveLocation, "DATA", Path.GetFileName(FileNameA));
            var destFileB = Path.Combine(looperDriveLocation, "DATA", Path.GetFileName(FileNameB));
            File.Copy(FileNameA, destFileA, true);
            File.Copy(FileNameB, destFileB, true);

            if (!IsSystemFile)
            {
                DisconnectWavFiles();
                var destWavDir = Path.Combine(looperDriveLocation, "WAVE");
                for (var trackNo = 1; trackNo <= TrackCount; trackNo++)
                {
                    var wName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + trackNo;
                    var sPath = Path.Combine(WavDir, wName);
                    var wPath = Path.Combine(destWavDir, wName);
                    if (Directory.Exists(wPath))
                    {
                        foreach (var filePath in Directory.EnumerateFiles(wPath, "*.WAV"))
                            File.Delete(filePath);
                    }
                    else
                        Directory.CreateDirectory(wPath);

                    if (Directory.Exists(sPath))
                    {
                        foreach (var f in Directory.EnumerateFiles(sPath, "*.WAV")
                            .Where(filePath =>
                                (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0))
                        {
                            var newFileName = Path.Combine(wPath, Path.GetFileName(f));
                            // Copy does not overwrite, so the destination folder must already be
                            // cleared by the delete above.
                            File.Copy(f, newFileName);
                        }
                    }
                }
            }

            SendNotificationMessage(NotifyMessageLevel.Information,
                "sync push of " + MemoryName + " to looper complete!");
            LogNotificationMessage(NotifyMessageLevel.Information,
                "sync push of " + MemoryName + " to looper complete!");
        }
        catch (Exception e)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, "Error during sync push to looper: " + e.Message);
        }
    }

    public override string ToString()
    {
        return StringName;
    }

    // Returns true when all five required tag pairs are present in the string. A truncated
    // or non-XML file on disk will fail this check without crashing the caller.
    private static bool HasRequiredTags(string xml)
    {
        return xml.IndexOf("<database", StringComparison.Ordinal) >= 0
            && xml.IndexOf("</database>", StringComparison.Ordinal) >= 0
            && xml.IndexOf("<mem ", StringComparison.Ordinal) >= 0
            && xml.IndexOf("</mem>", StringComparison.Ordinal) >= 0
            && xml.IndexOf("<ifx ", StringComparison.Ordinal) >= 0
            && xml.IndexOf("</ifx>", StringComparison.Ordinal) >= 0
            && xml.IndexOf("<tfx ", StringComparison.Ordinal) >= 0
            && xml.IndexOf("</tfx>", StringComparison.Ordinal) >= 0
            && xml.IndexOf("<count>", StringComparison.Ordinal) >= 0
            && xml.IndexOf("</count>", StringComparison.Ordinal) >= 0;
    }

    // Validates an existing file's XML content by checking its size and its required tags.
    public static async Task<bool> ValidateMemoryFileXmlAsync(string fileName)
    {
        return await Task.Run(() =>
        {
            try
            {
                // Files shorter than 262000 bytes are treated as damaged before any tag check, so
                // a well-formed but smaller file also fails validation.
                if (new FileInfo(fileName).Length < 262000) return false;
                var xml = File.ReadAllText(fileName);
                return HasRequiredTags(xml);
            }
            catch (Exception ex)
            {
                CommonObjectService.LogMessage(NotifyMessageLevel.Error, "ValidateXml failed for file " + fileName + ": " + ex.Message);
                return false;
            }
        });
    }

    // Heals a corrupt memory location XML by rebuilding from factory MEMORYXX.xml, using the
    // corrupt file's mem/ifx/tfx tags where they are parseable, and patching the id= attributes.
    public static async Task<string?> HealMemoryFileXmlAsync(string corruptXml, string fileName)
    {
        try
        {
            // Resolve hardware name using the healing file itself first, then fall back to
            // the app-level HardwareName.
            var hardwareFromFile = CommonObjectService.GetHardwareNameFromXml(corruptXml)
                                   ?? CommonObjectService.HardwareName;

            if (string.IsNullOrWhiteSpace(hardwareFromFile))
            {
                CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
                    "HealSetListEntryXmlAsync: hardware name could not be determined — healing aborted to avoid using wrong factory defaults.");
                return null;
            }

            var factoryXml = await CommonObjectService.MemoryResetXml(hardwareFromFile);
            if (string.IsNullOrWhiteSpace(factoryXml)) return null;

            var polishedFactory = TurdPolish(factoryXml, true);
            // An empty or whitespace corrupt file gives null here, so every fragment and the
            // envelope then come from the factory file.
            var polishedCorrupt = string.IsNullOrWhiteSpace(corruptXml) ? null : TurdPolish(corruptXml, true);

            // Each of the three fragments is chosen on its own, so a healed file can mix the
            // file's own mem with factory ifx and tfx.
            String? Extract(string open, string close)
            {
                if (polishedCorrupt != null)
                {
                    var corruptFragment = GetFragmentFromSource(polishedCorrupt, open, close);
                    // XElement.Parse matches whole-element boundaries — prevents substring tag injection.
                    if (corruptFragment != null && IsParsableFragment(corruptFragment)) return corruptFragment;
                }
                return GetFragmentFromSource(polishedFactory, open, close);
            }

            var memFrag = Extract("<mem ", "</mem>");
            var ifxFrag = Extract("<ifx ", "</ifx>");
            var tfxFrag = Extract("<tfx ", "</tfx>");

            if (string.IsNullOrWhiteSpace(memFrag) ||
                string.IsNullOrWhiteSpace(ifxFrag) ||
                string.IsNullOrWhiteSpace(tfxFrag)) return null;

            // Id patching happens after extraction, so fragments taken from the factory file also
            // get this location's ids.
            memFrag = CommonObjectService.PatchFragmentId(memFrag, fileName, "mem");
            ifxFrag = CommonObjectService.PatchFragmentId(ifxFrag, fileName, IFxNodeName);
            tfxFrag = CommonObjectService.PatchFragmentId(tfxFrag, fileName, TFxNodeName);

            // Prefer the file's own header/footer so its metadata tags are kept; fall back to the
            // factory file's envelope when the corrupt file lacks the <mem ...> opener or the
            // </database> closer.
            var envelopeSource = polishedCorrupt ?? polishedFactory;
            var rootStart = envelopeSource.IndexOf("<mem ", StringComparison.Ordinal);
            var dbEnd = envelopeSource.IndexOf("</database>", StringComparison.Ordinal);

            string header;
            string footer;
            // The header must start after position zero and the database closer must follow the
            // mem opener; otherwise the Substring calls would cut a header or footer that does not
            // bracket the fragments.
            if (rootStart > 0 && dbEnd > rootStart)
            {
                header = envelopeSource.Substring(0, rootStart);
                footer = envelopeSource.Substring(dbEnd);
            }
            else
            {
                // Target file lacks the expected <mem>...</database> envelope, so fall back to
                // the factory file's envelope.
                var factoryRootStart = polishedFactory.IndexOf("<mem ", StringComparison.Ordinal);
                var factoryDbEnd = polishedFactory.IndexOf("</database>", StringComparison.Ordinal);
                // The factory envelope is used without a bounds check, so its mem opener and
                // database closer must be present or Substring throws and the catch returns null.
                header = polishedFactory.Substring(0, factoryRootStart);
                footer = polishedFactory.Substring(factoryDbEnd);
            }

            // Fragments are joined with plain newlines and then flattened back into the device
            // layout, which is the same order SaveXml writes.
            var healed = header + "\n" + memFrag + "\n" + ifxFrag + "\n" + tfxFrag + "\n" + footer;
            return TurdPolish(healed, false);
        }
        catch (Exception ex)
        {
            CommonObjectService.LogMessage(NotifyMessageLevel.Error, "HealSetListEntryXmlAsync: " + ex.Message);
            return null;
        }
    }
}

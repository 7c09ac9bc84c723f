using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Classes;

public partial class RcFile : INotifyPropertyChanged, IRcFile
{
    /// <summary>
    /// Repairs a memory file whose input or track effect section is missing or empty. It takes that
    /// section from the memory reset XML, gives it this memory's id, splices it back into Xml and
    /// writes the result to both file copies.
    /// </summary>
    private void IntegrityCheck_FxXml()
    {
        if (!IsMemoryFile) return;

        // -1 means the id has not been read yet. It is needed before the reset fragments are
        // re-numbered below. A missing id attribute leaves it at -1, and a non-numeric id makes
        // int.Parse throw.
        if (_memoryId == -1)
        {
            string memId = MainElement.Attribute("id")?.Value;

            if (memId != null)
                MemoryId = int.Parse(memId);
        }

        var ifxOk = true;
        var tfxOk = true;

        var iFragment = GetFragment($"<{IFxNodeName}", $"</{IFxNodeName}>");
        if (string.IsNullOrWhiteSpace(iFragment))
        {
            ifxOk = false;
            try
            {
                // Blocks on the async reset XML load because this method is synchronous. If the
                // load fails, the error is only logged and iFragment stays empty for the splice
                // below.
                var memReset = CommonObjectService.MemoryResetXml().GetAwaiter().GetResult();
                iFragment = XmlHelper.GetFragment(memReset, $"<{IFxNodeName}", $"</{IFxNodeName}>");
                // The reset fragment carries id 0, so this retargets it to the current memory, for
                // example <ifx id="0"> becomes <ifx id="12"> for memory 12.
                iFragment = iFragment.Replace("<ifx id=\"0\">", $"<ifx id=\"{_memoryId}\">");
            } catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Failed to get reset XML for iFrag", ex);
            }
            // Recorded even when the reset fragment was recovered, so callers can see that a
            // repair happened.
            LastException = new Exception($"{IFxNodeName} fragment was corrupt or missing");
        }

        var tFragment = GetFragment($"<{TFxNodeName}", $"</{TFxNodeName}>");
        if (string.IsNullOrWhiteSpace(tFragment))
        {
            tfxOk = false;
            try
            {
                var memReset = CommonObjectService.MemoryResetXml().GetAwaiter().GetResult();
                tFragment = XmlHelper.GetFragment(memReset, $"<{TFxNodeName}", $"</{TFxNodeName}>");
                tFragment = tFragment.Replace("<tfx id=\"0\">", $"<tfx id=\"{_memoryId}\">");
            } catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, "Failed to get reset XML for tFrag", ex);
            }
            LastException = new Exception($"{TFxNodeName} fragment was corrupt or missing");
        }

        // Nothing is rewritten or saved when both sections are present.
        if (ifxOk && tfxOk) return;

        if (!ifxOk)
        {
            // Steps past the end of the main </mem> section: six characters of closing tag plus
            // one more. The input effect fragment is inserted at that point.
            var startIndex = Xml.IndexOf("</mem>", StringComparison.Ordinal) + 7;

            var endIndex = Xml.IndexOf($"<{TFxNodeName}", StringComparison.Ordinal) - 1;
            // When the track effect section is also missing, the input fragment is placed just
            // before </database> instead.
            if (endIndex < 0)
                endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal) - 1;

            var a = Xml.Substring(0, startIndex);
            var b = Xml.Substring(endIndex);
            Xml = a + iFragment + b;
        }

        // This runs after the input section repair, so it finds the freshly inserted closing tag
        // when that section was also replaced.
        if (!tfxOk)
        {
            var startIndex = Xml.IndexOf($"</{IFxNodeName}>", StringComparison.Ordinal) + 7;
            var endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal) - 1;

            var a = Xml.Substring(0, startIndex);
            var b = Xml.Substring(endIndex);
            Xml = a + tFragment + b;
        }

        try
        {
            // Both copies get the same repaired text so the later count comparison sees matching
            // files.
            File.WriteAllText(FileNameA, Xml);
            File.WriteAllText(FileNameB, Xml);
        }
        catch (Exception ex)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to write integrity check XML to files: {FileNameA}, {FileNameB}", ex);
            LastException = ex;
        }
    }

    /// <summary>
    /// When the two copies hold the same &lt;count&gt; value, this bumps the hex counter in copy B
    /// by one and makes B the active file. Copies with different counts are left unchanged.
    /// </summary>
    private void IntegrityCheck_CountValues()
    {
        try
        {
            // Both copies must exist. Otherwise the method logs the problem and leaves the files
            // alone.
            if (!File.Exists(FileNameA) || !File.Exists(FileNameB))
            {
                LogNotificationMessage(NotifyMessageLevel.Error, 
                    $"Count values check failed - missing files: A={File.Exists(FileNameA)}, B={File.Exists(FileNameB)}");
                return;
            }

            var fileAText = File.ReadAllText(FileNameA);
            var fileBText = File.ReadAllText(FileNameB);

            // Main File
            var fileACountVal = XmlHelper.GetFragment(fileAText, "<count>", "</count>");
            var fileBCountVal = XmlHelper.GetFragment(fileBText, "<count>", "</count>");

            if (fileACountVal == fileBCountVal)
            {
                // Clearing the cached Xml makes the next read come from FileNameB, which becomes
                // the current file here.
                _xml = null;
                _fileName = FileNameB;
                var unPackedVal = fileBCountVal.Replace("<count>", "").Replace("</count>", "");
                
                // The count is stored as hex. For example, 00FF parses to 255 and is written back
                // as 0100. X4 is only a minimum width, so FFFF becomes 10000.
                if (int.TryParse(unPackedVal, System.Globalization.NumberStyles.HexNumber, null, out int numValue))
                {
                    var numberedVal = $"<count>{numValue += 1:X4}</count>";

                    // Replaces every occurrence of the full <count>…</count> text in copy B, not
                    // just the first one.
                    fileBText = fileBText.Replace(fileBCountVal, numberedVal);

                    File.WriteAllText(FileNameB, fileBText);
                }
                else
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, 
                        $"Failed to parse count hex value: {unPackedVal}");
                }
            }
        }
        catch (Exception ex)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, "Count values integrity check failed", ex);
            LastException = ex;
        }
    }

    /// <summary>
    /// Called when an effect type changes. It drops the old type's settings and builds the group
    /// for the new type, named by parent node and type tag, for example a parent node plus "_" plus
    /// the tag.
    /// </summary>
    private async Task LoadFxValuesAsync(RcValue sender)
    {
        try
        {
            var tagValue = sender.ValueDef.Tags[sender.Value];
            var fxNode = sender.ParentNodeName + "_" + tagValue;

            // The first four values of the group are its fixed settings and are kept. Everything
            // after them belongs to the previous effect type.
            var fxValues = sender.ValueGroup.Values.Skip(4).ToList();

            // The removal runs on the UI thread because these collections are bound to the view.
            await MainViewModel.RunOnUiAsync(() =>
            {
                foreach (var fxVal in fxValues)
                {
                    // Each removed value is unhooked from the messenger and from change events so
                    // stale values stop reacting to broadcasts.
                    if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(fxVal))
                        WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(fxVal);

                    fxVal.PropertyChanged -= RcValue_PropertyChanged;

                    sender.ValueGroup.Values.Remove(fxVal);
                    sender.ValueSection.RemoveValue(fxVal);

                    // Unsaved edits from the removed values stay in DirtyValues, so the file still
                    // counts as changed. The Contains check stops duplicates.
                    if (fxVal.IsDirty)
                    {
                        if (!DirtyValues.Contains(fxVal))
                            DirtyValues.Add(fxVal);
                    }
                }
            });
            
            // Runs only after the UI-thread removal has finished, so old and new values never sit
            // side by side.
            await AddFxGroupAsync(sender, fxNode).ConfigureAwait(false);
        } catch (Exception e)
        {
            SendNotificationMessage(NotifyMessageLevel.Warning, MemoryName + ": Error in LoadFxValues:" + e.Message);
        }
    }

    public bool MemoryManagerUpdate { get; internal set; }

    /// <summary>
    /// Copies an edited note into the matching note property. Unknown names are ignored.
    /// </summary>
    private void NoteUpdated(RcValue rcValue)
    {
        var controlName = rcValue.Name;
        var controlValue = rcValue.Note;

        switch (controlName)
        {
            case "EditorNote":
                EditorNote = controlValue;
                break;
            case "Track1Note":
                Track1Note = controlValue;
                break;
            case "Track2Note":
                Track2Note = controlValue;
                break;
            case "Track3Note":
                Track3Note = controlValue;
                break;
            case "Track4Note":
                Track4Note = controlValue;
                break;
            case "Track5Note":
                Track5Note = controlValue;
                break;
            case "Track6Note":
                Track6Note = controlValue;
                break;
            case "Assign01Note":
                Assign01Note = controlValue;
                break;
            case "Assign02Note":
                Assign02Note = controlValue;
                break;
            case "Assign03Note":
                Assign03Note = controlValue;
                break;
            case "Assign04Note":
                Assign04Note = controlValue;
                break;
            case "Assign05Note":
                Assign05Note = controlValue;
                break;
            case "Assign06Note":
                Assign06Note = controlValue;
                break;
            case "Assign07Note":
                Assign07Note = controlValue;
                break;
            case "Assign08Note":
                Assign08Note = controlValue;
                break;
            case "Assign09Note":
                Assign09Note = controlValue;
                break;
            case "Assign10Note":
                Assign10Note = controlValue;
                break;
            case "Assign11Note":
                Assign11Note = controlValue;
                break;
            case "Assign12Note":
                Assign12Note = controlValue;
                break;
            case "Assign13Note":
                Assign13Note = controlValue;
                break;
            case "Assign14Note":
                Assign14Note = controlValue;
                break;
            case "Assign15Note":
                Assign15Note = controlValue;
                break;
            case "Assign16Note":
                Assign16Note = controlValue;
                break;
            default:
                break;
        }
    }

    public void NotifyStateChanged()
    {
        OnChange?.Invoke();
    }

    /// <summary>
    /// Handles changes to values that affect other parts of the file. The switch is keyed by the
    /// broadcast key of the value that changed.
    /// </summary>
    public void OnBroadcastOnChange(RcValue sender, string displayVal, string settingName)
    {
        switch (settingName)
        {
            case "Beat":
                // The measure length depends on beat and tempo, so it is recalculated only when
                // the time signature really changes. It is assigned only when the result differs,
                // to avoid a needless change.
                if (TimeSignature != sender.DisplayValue)
                {
                    TimeSignature = sender.DisplayValue;
                    
                    var tempoCtl = GetRcValueByKey("mem|MASTER|A|Tempo");
                    var msrLenCtl = GetRcValueByKey("mem|MASTER|B|Measure Length");
                    var val = CalculateMeasureLength(tempoCtl.Value);

                    if (msrLenCtl.Value != val) 
                        msrLenCtl.Value = val;
                }

                break;

            case "StereoLink":
                var stereoLinkOn = sender.Value == 1;
                var fxBank = sender.BroadcastArgument;
                UpdateStereoLink(fxBank, stereoLinkOn);
                break;

            case "SystemPrefChanged":
                UpdateSystemPreference(sender.BroadcastArgument, sender.DisplayValue);
                break;

            case "FxType":
                // Skipped during initialisation so building the structure does not reload effect
                // groups.
                if (_isInitializing) return;

                // Reads the fragment properties for their side effect of building the effect
                // fragments before the background load uses them.
                _ = TFxFrag;
                _ = IFxFrag;

                var nodeName = sender.ParentNodeName;

                // Fire-and-forget load. Exceptions must be caught inside the task because nothing
                // awaits it.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await LoadFxValuesAsync(sender).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, "LoadFxValuesAsync failed in FxType broadcast", ex);
                    }
                });
                break;

            case "Track_Volume":
                // Takes the sixth character of the parent node name as the track number, for
                // example TRACK3 gives 3, which maps to the wav list at index 2.
                var trackRef = Convert.ToInt16(sender.ParentNodeName.Substring(5, 1));
                // Guards against a missing wav list or a track number beyond the loaded files.
                var checkVal = _wavFiles != null && _wavFiles.Count >= trackRef;

                if (checkVal) _wavFiles[(trackRef - 1)].PlayLevel = sender.Value;
                break;

            case "Assign_Switch":
                var sectionUpdated = sender.ValueSection;
                // Returning here also leaves the method, which has the same effect as breaking out
                // of the switch.
                if (sectionUpdated == null) return;
                {
                    if (sender.Value == 0)
                    {
                        sectionUpdated.HasNotificationText = false;
                        sectionUpdated.NotificationText = null;
                        sectionUpdated.NotificationTooltipText = null;
                    }
                    else
                    {
                        sectionUpdated.HasNotificationText = true;
                        sectionUpdated.NotificationText = "(active)";
                        sectionUpdated.NotificationTooltipText = "This assign is active";
                    }
                }
                break;
        }
    }

    /// <summary>
    /// This is how each value communicates OnChange events.
    /// from https://stackoverflow.com/questions/51937811/how-to-update-common-runtime-shared-data-in-blazor-webassembly
    /// </summary>
    public event Action OnChange;

    public void OnPropertyChanged([CallerMemberName] string name = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    private void OnValueBroadcastMessageReceived(object recipient, ValueBroadcastMessage message)
    {
        var sender = message.Value.Sender;
        var broadcastKey = message.Value.BroadcastKey;
        var mem = message.Value.MemoryName;

        // One handler serves both the file itself and its values. Files react only to their own
        // memory and a fixed set of keys. Values react only to a sender from the same memory, with
        // the same broadcast key and parent node.
        switch (recipient)
        {
            case RcFile:
            {
                if (recipient == this
                    && mem == MemoryName
                    && AllValues.Any()
                    && (broadcastKey == "StereoLink"
                        || broadcastKey == "SystemPrefChanged"
                        || broadcastKey == "FxType"
                        || broadcastKey == "Track_Volume"
                        || broadcastKey == "Assign_Switch" || broadcastKey == "Beat"))
                    OnBroadcastOnChange(sender, sender.DisplayValue, broadcastKey);

                break;
            }
            case RcValue selectedValue:
            {
                if (sender.MemoryName == selectedValue.MemoryName
                    && sender.BroadcastKey == selectedValue.BroadcastKey
                    && sender.ParentNodeName == selectedValue.ParentNodeName)
                    DynamicValueDefLookUp(sender, selectedValue, sender.DisplayValue);

                break;
            }
        }
    }

    /// <summary>
    /// Toggles play-all. Every call first stops all tracks, so a second call acts as stop.
    /// </summary>
    private async Task PlayAllWavs(bool selectedOnly = false)
    {
        _playAllState = !_playAllState;

        PlayAllWavsLabelText = _playAllState
            ? LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_STOP_ALL_TEXT")
            : LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_PLAY_ALL_TEXT");

        PlaySelectedWavsLabelText = _playAllState
            ? LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_STOP_ALL_TEXT")
            : LocalizationResourceManager.Instance.GetString("AUDIOMANAGER_BUTTON_PLAY_SELECTED_TEXT");

        StopAllWavs();

        if (!_playAllState) return;

        // Collect existing wav files to start simultaneously
        var existingWavFiles = new List<WavFile>();

        var t1 = Track01WavFile;
        var t2 = Track02WavFile;
        var t3 = Track03WavFile;
        var t4 = Track04WavFile;
        var t5 = Track05WavFile;

        if (t1.Exists && (!selectedOnly || t1.IsSelected)) existingWavFiles.Add(t1);
        if (t2.Exists && (!selectedOnly || t2.IsSelected)) existingWavFiles.Add(t2);
        if (t3.Exists && (!selectedOnly || t3.IsSelected)) existingWavFiles.Add(t3);
        if (t4.Exists && (!selectedOnly || t4.IsSelected)) existingWavFiles.Add(t4);
        if (t5.Exists && (!selectedOnly || t5.IsSelected)) existingWavFiles.Add(t5);

        // Track 6 takes part only when the file has six tracks.
        if (TrackCount == 6)
        {
            var t6 = Track06WavFile;
            if (t6.Exists && (!selectedOnly || t6.IsSelected)) existingWavFiles.Add(t6);
        }

        // If selectedOnly but none are selected, select all existing ones
        if (selectedOnly && existingWavFiles.Count == 0)
        {
            var allWavFiles = new WavFile[] { t1, t2, t3, t4, t5, Track06WavFile };
            existingWavFiles.AddRange(allWavFiles.Where(wf => wf.Exists));
            foreach (var wavFile in existingWavFiles)
            {
                wavFile.IsSelected = true;
            }
        }

        if (existingWavFiles.Count == 0) return;

        try
        {
            // All tracks are prepared first and then started in a separate loop, so they begin as
            // close together as possible.
            var prepareTasks = existingWavFiles.Select(wf => wf.PrepareForSyncPlayback()).ToArray();
            await Task.WhenAll(prepareTasks);

            foreach (var wavFile in existingWavFiles)
            {
                wavFile.StartSyncPlayback();
            }
        }
        catch (Exception)
        {
            var pw1 = Task.Run(async () => await Track01WavFile.PlayAudio());
            var pw2 = Task.Run(async () => await Track02WavFile.PlayAudio());
            var pw3 = Task.Run(async () => await Track03WavFile.PlayAudio());
            var pw4 = Task.Run(async () => await Track04WavFile.PlayAudio());
            var pw5 = Task.Run(async () => await Track05WavFile.PlayAudio());
            var pw6 = Task.Run(async () =>
            {
                if (TrackCount == 6)
                    await Track06WavFile.PlayAudio();
            });

            await Task.WhenAll(pw1, pw2, pw3, pw4, pw5, pw6);
        }
    }

    /// <summary>
    ///     Populate basic memory details for the metadata (track webview control guess best term)
    /// </summary>
    /// <returns>Dictionary of memory details</returns>
    public Dictionary<string, string> PopulateMemoryDetails()
    {
        var docBasketModeOnly = CommonObjectService.ViewModel.DocumentBasketOnly;

        var rhythmGenre = GetDisplayValue(MainElement, "RHYTHM", "A", "RhythmGenre");

        var setLstGrpProgName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_GROUPNAME");
        var songNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME");
        var trackNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME");
        var assignNoteName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME");

        _memoryDetails = new Dictionary<string, string>
        {
            {
                LocalizationResourceManager.Instance.GetString("GENERAL_TERM_MEMORY_ID"), MemoryNumber
            },
            {
                LocalizationResourceManager.Instance.GetString("GENERAL_TERM_MEMORY_NAME"), Name
            }
        };

        // Basket-only mode leaves out the rhythm and effect details and keeps only the id, the
        // name and the requested basket values.
        if (!docBasketModeOnly)
        {
            // The stored tempo is in tenths. For example, 1200 is shown as 120, formatted with the
            // invariant culture.
            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_BPM"), (GetMasterTempo() / 10.0d).ToString(CultureInfo.InvariantCulture));

            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_BEAT"),
                GetDisplayValue(MainElement, "RHYTHM", "F", "RhythmBeat"));

            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_GENRE"),
                rhythmGenre);

            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_PATTERN"),
                GetDisplayValue(MainElement, "RHYTHM", "B", $"RhythmPattern_{rhythmGenre.Replace(' ', '_')}"));

            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_VARIATION"),
                GetDisplayValue(MainElement, "RHYTHM", "C", "RhythmVariation"));

            _memoryDetails.Add(LocalizationResourceManager.Instance.GetString("GENERAL_TERM_KIT"),
                GetDisplayValue(MainElement, "RHYTHM", "E", "RhythmKit"));
        }

        try
        {
            if (CommonObjectService.ViewModel.MemoryManagerSettings != null && 
                CommonObjectService.ViewModel.MemoryManagerSettings.BasketValues.Any())
            {
                XElement xElem = null;

                foreach (var rcBasketValue in CommonObjectService.ViewModel.MemoryManagerSettings.BasketValues)
                {
                    // Chooses the element by root node. An unknown root keeps the element from the
                    // previous basket value, or null on the first one.
                    if (rcBasketValue.RootNodeName == "mem")
                    {
                        xElem = MainElement;
                    }
                    else if (rcBasketValue.RootNodeName == IFxNodeName)
                    {
                        xElem = IFxElement;
                    }
                    else if (rcBasketValue.RootNodeName == TFxNodeName)
                    {
                        xElem = TFxElement;
                    }

                    try
                    {
                        var val = GetDisplayValue(xElem, rcBasketValue.ParentNodeName, rcBasketValue.Name,
                            rcBasketValue.ValueDefName);

                        // Rhythm Pattern has a dynamic tag
                        if (rcBasketValue.ParentNodeName == "RHYTHM" && rcBasketValue.Name == "B")
                            val = GetDisplayValue(xElem, rcBasketValue.ParentNodeName, rcBasketValue.Name,
                                $"RhythmPattern_{rhythmGenre.Replace(' ', '_')}");

                        // Dictionary.Add throws on a duplicate key. The inner catch would then try
                        // to add the same key again, and that throw is caught by the outer
                        // handler.
                        _memoryDetails.Add(rcBasketValue.Key, val);
                    }
                    catch (Exception ex)
                    {
                        // A value that fails to read is shown with its error message, so the
                        // report still has an entry for it.
                        _memoryDetails.Add(rcBasketValue.Key, ex.Message);
                        LastException = ex;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LastException = ex;
        }

        // Add Input Fx Details
        if (!docBasketModeOnly)
        {
            // The effect types listed are those of the currently selected bank, for slots A to D.
            var bank = GetDisplayValue(IFxElement, "SETUP", "A", "FxBank");
        
            _memoryDetails.Add("Input Fx Selected Bank", bank);

            _memoryDetails.Add("iFx Type (A)", GetDisplayValue(IFxElement, $"{bank}A", "C", "iFxType"));
            _memoryDetails.Add("iFx Type (B)", GetDisplayValue(IFxElement, $"{bank}B", "C", "iFxType"));
            _memoryDetails.Add("iFx Type (C)", GetDisplayValue(IFxElement, $"{bank}C", "C", "iFxType"));
            _memoryDetails.Add("iFx Type (D)", GetDisplayValue(IFxElement, $"{bank}D", "C", "iFxType"));

            bank = GetDisplayValue(TFxElement, "SETUP", "A", "FxBank");

            _memoryDetails.Add("Track Fx Selected Bank", bank);

            _memoryDetails.Add("tFx Type (A)", GetDisplayValue(TFxElement, $"{bank}A", "C", "tFxType"));
            _memoryDetails.Add("tFx Type (B)", GetDisplayValue(TFxElement, $"{bank}B", "C", "tFxType"));
            _memoryDetails.Add("tFx Type (C)", GetDisplayValue(TFxElement, $"{bank}C", "C", "tFxType"));
            _memoryDetails.Add("tFx Type (D)", GetDisplayValue(TFxElement, $"{bank}D", "C", "tFxType"));
        }

        if (!docBasketModeOnly ||
            (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeSongNotes))
        {
            _memoryDetails.Add(setLstGrpProgName, EditorNote);
        }

        // Covers assigns 1 to 16.
        for (var i = 1; i < 17; i++)
        {
            if (!docBasketModeOnly)
            {
                // Assign Source / Target
                _memoryDetails.Add($"Assign{i} Source",
                    GetDisplayValue(MainElement, $"ASSIGN{i}", "B", "AssignActionSource"));

                _memoryDetails.Add($"Assign{i} Target",
                    GetDisplayValue(MainElement, $"ASSIGN{i}", "G", "AssignTargetSource"));
            }

            if (!docBasketModeOnly ||
                (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeAssignNotes))
                _memoryDetails.Add(string.Format(assignNoteName, i), GetAssignNote(i));
        }

        if (!docBasketModeOnly ||
            (CommonObjectService.ViewModel.MemoryManagerSettings != null && CommonObjectService.ViewModel.MemoryManagerSettings.IncludeTrackNotes))
        {
            _memoryDetails.Add(string.Format(trackNoteName, 1), Track1Note);
            _memoryDetails.Add(string.Format(trackNoteName, 2), Track2Note);
            _memoryDetails.Add(string.Format(trackNoteName, 3), Track3Note);
            _memoryDetails.Add(string.Format(trackNoteName, 4), Track4Note);
            _memoryDetails.Add(string.Format(trackNoteName, 5), Track5Note);

            if (TrackCount == 6) _memoryDetails.Add(string.Format(trackNoteName, 6), Track6Note);
        }

        return _memoryDetails;
    }

    /// <summary>
    /// Both lookups rebuild the index first if it is stale, and return null when the key is not
    /// known.
    /// </summary>
    public RcValue GetRcValueByKey(string key)
    {
        EnsureAllValuesIndex();
        return _rcValueByKey.TryGetValue(key, out var val) ? val : null;
    }

    public RcValue GetRcValueByTechnicalKey(string technicalKey)
    {
        EnsureAllValuesIndex();
        return _rcValueByTechnicalKey.TryGetValue(technicalKey, out var val) ? val : null;
    }

    private void RcValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsDirty")
        {
            var rcVal = sender as RcValue;

            // Only a change to dirty marks the file dirty. Values going clean never clear the
            // file's flag.
            if (rcVal.IsDirty)
            {
                IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Rewrites the Xml between the root node and &lt;/database&gt; with the current elements.
    /// Memory files also get their input and track effect elements.
    /// </summary>
    private void RebuildXml()
    {
        var startIndex = Xml.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
        var endIndex = Xml.IndexOf("</database>", StringComparison.Ordinal);

        // Throws instead of splicing when either marker is missing, because Substring with -1
        // would fail.
        if (startIndex < 0 || endIndex < 0)
            throw new InvalidOperationException(
                $"RebuildXml: could not locate <{_rootNodeName}> or </database> in Xml — aborting rebuild.");

        var a = Xml.Substring(0, Xml.IndexOf("<" + _rootNodeName, StringComparison.Ordinal));
        var b = Xml.Substring(Xml.IndexOf("</database>", StringComparison.Ordinal));

        var newXml = a + MainElement + Environment.NewLine;

        if (IsMemoryFile)
        {
            newXml += IFxElement + Environment.NewLine;
            newXml += TFxElement + Environment.NewLine;
        }

        newXml += b;

        Xml = newXml;
    }

    /// <summary>
    /// Called after we have loaded the file (memory or system db) to load up the various bits
    /// of data into memory so that we can do fast lookups on stuff the user has changed
    /// between files etc.   Mostly in memory processing, so this call is synchronous.
    /// </summary>
    public void ReLoad()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        // The first call sets up the id, name and messenger registration. Later calls rebuild
        // everything from a fresh parse of the file.
        var callType = _isFirstReload ? "first" : "reload";

        try
        {
            if (_isFirstReload)
            {
                if (IsMemoryFile)
                {
                    if (_memoryId == -1)
                    {
                        string memId = MainElement.Attribute("id")?.Value;
                        if (memId != null)
                            MemoryId = int.Parse(memId);
                    }

                    GetName();
                }

                // Check to ensure we unhook this, otherwise we'll leak a heap of memory over time
                // from old open instances of this file
                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(this))
                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(this);

                WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(this, OnValueBroadcastMessageReceived);

                _isFirstReload = false;

                // Only system files build their structure here.
                if (_isSystemFile) // SystemFile gets the structure built as it's opened, memory values get created in memorydetail view
                    BuildStructure();
            }
            else
            {
                if (IsMemoryFile)
                {
                    // Not saved in this quasi reload situation, so surface that value here.
                    NewName = Name;
                }

                // Save values for re-selection before clearing _xml
                var currentSelectedSectionGroupName = string.Empty;
                var currentSelectedSectionName = string.Empty;

                if (SelectedSectionGroup != null)
                {
                    currentSelectedSectionGroupName = SelectedSectionGroup.Name;
                    currentSelectedSectionName = SelectedSectionGroup?.SelectedSection.Name;
                }

                _isActualReload = true;

                // Clearing every cache forces the text, fragments and elements to be read again
                // from the file.
                _xml = null;

                _mainFrag = null;
                _ifxFrag = null;
                _tfxFrag = null;
                _databaseFrag = null;

                _mainElement = null;
                _iFxElement = null;
                _tFxElement = null;

                // Rebuilds the effect fragments before BuildStructure needs them.
                _ = TFxFrag;
                _ = IFxFrag;

                // Pending edits are dropped. The reloaded file content becomes the current state.
                DirtyValues.Clear();
                AllValues.Clear();
                _allValuesIndexDirty = true;

                BuildStructure();

                if (!string.IsNullOrWhiteSpace(currentSelectedSectionGroupName))
                {
                    var selectedSectionGroup =
                        SectionGroups.FirstOrDefault(sg => sg.Name == currentSelectedSectionGroupName);

                    if (selectedSectionGroup != null)
                    {
                        SelectedSectionGroup = selectedSectionGroup;

                        if (!string.IsNullOrWhiteSpace(currentSelectedSectionName))
                        {
                            var selectedSection =
                                selectedSectionGroup.Sections.FirstOrDefault(s => s.Name == currentSelectedSectionName);

                            if (selectedSection != null)
                            {
                                selectedSectionGroup.SelectedSection = selectedSection;
                            }
                        }
                    }
                }

                _isActualReload = false;
            }
        }
        finally
        {
        }
    }
}

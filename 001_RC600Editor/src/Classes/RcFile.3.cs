using MetroLog;
using Microsoft.Maui.ApplicationModel;
using RC600_Editor.Dialogs;
using RC600_Editor.Messages;
using RC600_Editor.Services;
using RC600_Editor.Services.TimeStretch;
using Syncfusion.Maui.DataGrid;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;

namespace RC600_Editor.Classes;

/// <summary>
/// Represents a RC file and provides methods to manage its sections and values.
/// </summary>
public partial class RcFile : INotifyPropertyChanged, IRcFile
{
    /// <summary>
    /// Evaluates a specific RcValue's reference to another dynamically linked RcValue.
    /// This method is typically called when a value has changed and may affect the display or state of another value.
    /// </summary>
    /// <param name="sender">The RcValue that triggered the evaluation.</param>
    /// <param name="target">The target RcValue that may need to be updated based on the sender's new value.</param>
    /// <param name="displayVal">The display value of the sender, used for lookup or evaluation purposes.</param>
    private void DynamicValueDefLookUp(RcValue sender, RcValue target, string displayVal)
    {
        try
        {
            // tempo changed, update measure length
            if (sender.BroadcastKey == "Tempo")
            {
                if (sender.IsDirty)
                {
                    int measureLength = CalculateMeasureLength(sender.Value);
                    // CalculateMeasureLength returns -1 when it cannot derive a length; the target
                    // then keeps its current value rather than taking -1.
                    if (measureLength != -1)
                        target.Value = measureLength;
                }
                else
                {
                    // A clean tempo puts the measure length back to its loaded value, so undoing a
                    // tempo edit also undoes the derived change.
                    target.Value = target.InitialValue;
                }
            }
            else if (target.BroadcastKey == "PhonesOut")
            {
                // The argument is compared case-insensitively: "hide:X" makes the target read-only
                // only while the sender shows X, and "show:X" makes it read-only for every value
                // except X.
                var arg = target.BroadcastArgument.ToLowerInvariant();
                if (arg.StartsWith("hide:"))
                    target.IsReadOnly = arg == "hide:" + displayVal.ToLowerInvariant();
                else if (arg.StartsWith("show:"))
                    target.IsReadOnly = arg != "show:" + displayVal.ToLowerInvariant();
            }
            // get custom lookup valueDef name, if any, for the sender's current value
            else
            {
                string lookupDef = null;
                // SEQ_UPDATE targets are skipped here because their tag lookup is handled further
                // down, where it applies to the whole SEQ value group.
                if (sender.ValueDef.Tags.ContainsKey(sender.Value) && target.BroadcastKey != "SEQ_UPDATE")
                {
                    lookupDef = sender.ValueDef.Tags[sender.Value];
                    // if target ValueDef does not equal the new lookup ValueDef, set lookup dependent target ValueDef and show it
                    if (lookupDef != null && (target.ValueDef.Name != lookupDef || !target.IsVisible))
                    {
                        // An unknown definition name hides the target rather than leaving it with
                        // options that no longer match the sender.
                        if (RcValueDefs.TryGetValue(lookupDef, out var valueDef))
                        {
                            target.ValueDef = valueDef;
                            target.IsVisible = true;
                        }
                        else
                        {
                            // hide this value if argument ValueDef is not found
                            target.IsVisible = false;
                        }
                        // Returning right after a swap skips the prefix lookup below, which would
                        // otherwise overwrite the definition just chosen from the tag.
                        return;
                    }
                    // if a trigger is off the values should always be 0
                    else if (sender.DisplayValue == "OFF")
                        if (target.DisplayName.Trim() == "Min" || target.DisplayName.Trim() == "Max")
                        {
                            // Each property is written only when it differs, so no change
                            // notification fires when nothing changes.
                            if (target.Value != 0)
                                target.Value = 0;
                            if (target.IsVisible)
                                target.IsVisible = false;
                        }
                }

                // For pedal functions, Max is forced to 1 whenever the trigger is not OFF,
                // including on the first pass after a tag switch.
                if (target.BroadcastKey == "PedalFunction")
                    if (target.DisplayName.Trim() == "Max" && sender.DisplayValue != "OFF" && target.Value != 1)
                        target.Value = 1;


                // exit if the trigger RcValue was off or a custom lookup found for a vrelay
                if (sender.DisplayValue == "OFF" || (lookupDef != null && target.ValueDef.Name == lookupDef))
                    return;



                // SEQ updates apply only between values under the same parent node, so one
                // sequence never changes another's values.
                if (target.BroadcastKey == "SEQ_UPDATE" && sender.ParentNodeName == target.ParentNodeName)
                {
                    // The SEQ values are picked by display name inside the target's group, and
                    // their order in AllValues gives the index used below.
                    var seqVals = target.ValueSection.AllValues.Where(v => v.ValueGroup == target.ValueGroup && v.DisplayName.TrimStart().StartsWith("SEQ Val ")).ToList();
                    if (sender.DisplayName == "Target")
                    {
                        // This indexer throws if the Target value has no tag; the catch below logs
                        // that and leaves the SEQ values unchanged.
                        lookupDef = sender.ValueDef.Tags[sender.Value];
                        if (lookupDef != null)
                        {
                            if (RcValueDefs.TryGetValue(lookupDef, out var valueDef))
                                foreach (var v in seqVals)
                                    v.ValueDef = valueDef;
                        }
                    }
                    else if (sender.DisplayName == "SEQ Max")
                    {
                        var maxSeqVal = sender.Value;
                        var seqIndex = 0;
                        foreach (var v in seqVals)
                        {
                            // SEQ Max is inclusive: with a value of 3, the first four SEQ values
                            // (index 0 to 3) are shown and the rest are hidden.
                            var showVal = seqIndex <= maxSeqVal;
                            if (v.IsVisible != showVal)
                                v.IsVisible = showVal;
                            seqIndex++;
                        }
                    }
                    // SEQ targets always stop here, so the prefix lookup never changes their
                    // definition.
                    return;
                }
                // special stuff goes here like TRACK/V-LINK LOOP lookups
                if (target.BroadcastKey.EndsWith("_LoopMeasure"))
                {
                    // Loop-measure targets are capped at 2: a sender value of 5 gives 2, and 1
                    // stays 1.
                    var value = Math.Min(2, sender.Value);
                    if (target.Value != value)
                        target.Value = value;
                }
                // normal lookup based on prefix
                else
                {

                    // For example, prefix "Fx_" and display "A&B Mix" become "Fx_AANDB_Mix",
                    // because the replacements run on the full key.
                    string lookup = target.ValueDefLookupPrefix + displayVal;
                    // some symbol clean up hacks
                    lookup = lookup.Replace("&", "AND").Replace(" ", "_");
                    if (RcValueDefs.TryGetValue(lookup, out var valueDef))
                    {
                        if (lookup.Equals("RhythmPattern_USER"))
                        {
                            // The user rhythm pattern definition is refilled before it is
                            // assigned, so the target shows the current user pattern names.
                            UpdateRhythmPattern_USER(valueDef);
                        }
                        target.ValueDef = valueDef;
                        target.IsVisible = true;
                    }
                    else
                    {
                        target.IsVisible = false;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Any failure in the lookup is only logged, so one broken link does not stop the other
            // values from updating.
            LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
        }
    }

    /// <summary>
    /// Fills slots 0 to 49 with the loaded user pattern names; a slot with no name gets "USER 01"
    /// to "USER 50". ValuePairs must already hold keys 0 to 49.
    /// </summary>
    public void UpdateRhythmPattern_USER(RcValueDef vDef)
    {
        var upvs = CommonObjectService.ViewModel.UserRhythmPatterns;
        for (int i = 0; i < 50; i++)
        {
            vDef.ValuePairs[i] = upvs is not null && i < upvs.Count ? upvs[i] : $"USER {i + 1:D2}";
        }
    }

    /// <summary>
    /// Asynchronously refreshes the user rhythm patterns by updating the list of user-defined rhythm patterns.
    /// </summary>
    /// <remarks>This method checks if the object is initialized and not currently being initialized before
    /// proceeding with the refresh. The affected values are updated on the main UI thread.</remarks>
    /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
    public async Task RefreshUserRhythmPatterns()
    {
        // Skipped during loading, because the values are not built yet and loading assigns the
        // definitions itself.
        if (!IsInitialized || IsInitializing)
            return;

        if (RcValueDefs.TryGetValue("RhythmPattern_USER", out var vDef))
        {
            UpdateRhythmPattern_USER(vDef);

            // Bound values update the UI, so both the definition reassignment and the new display
            // text must run on the main thread.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // need to invoke update on main thread
                var targets = AllRcValues.Where(v => v.ValueDef == vDef).ToList();
                foreach (var target in targets)
                {
                    // The same definition is assigned again so bindings pick up the renamed option
                    // list, since its contents were changed in place.
                    target.ValueDef = vDef;
                    target.DisplayValue = vDef.ValuePairs[target.Value];
                }

            });
        }
    }

    /// <summary>
    /// Evaluates and updates stereo link properties for track-specific RcValues, applying changes to track banks and other
    /// sections based on stereo link settings.
    /// </summary>
    /// <remarks>This method iterates through tracks and updates associated RcValues for stereo linking,
    /// adjusting display visibility and names according to current configuration settings.</remarks>
    private void EvaluateStereoLink()
    {
        try
        {
            // The stereo link lists are cached in dictionaries on the first call; later calls
            // reuse those same value objects.
            EnsureInitialized();

            if (SectionGroups == null || SectionGroups.Count == 0)
                return;


            if (!_isSystemFile)
            {
                for (var i = 1; i <= TrackCount; i++)
                {
                    var trackName = "TRACK" + i;
                    // TryAdd keeps the first list found per track, even a null one, so a track
                    // missing at first stays skipped until the cache is cleared.
                    StereoLinkRcValues.TryAdd(trackName, SectionGroups.FirstOrDefault(n => n.Name == "Loop")?.Sections.FirstOrDefault(s => s.Name == trackName)?.ValueGroups.FirstOrDefault()?.Values.Where(v => v.Name == "Q").ToList());
                    if (!StereoLinkRcValues.TryGetValue(trackName, out var values) || values == null)
                        continue;

                    // Six values are expected in pairs: Mic 1/2, Inst 1 L/R and Inst 2 L/R.
                    // Shorter lists are left alone.
                    if (values.Count < 6)
                        continue;

                    // In each pair, a linked state renames the first value to the shared name and
                    // hides the second.
                    values[0].DisplayName = StereoLinkMic ? "Mic" : "Mic 1";
                    values[1].IsVisible = !StereoLinkMic;

                    values[2].DisplayName = StereoLinkInst1 ? "Inst 1" : "Inst 1 Left";
                    values[3].IsVisible = !StereoLinkInst1;

                    values[4].DisplayName = StereoLinkInst2 ? "Inst 2" : "Inst 2 Left";
                    values[5].IsVisible = !StereoLinkInst2;


                }
            }

            var sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Input");
            if (sectionGroup != null)
            {
                EvaluateStereoLinkSection(sectionGroup, "EQ_MIC1", "EQ_MIC2", StereoLinkMic, "EQ: Mic", "EQ: Mic1");

                EvaluateStereoLinkSection(sectionGroup, "EQ_INST1L", "EQ_INST1R", StereoLinkInst1, "EQ: INST1", "EQ: INST1 Left");

                EvaluateStereoLinkSection(sectionGroup, "EQ_INST2L", "EQ_INST2R", StereoLinkInst2, "EQ: INST2", "EQ: INST2 Left");
            }


            sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Output");
            if (sectionGroup != null)
            {
                EvaluateStereoLinkSection(sectionGroup, "EQ_MAINOUTL", "EQ_MAINOUTR", StereoLinkMain, "EQ:Main Out", "EQ:Main Out Left");
                EvaluateStereoLinkSection(sectionGroup, "EQ_SUBOUT1L", "EQ_SUBOUT1R", StereoLinkSub1, "EQ:Sub1 Out", "EQ:Sub1 Out Left");
                EvaluateStereoLinkSection(sectionGroup, "EQ_SUBOUT2L", "EQ_SUBOUT2R", StereoLinkSub2, "EQ:Sub2 Out", "EQ:Sub2 Out Left");

                // These routing sections rely on fixed group order: even indexes are the left or
                // linked groups and odd indexes are their right partners. There must be at least
                // six groups.
                var section = sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Routing:Track");
                if (section is not null)
                {
                    section.ValueGroups[0].DisplayName = StereoLinkMain ? "Main" : "Main Left";
                    foreach (var val in section.ValueGroups[1].Values)
                    {
                        val.IsVisible = !StereoLinkMain;
                    }
                    section.ValueGroups[2].DisplayName = StereoLinkSub1 ? "Sub1" : "Sub1 Left";
                    foreach (var val in section.ValueGroups[3].Values)
                    {
                        val.IsVisible = !StereoLinkSub1;
                    }
                    section.ValueGroups[4].DisplayName = StereoLinkSub2 ? "Sub2" : "Sub2 Left";
                    foreach (var val in section.ValueGroups[5].Values)
                    {
                        val.IsVisible = !StereoLinkSub2;
                    }
                }

                section = sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Routing:Input/Rhythm");
                if (section is not null)
                {
                    section.ValueGroups[0].DisplayName = StereoLinkMain ? "Main" : "Main Left";
                    foreach (var val in section.ValueGroups[1].Values)
                    {
                        val.IsVisible = !StereoLinkMain;
                    }
                    section.ValueGroups[2].DisplayName = StereoLinkSub1 ? "Sub1" : "Sub1 Left";
                    foreach (var val in section.ValueGroups[3].Values)
                    {
                        val.IsVisible = !StereoLinkSub1;
                    }
                    section.ValueGroups[4].DisplayName = StereoLinkSub2 ? "Sub2" : "Sub2 Left";
                    foreach (var val in section.ValueGroups[5].Values)
                    {
                        val.IsVisible = !StereoLinkSub2;
                    }
                }

            }

            sectionGroup = SectionGroups.FirstOrDefault(n => n.Name == "Mixer");
            if (sectionGroup != null)
            {
                string stereoLinkKey = "MixerOutput";
                // The cached Mixer output list is indexed up to 5 and the input list up to 11 with
                // no count check, so short lists throw, and the exception is logged below.
                StereoLinkRcValues.TryAdd(stereoLinkKey, sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Output")?.ValueGroups[0].Values.ToList());
                var values = StereoLinkRcValues[stereoLinkKey];
                values[0].DisplayName = StereoLinkMain ? "Main Level" : "Main L: Level";
                values[1].IsVisible = !StereoLinkMain;

                values[2].DisplayName = StereoLinkSub1 ? "Sub1 Level" : "Sub1 L: Level";
                values[3].IsVisible = !StereoLinkSub1;

                values[4].DisplayName = StereoLinkSub2 ? "Sub2 Level" : "Sub2 L: Level";
                values[5].IsVisible = !StereoLinkSub2;

                stereoLinkKey = "MixerInput";
                StereoLinkRcValues.TryAdd(stereoLinkKey, sectionGroup.Sections.FirstOrDefault(s => s.SectionName == "Input")?.ValueGroups[0].Values.ToList());
                values = StereoLinkRcValues[stereoLinkKey];
                // Mutes take indexes 0 to 5 and levels take 6 to 11, each following the same Mic,
                // Inst 1, Inst 2 pair order.
                values[0].DisplayName = StereoLinkMic ? "Mic: Mute" : "Mic 1: Mute";
                values[1].IsVisible = !StereoLinkMic;

                values[2].DisplayName = StereoLinkInst1 ? "Inst 1: Mute" : "Inst 1 L: Mute";
                values[3].IsVisible = !StereoLinkInst1;

                values[4].DisplayName = StereoLinkInst2 ? "Inst 2: Mute" : "Inst 2 L: Mute";
                values[5].IsVisible = !StereoLinkInst2;

                values[6].DisplayName = StereoLinkMic ? "Mic: Level" : "Mic 1: Level";
                values[7].IsVisible = !StereoLinkMic;

                values[8].DisplayName = StereoLinkInst1 ? "Inst 1: Level" : "Inst 1 L: Level";
                values[9].IsVisible = !StereoLinkInst1;

                values[10].DisplayName = StereoLinkInst2 ? "Inst 2: Level" : "Inst 2 L: Level";
                values[11].IsVisible = !StereoLinkInst2;
            }
        }
        catch (Exception ex)
        {
            LastException = ex;
            LogNotificationMessage(NotifyMessageLevel.Error, $"RcFile.EvaluateStereoLink() Exception: {ex.Message}");
        }
    }

    /// <summary>
    /// The right-hand section is cached the first time it is seen, so it can be put back after it
    /// has been removed from the collection.
    /// </summary>
    private void EvaluateStereoLinkSection(RcValueSectionGroup sg, string mainKey, string stereoKey, bool boolStereoLink, string trueDisplayName, string falseDisplayName)
    {
        // The main section is looked up only while it is still in the group, so it is cached
        // before any stereo change can remove sections.
        if (!StereoLinkSections.ContainsKey(mainKey))
        {
            var section = sg.Sections.FirstOrDefault(s => s.Name == mainKey);
            if (section != null)
                StereoLinkSections.Add(mainKey, section);
        }
        StereoLinkSections.TryGetValue(mainKey, out var section2);
        if (section2 != null)
        {
            section2.DisplayName = boolStereoLink ? trueDisplayName : falseDisplayName;
            if (!StereoLinkSections.ContainsKey(stereoKey))
            {
                var section = sg.Sections.FirstOrDefault(s => s.Name == stereoKey);
                if (section != null)
                    StereoLinkSections.Add(stereoKey, section);
            }

            if (StereoLinkSections.ContainsKey(stereoKey))
            {
                section2 = StereoLinkSections[stereoKey];

                section2.IsVisible = !boolStereoLink;
                // A hidden partner is taken out of the collection, not just flagged, so the
                // section list does not show it at all.
                if (!section2.IsVisible && sg.Sections.Contains(section2))
                    sg.Sections.Remove(section2);

                if (section2.IsVisible && !sg.Sections.Contains(section2))
                    sg.Sections.Insert(sg.Sections.IndexOf(StereoLinkSections[mainKey]) + 1, section2);
            }
        }
    }

    ~RcFile()
    {
        // The finalizer unhooks handlers in case the file was never unhooked explicitly.
        Unhook();
    }

    private async Task<BpmInfo> GetBpmInfo(WavInfo wavInfo)
    {
        wavInfo.BpmInfo = null;

        var rhythmBeat = GetRcValue("mem", "RHYTHM", "F").DisplayValue; // e.g. "4/4"
        // If the rhythm text is not in "N/M" form, the defaults stay at 4/4. A failed TryParse
        // writes 0 to its out argument, though, so "x/4" gives 0 beats.
        int beats = 4, rhythmNote = 4;
        int slash = rhythmBeat.IndexOf('/');
        if (slash > 0 && slash < rhythmBeat.Length - 1 &&
            int.TryParse(rhythmBeat.Substring(0, slash), out beats) &&
            int.TryParse(rhythmBeat.Substring(slash + 1), out rhythmNote))
        {
            // parsed successfully
        }
        var timeSig = new TimeSignature(beats, rhythmNote);


        var bpmPopup = new BpmPickerDialog()
        {
            HeaderTitle = $"{Name} ({Tempo}BPM@{rhythmBeat})",
            Tempo = Tempo,
            BindingContext = wavInfo,
            MemoryTimeSignature = timeSig
        };

        await RC600_Editor.Services.DialogService.ShowPopupAsync(bpmPopup);

        var manualBpm = bpmPopup.ManualBpm;
        var useManual = false;
        // A manual BPM of -1 means the dialog was cancelled, and nothing is chosen.
        if (Convert.ToInt32(manualBpm) == -1)
            return null;

        if (bpmPopup.SelectedItem is BpmInfo {} bpmInfo)
        {
            wavInfo.BpmInfo = bpmInfo;
            // A manual tempo is used only when it differs from the detected one at one decimal
            // place and lies within 40 to 300 BPM.
            if (Math.Round(bpmInfo.Bpm, 1) != Math.Round(manualBpm, 1))
                if (manualBpm is >= 40 and <= 300)
                    useManual = true;
        }
        else if (manualBpm is >= 40 and <= 300)
            useManual = true;

        if (useManual)
            wavInfo.SetManualBpm(manualBpm, beats, rhythmNote);

        return wavInfo.BpmInfo ?? null;
    }
    public static string GetDisplayValue(XElement parentSection, string elementName, string nodeName, string valueDefName)
    {
        var element = parentSection.Element(elementName);
        if (element == null)
            return null;

        // A missing node converts to 0, so display index 0 is used.
        var value = Convert.ToInt32(element.Element(nodeName)?.Value);
        if (!CommonObjectService.RcValueDefs.TryGetValue(valueDefName, out var def))
            return null;

        // For bitwise definitions, a raw value containing all MaxValue bits shows as the maximum,
        // and any other nonzero value shows as the minimum. For example, with MaxValue 4, a raw
        // value of 6 shows as 4 and a raw value of 2 shows as the minimum.
        if (def.IsBitwise && value > 0)
        {
            if ((def.MaxValue & value) == def.MaxValue)
                value = def.MaxValue;
            else
                value = def.MinValue;
        }

        var displayValue = def.ValuePairs[value];
        return displayValue;
    }

    /// <summary>
    /// Returns a single <see cref="XElement"/> by name from the given fragment.
    /// </summary>
    /// <param name="xmlFrag">The xml fragment to search; the main fragment is used when <see langword="null"/>.</param>
    /// <param name="elementName">The name of the element to search for.</param>
    /// <returns>The first element with the given name; otherwise <see langword="null"/>.</returns>
    public XElement GetElement(string xmlFrag, string elementName)
    {
        // The main fragment is parsed again on every call, so callers that need many elements
        // should keep the result.
        xmlFrag ??= MainFrag;
        if (string.IsNullOrWhiteSpace(xmlFrag))
        {
            LogNotificationMessage(NotifyMessageLevel.Error, $"Xml fragment empty for element '{elementName}' in file '{FileName}'");
            return null;
        }
        try
        {
            var mainElement = XElement.Parse(xmlFrag);
            // DescendantsAndSelf also matches the fragment root itself, so asking for the root
            // name returns the whole fragment.
            var element = mainElement.DescendantsAndSelf(elementName).FirstOrDefault();
            if (element == null)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Element '{elementName}' not found in file '{FileName}'");
            }
            return element;
        }
        catch (XmlException ex)
        {
            LogNotificationMessage(NotifyMessageLevel.Error, $"Malformed XML for element '{elementName}' in file '{FileName}': {ex.Message}");
            return null;
        }
    }

    public string GetFragment(string startString, string endString)
    {
        return XmlHelper.GetFragment(Xml, startString, endString);
    }

    private bool TryValidateXml(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml))
            return false;

        try
        {
            // run throught xml turd polisher
            var fixedXml = TurdPolish(xml, true);
            // Only the fragments that are present are parse-checked; a file with no ifx or tfx
            // block still passes.
            var main = XmlHelper.GetFragment(fixedXml, $"<{_rootNodeName}", $"</{_rootNodeName}>");
            var iWav = XmlHelper.GetFragment(fixedXml, "<ifx", "</ifx>");
            var tWav = XmlHelper.GetFragment(fixedXml, "<tfx", "</tfx>");

            if (!string.IsNullOrWhiteSpace(main)) XElement.Parse(main);
            if (!string.IsNullOrWhiteSpace(iWav)) XElement.Parse(iWav);
            if (!string.IsNullOrWhiteSpace(tWav)) XElement.Parse(tWav);
            return true;
        }
        catch (XmlException)
        {
            return false;
        }
    }

    private void GetHardwareDetails(RcDrive connectedDrive)
    {
        try
        {
            var databaseElement = GetElement(DatabaseFrag, "database");
            if (databaseElement == null)
                return;

            HardwareName = databaseElement.Attributes("name").FirstOrDefault()?.Value;
            HardwareRevision = databaseElement.Attributes("revision").FirstOrDefault()?.Value;
            // The database fragment is cleared once it has been read, so hardware details come
            // from it only once.
            _databaseFrag = null;

            Is505 = HardwareName == "RC-505MK2";
            Is600 = HardwareName == "RC-600";
            // Any hardware other than RC-505MK2 gets 6 tracks.
            TrackCount = Is505 ? 5 : 6;

            if (connectedDrive != null && string.IsNullOrWhiteSpace(connectedDrive.HardwareName))
            {
                // Only set hardware info on the drive if this is a project file, not a system file
                if (!IsSystemFile && !string.IsNullOrWhiteSpace(HardwareName))
                {
                    connectedDrive.SetHardware(HardwareName, HardwareRevision);
                }
            }

            // hack for some reason memory files to not have this info?
            if (string.IsNullOrWhiteSpace(HardwareName) && connectedDrive != null && !string.IsNullOrWhiteSpace(connectedDrive.HardwareName))
            {
                HardwareName = connectedDrive.HardwareName;
                HardwareRevision = connectedDrive.HardwareRevision;
                Is505 = HardwareName == "RC-505MK2";
                Is600 = HardwareName == "RC-600";
                TrackCount = Is505 ? 5 : 6;
            }

        }
        catch (Exception ex)
        {
            LastException = ex;
        }

    }

    /// <summary>
    /// Retrieves the master tempo value from the main element, if available.
    /// </summary>
    /// <remarks>This method checks for the presence of a "MASTER" element within the main XML structure.
    /// If found, it attempts to retrieve and convert the value of the "A" child element to an integer. If the "MASTER"
    /// element is not found, the method returns -1.</remarks>
    /// <returns>The master tempo as an integer if the "MASTER" element exists and contains a valid "A" child element; otherwise,
    /// -1.</returns>
    public int GetMasterTempo()
    {
        var mainElement = MainElement.Element("MASTER");
        if (mainElement != null)
            return Convert.ToInt32(mainElement.Element("A")?.Value);
        else
            return -1;
    }

    public int GetMasterMeasures()
    {
        var mainElement = MainElement.Element("MASTER");
        if (mainElement != null)
            return Convert.ToInt32(mainElement.Element("D")?.Value);
        else
            return -1;
    }

    private string GetName()
    {
        if (IsMemoryFile)
        {
            _name = string.Empty;
            var mainElement = MainElement;
            if (mainElement is null)
            {
                _name = "null";
                return _name;
            }
            if (mainElement.Element("NAME") is {} nameElement)
            {
                foreach (var node in nameElement.Elements())
                {
                    // The name is stored as one decimal character code per child element; for
                    // example, 65 and 66 give "AB". Trailing padding is trimmed below.
                    var value = int.Parse(node.Value);
                    _name += (char)value;
                }
            }
        }

        _name = _name?.Trim() ?? string.Empty;
        return _name;
    }

    /// <summary>
    /// Finds and returns an RcValue that matches the specified root node name, parent node name, and name parameters.
    /// </summary>
    /// <remarks>This method provides a lookup mechanism for retrieving RcValue instances based on specific
    /// criteria. Ensure that the provided parameters are accurate to avoid null results.</remarks>
    /// <param name="rootNodeName">The name of the root node to search within.</param>
    /// <param name="parentNodeName">The name of the parent node associated with the desired RcValue.</param>
    /// <param name="name">The name of the RcValue to find.</param>
    /// <returns>The RcValue that matches the specified criteria, or null if no match is found.</returns>
    private RcValue FindRcValue(string rootNodeName, string parentNodeName, string name)
    {
        EnsureAllValuesIndex();
        return _rcValueByRootParentName.TryGetValue((rootNodeName, parentNodeName, name), out var value) ? value : null;
    }

    /// <summary>
    /// Retrieves an RcValue object based on the specified parameters, searching through dirty values or creating a new
    /// one if not found.
    /// </summary>
    /// <remarks>This method can search for RcValue objects that have been marked as dirty, or create new
    /// RcValue instances if they do not exist. If the input parameters do not yield a valid RcValue, the method returns
    /// null.</remarks>
    /// <param name="rootNodeName">The name of the root node to search within.</param>
    /// <param name="parentNodeName">The name of the parent node containing the RcValue.</param>
    /// <param name="name">The name of the RcValue to retrieve.</param>
    /// <returns>An RcValue object that matches the specified criteria, or null if no match is found and creation is not
    /// possible.</returns>
    internal RcValue GetRcValue(string rootNodeName, string parentNodeName, string name)
    {
        var rcValue = FindRcValue(rootNodeName, parentNodeName, name);
        // Values under "mem" only come from the index and are never built from the definitions.
        if (rcValue != null || rootNodeName == "mem")
            return rcValue;


        try
        {
            // mifx can have multiple track values so need to test each track
            var bankDetails = parentNodeName.Substring(0, 2);
            var fxValue = AllValues.FirstOrDefault(rc => rc.RootNodeName.ToLowerInvariant().Equals(rootNodeName.ToLowerInvariant())
                            && rc.ParentNodeName.ToLowerInvariant().Equals(bankDetails.ToLowerInvariant())
                            && rc.DisplayName.Equals("Fx Type"));
            rcValue = fxValue.ValueSection.AllValues.FirstOrDefault(rc => rc.ParentNodeName == parentNodeName && rc.Name == name);
            if (rcValue != null)
                return rcValue;

            var value = GetXmlValue(rootNodeName, parentNodeName, name);
            var nodeDefs = CommonObjectService.GetNodeDefinitions(IsSystemFile);
            // This blocks on the node definitions task; calling it from the UI thread could
            // deadlock if that task needs the thread.
            var xel = nodeDefs.GetAwaiter().GetResult();
            var element = xel.Element(rootNodeName)
                ?.Elements(parentNodeName)
                ?.FirstOrDefault()
                ?.Elements(name)
                .FirstOrDefault();

            var defName = element.Element("ValueDef")?.Value;
            RcValueDefs.TryGetValue(defName, out var valueDef);

            int? valueOrder = null;
            if (element.Attribute("valueOrder") is not null)
                valueOrder = Convert.ToInt32(element.Attribute("valueOrder")?.Value);

            var valueType = "standard";
            if (element.Attribute("valueType") is not null)
                valueType = element.Attribute("valueType")?.Value;

            var displayName = element.Element("DisplayName")?.Value;

            // A dirty copy is reused before a new value is built, so unsaved edits survive being
            // looked up again.
            rcValue = DirtyValues.Find(rc => rc.MemoryName == MemoryName && rc.RootNodeName == rootNodeName
                        && rc.ParentNodeName == parentNodeName && rc.Name == name) ??
                        new RcValue(MemoryName, displayName, name, parentNodeName, rootNodeName, value, valueDef, valueType, GetFactoryDefault(rootNodeName, parentNodeName, name))
                        ;
            rcValue.ValueSection = fxValue?.ValueSection;
            rcValue.ValueGroup = fxValue?.ValueGroup;
            rcValue.PropertyChanged += RcValue_PropertyChanged;
            // Values without a valueOrder attribute get 999 and sort last.
            rcValue.Order = valueOrder ?? 999;

            return rcValue;

        }
        catch (Exception ex)
        {
            LastException = ex;
            return null;
        }
    }
}

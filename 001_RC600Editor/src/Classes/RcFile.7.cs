using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Storage;
using RC600_Editor.Controls;
using RC600_Editor.Services;

namespace RC600_Editor.Classes;

public partial class RcFile : INotifyPropertyChanged, IRcFile
    {
        #region Private Methods

        /// <summary>
        /// This is async void, so callers cannot await it or catch from it; every failure is logged
        /// here instead. The order is: check this file, then its paired file, then rebuild from
        /// partial content, and each stage returns as soon as a valid file exists.
        /// </summary>
        public static async void ValidateMemoryFileAsync(IRcFile rcFile)
        {
            if (!rcFile.IsMemoryFile) return;

            var fileName = rcFile.FileName;
            try
            {
                // Both flags are reset first so a repeat call never reports an earlier result. The
                // finally block relies on these two flags to decide whether to reload.
                rcFile.HasValidXml = false;
                rcFile.HadCorruptXml = false;

                // ── Step 1: Detect corruption ─────────────────────────
                var isValid = await ValidateMemoryFileXmlAsync(fileName);
                if (isValid)
                {
                    rcFile.HasValidXml = true;
                    return;
                }

                // This flag stays set even if recovery fails later. That lets the finally block
                // tell "was corrupt and now valid" apart from "was valid all along".
                rcFile.HadCorruptXml = true;

                // Move corrupt file to quarantine
                CommonObjectService.QuarantineCorruptFiles(rcFile.DataDir, new[] { fileName });

                // Memory files come in pairs (A and B). The partner is whichever of the two this
                // file is not.
                var otherFileName = fileName == rcFile.FileNameA ? rcFile.FileNameB : rcFile.FileNameA;

                // ── Step 2: Try the paired file as a drop-in replacement ──
                if (File.Exists(otherFileName))
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Warning,
                        $"{Path.GetFileName(fileName)}' is corrupt — trying other file...");
                    isValid = await ValidateMemoryFileXmlAsync(otherFileName);
                    if (isValid)
                    {
                        rcFile.HasValidXml = true;
                        // The valid partner overwrites the corrupt file, so both copies of the
                        // pair end up identical.
                        File.Copy(otherFileName, fileName, overwrite: true);
                        return;
                    }
                }

                // ── Step 3: Heal — assemble the best XML we can from partial content ──
                var rawA = File.Exists(rcFile.FileNameA) ? await File.ReadAllTextAsync(rcFile.FileNameA) : null;
                var rawB = File.Exists(rcFile.FileNameB) ? await File.ReadAllTextAsync(rcFile.FileNameB) : null;
                // The longer of the two raw texts is chosen as the healing source because it holds
                // the most content. A missing file counts as length 0, and if both are missing
                // this is null.
                var rawCorrupt = (rawA?.Length ?? 0) >= (rawB?.Length ?? 0) ? rawA : rawB;

                // A null or whitespace result means nothing could be recovered, and neither file
                // is overwritten.
                var healedXml = await HealMemoryFileXmlAsync(rawCorrupt, fileName);
                if (string.IsNullOrWhiteSpace(healedXml))
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Error,
                        "ValidateMemoryFileAsync: healing failed for file " + fileName + " — no valid fragments could be recovered.");
                    return;
                }

                // Write the healed XML to both paired files so they stay consistent
                await File.WriteAllTextAsync(fileName, healedXml);
                // Both files of the pair get the same healed text, so a later fallback to the
                // partner cannot bring back older content.
                await File.WriteAllTextAsync(otherFileName, healedXml);

                // The healed text is checked again before it is accepted. Healing can produce XML
                // that still fails validation.
                isValid = await ValidateMemoryFileXmlAsync(fileName);
                if (isValid)
                {
                    rcFile.HasValidXml = true;
                    return;
                }

                CommonObjectService.LogMessage(NotifyMessageLevel.Information,
                    "ValidateMemoryFileAsync: unable to heal file " + fileName + ".");
            }
            catch (Exception ex)
            {
                CommonObjectService.LogMessage(NotifyMessageLevel.Error,
                    "ValidateMemoryFileAsync: error healing file " + fileName + ": " + ex.Message);
            }
            finally
            {
                // The reload runs only when this call actually repaired the file. It runs on the
                // main thread because ReLoad updates state that the UI observes.
                if (rcFile.HadCorruptXml && rcFile.HasValidXml)
                {
                    CommonObjectService.LogMessage(NotifyMessageLevel.Information,
                    "ValidateMemoryFileAsync: healing complete for file " + fileName + ".");
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => rcFile.ReLoad());
                }
            }
        }
        /// <summary>
        /// This is plain string replacement over the whole text, not only STEP_SLICER blocks. Any
        /// "&lt;" or "&lt;/" followed by a digit or '#' is escaped, for example "&lt;3&gt;" becomes
        /// "&lt;SAFE_3&gt;" and "&lt;/#&gt;" becomes "&lt;/SAFE_HASH&gt;".
        /// </summary>
        public static string TurdPolish_safe(string xmlFrag, bool polish = true)
        {
            if (xmlFrag == null) return null;
            var numbers = "0123456789#";
            string safeStr = "SAFE_";
          
            // XML element names cannot start with a digit or '#', so those tags must be prefixed
            // before XElement can parse the text.
            if (polish)
            {
                foreach (var n in numbers)
                {
                    string replacement = $"{safeStr}{n}";
                    if (n == '#')
                        replacement = safeStr + "HASH";
                    xmlFrag = xmlFrag.Replace($"<{n}", "<" + replacement);
                    xmlFrag = xmlFrag.Replace($"</{n}", "</" + replacement);
                }
            }
            else
            {
                // "SAFE_HASH" has to be restored before the bare "SAFE_" is stripped. In the other
                // order, "SAFE_HASH" would turn into "HASH" instead of "#".
                xmlFrag = xmlFrag.Replace(safeStr + "HASH", "#");
                // This removes every "SAFE_" in the text, not only the ones this method added.
                xmlFrag = xmlFrag.Replace(safeStr, "");
                // Line endings are normalised to "\n" on the way back out to the file.
                xmlFrag = xmlFrag.Replace("\r\n", "\n");
            }

            return xmlFrag;
        }


        /// <summary>
        /// polish=true escapes tags only inside STEP_SLICER blocks. polish=false reverses that
        /// escaping and strips "SAFE_" everywhere, the same way TurdPolish_safe does.
        /// </summary>
        public static string TurdPolish(string xmlFrag, bool polish = true)
        {
            if (xmlFrag == null) return null;
            if (polish)
            {
                return TurdPolishStepSlicerBlocks(xmlFrag, "SAFE_");
            }
            else
            {
                // The replacement order matters here for the same reason: "SAFE_HASH" goes before
                // "SAFE_".
                return xmlFrag.Replace("SAFE_HASH", "#").Replace("SAFE_", "").Replace("\r\n", "\n");
            }
        }

        // Walks the XML looking for *_STEP_SLICER>...</*_STEP_SLICER> blocks and escapes every tag inside them
        // whose name starts with a digit (0-9) or with '#'.
        private static string TurdPolishStepSlicerBlocks(string xml, string padString)
        {
            // Fast path: text with no STEP_SLICER block is returned as the same instance, with
            // nothing allocated.
            if (xml.IndexOf("_STEP_SLICER>", StringComparison.OrdinalIgnoreCase) == -1) return xml;

            // The buffer gets 128 characters of headroom because each escaped tag grows by the
            // length of the prefix.
            var sb = new StringBuilder(xml.Length + 128);
            var i = 0;
            while (true)
            {
                var openIdx = xml.IndexOf("_STEP_SLICER>", i, StringComparison.OrdinalIgnoreCase);
                if (openIdx == -1)
                {
                    break;
                }

                // The tag name is read back to the nearest '<' so any prefix before "_STEP_SLICER"
                // is kept. For "<A_STEP_SLICER>", tagStart=0 and openIdx=2, so the length is
                // 2+13-0-2=13 and the name is "A_STEP_SLICER".
                var tagStart = xml.LastIndexOf('<', openIdx);
                var tagName = xml.Substring(tagStart + 1, (openIdx + "_STEP_SLICER>".Length - tagStart - 2));
                var closeTag = $"</{tagName}>";
                var contentStart = openIdx + "_STEP_SLICER>".Length;
                // The closing tag is matched case-insensitively, starting after the opening tag.
                // The first match ends the block, so nested blocks with the same name are not
                // tracked.
                var closeIdx = xml.IndexOf(closeTag, contentStart, StringComparison.OrdinalIgnoreCase);

                if (closeIdx == -1)
                {
                    // no closing tag - leave the rest of the file untouched rather than guess the boundary
                    break;
                }

                // Everything from the previous position up to and including the opening tag is
                // copied unchanged. Only the body of the block is rewritten.
                sb.Append(xml, i, contentStart - i);
                TurdPolishStepSlicerContent(xml, contentStart, closeIdx - contentStart, padString, sb);

                // The closing tag is written as it was built from the opening tag's name, so its
                // letter case follows the opening tag rather than the original text.
                sb.Append(closeTag);
                i = closeIdx + closeTag.Length;
            }
            // Copies the rest of the text: the tail after the last block, or everything from an
            // unclosed block onward.
            sb.Append(xml, i, xml.Length - i);
            return sb.ToString();
        }

        // Walks the body of a STEP_SLICER block. Digit-initial element names are prefixed with padString,
        // and a leading '#' is written as padString + "HASH".
        private static void TurdPolishStepSlicerContent(string xml, int start, int length, string padString, StringBuilder sb)
        {
            var end = start + length;
            var i = start;
            while (i < end)
            {
                var c = xml[i];
                // A '<' in the last position of the body is copied unchanged, because there is no
                // following character to inspect.
                if (c == '<' && i + 1 < end)
                {
                    var next = xml[i + 1];
                    // close tag: </37> -> </SAFE_37>
                    if (next == '/')
                    {
                        if (i + 2 < end)
                        {
                            var afterSlash = xml[i + 2];
                            if (char.IsAsciiDigit(afterSlash))
                            {
                                sb.Append("</").Append(padString).Append(afterSlash);
                                // Skips the three characters "</" plus the first character of the
                                // name. The rest of the name and the ">" are copied by the default
                                // path.
                                i += 3;
                                continue;
                            }
                            if (afterSlash == '#')
                            {
                                sb.Append("</").Append(padString).Append("HASH");
                                i += 3;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        if (char.IsAsciiDigit(next))
                        {
                            sb.Append('<').Append(padString).Append(next);
                            // Skips the two characters "<" plus the first character of the name.
                            i += 2;
                            continue;
                        }
                        if (next == '#')
                        {
                            sb.Append('<').Append(padString).Append("HASH");
                            i += 2;
                            continue;
                        }
                    }
                }
                sb.Append(c);
                i++;
            }
        }
        /// <summary>
        /// Exceptions are stored in LastException rather than thrown, so tear-down carries on when
        /// messenger or value clean-up fails.
        /// </summary>
        public void Unhook()
        {
            try
            {
                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(this))
                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(this);
                UnhookValues();
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// This detaches every value in every section from the messenger and from this file's
        /// change handler. Without it, removed values would keep raising events on this instance.
        /// </summary>
        public void UnhookValues()
        {
            try
            {
                if (SectionGroups != null)
                {
                    foreach (RcValueSectionGroup g in SectionGroups)
                    {
                        foreach (var s in g.Sections)
                        {
                            foreach (var v in s.AllValues)
                            {
                                // unregister value with messenger
                                if (WeakReferenceMessenger.Default.IsRegistered<ValueBroadcastMessage>(v))
                                    WeakReferenceMessenger.Default.Unregister<ValueBroadcastMessage>(v);
                                // unregister value property changed
                                v.PropertyChanged -= RcValue_PropertyChanged;
                                v.Unhook();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>
        /// The name is written one child element per character, each holding the character's code.
        /// The name is padded to 12 with spaces, so "AB" writes 65, 66, then 32 for each remaining
        /// slot.
        /// </summary>
        private void UpdateName()
        {
            if (IsMemoryFile)
            {
                var cnt = 0;
                if (MainElement != null)
                {
                    var tmpName = _name.PadRight(12);
                    var nameEl = MainElement.Element("NAME");
                    if (nameEl != null)
                    {
                        foreach (var el in nameEl.Elements())
                        {
                            var c = tmpName[cnt];
                            el.Value = Convert.ToString((int)c);
                            cnt++;
                        }
                        var newXml = GetFragment("<NAME>", "</NAME>");
                        var xmlFrag = nameEl.ToString();
                        // The cached Xml string is patched by replacing the old NAME fragment with
                        // the new one. The document is not serialised again here.
                        Xml = Xml.Replace(newXml, xmlFrag);
                    }
                }
            }
        }

        /// <summary>
        /// Lookups go through the (root, parent, name) index, which is rebuilt first if it is
        /// stale. An unknown key is silently ignored.
        /// </summary>
        public void UpdateRcValue(string pRootNodeName, string pNodeName, string nodeName, int value)
        {
            if (AllValues != null)
            {
                EnsureAllValuesIndex();
                if (_rcValueByRootParentName.TryGetValue((pRootNodeName, pNodeName, nodeName), out var rcValue))
                    rcValue.Value = value;
            }
        }

        private void UpdateSaveCount()
        {
            CommonObjectService.ViewModel.UpdateSaveCount(this);
        }

        /// <summary>
        /// Both the short name and the "OUTPUT:" or "INPUT:" prefixed name are accepted. An
        /// unrecognised argument changes no flag, but EvaluateStereoLink still runs.
        /// </summary>
        private void UpdateStereoLink(string arg, bool blnOn)
        {
            switch (arg)
            {
                case "MAIN":
                case "OUTPUT:MAIN":
                    StereoLinkMain = blnOn;
                    break;
                case "SUB1":
                case "OUTPUT:SUB1":
                    StereoLinkSub1 = blnOn;
                    break;
                case "SUB2":
                case "OUTPUT:SUB2":
                    StereoLinkSub2 = blnOn;
                    break;
                case "MIC":
                case "INPUT:MIC":
                    StereoLinkMic = blnOn;
                    break;
                case "INST1":
                case "INPUT:INST1":
                    StereoLinkInst1 = blnOn;
                    break;
                case "INST2":
                case "INPUT:INST2":
                    StereoLinkInst2 = blnOn;
                    break;
            }
            EvaluateStereoLink();
        }

        private static void UpdateSystemPreference(string arg, string value)
        {
            // Only the exact text "SYSTEM" switches the preference on. Any other value switches it
            // off.
            var blnOn = value == "SYSTEM";
            CommonObjectService.ConnectedDrive.SetSystemPref(arg, blnOn);
        }

        private void UpdateTempo()
        {
            var rcTempo = GetMasterTempo();
            // Master tempo is stored in tenths of a BPM, so 1205 becomes 120.5. A value of -1
            // means no tempo was found, and the current Tempo is kept.
            if (rcTempo != -1) Tempo = Convert.ToDouble(rcTempo) / 10;
        }

        /// <summary>
        /// Imports an audio file into a track. The steps are: convert to wav, convert to RC format,
        /// trim or loop, pad, copy into the track folder, update the track and master XML, then
        /// save. Every intermediate file lives in a per-call temp folder that is deleted in the
        /// finally block.
        /// </summary>
        internal async Task UpdateWavFile(WavFile wavFile, string wavFileName, WavInfo? overrideWavInfo = null)
        {
            var tempRoot = Path.Combine(Path.GetTempPath(), $"RcImport_{Guid.NewGuid():N}");
            Directory.CreateDirectory(tempRoot);
            var temps = new List<string>();
            try
            {
                // non-wav sources are converted to wav before the rest of the pipeline runs
                if (!wavFileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                {
                    var converted = ConvertToWav(wavFileName);
                    if (string.IsNullOrWhiteSpace(converted) || !File.Exists(converted)) return;
                    var tmp = Path.Combine(tempRoot, Path.GetFileName(converted));
                    File.Move(converted, tmp, overwrite: true);
                    // The converted file was moved into the temp folder, so this delete only
                    // matters if Move left a copy behind.
                    File.Delete(converted);
                    temps.Add(tmp);
                    wavFileName = tmp;
                }
                // use the caller's wav info when supplied
                var wavInfo = overrideWavInfo ?? new WavInfo(wavFileName);
                // GetBpm runs before the format check so BPM info is read from the source file. It
                // is read again after conversion.
                wavInfo.GetBpm();
                // inputs already in RC format (32-bit, stereo, 44.1kHz) skip the convert/pack chain
                var isAlreadyRcPacked =
                    wavInfo.SampleRate == 44100 &&
                    wavInfo.Channels == 2 &&
                    wavInfo.BitsPerSample == 32;
                if (!isAlreadyRcPacked)
                {
                    // convert wav to the required format
                    var rcWavFilename = Path.Combine(tempRoot, Path.GetFileNameWithoutExtension(wavFileName) + "_rc.wav");
                    var wavConvertor = new WavConvertor();
                    var result = wavConvertor.ConvertWav(wavInfo, wavFileName, rcWavFilename);
                    if (!result)
                    {
                        SendNotificationMessage(NotifyMessageLevel.Error, $"could not convert WAV to RC format: {wavConvertor.LastException.Message}", wavConvertor.LastException);
                        return;
                    }
                    // wav file needs to be padded so it can be downloaded to the device
                    WavHelper.PackWavFile512(rcWavFilename);
                    temps.Add(rcWavFilename);
                    // The source wav is no longer kept once an RC-format copy exists, unless it
                    // was the caller's own override.
                    if (overrideWavInfo?.Equals(wavInfo) != true) temps.Remove(wavFileName);
                    if (Path.GetDirectoryName(wavFileName) == tempRoot && File.Exists(wavFileName)) File.Delete(wavFileName); // drop the intermediate wav
                    // get info from the new rc-compatible wav
                    wavFileName = rcWavFilename;
                    wavInfo = new WavInfo(wavFileName);
                    wavInfo.GetBpm();
                }

                // capture track spot as wavFile will change
                var trackNumber = wavFile.TrackNumber;
                var newFileName = Path.Combine(wavFile.DirectoryName, Path.GetFileName(wavFileName));
                if (!Directory.Exists(wavFile.DirectoryName)) Directory.CreateDirectory(wavFile.DirectoryName);
                // BPM info stored in the wav is preferred. GetBpmInfo is asked only when that is
                // missing, and a null result abandons the import before anything in the track
                // folder is touched.
                var bpmInfo = wavInfo.BpmInfo ?? await GetBpmInfo(wavInfo);
                if (bpmInfo == null)
                {
                    SendNotificationMessage(NotifyMessageLevel.Information, $"Wav file '{wavInfo.Name}' was not imported as BPM info was not supplied.");
                    return;
                }
                if (wavFileName != newFileName)
                {
                    // Any existing wav for this track is deleted before the copy, so the folder
                    // ends up with only the new file.
                    if (wavFile.Exists) DeleteWav(wavFile);
                    File.Copy(wavFileName, newFileName, true);
                }
                // trim or loop the wav file to match the calculated loop length if the wav's natural
                // length doesn't already match it, then finalize the 512-byte block padding
                var fileSamples = Math.Floor(wavInfo.SampleRate * wavInfo.Duration);
                if (bpmInfo.LoopLength != fileSamples)
                {
                    WavHelper.TrimOrLoopWavFileBySampleLength(newFileName, Convert.ToInt32(bpmInfo.LoopLength));
                }
                // wav file needs to be padded so it can be downloaded to the device
                WavHelper.PackWavFile512(newFileName);

                wavFile.Exists = File.Exists(newFileName);
                wavFile.FileLocation = newFileName;

                var trackNode = $"TRACK{trackNumber}";
                var wavMeasures = Convert.ToInt32(bpmInfo.Measures);
                wavFile.WavInfo = new WavInfo(newFileName) { BpmInfo = bpmInfo };
                wavFile.ActionCommandChangeCanExecute();
                var currentJValue = GetXmlValue(_rootNodeName, trackNode, "J");
                
                // only get ValueCount if processing a file
                if (AllValues.Count > 0) currentJValue = GetRcValue(_rootNodeName, trackNode, "J").Value;
                var overrideFree = false;
                // J == 1 is the FREE setting named in the prompt, so the user is asked before it
                // is replaced.
                if (currentJValue == 1)
                {

                    var measureMessage = $"Track '{trackNumber}' Loop Measures are currently set to FREE. " +
                                  $"Do you want to set this to the Measure length of the Imported WAV file? ({wavMeasures})?";
                    overrideFree = await CommonObjectService.ViewModel.DisplayAlert("WAV Import - Loop Measures",measureMessage,"Yes","No");
                }

                if (currentJValue == 0) overrideFree = true;
                // J stores measures offset by 7, so a 4-measure wav writes 11. It is changed only
                // when the wav divides into whole measures.
                if (currentJValue > 1 || overrideFree)
                {
                    if (bpmInfo.PartialMeasures == 0 && currentJValue != wavMeasures + 7)
                    {
                        UpdateXmlValue(_rootNodeName, trackNode, "J", wavMeasures + 7);
                        if (AllValues.Count > 0) UpdateRcValue(_rootNodeName, trackNode, "J", wavMeasures + 7);
                    }
                }
                var currentWavLevel = GetXmlValue(_rootNodeName, trackNode, "D");
                // A level of 0 is raised to 100 so the imported loop can be heard.
                if (currentWavLevel == 0)
                {
                    UpdateXmlValue(_rootNodeName, trackNode, "D", 100);
                    if (AllValues.Count > 0) UpdateRcValue(_rootNodeName, trackNode, "D", 100);
                }
                // Both the XML and the loaded values are written. This keeps the RebuildXml output
                // and the editor views in step.
                UpdateXmlValue(_rootNodeName, trackNode, "S", wavMeasures);
                UpdateXmlValue(_rootNodeName, trackNode, "T", bpmInfo.PartialMeasures);
                UpdateXmlValue(_rootNodeName, trackNode, "U", bpmInfo.RcBpm);
                UpdateXmlValue(_rootNodeName, trackNode, "V", Convert.ToInt32(bpmInfo.MeasureLength));
                UpdateXmlValue(_rootNodeName, trackNode, "W", 1);
                UpdateXmlValue(_rootNodeName, trackNode, "X", Convert.ToInt32(bpmInfo.LoopLength));
                if (AllValues.Count > 0)
                {
                    UpdateRcValue(_rootNodeName, trackNode, "S", wavMeasures);
                    UpdateRcValue(_rootNodeName, trackNode, "T", bpmInfo.PartialMeasures);
                    UpdateRcValue(_rootNodeName, trackNode, "U", bpmInfo.RcBpm);
                    UpdateRcValue(_rootNodeName, trackNode, "V", Convert.ToInt32(bpmInfo.MeasureLength));
                    UpdateRcValue(_rootNodeName, trackNode, "W", 1);
                    UpdateRcValue(_rootNodeName, trackNode, "X", Convert.ToInt32(bpmInfo.LoopLength));
                }

                // Checks whether every other existing track has the same BPM as the import. Tracks
                // without stored BPM info fall back to reading it from their file name.
                var allSameBpm = true;
                foreach (var wFile in WavFiles.OrderBy(f => f.TrackNumber))
                {
                    if (wFile == wavFile) continue;
                    if (!wFile.Exists) { continue; }
                    if (wFile.WavInfo.BpmInfo == null) wFile.WavInfo.GetBpmFromFileName();
                    if (wFile.WavInfo.BpmInfo != null && wFile.WavInfo.BpmInfo.RcBpm != bpmInfo.RcBpm) allSameBpm = false;
                }

                var existsCount = _wavFiles.Count(f => f.Exists);
                // update the master tempo if the other tracks are not set
                var masterEl = MainElement.Element("MASTER");
                if (masterEl != null)
                {
                    var masterTempo = Convert.ToInt32(masterEl.Element("A")?.Value);
                    var autoLoopLength = Convert.ToInt32(masterEl.Element("C")?.Value);
                    var masterMeasures = Convert.ToInt32(masterEl.Element("D")?.Value);
                    // Master tempo follows the import when it is the only track present or when
                    // every track agrees on BPM. Master A uses the same tenths scale as the
                    // track's U.
                    if (existsCount == 1 || allSameBpm)
                    {
                        UpdateXmlValue(_rootNodeName, "MASTER", "A", bpmInfo.RcBpm);
                        UpdateXmlValue(_rootNodeName, "MASTER", "B", Convert.ToInt32(bpmInfo.MeasureLength));

                        UpdateRcValue(_rootNodeName, "MASTER", "A", bpmInfo.RcBpm);
                        UpdateRcValue(_rootNodeName, "MASTER", "B", Convert.ToInt32(bpmInfo.MeasureLength));

                        Tempo = Convert.ToDouble(bpmInfo.RcBpm) / 10;
                        masterTempo = bpmInfo.RcBpm;
                    }
                    // update master length only if not set
                    if (autoLoopLength == 0 && wavMeasures > masterMeasures && masterTempo == bpmInfo.RcBpm)
                    {
                        UpdateXmlValue(_rootNodeName, "MASTER", "D", wavMeasures);
                        UpdateRcValue(_rootNodeName, "MASTER", "D", wavMeasures);
                    }
                }

                try
                {
                    RebuildXml();
                }
                catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, $"UpdateXmlValues failed: {ex.Message}");
                    throw;
                }
                // Escaping is reversed before writing so the file on disk keeps its original digit
                // and '#' element names.
                var newXml = TurdPolish(Xml, false);
                await File.WriteAllTextAsync(FileName, newXml);
                UpdateSaveCount();
                var folderName = Path.GetFileName(Path.GetDirectoryName(wavFile.FileLocation));
                var logMessage = $"Wav file [{wavFile.Name}] saved to [{Name.Trim()}] folder [{folderName}]";
                SendNotificationMessage(NotifyMessageLevel.Information, logMessage);
                LogNotificationMessage(NotifyMessageLevel.Information, logMessage);
                await CommonObjectService.ViewModel.DisplayAlert("Import Complete", logMessage, "OK");
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error updating wav file: {ex.Message}", ex);
            }
            finally
            {
                // Clean-up errors are swallowed so they cannot hide the import result.
                try { if (Directory.Exists(tempRoot)) Directory.Delete(tempRoot, true); } catch { }
            }
        }

        private string ConvertToWav(string sourceFileName)
        {
            var wavFile = WavHelper.ConvertToWav(sourceFileName);
            if (string.IsNullOrWhiteSpace(wavFile))
            {
                SendNotificationMessage(NotifyMessageLevel.Error, $"could not convert {sourceFileName} to RC WAV format: {WavHelper.LastException.Message}", WavHelper.LastException);
                // Null means the conversion failed; the error has already been reported to the
                // user.
                return null!;
            }
            return wavFile;
        }

        /// <summary>
        /// An unknown root name throws. A missing parent or child node is a silent no-op, so
        /// nothing is added to the XML.
        /// </summary>
        public void UpdateXmlValue(string pRootNodeName, string pNodeName, string nodeName, int value)
        {
            XElement? pNodeEl;
            if (pRootNodeName == _rootNodeName)
                pNodeEl = MainElement.Element(pNodeName);
            else if (pRootNodeName == IFxNodeName)
                pNodeEl = IFxElement.Element(pNodeName);
            else if (pRootNodeName == TFxNodeName)
                pNodeEl = TFxElement.Element(pNodeName);
            else
                throw new Exception($"Root node name {pRootNodeName} is not recognized");
            if (pNodeEl != null)
            {
                var nodeEl = pNodeEl.Element(nodeName);
                if (nodeEl != null)
                    nodeEl.Value = value.ToString();
            }
        }

        /// <summary>
        /// Clamps RcValue.Value to its ValueDef bounds before writing it to XML.
        /// Returns true if the value was already valid (no clamp applied), false if it was clamped.
        /// </summary>
        private bool ValidateValueForSave(RcValue rcValue, out int safeValue)
        {
            safeValue = rcValue.Value;
            if (!rcValue.IsStandard)
                return true;

            var min = rcValue.ValueDef.MinValue;
            var max = rcValue.ValueDef.MaxValue;
            if (safeValue >= min && safeValue <= max)
                return true;

            var clamped = Math.Clamp(safeValue, min, max);
            LogNotificationMessage(NotifyMessageLevel.Warning,
                $"Save guard: {MemoryName} [{rcValue.RootNodeName}|{rcValue.ParentNodeName}|{rcValue.Name}] " +
                $"value {safeValue} is outside bounds [{min}..{max}]. Clamping to {clamped}.");
            CommonObjectService.LogWarning(
                $"Save guard clamped: {MemoryName} [{rcValue.TechnicalKey}] {safeValue} -> {clamped}");
            safeValue = clamped;
            return false;
        }

        private void UpdateXmlValues()
        {
            try
            {
                var processedNodeNames = new List<string>();
                var processedCount = 0;

                // ensure any dirty controlled values are also tracked in AllValues for processing/logging
                foreach (var rcv in DirtyValues)
                {
                    // System-controlled values are skipped unless they are system values
                    // themselves. Unchanged values never need writing.
                    if (rcv.IsSystemControlled && !rcv.IsSystem) continue;
                    if (rcv.Value == rcv.InitialValue) continue;
                    if (AllValues.Contains(rcv)) continue;
                    AllValues.Add(rcv);
                    _allValuesIndexDirty = true;
                }

                // also include standard values that changed directly from their value definition (eg system binding updates)
                foreach (var group in SectionGroups)
                {
                    foreach (var section in group.Sections)
                    {
                        foreach (var trackedValue in section.AllValues.Where(rcv => rcv.IsStandard && rcv.Value != rcv.InitialValue))
                        {
                            if (AllValues.Contains(trackedValue)) continue;
                            AllValues.Add(trackedValue);
                            _allValuesIndexDirty = true;
                        }
                    }
                }

                // Only standard values that differ from their initial value are written.
                foreach (var rcValue in AllValues.Where(rcv => rcv.IsStandard && rcv.Value != rcv.InitialValue))
                {
                    var rootNodeName = rcValue.RootNodeName;
                    var pNodeName = rcValue.ParentNodeName;
                    var nodeName = rcValue.Name;
                    var safeValue = rcValue.Value;
                    // Only the out value is used here. Clamping is logged inside the call, and the
                    // return flag is ignored.
                    ValidateValueForSave(rcValue, out safeValue); // clamp to [MinValue..MaxValue] before writing
                    if (rcValue.IsBitwise)
                    {
                        // workaround for bitwise values - handled when processing first value in the group
                        var key = $"{pNodeName}|{nodeName}";
                        if (!processedNodeNames.Contains(key))
                        {
                            processedNodeNames.Add(key);
                            var value = AllValues
                                .Where((rcv) => rcv.ParentNodeName == pNodeName && nodeName == rcv.Name)
                                .Sum(rcv => { var s = rcv.Value; ValidateValueForSave(rcv, out s); return s; });
                            UpdateXmlValue(rootNodeName, pNodeName, nodeName, value);
                        }
                    }
                    else
                    {
                        UpdateXmlValue(rootNodeName, pNodeName, nodeName, safeValue);
                    }
                    processedCount++;
                }
                // The XML is rebuilt only when at least one value was written.
                if (processedCount > 0) RebuildXml();
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The list is rebuilt from scratch on each call. Track 6 exists only on the 600 model.
        /// </summary>
        public void GetRouteMap()
        {
            RouteMapItems.Clear();
            try
            {
                RouteMapItems.Add(new RouteMapItem("Track", "Track 1", "Output routing for Track 1"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 2", "Output routing for Track 2"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 3", "Output routing for Track 3"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 4", "Output routing for Track 4"));
                RouteMapItems.Add(new RouteMapItem("Track", "Track 5", "Output routing for Track 5"));
                if (Is600) RouteMapItems.Add(new RouteMapItem("Track", "Track 6", "Output routing for Track 6"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Mic 1", "Output routing for Mic 1"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Mic 2", "Output routing for Mic 2"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 1 Left", "Output routing for Inst 1 Left"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 1 Right", "Output routing for Inst 1 Right"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 2 Left", "Output routing for Inst 2 Left"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Inst 2 Right", "Output routing for Inst 2 Right"));
                RouteMapItems.Add(new RouteMapItem("Input/Rhythm", "Rhythm", "Output routing for Rhythm"));
                foreach (var routeMapItem in RouteMapItems)
                {
                    GetRouteValues(routeMapItem);
                    // Right-hand outputs are hidden when their pair is stereo-linked. A linked
                    // instrument input shows as a single "Inst N" row with its Right row hidden.
                    routeMapItem.ShowMainRight = !StereoLinkMain;
                    routeMapItem.ShowSub1Right = !StereoLinkSub1;
                    routeMapItem.ShowSub2Right = !StereoLinkSub2;
                    if (routeMapItem.Name == "Inst 1 Left" && StereoLinkInst1) routeMapItem.Name = "Inst 1";
                    if (routeMapItem.Name == "Inst 2 Left" && StereoLinkInst2) routeMapItem.Name = "Inst 2";
                    if (routeMapItem.Name == "Inst 1 Right") routeMapItem.IsVisible = !StereoLinkInst1;
                    if (routeMapItem.Name == "Inst 2 Right") routeMapItem.IsVisible = !StereoLinkInst2;
                }
            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error getting route map: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Tracks read routing letters A–G and inputs read H–N. The order is main L/R, sub1 L/R,
        /// sub2 L/R, then phones. The display name is part of the key, so renaming an item changes
        /// what is looked up.
        /// </summary>
        private void GetRouteValues(RouteMapItem routeMapItem)
        {
            if (routeMapItem.Section == "Track")
            {
                routeMapItem.RouteMainLeft = GetRcValueByKey($"mem|ROUTING|A|{routeMapItem.Name}");
                routeMapItem.RouteMainRight = GetRcValueByKey($"mem|ROUTING|B|{routeMapItem.Name}");
                routeMapItem.RouteSub1Left = GetRcValueByKey($"mem|ROUTING|C|{routeMapItem.Name}");
                routeMapItem.RouteSub1Right = GetRcValueByKey($"mem|ROUTING|D|{routeMapItem.Name}");
                routeMapItem.RouteSub2Left = GetRcValueByKey($"mem|ROUTING|E|{routeMapItem.Name}");
                routeMapItem.RouteSub2Right = GetRcValueByKey($"mem|ROUTING|F|{routeMapItem.Name}");
                routeMapItem.RoutePhones = GetRcValueByKey($"mem|ROUTING|G|{routeMapItem.Name}");
            }
            else
            {
                routeMapItem.RouteMainLeft = GetRcValueByKey($"mem|ROUTING|H|{routeMapItem.Name}");
                routeMapItem.RouteMainRight = GetRcValueByKey($"mem|ROUTING|I|{routeMapItem.Name}");
                routeMapItem.RouteSub1Left = GetRcValueByKey($"mem|ROUTING|J|{routeMapItem.Name}");
                routeMapItem.RouteSub1Right = GetRcValueByKey($"mem|ROUTING|K|{routeMapItem.Name}");
                routeMapItem.RouteSub2Left = GetRcValueByKey($"mem|ROUTING|L|{routeMapItem.Name}");
                routeMapItem.RouteSub2Right = GetRcValueByKey($"mem|ROUTING|M|{routeMapItem.Name}");
                routeMapItem.RoutePhones = GetRcValueByKey($"mem|ROUTING|N|{routeMapItem.Name}");
            }
        }

        /// <summary>
        /// This blocks the caller until the async lookup finishes. Any failure is returned as null
        /// rather than thrown.
        /// </summary>
        private int? GetFactoryDefault(string rootName, string nodeName, string name)
        {
            try
            {
                var task = CommonObjectService.GetFactoryDefaultValue(rootName, nodeName, name);
                return task.ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch
            {
                return (int?)null;
            }
        }

        /// <summary>
        /// Two values are equal when they sit on the same node (root, parent and name); their Value
        /// is not compared.
        /// </summary>
        internal static bool NodeEquals(RcValue left, RcValue right)
        {
            return left.RootNodeName == right.RootNodeName && left.ParentNodeName == right.ParentNodeName && left.Name == right.Name;
        }

        #endregion Private Methods
    }

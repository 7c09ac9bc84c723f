using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Classes;

public partial class RcFile
{
   private void GetRcValueSectionGroups(Dictionary<string, RcValueSectionGroup> sgDict, XElement fileElement, string rootName,
      XElement cachedRootDefinitions = null)
   {
      var sw = Stopwatch.StartNew();
      var totalNodes = 0;
      var matchedNodes = 0;
      var addedValues = 0;

      // A caller parsing several roots can pass the definitions in, which skips the blocking load
      // of the definitions.
      var rootDefinitions = cachedRootDefinitions;
      if (rootDefinitions == null)
      {
         // This blocks on an async call, so it must not run where waiting would deadlock the
         // captured context.
         var node = CommonObjectService.GetNodeDefinitions(IsSystemFile).GetAwaiter().GetResult();
         rootDefinitions = node?.Element(rootName);
      }

      if (rootDefinitions == null)
      {
         CommonObjectService.LogWarning(
            $"[PERF] RcFile.GetRcValueSectionGroups missingDefs file={Path.GetFileName(FileName)} root={rootName}");
         return;
      }

      // Per-call dictionaries (do not mutate RcFile state per instance)
      var sectionGroupByName = new Dictionary<string, RcValueSectionGroup>(StringComparer.Ordinal);
      var sectionByCompoundKey = new Dictionary<string, RcValueSection>(StringComparer.Ordinal);
      var valueGroupByCompoundKey = new Dictionary<string, RcValueGroup>(StringComparer.Ordinal);

      // Mirror the fileElement tree exactly: parents then children, same order as written in XML
      // Build a lookup of defined parent elements (those that have attributes in the definitions)
      var definedParents = rootDefinitions.Elements()
         .Where(x => x.HasAttributes)
         .ToDictionary(x => x.Name.LocalName, x => x, StringComparer.Ordinal);

      foreach (var parentElement in fileElement.Elements())
      {
         totalNodes++;
         var parentName = parentElement.Name.LocalName;

         if (!definedParents.TryGetValue(parentName, out var definedParent))
            continue;

         // Build a lookup of defined children by name
         var definedChildren = definedParent.Elements()
            .Where(x => x.HasElements && x.HasAttributes)
            .ToDictionary(x => x.Name.LocalName, x => x, StringComparer.Ordinal);

         // A parent definition that has attributes must carry sectionGroup and section, and
         // sectionGroupOrder when its group is new. Without them .Value or int.Parse throws.
         var sectionGroupName = definedParent.Attribute("sectionGroup").Value;
         var sectionName = definedParent.Attribute("section").Value;
         var valueGroupName = sectionName;

         if (definedParent.Attribute("valueGroup") != null)
            valueGroupName = definedParent.Attribute("valueGroup").Value;

         // Parents whose valueType is "ignore" are skipped entirely
         var parentValueTypeAttribute = definedParent.Attribute("valueType");
         // This is checked only after the name lookup. A parent typed "ignore" still needs the
         // sectionGroup and section attributes read above.
         if (parentValueTypeAttribute != null && parentValueTypeAttribute.Value == "ignore")
            continue;

         if (!sectionGroupByName.TryGetValue(sectionGroupName, out var rcValueSectionGroup))
         {
            if (!sgDict.TryGetValue(sectionGroupName, out var rcValueSectionGroup1))
            {
               rcValueSectionGroup1 = new RcValueSectionGroup
               {
                  Name = sectionGroupName,
                  Order = int.Parse(definedParent.Attribute("sectionGroupOrder").Value)
               };

               sgDict.Add(sectionGroupName, rcValueSectionGroup1);
            }

            sectionGroupByName[sectionGroupName] = rcValueSectionGroup1;
            rcValueSectionGroup = rcValueSectionGroup1;
         }

         int? sectionOrder = null;
         if (definedParent.Attribute("sectionOrder") != null)
            sectionOrder = Convert.ToInt32(definedParent.Attribute("sectionOrder").Value);

         // The section cache is keyed by group name and section name, so equal section names under
         // different groups stay apart.
         var sectionKey = rcValueSectionGroup.Name + "|" + sectionName;
         if (!sectionByCompoundKey.TryGetValue(sectionKey, out var rcValueSection))
         {
            rcValueSection = rcValueSectionGroup.GetOrAddSection(sectionName, parentName, sectionOrder);
            sectionByCompoundKey[sectionKey] = rcValueSection;
         }

         int? valueGroupOrder = null;
         if (definedParent.Attribute("valueGroupOrder") != null)
            valueGroupOrder = Convert.ToInt32(definedParent.Attribute("valueGroupOrder").Value);

         // Section-level copy-paste rights come from the parent definition
         string parentCopyPasteScope = null;
         if (definedParent.Attribute("canCopyPaste") != null)
         {
            // Parent copy-paste rights reach the section only when copyPasteLevel is "section", in
            // any letter case. The scope is kept only when canCopyPaste is true.
            var cp = Convert.ToBoolean(definedParent.Attribute("canCopyPaste").Value);
            if (cp && definedParent.Attribute("copyPasteScope") != null)
               parentCopyPasteScope = definedParent.Attribute("copyPasteScope").Value;

            // section-level CopyPaste lives in RcValueSection.CanCopyPaste
            if (definedParent.Attribute("copyPasteLevel") != null)
            {
               var level = definedParent.Attribute("copyPasteLevel").Value;
               if (!string.IsNullOrWhiteSpace(level) && level.Equals("section", StringComparison.OrdinalIgnoreCase))
               {
                  rcValueSection.CanCopyPaste = cp;
                  rcValueSection.CopyPasteScope = parentCopyPasteScope;
               }
            }
         }

         // Process all child elements of this parent
         foreach (var childElement in parentElement.Elements())
         {
            // This counts every child, including those later skipped for having no definition.
            matchedNodes++;

            var parentRootName = childElement.Parent.Name.LocalName;
            var nodeName = childElement.Name.LocalName;
            // Every child must hold an integer. int.Parse throws on any other text before the
            // definition lookup, so even undefined children have to parse.
            var nodeValue = int.Parse(childElement.Value);

            if (!definedChildren.TryGetValue(nodeName, out var childDefinition))
               continue;

            if (childDefinition == null || !childDefinition.HasElements || !childDefinition.HasAttributes)
               continue;

            var valueType = "ignore";

            // use values from parent if override one doesn't exist, otherwise pick up overrides
            var scope = rcValueSectionGroup;
            var activeSection = sectionName;
            var activeSectionOrder = sectionOrder;
            var activeValueGroupName = valueGroupName;
            var activeValueGroupOrder = valueGroupOrder;

            var sectionGroupAttribute = childDefinition.Attribute("sectionGroup");
            if (sectionGroupAttribute != null)
            {
               var localSectionGroupName = sectionGroupAttribute.Value;
               // A child may move its values into another group. The group is looked up here
               // first, then in sgDict, and is created only when neither has it.
               if (!sectionGroupByName.TryGetValue(localSectionGroupName, out scope))
               {
                  if (!sgDict.TryGetValue(localSectionGroupName, out scope))
                  {
                     scope = new RcValueSectionGroup { Name = localSectionGroupName };
                     // With no sectionGroupOrder, a new group is ordered by how many groups exist
                     // before it, so it sorts after them.
                     var cnt = sgDict.Count;

                     if (childDefinition.Attribute("sectionGroupOrder") != null)
                        cnt = int.Parse(childDefinition.Attribute("sectionGroupOrder").Value);

                     scope.Order = cnt;
                     sgDict.Add(localSectionGroupName, scope);
                  }

                  sectionGroupByName[localSectionGroupName] = scope;
               }
            }

            var sectionAttribute = childDefinition.Attribute("section");
            if (sectionAttribute != null)
               activeSection = sectionAttribute.Value;

            var sectionOrderAttribute = childDefinition.Attribute("sectionOrder");
            if (sectionOrderAttribute != null)
               activeSectionOrder = Convert.ToInt32(sectionOrderAttribute.Value);

            var localSectionKey = scope.Name + "|" + activeSection;
            if (!sectionByCompoundKey.TryGetValue(localSectionKey, out var scopedSection))
            {
               // The section is still tagged with the parent element's name even when a child
               // moves it into another group.
               scopedSection = scope.GetOrAddSection(activeSection, parentName, activeSectionOrder);
               sectionByCompoundKey[localSectionKey] = scopedSection;
            }

            var valueGroupAttribute = childDefinition.Attribute("valueGroup");
            if (valueGroupAttribute != null)
               activeValueGroupName = valueGroupAttribute.Value;

            var valueGroupOrderAttribute = childDefinition.Attribute("valueGroupOrder");
            if (valueGroupOrderAttribute != null)
               activeValueGroupOrder = Convert.ToInt32(valueGroupOrderAttribute.Value);

            // The value-group key also includes the section, so a value group is shared only
            // inside one group and one section.
            var valueGroupKey = $"{scope.Name}|{scopedSection.SectionName}|{activeValueGroupName}";
            if (!valueGroupByCompoundKey.TryGetValue(valueGroupKey, out var rcValueGroup))
            {
               rcValueGroup = scopedSection.GetOrAddValueGroup(activeValueGroupName, activeValueGroupOrder);
               valueGroupByCompoundKey[valueGroupKey] = rcValueGroup;
            }

            int? valueOrder = null;
            if (childDefinition.Attribute("valueOrder") != null)
               valueOrder = Convert.ToInt32(childDefinition.Attribute("valueOrder").Value);

            var valueTypeAttribute = childDefinition.Attribute("valueType");
            if (valueTypeAttribute != null)
               valueType = valueTypeAttribute.Value;

            var systemKey = string.Empty;
            var systemKeyAttribute = childDefinition.Attribute("systemKey");
            if (systemKeyAttribute != null)
               systemKey = systemKeyAttribute.Value;

            var canCP = false;
            string copyPasteScopeValue = null;
            if (childDefinition.Attribute("canCopyPaste") != null)
            {
               canCP = Convert.ToBoolean(childDefinition.Attribute("canCopyPaste").Value);
               if (canCP && childDefinition.Attribute("copyPasteScope") != null)
                  copyPasteScopeValue = childDefinition.Attribute("copyPasteScope").Value;
            }

            // Type checks run after the group, section and value group are resolved, so an ignored
            // child can still create empty groups and sections.
            if (valueType == "ignore")
               continue;

            if (valueType == "standard" || valueType == "dynamic")
            {
               // Definition names with no entry in RcValueDefs drop the value silently rather than
               // fail.
               var valueDefName = childDefinition.Element("ValueDef").Value;
               if (!RcValueDefs.TryGetValue(valueDefName, out var valueDef))
                  continue;

               var displayName = childDefinition.Element("DisplayName").Value;

               var newValue = new RcValue(MemoryName,
                  displayName,
                  nodeName,
                  parentRootName,
                  rootName,
                  nodeValue,
                  valueDef,
                  valueType,
                  GetFactoryDefault(rootName, parentRootName, nodeName));

               newValue.PropertyChanged += RcValue_PropertyChanged;
               newValue.CanCopyPaste = canCP;
               newValue.CopyPasteScope = copyPasteScopeValue;

               if (childDefinition.Attribute("isVisible") != null)
                  newValue.IsVisible = Convert.ToBoolean(childDefinition.Attribute("isVisible").Value);

               if (childDefinition.Attribute("isReadOnly") != null)
                  newValue.IsReadOnly = Convert.ToBoolean(childDefinition.Attribute("isReadOnly").Value);

               if (childDefinition.Attribute("lookUpPrefix") != null)
                  newValue.ValueDefLookupPrefix = childDefinition.Attribute("lookUpPrefix").Value;

               if (childDefinition.Attribute("tag") != null)
                  newValue.Tag = childDefinition.Attribute("tag").Value;

               if (childDefinition.Attribute("comment") != null)
                  newValue.Comment = childDefinition.Attribute("comment").Value;

               if (childDefinition.Attribute("broadcastKey") != null)
                  newValue.BroadcastKey = childDefinition.Attribute("broadcastKey").Value;

               if (childDefinition.Attribute("broadcastArgument") != null)
                  newValue.BroadcastArgument = childDefinition.Attribute("broadcastArgument").Value;

               if (childDefinition.Attribute("broadcastOnChange") != null)
                  newValue.BroadcastOnChange = Convert.ToBoolean(childDefinition.Attribute("broadcastOnChange").Value);

               // SystemKey drives SystemControlled: if this control is locked by a preference key, mark it
               if (!string.IsNullOrWhiteSpace(systemKey))
               {
                  newValue.SystemKey = systemKey;

                  // A null drive or a missing key leaves IsSystemControlled at its default.
                  if (ConnectedDrive?.SystemPrefs.TryGetValue(newValue.SystemKey, out var isSystemControlled) == true)
                     newValue.IsSystemControlled = isSystemControlled;
               }

               newValue.GroupName = rcValueGroup.Name;
               // Position in the group decides order when the definition gives no valueOrder: the
               // third value added with no valueOrder gets Order 2.
               newValue.GroupDisplayName = rcValueGroup.DisplayName;
               newValue.GroupOrder = rcValueGroup.Order;
               // Position in the group decides order when the definition gives no valueOrder: the
               // third value added with no valueOrder gets Order 2.
               newValue.Order = valueOrder ?? rcValueGroup.Values.Count;
               rcValueGroup.Values.Add(newValue);
               addedValues++;

               // The section's selection is reset to the group's first value after each add, so it
               // always ends on the first value of the last group touched.
               scopedSection.SelectedValue = rcValueGroup.Values[0];

               if (valueType == "dynamic")
                  WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
            }

            if (valueType == "bitwise")
            {
               foreach (var valueNode in childDefinition.Element("ValueCollection").Elements())
               {
                  var valueDefName = valueNode.Element("ValueDef").Value;
                  if (!RcValueDefs.TryGetValue(valueDefName, out var valueDef))
                     continue;

                  var displayName = valueNode.Element("DisplayName").Value;

                  var i = 0;
                  // A bit reads as set only when every bit of the mask MaxValue is set in the row
                  // value. With nodeValue 5 and mask 4 the bit is 4; with mask 2 it is 0.
                  if ((nodeValue & valueDef.MaxValue) == valueDef.MaxValue)
                     i = valueDef.MaxValue;

                  // Apply factory default for this bit: if the row default has the bit set, bit default = mask
                  int? parentDefault = GetFactoryDefault(rootName, parentRootName, nodeName);
                  int? bitDefault = null;
                  if (parentDefault.HasValue)
                  {
                     // Same mask test as the live value, applied to the row's factory default, so
                     // a bit's default is either the mask or 0. It stays null when the row has no
                     // default.
                     bitDefault = (parentDefault.Value & valueDef.MaxValue) == valueDef.MaxValue
                        ? valueDef.MaxValue
                        : 0;
                  }

                  var newValue = new RcValue(MemoryName, displayName, nodeName, parentRootName, rootName, i, valueDef, valueType, bitDefault);
                  newValue.PropertyChanged += RcValue_PropertyChanged;
                  newValue.IsBitwise = true;

                  if (valueNode.Attribute("lookUpPrefix") != null)
                     newValue.ValueDefLookupPrefix = valueNode.Attribute("lookUpPrefix").Value;

                  if (valueNode.Attribute("broadcastKey") != null)
                     newValue.BroadcastKey = valueNode.Attribute("broadcastKey").Value;

                  if (valueNode.Attribute("broadcastArgument") != null)
                     newValue.BroadcastArgument = valueNode.Attribute("broadcastArgument").Value;

                  if (valueNode.Attribute("broadcastOnChange") != null)
                     newValue.BroadcastOnChange = Convert.ToBoolean(valueNode.Attribute("broadcastOnChange").Value);

                  // IsVisible is optional on bitwise bits
                  if (valueNode.Elements("IsVisible").FirstOrDefault() != null)
                  {
                     var isVisible = Convert.ToBoolean(valueNode.Element("IsVisible").Value);
                     newValue.IsVisible = isVisible;
                  }

                  // Unlike standard values, bitwise bits take a SystemKey only in memory files.
                  if (!string.IsNullOrWhiteSpace(systemKey) && IsMemoryFile)
                  {
                     newValue.SystemKey = systemKey;

                     if (ConnectedDrive?.SystemPrefs.TryGetValue(newValue.SystemKey, out var isSystemControlled) == true)
                        newValue.IsSystemControlled = isSystemControlled;
                  }

                  newValue.GroupName = rcValueGroup.Name;
                  newValue.GroupDisplayName = rcValueGroup.DisplayName;
                  newValue.GroupOrder = rcValueGroup.Order;
                  newValue.Order = valueOrder ?? rcValueGroup.Values.Count;
                  rcValueGroup.Values.Add(newValue);
                  addedValues++;

                  scopedSection.SelectedValue = rcValueGroup.Values[0];

                  // Bits register for broadcasts whenever they carry a broadcast key, whereas
                  // standard values register only when their type is "dynamic".
                  if (!string.IsNullOrWhiteSpace(newValue.BroadcastKey))
                     WeakReferenceMessenger.Default.Register<ValueBroadcastMessage>(newValue, OnValueBroadcastMessageReceived);
               }
            }
         }
      }
   }

   public int GetTrackPlayLevel(int trackNumber)
   {
      return GetTrackValue(trackNumber, "D");
   }

   public async Task SetTrackPlayLevel(int trackNumber, int playLevel)
   {
      var parentNodeName = $"TRACK{trackNumber}";

      // The key format is root|parent|element|display name, so renaming the display name in the
      // definitions breaks this lookup.
      var rcVal = GetRcValueByKey("mem" + "|" + parentNodeName + "|" + "D" + "|" + "Play Level");
      if (rcVal != null)
      {
         // The assignment runs only on a real change and on the UI thread, because setting Value
         // raises PropertyChanged on bound values.
         if (rcVal.Value != playLevel)
            await MainViewModel.RunOnUiAsync(() => { rcVal.Value = playLevel; } );
      }
   }

   public int GetTrackHasWav(int trackNumber)
   {
      return GetTrackValue(trackNumber, "W");
   }

   public int GetTrackValue(int trackNumber, string elementName)
   {
      var parentNodeName = $"TRACK{trackNumber}";

      EnsureAllValuesIndex();
      // This linear scan over the index returns the first entry for this track and element,
      // whatever root it belongs to.
      var cachedValue = _rcValueByRootParentName.Where(kvp =>
            kvp.Key.Item3 == elementName &&
            kvp.Key.Item2 == parentNodeName)
         .Select(kvp => kvp.Value)
         .FirstOrDefault();

      // When no cached value exists, it falls back to the raw XML. A missing element gives
      // Convert.ToInt32(null), which is 0.
      var trackValue = cachedValue?.Value
                       ?? Convert.ToInt32(GetElement(MainFrag, parentNodeName).Element(elementName)?.Value);

      return trackValue;
   }

   public void GetWavs()
   {
      if (IsSystemFile)
         return;

      DisconnectWavFiles();

      WavFiles.Clear();

      var fileInfo = new DirectoryInfo(FileName);
      // _wavDir is updated only when the file sits at least two folders deep. Otherwise the
      // previous value is kept.
      if (fileInfo.Parent != null && fileInfo.Parent.Parent != null)
         _wavDir = Path.Combine(fileInfo.Parent.Parent.FullName, "WAVE");

      for (var i = 1; i <= TrackCount; i++)
      {
         // Folder names are the one-based memory number padded to three digits, then the track.
         // MemoryId 0, track 2 gives "001_2".
         var directoryName = (MemoryId + 1).ToString().PadLeft(3, '0') + "_" + i;
         var directory = Path.Combine(_wavDir, directoryName);
         var fullFileName = Path.Combine(directory, directoryName + ".WAV");
         if (!File.Exists(fullFileName))
         {
            // A missing track folder is created, so reading the audio can add folders to the
            // drive.
            if (!Directory.Exists(directory))
            {
               Directory.CreateDirectory(directory);
            }

            // discover the first non-hidden .WAV in the track directory
            var candidate = Directory.EnumerateFiles(directory, "*.WAV")
               .Where(filePath => (File.GetAttributes(filePath) & FileAttributes.Hidden) == 0)
               .FirstOrDefault();

            if (candidate != null)
               fullFileName = candidate; // use discovered file name instead of computed one
         }

         var waveFile = new WavFile(Id, fullFileName, i);

         if (waveFile.LastException != null)
            LastException = waveFile.LastException;

         var playLevel = GetTrackPlayLevel(i);
         waveFile.PlayLevel = playLevel;

         waveFile.WavFiles = _wavFiles;

         var trackHasWav = GetTrackHasWav(i);

         // A warning is raised only when the settings say the track has audio (W == 1) but no file
         // exists.
         if (!waveFile.Exists && trackHasWav == 1)
         {
            waveFile.ShowWarning = true;
            waveFile.WarningMessage = "Expected Wav file not found?";
         }

         WavFiles.Add(waveFile);

         var parentNodeName = $"TRACK{i}";
         var rcValueSection = SectionGroups?.FirstOrDefault(vs => vs.Name == "Loop")?.Sections?.FirstOrDefault(vs => vs.Name == parentNodeName);

         if (rcValueSection != null)
         {
            waveFile.ValueSection = rcValueSection;
            waveFile.ValueSection.WavFile = waveFile;
            waveFile.ValueSection.IsTrackSection = true;
         }

         waveFile.RcFile = this;
      }

      // This assumes at least five tracks were loaded. A TrackCount below 5 throws here.
      Track01WavFile = WavFiles[0];
      Track02WavFile = WavFiles[1];
      Track03WavFile = WavFiles[2];
      Track04WavFile = WavFiles[3];
      Track05WavFile = WavFiles[4];
      if (TrackCount == 6)
         Track06WavFile = WavFiles[5];
   }

   private int GetXmlValue(string pRootNodeName, string pNodeName, string nodeName)
   {
      var element = pRootNodeName switch
      {
         _ when pRootNodeName == this._rootNodeName => this.MainElement.Element(pNodeName),
         _ when pRootNodeName == IFxNodeName => this.IFxElement.Element(pNodeName),
         _ when pRootNodeName == TFxNodeName => this.TFxElement.Element(pNodeName),
         _ => throw new Exception("Root node name " + pRootNodeName + " is not recognized")
      };

      // -1 means the section or the node is absent; it is never a real stored value.
      if (element == null)
         return -1;

      var nodeElement = element.Element(nodeName);
      if (nodeElement != null)
         return Convert.ToInt32(nodeElement.Value);

      return -1;
   }

   /// <summary>
   /// Builds a healed memory-location XML by pulling a clean fragment for the main body,
   /// IFx, and TFx sections from the factory reset file, patching the &lt;id&gt; element to
   /// match this memory slot, and reassembling into a complete database document.
   ///
   /// The corrupt file's own envelope (header + footer) is preserved so that metadata such
   /// as revision and hardware name survive intact.
   ///
   /// Returns the healed XML string, or null if healing is not possible.
   /// </summary>
   public async Task<string> HealXmlAsync(string corruptXml)
   {
      try
      {
         // Derive hardware name from the file itself — never rely on the shared CommonObjectService
         // static property, which may belong to a different connected drive and would cause us to
         // load the wrong (e.g. RC500) factory defaults while healing an RC600 file.
         string hardwareFromFile = CommonObjectService.GetHardwareNameFromXml(corruptXml)
                                   ?? CommonObjectService.HardwareName;

         if (string.IsNullOrWhiteSpace(hardwareFromFile))
         {
            LogNotificationMessage(NotifyMessageLevel.Warning,
               "HealXml: hardware name could not be determined — healing aborted to avoid using wrong factory defaults.");
            return null;
         }

         // 1. Obtain factory defaults (from embedded resource or cache).
         string factoryXml = await CommonObjectService.MemoryResetXml(hardwareFromFile);
         if (string.IsNullOrWhiteSpace(factoryXml))
         {
            LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: factory reset XML unavailable.");
            return null;
         }

         // 2. Polish both documents so that the fragment boundaries are unambiguous.
         string polishedFactory = TurdPolish(factoryXml, true);
         // Empty input means there is no envelope of its own, and the factory envelope is used.
         string polishedCorrupt  = string.IsNullOrWhiteSpace(corruptXml)
                                    ? null
                                    : TurdPolish(corruptXml, true);

         // 3. Extract clean fragments for each section from the factory source.
         string memFrag = NodeJobCloth("<" + this._rootNodeName + " ", "</" + _rootNodeName + ">", ref polishedFactory);
         string ifxFrag = NodeJobCloth($"<{IFxNodeName} ", $"</{IFxNodeName}>", ref polishedFactory);
         string tfxFrag = NodeJobCloth($"<{TFxNodeName} ", $"</{TFxNodeName}>", ref polishedFactory);

         if (string.IsNullOrWhiteSpace(memFrag) || string.IsNullOrWhiteSpace(ifxFrag) || string.IsNullOrWhiteSpace(tfxFrag))
         {
            LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: could not obtain all required fragments — healing aborted.");
            return null;
         }

         // 4. Patch the <id> element in each fragment so it references this memory slot.
         memFrag = CommonObjectService.PatchFragmentId(memFrag, FileName, this._rootNodeName);
         ifxFrag = CommonObjectService.PatchFragmentId(ifxFrag, FileName, IFxNodeName);
         tfxFrag = CommonObjectService.PatchFragmentId(tfxFrag, FileName, TFxNodeName);

         // 5. Reassemble: prefer the corrupt file's envelope (to keep any revision/metadata) but
         //    splice fresh factory fragments in place of the damaged inner content.
         //    If the corrupt file has no parseable envelope fall back to the factory envelope.
         string envelopeSource = polishedCorrupt ?? polishedFactory;

         int rootStart = envelopeSource.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
         int dbEnd     = envelopeSource.IndexOf("</database>",        StringComparison.Ordinal);

         string header, footer;
         // The root must start after position 0, so a header exists, and </database> must come
         // after the root. Otherwise the factory envelope is used.
         if (rootStart > 0 && dbEnd > rootStart)
         {
            header = envelopeSource[..rootStart];
            footer = envelopeSource[dbEnd..];
         }
         else
         {
            // Fall back: use the factory envelope
            int fRootStart = polishedFactory.IndexOf("<" + _rootNodeName, StringComparison.Ordinal);
            int fDbEnd     = polishedFactory.IndexOf("</database>",       StringComparison.Ordinal);
            // This assumes the factory text holds both markers. If either is missing, IndexOf
            // returns -1 and the range throws, which the catch turns into null.
            header = polishedFactory[..fRootStart];
            footer = polishedFactory[fDbEnd..];
         }

         string lf          = "\n";
         string healedPolished = header + lf + memFrag + lf + ifxFrag + lf + tfxFrag + lf + footer;
         // The final pass uses false, unlike the earlier true passes, which prepare the fragments
         // to be cut.
         string healed         = TurdPolish(healedPolished, false);

         LogNotificationMessage(NotifyMessageLevel.Information,
            "HealXml: successfully healed '" + Path.GetFileName(FileName) + "'.");
         return healed;
      }
      catch (Exception ex)
      {
         LogNotificationMessage(NotifyMessageLevel.Error, "HealXml: unexpected error — " + ex.Message);
         return null;
      }
   }

   public async Task ImportWavs(string sourceFileName)
   {
      await ReplaceWavs(sourceFileName, null);    // replace all wavs
   }

   private void IntegrityCheck(bool performIntegrityChecks)
   {
      try
      {
         if (IsMemoryFile)
         {
            // The tag repair must run before the audio checks, since those read track values from
            // the XML.
            if (performIntegrityChecks)
            {
               CheckMissingTrackEndTags();
               IntegrityCheck_FxXml();
               IntegrityCheck_LooperDataDamaged();
            }
         }

         if (performIntegrityChecks)
         {
            // Value counting runs for every file type, but only when checks are requested.
            IntegrityCheck_CountValues();
         }
      }
      catch (Exception ex)
      {
         LastException = ex;
      }
   }

   private void CheckMissingTrackEndTags()
   {
      if (!IsMemoryFile)
         return;

      var foundError = false;

      // Each pair is repaired only when both open tags exist and the earlier close tag is missing.
      // The close tag is put just before the next open tag.
      if (Xml.IndexOf("<TRACK1>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK2>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK1>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            // Replace changes every occurrence, so a repeated open tag would gain a close tag at
            // each one.
            _xml = _xml.Replace("<TRACK2>", "</TRACK1>\r\n<TRACK2>");
         }
      }

      if (Xml.IndexOf("<TRACK2>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK3>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK2>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            _xml = _xml.Replace("<TRACK3>", "</TRACK2>\r\n<TRACK3>");
         }
      }

      if (Xml.IndexOf("<TRACK3>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK4>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK3>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            _xml = _xml.Replace("<TRACK4>", "</TRACK3>\r\n<TRACK4>");
         }
      }

      if (Xml.IndexOf("<TRACK4>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK5>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK4>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            _xml = _xml.Replace("<TRACK5>", "</TRACK4>\r\n<TRACK5>");
         }
      }

      if (Xml.IndexOf("<TRACK5>", StringComparison.Ordinal) != -1 && Xml.IndexOf("<TRACK6>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK5>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            _xml = _xml.Replace("<TRACK6>", "</TRACK5>\r\n<TRACK6>");
         }
      }

      // TRACK6 has no successor track, so its close tag goes before <MASTER>. Without <MASTER>
      // nothing is inserted, but the file is still rewritten.
      if (Xml.IndexOf("<TRACK6>", StringComparison.Ordinal) != -1)
      {
         if (Xml.IndexOf("</TRACK6>", StringComparison.Ordinal) == -1)
         {
            foundError = true;
            _xml = _xml.Replace("<MASTER>", "</TRACK6>\r\n<MASTER>");
         }
      }

      if (foundError)
      {
         try
         {
            // Both copies A and B are written with the same repaired text to keep them identical.
            // A failure leaves them possibly different and is recorded.
            File.WriteAllText(FileNameA, _xml);
            File.WriteAllText(FileNameB, _xml);

            SendNotificationMessage(NotifyMessageLevel.Information,
               "Location: " + MemoryName + " check missing track end tags actioned.");
         }
         catch (Exception ex)
         {
            LogNotificationMessage(NotifyMessageLevel.Error,
               "Failed to write missing track end tags to files: " + FileNameA + ", " + FileNameB, ex);
            this.LastException = ex;
         }
      }
   }

   private void IntegrityCheck_LooperDataDamaged()
   {
      // This reloads the audio list, and with it creates any missing track folders.
      GetWavs();

      // Audio files are padded to a multiple of 512 bytes. A size of 1000 leaves 1000 % 512 = 488,
      // so it is packed; 1024 is left as is.
      var alignment = 512;

      foreach (var wavFile in WavFiles)
      {
         if (wavFile != null && wavFile.Exists)
         {
            var fileInfo = new FileInfo(wavFile.FileLocation);
            var fileSize = fileInfo.Length;

            var modulo = fileSize % alignment;
            if (modulo > 0)
            {
               // When the remainder is nonzero this can never be 0, so the check below never
               // skips.
               var reminder = alignment - fileSize % alignment;
               if (reminder == 0)
                  continue;

               WavHelper.PackWavFile512(wavFile.FileLocation);
            }
         }
      }
   }
}

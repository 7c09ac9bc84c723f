using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RC_Editor.Models;
using RC600_Editor.Models;
using SkiaSharp;
using Math = System.Math;

namespace RC600_Editor.Classes
{
    public partial class RcFile : INotifyPropertyChanged, IRcFile
    {
        public string TimeSignature
        {
            get => _timeSignature;
            set
            {
                _timeSignature = value;
                // _beats and _bars are only changed when the text holds a '/'. For any other text
                // the old values stay, while CalculateMeasureLength only checks _timeSignature.
                if (!string.IsNullOrWhiteSpace(_timeSignature))
                {
                    if (_timeSignature.Contains('/'))
                    {
                        var timeParts = _timeSignature.Split('/');
                        // Split('/') on any string that contains '/' gives at least two parts, so
                        // this check always passes here. Parts after the second one are ignored,
                        // so "3/4/2" is read as 3 and 4.
                        if (timeParts.Length >= 2)
                        {
                            // A part that does not parse leaves 0 in beats or bars. Example: "4/x"
                            // sets _beats = 4 and _bars = 0, and CalculateMeasureLength then
                            // divides by zero.
                            short.TryParse(timeParts[0], out var beats);
                            short.TryParse(timeParts[1], out var bars);
                            _beats = beats;
                            _bars = bars;
                        }
                    }
                }

                OnPropertyChanged(nameof(TimeSignature));
            }
        }

        public WavFile Track01WavFile
        {
            get => _track01WavFile;
            set
            {
                if (_track01WavFile != value)
                {
                    _track01WavFile = value;
                    OnPropertyChanged(nameof(Track01WavFile));
                }
            }
        }

        public WavFile Track02WavFile
        {
            get => _track02WavFile;
            set
            {
                if (_track02WavFile != value)
                {
                    _track02WavFile = value;
                    OnPropertyChanged(nameof(Track02WavFile));
                }
            }
        }

        public WavFile Track03WavFile
        {
            get => _track03WavFile;
            set
            {
                if (_track03WavFile != value)
                {
                    _track03WavFile = value;
                    OnPropertyChanged(nameof(Track03WavFile));
                }
            }
        }

        public WavFile Track04WavFile
        {
            get => _track04WavFile;
            set
            {
                if (_track04WavFile != value)
                {
                    _track04WavFile = value;
                    OnPropertyChanged(nameof(Track04WavFile));
                }
            }
        }

        public WavFile Track05WavFile
        {
            get => _track05WavFile;
            set
            {
                if (_track05WavFile != value)
                {
                    _track05WavFile = value;
                    OnPropertyChanged(nameof(Track05WavFile));
                }
            }
        }

        public WavFile Track06WavFile
        {
            get => _track06WavFile;
            set
            {
                if (_track06WavFile != value)
                {
                    _track06WavFile = value;
                    OnPropertyChanged(nameof(Track06WavFile));
                }
            }
        }

        public string Track1Note
        {
            get
            {
                // Lazy-load from .NOTE file if not already populated
                if (string.IsNullOrWhiteSpace(_track1Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track1Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK1");
                }
                return _track1Note ?? string.Empty;
            }
            set
            {
                if (_track1Note != value)
                {
                    _track1Note = value;
                    // Save to .NOTE file, but skip during bulk exit saves to avoid blocking
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK1", _track1Note);
                    OnPropertyChanged(nameof(Track1Note));
                }
            }
        }

        public string Track2Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track2Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track2Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK2");
                }
                return _track2Note ?? string.Empty;
            }
            set
            {
                if (_track2Note != value)
                {
                    _track2Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK2", _track2Note);
                    OnPropertyChanged(nameof(Track2Note));
                }
            }
        }

        public string Track3Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track3Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track3Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK3");
                }
                return _track3Note ?? string.Empty;
            }
            set
            {
                if (_track3Note != value)
                {
                    _track3Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK3", _track3Note);
                    OnPropertyChanged(nameof(Track3Note));
                }
            }
        }

        public string Track4Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track4Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track4Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK4");
                }
                return _track4Note ?? string.Empty;
            }
            set
            {
                if (_track4Note != value)
                {
                    _track4Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK4", _track4Note);
                    OnPropertyChanged(nameof(Track4Note));
                }
            }
        }

        public string Track5Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track5Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track5Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK5");
                }
                return _track5Note ?? string.Empty;
            }
            set
            {
                if (_track5Note != value)
                {
                    _track5Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK5", _track5Note);
                    OnPropertyChanged(nameof(Track5Note));
                }
            }
        }

        public string Track6Note
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_track6Note) && ConnectedDrive?.EditorFile != null)
                {
                    _track6Note = ConnectedDrive.EditorFile.GetLocationTrackNote(MemoryName, "TRACK6");
                }
                return _track6Note ?? string.Empty;
            }
            set
            {
                if (_track6Note != value)
                {
                    _track6Note = value;
                    if (ConnectedDrive?.EditorFile != null && (_isSelected || MemoryManagerUpdate))
                        ConnectedDrive.EditorFile.SetLocationTrackNote(MemoryName, "TRACK6", _track6Note);
                    OnPropertyChanged(nameof(Track6Note));
                }
            }
        }

        public int TrackCount { get; set; }

        public bool UseTrackPlayLevels
        {
            get => _useTrackPlayLevels;
            set
            {
                _useTrackPlayLevels = value;
                // The flag is copied to every WAV file that is already loaded. WAV files added
                // later do not get it from this setter.
                if (WavFiles != null)
                {
                    foreach (var wf in WavFiles)
                    {
                        wf.UseTrackPlayLevels = _useTrackPlayLevels;
                    }
                }
                OnPropertyChanged(nameof(UseTrackPlayLevels));
            }
        }

        public Collection<WavFile> WavFiles
        {
            get
            {
                // Preserve previously collected WAV files if the backing collection
                // hasn't been initialized yet. Only create a new collection when
                // there is no existing value. This avoids accidentally clearing
                // the WAV list when callers access the property before loading.
                _wavFiles ??= new Collection<WavFile>();
                return _wavFiles;
            }
            set
            {
                _wavFiles = value;
                OnPropertyChanged(nameof(WavFiles));
            }
        }

        public string Xml
        {
            get
            {
                // The file is read only on first access. Every failure caches string.Empty, so
                // later reads return "" and do not retry until Xml is set again. LastException is
                // only set for exceptions, not for the empty-file or missing-file cases.
                if (_xml == null)
                {
                    try
                    {
                        // Validate file path
                        if (string.IsNullOrWhiteSpace(_fileName))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, "Cannot load XML: FileName is null or empty");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Check if file exists
                        if (!File.Exists(_fileName))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File does not exist: {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Check if file is empty
                        var fileInfo = new FileInfo(_fileName);
                        if (fileInfo.Length == 0)
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File is empty (0 bytes): {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }

                        // Attempt to read file
                        _xml = File.ReadAllText(_fileName);
                        
                        if (string.IsNullOrWhiteSpace(_xml))
                        {
                            LogNotificationMessage(NotifyMessageLevel.Error, $"File read returned empty content: {_fileName}");
                            _xml = string.Empty;
                            return _xml;
                        }
                        // Only memory files fall back to the A/B copy. For system files, invalid
                        // XML is kept as it is and returned without a message.
                        if(IsMemoryFile && !TryValidateXml(_xml))
                        {
                            // Whichever of the A/B pair did not fail is tried next. If _fileName
                            // matches neither name, B is tried.
                            var alt = _fileName == FileNameA ? FileNameB : FileNameA;
                            if (!string.IsNullOrWhiteSpace(alt) && File.Exists(alt))
                            {
                                LogNotificationMessage(NotifyMessageLevel.Warning, $"Primary file '{Path.GetFileName(_fileName)}' has malformed XML — attempting fallback to '{Path.GetFileName(alt)}'.");
                                var altXml = File.ReadAllText(alt);
                                if (TryValidateXml(altXml))
                                {
                                    _xml = altXml;
                                    LogNotificationMessage(NotifyMessageLevel.Information, $"Successfully loaded fallback file '{Path.GetFileName(alt)}'.");
                                }
                                else
                                {
                                    LogNotificationMessage(NotifyMessageLevel.Error, $"Both A and B files are malformed for '{Path.GetFileName(_fileName)}'. Load aborted.");
                                    _xml = string.Empty;
                                }
                            }
                            else
                            {
                                // _xml keeps the malformed text here, and it is cached and
                                // returned. Only the branch where both copies are invalid blanks
                                // it.
                                LogNotificationMessage(NotifyMessageLevel.Error, $"File '{Path.GetFileName(_fileName)}' has malformed XML and no alternate file is available.");
                            }
                        }
                        return  _xml;
                    }
                    catch (IOException ioEx)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"IO error reading file '{_fileName}': {ioEx.Message}", ioEx);
                        _xml = string.Empty;
                        LastException = ioEx;
                        return _xml;
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"Access denied reading file '{_fileName}': {uaEx.Message}", uaEx);
                        _xml = string.Empty;
                        LastException = uaEx;
                        return _xml;
                    }
                    catch (Exception ex)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to read file: {_fileName}", ex);
                        _xml = string.Empty;
                        LastException = ex;
                        return _xml;
                    }
                }
                return _xml;
            }
            set
            {
                _xml = value;
                OnPropertyChanged(nameof(Xml));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string HardwareName
        {
            get => _hardwareName;
            set
            {
                _hardwareName = value;
                OnPropertyChanged(nameof(HardwareName));
            }
        }

        public bool IsBeingDragged
        {
            get => _isBeingDragged;
            set
            {
                _isBeingDragged = value;
                OnPropertyChanged(nameof(IsBeingDragged));
            }
        }

        public bool IsBeingDraggedOver
        {
            get => _isBeingDraggedOver;
            set
            {
                _isBeingDraggedOver = value;
                OnPropertyChanged(nameof(IsBeingDraggedOver));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                if (_isSelected)
                    _hasBeenSelected = true;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool HasBeenSelected
        {
            get => _hasBeenSelected;
            set
            {
                _hasBeenSelected = value;
                OnPropertyChanged(nameof(HasBeenSelected));
            }
        }

        public int MemoryId
        {
            get => _memoryId;
            set
            {
                _memoryId = value;
                OnPropertyChanged(nameof(MemoryId));
            }
        }

        public string MemoryName
        {
            get => _memoryName;
            set
            {
                _memoryName = value;
                OnPropertyChanged(nameof(MemoryName));
            }
        }

        public string Name
        {
            // When no name is stored, the name is worked out each time it is read.
            get => _name ?? GetName();
            set
            {
                if (_name != value)
                {
                    _name = value;
                    if (!string.IsNullOrEmpty(_name))
                        _name = _name.Trim();
                    OnPropertyChanged(nameof(Name));
                    // UpdateName runs after the value has been trimmed, so what it sees is the
                    // trimmed name.
                    UpdateName();
                }
            }
        }

        public async Task Save()
        {
            // This has to be captured before the background work runs. ReLoad and BuildStructure
            // rebuild the sections, which would make both the references and the selection state
            // stale.
            var isSelectedMemory = IsMemoryFile && ConnectedDrive.SelectedMemoryLocation == this;
            
            // CAPTURE UI STATE HERE (On UI Thread)
            int selectedSectionGroupIndex = -1;
            // Indexes are stored instead of objects, because BuildStructure replaces the section
            // objects. The indexes are then applied to the new collections, which assumes the same
            // group and section layout comes back.
            int selectedSectionIndex = -1;
            
            if (_selectedSectionGroup != null)
            {
                selectedSectionGroupIndex = SectionGroups.IndexOf(_selectedSectionGroup);
                if (_selectedSectionGroup.SelectedSection != null)
                {
                    selectedSectionIndex = _selectedSectionGroup.Sections.IndexOf(_selectedSectionGroup.SelectedSection);
                }
            }

            await Task.Run(() =>
            {
                // This code runs on a background thread
                SetMemoryId();
                if (IsMemoryFile)
                    if (Name != NewName)
                    {
                        // Memory names are cut to 12 characters before they are written.
                        if (!string.IsNullOrWhiteSpace(NewName) && NewName.Length > 12) NewName = NewName.Substring(0, 12);
                        Name = NewName;
                        // Name trims what it stores, so NewName is trimmed as well so that the
                        // next Name != NewName check matches.
                        NewName = NewName?.Trim();
                    }

                UpdateXmlValues();
                // Save runs entirely inside Task.Run. The exception thrown on a write failure
                // comes out of the awaited task, and then ReLoad and the selection restore are
                // skipped.
                var xml = TurdPolish(Xml,false);
                try
                {
                    File.WriteAllText(FileName, xml);
                    UpdateSaveCount();
                }
                catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, $"Failed to save file: {FileName}", ex);
                    LastException = ex;
                    // Propagate the error
                    throw new InvalidOperationException($"Cannot save RC file: {ex.Message}", ex);
                }


                SendNotificationMessage(NotifyMessageLevel.Information, "Location: " + MemoryName + " saved!");
            });

            // Reload ensures we have the latest file content
            ReLoad();
            if (IsMemoryFile)
                BuildStructure();

            try
            {
                // RESTORE SELECTION (On UI Thread)
                if (isSelectedMemory)
                {
                    // Setting Guid.Empty first forces a real change, so selecting Id again raises
                    // selection handling even though the same memory is still selected.
                    ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                    ConnectedDrive.SetSelectedMemoryLocation(Id);
                }

                // If the rebuilt SectionGroups or Sections are shorter than before, the indexing
                // throws here. The catch below logs it as a reload error.
                if (selectedSectionGroupIndex > -1)
                {
                    if (selectedSectionIndex > -1)
                        SectionGroups[selectedSectionGroupIndex].SelectedSection = SectionGroups[selectedSectionGroupIndex].Sections[selectedSectionIndex];
                    
                    SelectedSectionGroup = SectionGroups[selectedSectionGroupIndex];
                }
                else
                {
                    SelectedSectionGroup = null;
                }

                // After a system file is saved, system values are attached again in every memory
                // that is fully initialized.
                if (IsSystemFile)
                    UpdateSystemControlledValues();

            }
            catch (Exception ex)
            {
                LogNotificationMessage(NotifyMessageLevel.Error, $"Error reloading saved file: {ex.Message}");
            }
        }

        private void UpdateSystemControlledValues()
        {
            try
            {
                var inMemory = RC600_Editor.Services.CommonObjectService.ConnectedDrive.MemoryList.Where(m => m.IsFullyInitialized);
                foreach (var memory in inMemory)
                {
                    var systemControlled = memory.AllValues.Where(rcv => rcv.IsSystemControlled && rcv.SystemRcValue != null);
                    foreach (var rcValue in systemControlled)
                    {
                        rcValue.AttachSystemRcValue();
                    }
                }
            }
            catch (Exception ex) { LastException = ex; }
        }

        public string WavDir
        {
            get
            {
                if (!string.IsNullOrEmpty(_wavDir)) return _wavDir;

                if (string.IsNullOrEmpty(_fileName)) return _wavDir;
                try
                {
                    var selecteDir = new DirectoryInfo(_fileName);
                    // WAVE and DATA are sibling folders of the file's grandparent directory. If
                    // the path is too shallow, the value stays unset and is computed again on the
                    // next read.
                    if (selecteDir.Parent?.Parent != null)
                        _wavDir = Path.Combine(selecteDir.Parent.Parent.FullName, "WAVE");
                }
                catch (Exception ex) { LastException = ex; }

                return _wavDir;
            }
            set
            {
                _wavDir = value;
                OnPropertyChanged(nameof(WavDir));
            }
        }

        public string DataDir
        {
            get
            {
                if (!string.IsNullOrEmpty(_dataDir)) return _dataDir;

                if (string.IsNullOrEmpty(_fileName)) return _dataDir;
                try 
                { 
                    var selecteDir = new DirectoryInfo(_fileName); 
                    if (selecteDir.Parent?.Parent != null)
                        _dataDir = Path.Combine(selecteDir.Parent.Parent.FullName, "DATA"); 
                } 
                catch (Exception ex) { LastException = ex; }

                return _dataDir;
            }
            set
            {
                _dataDir = value;
                OnPropertyChanged(nameof(DataDir));
            }
        }



        private async Task AddFxGroupAsync(RcValue sender, string nodeName, bool broadcastChange)
        {
            int oldIndex = -1;
            bool isBeingDragged = false;
            bool isBeingDraggedOver = false;
            bool isSelected = false;
            // The path passed on is the part of sender.ValueXPath before its first '/'. If the
            // path has no '/', IndexOf returns -1 and Substring throws.
            var groupValue = GroupValue(
                sender.ValueNode,
                sender.ValueXPath.Substring(0, sender.ValueXPath.IndexOf('/')),
                nodeName,
                sender.FileName,
                Xml,
                MainElement,
                IFxElement,
                TFxElement,
                RcDefParser);

            if (groupValue != null)
            {
                // Drag and selection flags are saved and cleared before the group values are
                // removed, then put back on the sender afterwards. This stops the view from acting
                // on items while they are being removed.
                oldIndex = GetOldIndex(sender);
                if (sender.IsBeingDragged)
                {
                    isBeingDragged = sender.IsBeingDragged;
                    sender.IsBeingDragged = false;
                }

                if (sender.IsBeingDraggedOver)
                {
                    isBeingDraggedOver = sender.IsBeingDraggedOver;
                    sender.IsBeingDraggedOver = false;
                }

                if (sender.IsSelected)
                {
                    isSelected = sender.IsSelected;
                    sender.IsSelected = false;
                }
                RemoveGroupValues(sender);

                System.Diagnostics.Debug.WriteLine($"=== ADDING GROUP TO SECTION ===");
                System.Diagnostics.Debug.WriteLine($"Group value: {groupValue.FileName} - {groupValue.PropertyName}");
                System.Diagnostics.Debug.WriteLine($"Sender: {sender.FileName} - {sender.PropertyName}, SectionGroup: {sender.SectionGroup?.Name}, Section: {sender.Section?.Name}");
                
                if (sender.SectionGroup != null && sender.Section != null)
                {
                    System.Diagnostics.Debug.WriteLine($"Sender section has {sender.Section.Values.Count} total values, {sender.Section.ValueGroups.Count} groups");
                    System.Diagnostics.Debug.WriteLine($"Sender group has {sender.Group?.Values.Count ?? 0} values");
                    
                    // Only add the group value to section.Values if the sender's group is NOT the only group.
                    // If the sender's group is the only group, it means the section was initialized with ungrouped values (group.Name=="")
                    // and those values are rendered directly inside the outer ListView Section template, NOT in the inner group ListView.
                    // In that case, adding the group value creates a 2nd type in the outer Section, causing Syncfusion's
                    // DataTemplateSelector to return null (because DataTypeToDataTemplateMappings has no mapping for the new type).
                    var section = sender.Section;
                    bool senderGroupIsOnlyGroup = section.ValueGroups.Count == 1 && sender.Group != null && section.ValueGroups[0] == sender.Group;
                    
                    if (!senderGroupIsOnlyGroup)
                    {
                        section.Values.Add(groupValue);
                        System.Diagnostics.Debug.WriteLine($"Added group {groupValue.PropertyName} to section.Values (section now has {section.Values.Count} items)");
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine($"Skipped adding group {groupValue.PropertyName} to section.Values — sender's group is the only group (ungrouped section values would create orphaned type entry)");
                    }
                    
                    // Add the group header to ValueGroups if not already present
                    if (section.ValueGroups != null)
                    {
                        // Check if this group value already exists in ValueGroups
                        var existingGroup = section.ValueGroups.FirstOrDefault(g => 
                            g.Values.Any(v => v == groupValue));
                        
                        if (existingGroup == null)
                        {
                            // Only add if the group isn't already present
                            if (!section.ValueGroups.Any(g => g.Values.Contains(groupValue)))
                            {
                                // Insert the new group value into ValueGroups
                                section.ValueGroups.Add(new RcValueGroup 
                                { 
                                    Values = new ObservableCollection<RcValue> { groupValue }
                                });
                                System.Diagnostics.Debug.WriteLine($"Added group {groupValue.PropertyName} to ValueGroups (section now has {section.ValueGroups.Count} groups)");
                            }
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine($"Group {groupValue.PropertyName} already exists in ValueGroups");
                        }
                    }
                    
                    // Also add the group value to the "Favorites" group if it exists
                    var favoritesGroup = section.ValueGroups.FirstOrDefault(vg => vg.Name == "Favorites");
                    if (favoritesGroup != null)
                    {
                        // Only add if not already present (avoid duplicates)
                        if (!favoritesGroup.Values.Contains(groupValue))
                        {
                            groupValue.IsFavorite = true;
                            favoritesGroup.Values.Add(groupValue);
                            System.Diagnostics.Debug.WriteLine($"Added to Favorites: {groupValue.FileName} - {groupValue.PropertyName}");
                        }
                    }
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine($"WARNING: Sender is not in a group/section, group value may not appear!");
                }

                if (isBeingDragged)
                    sender.IsBeingDragged = isBeingDragged;
                if (isBeingDraggedOver)
                    sender.IsBeingDraggedOver = isBeingDraggedOver;

                var shouldRestoreSelection = false;
                var isMemberFile = false;
                if (isSelected)
                {
                    sender.IsSelected = isSelected;
                    isMemberFile = IsMemoryFile;
                    if (isMemberFile)
                    {
                        shouldRestoreSelection = true;
                        System.Diagnostics.Debug.WriteLine($"AddGroupValues: sender memory {IsMemoryFile} and selected={isSelected} Sending RestorSelectedMemoryMessage()");
                        var msg = new RestoreSelectedMemoryMessage();
                        // The selection is cleared and RestoreSelectedMemoryMessage is sent, so
                        // the selected memory is selected again once the section layout has
                        // changed.
                        RC600_Editor.Services.CommonObjectService.ConnectedDrive.SetSelectedMemoryLocation(Guid.Empty);
                        MainPage.Instance.Send(msg);
                    }
                }

                if (broadcastChange)
                {
                    foreach (var member in ConnectedDrive.MemoryList)
                    {
                        // The change is only pushed to other fully initialized memories that hold
                        // a value with the same PropertyName from one of
                        // Constants.NotEditableFileNames. Memories that are not loaded yet pick it
                        // up when they are built.
                        if (!member.IsFullyInitialized ||
                            member == this ||
                            member.SectionGroups == null ||
                            !member.SectionGroups.Any(sg => sg.Sections.Any(
                                f => f.Values.Any(g => Constants.NotEditableFileNames.Contains(g.FileName) &&
                                                       g.PropertyName == sender.PropertyName))))
                            continue;

                        if(shouldRestoreSelection)
                            member.HasBeenSelected = true;

                        var x = (from sg in member.SectionGroups
                            from s in sg.Sections
                            from v in s.Values
                            where Constants.NotEditableFileNames.Contains(v.FileName) && v.PropertyName == sender.PropertyName
                            select new { sg, s }).FirstOrDefault();
                        if (x == null) continue;
                        // The matching section is removed and then rebuilt by a non-broadcasting
                        // call, with false, so the spread stops after one level.
                        var index = member.GetOldIndex(x.sg.Sections, x.s);
                        if (index < x.sg.Sections.Count)
                            x.sg.Sections.RemoveAt(index);

                        await member.AddFxGroupAsync(groupValue, nodeName, false);
                        member.VisualLoad();
                        member.VisualLoad();
                        if (!member.IsSystemFile) continue;

                        // The MIDI index is 1-based over memories that are initialized or have
                        // been selected. IndexOf gives -1 when the member is missing from that
                        // list, which would send 0.
                        var vs = RC600_Editor.Services.CommonObjectService.ConnectedDrive.Memories
                            .Where(m => (m.IsFullyInitialized || m.HasBeenSelected) && 
                                        m.SectionGroups != null)
                            .ToList();
                            
                        MainPage.SendMidi(@"\\cc000," + (1 + vs.IndexOf(member)) + "," + member.SelectedMidiProgramNumber);    
                    }
                }

                sender.ChangeIsLinked(true);
                ApplyUpdate();
                System.Diagnostics.Debug.WriteLine("ApplyUpdate() complete");
            }
        }


        private void AddNotes()
        {
            Notes.Clear();

            // System files don't need Notes - they use SystemNotes for display
            if (IsSystemFile)
            {
                OnPropertyChanged(nameof(EditorNote));
                return;
            }

            // because of how Order is handled in controls.
            var order = -1;
            const string groupName = "RC-Editor Notes";
            var groupDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_GROUPNAME");
            var noteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_NOTE_DISPLAYNAME");
            var trackNoteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_TRACKNOTE_DISPLAYNAME");
            var assignNoteDisplayName = LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SONG_NOTES_ASSIGNNOTE_DISPLAYNAME");
            var rcValueDef = RcValueDefs.First().Value;
            // IsSystemFile already returned earlier, so filename is always MemoryName here.
            var filename = IsSystemFile ? MemoryName[..^1] : MemoryName;
            var rcValue = new RcValue(MemoryName, noteDisplayName, "EditorNote", filename,
                MemoryName, -1, rcValueDef, "Note")
            { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = EditorNote, NoteUpdated = NoteUpdated };

            Notes.Add(rcValue);
            OnPropertyChanged(nameof(EditorNote));

            // The editor note is put first in the first section of the first group. AddNotes needs
            // BuildStructure to have made at least one group, section and value group.
            var group = SectionGroups[0].Sections[0].ValueGroups[0];

            // Insert(0) on an empty collection is the same as Add, so both branches put the note
            // first.
            if (group.Values.Count == 0)
                group.Values.Add(rcValue);
            else
                group.Values.Insert(0, rcValue);

            if (SectionGroups[0].Sections[0].Values.Count == 0)
                SectionGroups[0].Sections[0].Values.Add(rcValue);
            else SectionGroups[0].Sections[0].Values.Insert(0, rcValue);

            // SectionGroups was already indexed above, so it cannot be null here. A "Loop" group
            // with at least five sections, six when TrackCount is 6, and an "Assigns" group with
            // 16 sections must exist, or First or the indexing throws.
            if (SectionGroups != null)
            {
                var sg = SectionGroups.First(sg => sg.Name.Equals("Loop"));
                groupDisplayName = string.Format(trackNoteDisplayName, 1);
                //AdditionalNotes
                var rcValue01 = new RcValue(MemoryName, noteDisplayName, "Track1Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track1Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue01);
                sg.Sections[0].Values.Insert(0, rcValue01);
                sg.Sections[0].ValueGroups[0].Values.Insert(0, rcValue01);
                OnPropertyChanged(nameof(Track1Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 2);
                var rcValue02 = new RcValue(MemoryName, noteDisplayName, "Track2Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track2Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue02);
                sg.Sections[1].Values.Insert(0, rcValue02);
                sg.Sections[1].ValueGroups[0].Values.Insert(0, rcValue02);
                OnPropertyChanged(nameof(Track2Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 3);
                var rcValue03 = new RcValue(MemoryName, noteDisplayName, "Track3Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track3Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue03);
                sg.Sections[2].Values.Insert(0, rcValue03);
                sg.Sections[2].ValueGroups[0].Values.Insert(0, rcValue03);
                OnPropertyChanged(nameof(Track3Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 4);
                var rcValue04 = new RcValue(MemoryName, noteDisplayName, "Track4Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track4Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue04);
                sg.Sections[3].Values.Insert(0, rcValue04);
                sg.Sections[3].ValueGroups[0].Values.Insert(0, rcValue04);
                OnPropertyChanged(nameof(Track4Note));

                groupDisplayName = string.Format(trackNoteDisplayName, 5);
                var rcValue05 = new RcValue(MemoryName, noteDisplayName, "Track5Note", filename,
                        MemoryName, -1, rcValueDef, "Note")
                { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track5Note, NoteUpdated = NoteUpdated };

                Notes.Add(rcValue05);
                sg.Sections[4].Values.Insert(0, rcValue05);
                sg.Sections[4].ValueGroups[0].Values.Insert(0, rcValue05);
                OnPropertyChanged(nameof(Track5Note));

                if (TrackCount == 6)
                {
                    groupDisplayName = string.Format(trackNoteDisplayName, 6);
                    var rcValue06 = new RcValue(MemoryName, noteDisplayName, "Track6Note", filename,
                            MemoryName, -1, rcValueDef, "Note")
                    { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = Track6Note, NoteUpdated = NoteUpdated };

                    Notes.Add(rcValue06);
                    sg.Sections[5].Values.Insert(0, rcValue06);
                    sg.Sections[5].ValueGroups[0].Values.Insert(0, rcValue06);
                    OnPropertyChanged(nameof(Track6Note));
                }
                sg = SectionGroups.First(sg => sg.Name.Equals("Assigns"));

                // There is one assign note for each of 16 sections, i from 1 to 16, which is the
                // range GetAssignNote covers. Assign notes are put into the sections but not added
                // to Notes.
                for (var i = 1; i < 17; i++)
                {
                    groupDisplayName = string.Format(assignNoteDisplayName, i);
                    var rcValue07 = new RcValue(MemoryName, noteDisplayName, $"Assign{i:00}Note", filename,
                            MemoryName, -1, rcValueDef, "Note")
                    { GroupOrder = order, GroupName = groupName, GroupDisplayName = groupDisplayName, Note = GetAssignNote(i), NoteUpdated = NoteUpdated };

                    sg.Sections[i - 1].Values.Insert(0, rcValue07);
                    sg.Sections[i - 1].ValueGroups[0].Values.Insert(0, rcValue07);
                    OnPropertyChanged($"Assign{i:00}Note");
                }

            }
        }

        /// <summary>
        /// Maps an assign number from 1 to 16 to its note property. Any other number gives
        /// string.Empty.
        /// </summary>
        private string GetAssignNote(int i)
        {
            var note = string.Empty;
            switch (i)
            {
                case 1:
                    note = Assign01Note;
                    break;
                case 2:
                    note = Assign02Note;
                    break;
                case 3:
                    note = Assign03Note;
                    break;
                case 4:
                    note = Assign04Note;
                    break;
                case 5:
                    note = Assign05Note;
                    break;
                case 6:
                    note = Assign06Note;
                    break;
                case 7:
                    note = Assign07Note;
                    break;
                case 8:
                    note = Assign08Note;
                    break;
                case 9:
                    note = Assign09Note;
                    break;
                case 10:
                    note = Assign10Note;
                    break;
                case 11:
                    note = Assign11Note;
                    break;
                case 12:
                    note = Assign12Note;
                    break;
                case 13:
                    note = Assign13Note;
                    break;
                case 14:
                    note = Assign14Note;
                    break;
                case 15:
                    note = Assign15Note;
                    break;
                case 16:
                    note = Assign16Note;
                    break;
            }

            return note;
        }

        public bool IsFullyInitialized => _isFullyInitialized;
        public bool IsInitializing => _isInitializing;

        /// <summary>
        /// Returns straight away if no initialization is running. It does not start one itself.
        /// </summary>
        private async Task EnsureInitializedAsync()
        {
            if (_isFullyInitialized) return;

            // If another caller is currently initializing, await their completion.
            if (_isInitializing && _initializationTcs != null)
            {
                await _initializationTcs.Task.ConfigureAwait(false); 
                return; 
            }
        }

        /// <summary>
        /// WARNING: This BLOCKS the calling thread while waiting. Never call from UI thread!
        /// This method blocks the calling thread while waiting for initialization to complete.
        /// </summary>
        private void EnsureInitialized()
        {
            if (_isFullyInitialized) return;

            // If another caller is currently initializing, we can wait on the TCS synchronously
            if (_isInitializing && _initializationTcs != null)
            {
                // Block until initialization completes
                _initializationTcs.Task.GetAwaiter().GetResult();
            }
        }

        public async Task BuildStructureAsync()
        {
            // Diagnostic: measure lock wait and total runtime for easier performance triage.
            var perf = Stopwatch.StartNew();
            var success = false;

            // Validate preconditions FIRST before acquiring lock to avoid timeouts
            // for files that can't be processed anyway
            if (_fileType != ".RC0")
            {
                return;
            }

            // Check initialization state but allow actual reloads to proceed
            if ((_isFullyInitialized || _isInitializing) && !_isActualReload)
            {
                return;
            }

            // Acquire the per-instance lock using the async API so we can await without blocking.
            await _buildStructureLock.WaitAsync().ConfigureAwait(false);
            try
            {
                #region Itialization
                // The state is checked again under the lock, because another caller may have
                // finished building while this one was waiting.
                if ((_isFullyInitialized || _isInitializing) && !_isActualReload)
                {
                    // Another thread (much earlier) completed initialization while we waited.
                    return;
                }
                
                // Note: Don't reset _isFullyInitialized here - set it at the END after all UI updates complete

                // Mark that we're starting initialization
                _isInitializing = true;
                // RunContinuationsAsynchronously stops awaiters of this TCS from running inline
                // while the lock is still held.
                _initializationTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

                // Reset collections
                StereoLinkSections.Clear();
                StereoLinkRcValues.Clear();
                UnhookValues();

                // SectionGroup dictionary to hold values collected while parsing.
                // Two-phase approach: collect everything first, then singular Clear() + Add()
                // to prevent NotifyCollectionChangedAction.Reset from crashing Syncfusion TemplatedItemsView.
                var sgDict = new Dictionary<string, RcValueSectionGroup>();

                #endregion
                try
                {
                    if (MainElement == null)
                    {
                        LogNotificationMessage(NotifyMessageLevel.Error, "BuildStructure aborted: MainElement null for '"+ FileName+ "'"); 
                        // This return runs inside the inner try, so the finally still clears
                        // _isInitializing and the lock is still released.
                        _initializationTcs.TrySetResult(false); // fail 
                        return;
                    }

                    // This waits synchronously on an async call while the build lock is held.
                    var nodeDefinitions = RC600_Editor.Services.CommonObjectService.GetNodeDefinitions(IsSystemFile).GetAwaiter().GetResult();
                    var mainRootDefs    = nodeDefinitions?.Element(_rootNodeName);
                    var ifxRootDefs     = IsMemoryFile ? nodeDefinitions?.Element(IFxNodeName) : null;
                    var tfxRootDefs     = IsMemoryFile ? nodeDefinitions?.Element(TFxNodeName) : null;

                    // The main, IFx and TFx elements all fill the same dictionary, so section
                    // groups with the same key are merged.
                    GetRcValueSectionGroups(sgDict, MainElement,  _rootNodeName, mainRootDefs) ;
                    if (IsMemoryFile)
                    {
                        GetRcValueSectionGroups(sgDict, IFxElement,IFxNodeName, ifxRootDefs);
                        GetRcValueSectionGroups(sgDict, TFxElement,TFxNodeName, tfxRootDefs);
                    }

                    _isInitializing = false; 

                    ReOrderSectionGroups(sgDict);
                    
                    
                    if (IsMemoryFile)
                    {
                        GetWavs();
                    }
                    else
                    {
                        UpdateSystemPreference("MASTER", "SYSTEM");
                    }
                    SetThingsNull();
                    // AddNotes needs the section groups that ReOrderSectionGroups has set up, so
                    // it has to run last.
                    AddNotes();



                    // Mark initialization as fully complete
                    _isFullyInitialized = true;



                    // Signal completion. Consumers may await BuildStructureAsync(); the TaskCompletionSource
                    // is an additional signal that initialization completed (success).
                    _initializationTcs.TrySetResult(true);
                    success = true;
                }
                catch (Exception ex)
                {
                    LogNotificationMessage(NotifyMessageLevel.Error, ex.Message);
                    // Signal failure to any awaiters. They may catch the exception or otherwise handle it.
                    _initializationTcs.TrySetException(ex);
                }
                finally
                {
                    // Make sure flag is cleared when initialization finishes (success or fail).
                    _isInitializing = false;
                    // Do NOT reset _isActualReload here. ReLoad() controls it via its finally block.
                }
                
            }
            finally
            {
                // Release semaphore
                var status = success ? "ok" : "fail";

                _buildStructureLock.Release();
            }
        }

        public void BuildStructure()
        {
            // This blocks the calling thread until the build finishes, and the build itself blocks
            // on node definitions.
            BuildStructureAsync().GetAwaiter().GetResult();
        }

        private int CalculateMeasureLength(int tempo)
        {
            // No Time Signature set
            if (string.IsNullOrWhiteSpace(_timeSignature))
                return -1;

            // Tempo is held in tenths of a beat per minute, so 1200 means 120.0 bpm.
            var currentTempo = tempo / 10.0;

            // Samples per measure at 44.1 kHz: 60 / (bpm * _bars) * 44100 * _beats * _bars, so
            // _bars cancels out and the result is 60 / bpm * 44100 * _beats. Example: tempo 1200
            // (120.0 bpm), "4/4" gives 0.5 * 44100 * 4 = 88200 samples. If _bars is zero the
            // division gives infinity, and Convert.ToInt32 then throws.
            var samples = 60.0 / (currentTempo * _bars) * 44100 * _beats * _bars;

            return Convert.ToInt32(Math.Floor(samples));
        }




        internal static void DeleteWav(WavFile wFile)
        {
            // WAV files that do not exist are skipped, so deleting a missing track is a no-op.
            if (!wFile.Exists) return;

            wFile.DeleteWav();
        }

        internal void DeleteWavs()
        {
            // The list is loaded before deleting, so deleting works on a memory whose WAVs were
            // never listed.
            if (WavFiles == null || WavFiles.Count == 0) GetWavs();

            foreach (var wavFile in WavFiles!)
            {
                DeleteWav(wavFile);
            }
        }


        /// <summary>
        /// Disconnects all WAV files from their cached audio data.
        /// This forces NAudio to close all file handles, allowing files to be deleted or overwritten.
        /// Should be called before any file operations (delete, rename, restore).
        /// </summary>
        public void DisconnectWavFiles()
        {
            try
            {
                if (WavFiles == null) return;
                foreach (var wavFile in WavFiles)
                {
                    wavFile.Disconnect();
                }
            }
            catch(Exception ex) { LastException = ex; }
        }
    }
}

/*
 * Builds a bindable list of WAV entries for a folder. Refresh chooses one of two sources. If the
 * shared connected drive is connected, has this same root and has memories, entries come from each
 * memory's WAV files, grouped under one folder entry per memory. Otherwise every .wav below the
 * root goes into a flat list. Errors are not thrown but stored in LastException, and the list is
 * replaced as a whole, so binders see one FileManagers change per refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RC600_Editor.Classes
{
    public class WavDirectory : INotifyPropertyChanged
    {
        private string _rootDirectoryPath;
        /// <summary>
        /// Holds the latest error from Refresh; nothing here clears it, so a later success leaves
        /// an earlier value in place.
        /// </summary>
        public Exception LastException;
        private ObservableCollection<FileManager> fileManagers = new();
        private bool _isRcWavDirectory;

        public WavDirectory(string rootDirectoryPath, bool isRcWavDirectory = true)
        {
            _rootDirectoryPath = rootDirectoryPath;
            _isRcWavDirectory = isRcWavDirectory;

            RefreshCommand = new Command(() => { Refresh(); }, () => true);
        }

        public void Refresh()
        {
            // A missing root records the error and leaves FileManagers unchanged.
            if (!Directory.Exists(RootDirectoryPath))
            {
                LastException = new DirectoryNotFoundException($"Directory not found: {RootDirectoryPath}");
            }
            else
            {
                try
                {
                    // All four checks must hold: a drive object exists, the view model reports a
                    // connection, the drive's root equals this root, and the drive has at least
                    // one memory.
                    if (Services.CommonObjectService.ConnectedDrive != null && Services.CommonObjectService.ViewModel.IsConnected && Services.CommonObjectService.ConnectedDrive.RootFolderPath == RootDirectoryPath && Services.CommonObjectService.ConnectedDrive.MemoryList.Any())
                    {
                        GetConnectedDriveWavs();
                    }
                    else
                    {
                        // The search is recursive, so WAVs in nested folders land in one flat
                        // list, named only by their file name.
                        var files = Directory.GetFiles(RootDirectoryPath, "*.wav", SearchOption.AllDirectories);

                        var fileList = new ObservableCollection<FileManager>();

                        foreach (var file in files)
                        {
                            FileInfo fileInfo = new FileInfo(file);

                            FileManager fileManager = new FileManager()
                            {
                                Path = file,
                                ItemName = fileInfo.Name,
                                ImageIcon = new FontImageSource { FontFamily = "FAL", Glyph = "\uF478", Size = 32, Color = Colors.Black }
                            };

                            fileList.Add(fileManager);
                        }

                        // Assigning a new collection instead of filling the bound one raises a
                        // single PropertyChanged for the whole list.
                        FileManagers = fileList;
                    }
                }
                catch (Exception ex)
                {
                    LastException = ex;
                }
            }
        }

        private void GetConnectedDriveWavs()
        {
            try
            {
                // Re-checks the drive conditions; if any fails it returns early and the current
                // list is kept.
                if (Services.CommonObjectService.ConnectedDrive.MemoryList == null || Services.CommonObjectService.ConnectedDrive.RootFolderPath != RootDirectoryPath || !Services.CommonObjectService.ConnectedDrive.MemoryList.Any())
                {
                    return;
                }

                ObservableCollection<FileManager> fileList = new();

                foreach (var memory in Services.CommonObjectService.ConnectedDrive.MemoryList)
                {
                    bool hasFiles = false;

                    memory.GetWavs();

                    // The stored tempo is divided by 10, so a stored 1200 gives 120.0 BPM for the
                    // memory and for each of its files.
                    double bpm = memory.GetMasterTempo() / 10.0;
                    int masterMeasures = memory.GetMasterMeasures();

                    FileManager fileManager = new()
                    {
                        Bpm = bpm,
                        MasterMeasures = masterMeasures,
                        IsDirectory = true,
                        ItemName = memory.Name,
                        Glyph = "\uF07B"
                    };

                    foreach (var file in memory.WavFiles)
                    {
                        // Files that don't exist on disk are skipped and don't count toward
                        // hasFiles.
                        if (!file.Exists) continue;

                        hasFiles = true;
                        FileInfo fileInfo = new FileInfo(file.FileLocation);

                        FileManager fileManager1 = new()
                        {
                            Bpm = bpm,
                            MasterMeasures = masterMeasures,
                            Path = file.FileLocation,
                            ItemName = fileInfo.Name,
                            Glyph = "\uF478"
                        };

                        fileManager.SubFiles.Add(fileManager1);
                    }

                    // Memories with no existing WAV are left out, so empty folder entries never
                    // show.
                    if (hasFiles)
                        fileList.Add(fileManager);
                }

                FileManagers = fileList;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        public bool IsRcWavDirectory
        {
            get => _isRcWavDirectory;
            set
            {
                _isRcWavDirectory = value;
                // Changing this only notifies; it doesn't run Refresh.
                OnPropertyChanged();
            }
        }

        public string RootDirectoryPath
        {
            get => _rootDirectoryPath;
            set
            {
                // A new root takes effect on the next Refresh; setting it alone rebuilds nothing.
                _rootDirectoryPath = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<FileManager> FileManagers
        {
            get => fileManagers;
            set
            {
                fileManagers = value;
                OnPropertyChanged();
            }
        }

        public ICommand RefreshCommand { get; private set; }

        #region Notification boilerplate code
        // Event that is raised when a property value changes
        public event PropertyChangedEventHandler PropertyChanged;

        // Method to raise the PropertyChanged event
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // The caller's member name is used by default, so property setters need not pass it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}

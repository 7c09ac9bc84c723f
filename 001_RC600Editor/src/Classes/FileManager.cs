/*
 * Bindable tree node for the file browser, describing one file or directory with a display name,
 * icon, glyph, path, tempo and measure count, plus a collection of child nodes. Its public setters
 * raise PropertyChanged so bound views refresh. IsDirectory and IsWavFile are kept opposite in one
 * direction only: setting IsDirectory rewrites IsWavFile, while setting IsWavFile leaves
 * IsDirectory as it was.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes
{
    public class FileManager : INotifyPropertyChanged
    {
        private string itemName { get; set; }
        private ImageSource imageIcon { get; set; }
        private string path;
        private double _bpm;
        private int _masterMeasures;

        /// <summary>
        /// Starts as an empty collection, so a new node can take children without first assigning
        /// SubFiles; replacing the whole collection notifies, while adding to it is reported by the
        /// collection itself.
        /// </summary>
        private ObservableCollection<FileManager> subFiles { get; set; } = new ObservableCollection<FileManager>();

        private bool _isDirectory {get; set; } = false;
        public bool IsDirectory 
        {
            get {return _isDirectory; }
            set
            {
                _isDirectory = value;
                // Keeps the wav flag the inverse of the directory flag, so marking a node as a
                // directory also hides it as a wav file.
                IsWavFile = !value;
                OnPropertyChanged("IsDirectory");
            }
        }

        /// <summary>
        /// Defaults to true, so a node counts as a wav file until IsDirectory is set to true.
        /// </summary>
        private bool _isWavFile { get; set;} = true;
        public bool IsWavFile
        {
            get { return _isWavFile; }
            set
            {
                // Skipping an unchanged value avoids a redundant notification when IsDirectory
                // rewrites the same value.
                if (value==_isWavFile)
                    return;
                _isWavFile = value;
                OnPropertyChanged("IsWavFile");
            }
        }

        public FileManager()
        {
        }

        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                OnPropertyChanged("Path");
            }
        }

        public ObservableCollection<FileManager> SubFiles
        {
            get { return subFiles; }
            set
            {
                subFiles = value;
                OnPropertyChanged("SubFiles");
            }
        }


        public string ItemName
        {
            get { return itemName; }
            set
            {
                itemName = value;
                OnPropertyChanged("ItemName");
            }
        }


        public ImageSource ImageIcon
        {
            get { return imageIcon; }
            set
            {
                imageIcon = value;
                OnPropertyChanged("ImageIcon");
            }
        }

        private string _glyph = "&#xf07b";

        public string Glyph
        {
            get { return _glyph; }
            set
            {
                _glyph = value;
                OnPropertyChanged("Glyph");
            }
        }


        public double Bpm
        {
            get { return _bpm; }
            set
            {
                _bpm = value;
                OnPropertyChanged("Bpm");
            }
        }

        public int MasterMeasures
        {
            get { return _masterMeasures; }
            set
            {
                _masterMeasures = value;
                OnPropertyChanged("MasterMeasures");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The setters above pass their property names explicitly, so the CallerMemberName default
        /// is only used when this is called with no argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "")
    => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

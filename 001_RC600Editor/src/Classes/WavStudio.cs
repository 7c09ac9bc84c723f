using RC600_Editor.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes
{
    /// <summary>
    /// represents an instance of a WavStudio
    /// </summary>
    public class WavStudio : INotifyPropertyChanged
    {
        private WavStudioSession _session;
        private WavDirectory _currentWavDirectory;
        /// <summary>
        /// Holds the last error for callers to inspect; nothing here sets it.
        /// </summary>
        public Exception LastException;

        /// <summary>
        /// The active studio session
        /// </summary>
        public WavStudioSession Session { get => _session; set { _session = value; OnPropertyChanged(); } }

        /// <summary>
        /// ctor
        /// </summary>
        public WavStudio()
        {
            // A studio always starts with a fresh session, so Session is non-null after
            // construction.
            Session = new WavStudioSession();
        }

        /// <summary>
        /// the currently selected wav directory
        /// </summary>
        public WavDirectory CurrentWavDirectory
        {
            get
            {
                return _currentWavDirectory;
            }
            set
            {
                _currentWavDirectory = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// raise property changed
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

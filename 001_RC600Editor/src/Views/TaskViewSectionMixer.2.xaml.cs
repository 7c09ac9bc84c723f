using RC600_Editor.ViewModels;

namespace RC600_Editor.Views
{
    public partial class TaskViewSectionMixer : ContentView
    {
        public TaskViewSectionMixer()
        {
            // Loads the XAML tree; named elements are null before this call.
            InitializeComponent();
        }
    }
}

using MAUIPopup = Syncfusion.Maui.Popup;
using RC600_Editor.Classes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
#if WINDOWS
using RC600_Editor.Platforms.Windows.Services;
#endif

namespace RC600_Editor.Dialogs;

public partial class MemoryPickerDialog : MAUIPopup.SfPopup
{
    public bool Result { get; private set; } = false;
    public string Message { get; set; } = "";
    public Entry PromptEntry { get; set; }
    public List<RcFile> Locations { get; set; } = [];

    public RcFile SelectedLocation { get; set; }

    public List<RcFile> Recents { get; set; } = [];

}

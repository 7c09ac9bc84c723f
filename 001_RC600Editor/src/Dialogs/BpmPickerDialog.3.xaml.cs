using RC600_Editor.Classes;
using RC600_Editor.Helpers;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
    /// <summary>
    /// Plain property without change notice; set it before the layout binds.
    /// </summary>
    public Brush BackgroundBrush { get; set; }
}

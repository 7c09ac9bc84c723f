namespace RC600_Editor.Dialogs
{
    /// <summary>
    /// A custom dialog window that allows the user to select a module
    /// and the BPM method assigned (BPM Tap or Module).
    /// </summary>
    public partial class BpmPickerDialog : Syncfusion.Maui.Popup.SfPopup
    {
    }
}

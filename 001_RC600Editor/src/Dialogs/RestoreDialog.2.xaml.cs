namespace RC600_Editor.Dialogs;

public partial class RestoreDialog : Syncfusion.Maui.Popup.SfPopup
{
}

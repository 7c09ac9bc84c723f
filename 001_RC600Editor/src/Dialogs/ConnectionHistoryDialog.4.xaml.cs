using RC600_Editor.Resources.Strings;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

/// <summary>
/// SfPopup-based connection history dialog. Displays a message above the recent
/// connection hosts, which are listed in a SfListView.
/// </summary>
public partial class ConnectionHistoryDialog : SfPopup
{
}

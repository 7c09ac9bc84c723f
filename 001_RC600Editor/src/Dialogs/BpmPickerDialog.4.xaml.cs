using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
}

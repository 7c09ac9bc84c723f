using Syncfusion.Maui.Popup;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Dialogs;

public partial class Prompt : SfPopup
{

}

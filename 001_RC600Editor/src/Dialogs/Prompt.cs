namespace RC600_Editor.Dialogs;


using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Buttons;
using Microsoft.Maui.Controls;

using Syncfusion.Maui.Core;

using WinRT;
using Microsoft.UI.Xaml;

public partial class Prompt : SfPopup
{
}

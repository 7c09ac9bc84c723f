using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Windows.System;
using Microsoft.UI.Input;

namespace RC600_Editor.Dialogs;

public partial class ConnectionHistoryDialog : SfPopup;

using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Windows.AppLifecycle;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class Prompt : SfPopup
{
    /// <summary>
    /// Defaults: only the decline button shows unless a caller enables accept.
    /// </summary>
    public bool ShowAcceptButton { get; set; } = false;
    public bool ShowDeclineButton { get; set; } = true;
}

using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class ContentDialog : SfPopup
{
    /// <summary>
    /// Bindings in ContentDialog.xaml use x:Reference instance, so properties resolve on this
    /// popup.
    /// </summary>
    public ContentDialog()
    {
        // Must run first; it builds the templates and styles declared in XAML.
        InitializeComponent();
    }
}

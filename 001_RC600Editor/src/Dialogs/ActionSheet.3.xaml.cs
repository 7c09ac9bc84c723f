using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Popup;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ActionSheet : SfPopup
{
    public ActionSheet()
    {
        // Loads the XAML-defined content; named elements stay null until this runs.
        InitializeComponent();
    }
}

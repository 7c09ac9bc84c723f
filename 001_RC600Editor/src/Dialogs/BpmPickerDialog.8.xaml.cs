#nullable enable
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

/// <summary>
/// Popup para escolha do BPM, baseado em SfPopup, com botoes de confirmar e cancelar no rodape.
/// </summary>
public partial class BpmPickerDialog : SfPopup
{
    public BpmPickerDialog()
    {
        // Builds the XAML footer; its bindings read this popup by name through x:Reference.
        InitializeComponent();
    }
}

using RC600_Editor.Classes;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;
public partial class MemoryPickerDialog : SfPopup
{
    private DataTemplate CreateFileChipTemplate()
    {
        // The factory runs once per realized item, so each chip gets its own Clicked handler and
        // bindings against that item's RcFile context.
        return new DataTemplate(() =>
        {
            var chip = new SfChip
            {
                StyleId = "chip"
            };
            chip.SetBinding(ButtonBase.TextProperty, nameof(RcFile.StringName));
            chip.SetBinding(SfChip.ShowSelectionIndicatorProperty, nameof(RcFile.IsSelected));
            chip.Margin = new Thickness(6d, 0d);
            chip.Clicked += Button_Clicked;
            // Style is applied before the dynamic background, so GreenPanel overrides any
            // background the style sets and follows resource changes.
            chip.Style = FindStaticResource("AcceptButtonStyle") as Style;
            chip.SetDynamicResource(ButtonBase.BackgroundProperty, "GreenPanel");
            return chip;
        });
    }

    /// <summary>
    /// Page resources win over application resources; a missing key yields null, leaving the chip
    /// unstyled.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

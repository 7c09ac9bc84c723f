using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Classes;
using RC600_Editor.ViewModel;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemoryPickerDialog : SfPopup
    {
        private DataTemplate CreateMemoryChipTemplate()
        {
            // The factory runs once per chip, so each chip gets its own click handler and bindings
            // to its RcFile item.
            return new DataTemplate(() =>
            {
                var chip = new SfChip
                {
                    StyleId = "chip",
                    Margin = new Thickness(6, 0)
                };
                // Bindings resolve against the chip's BindingContext, the RcFile item, so the text
                // and selection indicator follow that file.
                chip.SetBinding(ButtonBase.TextProperty, nameof(RcFile.StringName));
                chip.SetBinding(SfChip.ShowSelectionIndicatorProperty, nameof(RcFile.IsSelected));
                chip.Clicked += Button_Clicked;

                // The style is looked up on this popup first and falls back to application
                // resources; if neither defines it, the chip keeps its default style.
                if (Resources.TryGetValue("AcceptButtonStyle", out var style)
                    || Application.Current?.Resources.TryGetValue("AcceptButtonStyle", out style) == true)
                {
                    chip.Style = style as Style;
                }

                return chip;
            });
        }
    }
}

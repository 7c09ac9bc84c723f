using Microsoft.Maui.Controls;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class ContentDialog : SfPopup
{
    private sealed partial class vm
    {
        /// <summary>
        /// Builds a fresh label-in-grid tree on every call, so each header instance gets its own
        /// controls rather than sharing one across templates.
        /// </summary>
        internal object LoadDataTemplate()
        {
            global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
            global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
            // The binding source is root, so the title follows the dialog's HeaderTitle rather
            // than whatever BindingContext the header receives.
            label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(ContentDialog.HeaderTitle), source: root));
            // A dynamic resource re-resolves when PopupHeaderLabelStyle is replaced, such as on a
            // theme change.
            label.SetDynamicResource(Microsoft.Maui.Controls.VisualElement.StyleProperty, "PopupHeaderLabelStyle");
            label.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            label.SetValue(Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            label.SetValue(Microsoft.Maui.Controls.Label.LineBreakModeProperty, Microsoft.Maui.LineBreakMode.WordWrap);
            grid.Children.Add(label);
            return grid;
        }
    }
}

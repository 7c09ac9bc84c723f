// Stands in for Syncfusion.Maui.Core.SfChip: a ButtonBase with a selection indicator.
namespace Syncfusion.Maui.Core;

public partial class SfChip : ButtonBase
{
    /// <summary>
    /// Only stored: this stub draws no indicator, whereas the library chip does.
    /// </summary>
    public static readonly BindableProperty ShowSelectionIndicatorProperty = BindableProperty.Create(nameof(ShowSelectionIndicator), typeof(bool), typeof(SfChip), false);
    public static readonly BindableProperty SelectionIndicatorColorProperty = BindableProperty.Create(nameof(SelectionIndicatorColor), typeof(Color), typeof(SfChip));

    public bool ShowSelectionIndicator { get => (bool)GetValue(ShowSelectionIndicatorProperty); set => SetValue(ShowSelectionIndicatorProperty, value); }
    public Color SelectionIndicatorColor { get => (Color)GetValue(SelectionIndicatorColorProperty); set => SetValue(SelectionIndicatorColorProperty, value); }
}

// Stands in for Syncfusion.Maui.Core.ButtonBase: the properties SfButton and SfChip share, on a MAUI Button (it clicks and runs its Command).
namespace Syncfusion.Maui.Core;

public partial class ButtonBase : Button
{
    public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(ButtonBase), default(CornerRadius));
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(ButtonBase));
    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(ButtonBase), 0d);

    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
}

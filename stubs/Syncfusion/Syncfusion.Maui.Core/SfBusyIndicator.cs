// Stands in for Syncfusion.Maui.Core.SfBusyIndicator: a MAUI ActivityIndicator with the look properties SetManagerPage.xaml sets.
namespace Syncfusion.Maui.Core;

public enum AnimationType { DoubleCircle }

public partial class SfBusyIndicator : ActivityIndicator
{
    /// <summary>
    /// Only DoubleCircle exists here, and of these properties only IndicatorColor has an effect, as
    /// ActivityIndicator.Color; the library control also draws the chosen animation, size factor,
    /// overlay and title.
    /// </summary>
    public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.DoubleCircle);
    public static readonly BindableProperty SizeFactorProperty = BindableProperty.Create(nameof(SizeFactor), typeof(double), typeof(SfBusyIndicator), 1d);
    public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator), propertyChanged: (b, o, n) => ((ActivityIndicator)b).Color = (Color)n);
    public static readonly BindableProperty OverlayFillProperty = BindableProperty.Create(nameof(OverlayFill), typeof(Brush), typeof(SfBusyIndicator));
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator));

    public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
    public double SizeFactor { get => (double)GetValue(SizeFactorProperty); set => SetValue(SizeFactorProperty, value); }
    public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
    public Brush OverlayFill { get => (Brush)GetValue(OverlayFillProperty); set => SetValue(OverlayFillProperty, value); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
}

// Stands in for the Syncfusion.Maui.Sliders style classes that SfSlider's callers fill: thumb, thumb overlay, track, divider.
namespace Syncfusion.Maui.Sliders;

public class SliderThumbStyle : BindableObject
{
    public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(SliderThumbStyle));
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SliderThumbStyle));
    public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get; set; }
    public double Radius { get; set; }
}

public class SliderThumbOverlayStyle : BindableObject
{
    /// <summary>
    /// Fill exists here only as FillProperty, with no Fill accessor as the real style has, so it is
    /// reached through SetValue or XAML.
    /// </summary>
    public static readonly BindableProperty FillProperty = BindableProperty.Create("Fill", typeof(Brush), typeof(SliderThumbOverlayStyle));
    public double Radius { get; set; }
}

public class SliderTrackStyle : BindableObject
{
    public static readonly BindableProperty ActiveFillProperty = BindableProperty.Create(nameof(ActiveFill), typeof(Brush), typeof(SliderTrackStyle));
    /// <summary>
    /// InactiveFill likewise has only its property field here.
    /// </summary>
    public static readonly BindableProperty InactiveFillProperty = BindableProperty.Create("InactiveFill", typeof(Brush), typeof(SliderTrackStyle));
    public Brush ActiveFill { get => (Brush)GetValue(ActiveFillProperty); set => SetValue(ActiveFillProperty, value); }
    public double ActiveSize { get; set; }
    public double InactiveSize { get; set; }
}

public class SliderDividerStyle : BindableObject
{
    public static readonly BindableProperty ActiveStrokeProperty = BindableProperty.Create("ActiveStroke", typeof(Brush), typeof(SliderDividerStyle));
    public static readonly BindableProperty InactiveStrokeProperty = BindableProperty.Create("InactiveStroke", typeof(Brush), typeof(SliderDividerStyle));
    public Brush ActiveFill { get; set; }
    public Brush InactiveFill { get; set; }
    public double ActiveRadius { get; set; }
    public double InactiveRadius { get; set; }
    public double ActiveStrokeThickness { get; set; }
    public double InactiveStrokeThickness { get; set; }
}

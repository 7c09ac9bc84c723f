// Stands in for Syncfusion.Maui.Sliders.SfSlider: holds a Value between Minimum and Maximum, kept on whole steps of Interval.
namespace Syncfusion.Maui.Sliders;

public enum SliderOrientation { Horizontal, Vertical }

public class SfSlider : View
{
    public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfSlider), 0d);
    public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfSlider), 1d);
    public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval), typeof(double), typeof(SfSlider), 0d);
    /// <summary>
    /// Value is rounded to the nearest whole step of Interval above Minimum but never clamped to
    /// Minimum..Maximum, unlike the real slider, which keeps Value in its range; with Minimum 0 and
    /// Interval 0.25, 1.1 becomes 1.0 while 5 stays 5.
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfSlider), 0d, BindingMode.TwoWay,
        coerceValue: (b, v) => ((SfSlider)b).Interval is > 0 and var step ? ((SfSlider)b).Minimum + Math.Round(((double)v - ((SfSlider)b).Minimum) / step) * step : v);
    public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(SliderOrientation), typeof(SfSlider), SliderOrientation.Horizontal);
    public static readonly BindableProperty ShowTicksProperty = BindableProperty.Create(nameof(ShowTicks), typeof(bool), typeof(SfSlider), false);
    public static readonly BindableProperty ShowLabelsProperty = BindableProperty.Create(nameof(ShowLabels), typeof(bool), typeof(SfSlider), false);
    public static readonly BindableProperty ShowDividersProperty = BindableProperty.Create(nameof(ShowDividers), typeof(bool), typeof(SfSlider), false);
    public static readonly BindableProperty ThumbStyleProperty = BindableProperty.Create(nameof(ThumbStyle), typeof(SliderThumbStyle), typeof(SfSlider));
    public static readonly BindableProperty ThumbOverlayStyleProperty = BindableProperty.Create(nameof(ThumbOverlayStyle), typeof(SliderThumbOverlayStyle), typeof(SfSlider));
    public static readonly BindableProperty TrackStyleProperty = BindableProperty.Create(nameof(TrackStyle), typeof(SliderTrackStyle), typeof(SfSlider));
    public static readonly BindableProperty DividerStyleProperty = BindableProperty.Create(nameof(DividerStyle), typeof(SliderDividerStyle), typeof(SfSlider));

    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public SliderOrientation Orientation { get => (SliderOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public bool ShowTicks { get => (bool)GetValue(ShowTicksProperty); set => SetValue(ShowTicksProperty, value); }
    public bool ShowLabels { get => (bool)GetValue(ShowLabelsProperty); set => SetValue(ShowLabelsProperty, value); }
    public bool ShowDividers { get => (bool)GetValue(ShowDividersProperty); set => SetValue(ShowDividersProperty, value); }
    public SliderThumbStyle ThumbStyle { get => (SliderThumbStyle)GetValue(ThumbStyleProperty); set => SetValue(ThumbStyleProperty, value); }
    public SliderThumbOverlayStyle ThumbOverlayStyle { get => (SliderThumbOverlayStyle)GetValue(ThumbOverlayStyleProperty); set => SetValue(ThumbOverlayStyleProperty, value); }
    public SliderTrackStyle TrackStyle { get => (SliderTrackStyle)GetValue(TrackStyleProperty); set => SetValue(TrackStyleProperty, value); }
    public SliderDividerStyle DividerStyle { get => (SliderDividerStyle)GetValue(DividerStyleProperty); set => SetValue(DividerStyleProperty, value); }
}

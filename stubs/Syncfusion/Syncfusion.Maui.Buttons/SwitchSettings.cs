// Stands in for Syncfusion.Maui.Buttons.SwitchSettings: the look of an SfSwitch in one visual state.
namespace Syncfusion.Maui.Buttons;

/// <summary>
/// Registers the look properties without CLR wrappers, so they are reached only through GetValue
/// and SetValue.
/// </summary>
public class SwitchSettings : BindableObject
{
    public static readonly BindableProperty ThumbBackgroundProperty = BindableProperty.Create("ThumbBackground", typeof(Brush), typeof(SwitchSettings));
    public static readonly BindableProperty ThumbStrokeProperty = BindableProperty.Create("ThumbStroke", typeof(Color), typeof(SwitchSettings));
    public static readonly BindableProperty TrackBackgroundProperty = BindableProperty.Create("TrackBackground", typeof(Brush), typeof(SwitchSettings));
    public static readonly BindableProperty TrackStrokeProperty = BindableProperty.Create("TrackStroke", typeof(Color), typeof(SwitchSettings));
    public static readonly BindableProperty CustomPathProperty = BindableProperty.Create("CustomPath", typeof(string), typeof(SwitchSettings));
    public static readonly BindableProperty IconColorProperty = BindableProperty.Create("IconColor", typeof(Color), typeof(SwitchSettings));
    public static readonly BindableProperty ThumbHeightRequestProperty = BindableProperty.Create("ThumbHeightRequest", typeof(double), typeof(SwitchSettings), -1d);
    public static readonly BindableProperty ThumbWidthRequestProperty = BindableProperty.Create("ThumbWidthRequest", typeof(double), typeof(SwitchSettings), -1d);
}

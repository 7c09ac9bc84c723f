// Stands in for Syncfusion.Maui.Buttons.SfSwitch: a MAUI Switch whose IsOn follows IsToggled both ways; its "On"/"Off" visual states set SwitchSettings.
namespace Syncfusion.Maui.Buttons;

public class SfSwitch : Switch
{
    public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool), typeof(SfSwitch), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((Switch)b).IsToggled = (bool)n);
    public static readonly BindableProperty SwitchSettingsProperty = BindableProperty.Create(nameof(SwitchSettings), typeof(SwitchSettings), typeof(SfSwitch));

    public SfSwitch() => Toggled += (s, e) => IsOn = e.Value;

    public bool IsOn { get => (bool)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
    public SwitchSettings SwitchSettings { get => (SwitchSettings)GetValue(SwitchSettingsProperty); set => SetValue(SwitchSettingsProperty, value); }
}

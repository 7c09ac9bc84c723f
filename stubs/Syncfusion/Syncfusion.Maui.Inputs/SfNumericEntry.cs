// Stands in for Syncfusion.Maui.Inputs.SfNumericEntry: a MAUI Entry whose typed text becomes Value when it is completed or
// loses focus, and which shows Value in CustomFormat.
using System.Globalization;

namespace Syncfusion.Maui.Inputs;

public enum ValueChangeMode { OnLostFocus }
public enum NumericEntryUpDownPlacementMode { Inline }

public class NumericEntryValueChangedEventArgs : EventArgs
{
    public NumericEntryValueChangedEventArgs(double? oldValue, double? newValue) { OldValue = oldValue; NewValue = newValue; }
    public double? OldValue { get; }
    public double? NewValue { get; }
}

public class SfNumericEntry : Entry
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double?), typeof(SfNumericEntry), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfNumericEntry)b).OnValueChanged((double?)o, (double?)n));
    /// <summary>
    /// Minimum and Maximum are only stored: Commit takes any parsed number, whereas the library
    /// keeps Value within them.
    /// </summary>
    public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericEntry), double.MinValue);
    public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericEntry), double.MaxValue);
    public static readonly BindableProperty CustomFormatProperty = BindableProperty.Create(nameof(CustomFormat), typeof(string), typeof(SfNumericEntry));
    /// <summary>
    /// No up-down buttons are drawn here whatever this mode says; the library shows them.
    /// </summary>
    public static readonly BindableProperty UpDownPlacementModeProperty = BindableProperty.Create(nameof(UpDownPlacementMode), typeof(NumericEntryUpDownPlacementMode), typeof(SfNumericEntry), NumericEntryUpDownPlacementMode.Inline);
    /// <summary>
    /// Ignored: Value changes only on Completed or Unfocused, while the library can also update it
    /// as keys are typed.
    /// </summary>
    public static readonly BindableProperty ValueChangeModeProperty = BindableProperty.Create(nameof(ValueChangeMode), typeof(ValueChangeMode), typeof(SfNumericEntry), ValueChangeMode.OnLostFocus);

    public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public string CustomFormat { get => (string)GetValue(CustomFormatProperty); set => SetValue(CustomFormatProperty, value); }
    public NumericEntryUpDownPlacementMode UpDownPlacementMode { get => (NumericEntryUpDownPlacementMode)GetValue(UpDownPlacementModeProperty); set => SetValue(UpDownPlacementModeProperty, value); }
    public ValueChangeMode ValueChangeMode { get => (ValueChangeMode)GetValue(ValueChangeModeProperty); set => SetValue(ValueChangeModeProperty, value); }

    public event EventHandler<NumericEntryValueChangedEventArgs> ValueChanged;

    public SfNumericEntry()
    {
        Keyboard = Keyboard.Numeric;
        Completed += (s, e) => Commit();
        Unfocused += (s, e) => Commit();
    }

    void Commit() => Value = double.TryParse(Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var v) ? v : null;

    void OnValueChanged(double? oldValue, double? newValue)
    {
        Text = newValue?.ToString(CustomFormat, CultureInfo.CurrentCulture);
        ValueChanged?.Invoke(this, new NumericEntryValueChangedEventArgs(oldValue, newValue));
    }
}

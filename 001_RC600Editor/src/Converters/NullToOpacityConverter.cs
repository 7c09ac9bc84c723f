/*
 * Binding converter that fades a control by returning NullOpacity (0.35 by default) for a null
 * value and NotNullOpacity (1.0) otherwise; both can be set from XAML.
 */
using Syncfusion.Maui.Inputs;

namespace RC600_Editor.Converters;

public sealed class NullToOpacityConverter : IValueConverter
{
	public double NotNullOpacity { get; set; } = 1.0;
	public double NullOpacity { get; set; } = 0.35;

	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return value == null ? NullOpacity : NotNullOpacity;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

/*
 * Connects int properties to double-typed controls: ints are widened to double, and doubles coming
 * back are rounded to the nearest int, so 2.5 becomes 2 under Math.Round's default to-even
 * rounding.
 */
namespace RC600_Editor.Converters;

public sealed class IntToDoubleConverter : Microsoft.Maui.Controls.IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		if (value is int intValue)
			return (double)intValue;

		return null;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		if (value is double doubleValue)
			return (int)Math.Round(doubleValue);

		return 0;
	}
}

/*
 * Passes values through unchanged in both directions, replacing only null with the boxed int 0.
 */
namespace RC600_Editor.Converters;

public class NullToIntConverter : IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return value ?? 0;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return value ?? 0;
	}
}

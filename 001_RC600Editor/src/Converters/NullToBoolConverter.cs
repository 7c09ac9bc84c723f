/*
 * Binding converter that reports whether the bound value is non-null; the string parameter
 * "Invert", matched in any letter case, flips the result so that null gives true.
 */
using RC600_Editor.ViewModels;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Converters;

public sealed class NullToBoolConverter : IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		var isNotNull = value is not null;

		if (parameter is string options && options.Equals("Invert", StringComparison.OrdinalIgnoreCase))
			return !isNotNull;

		return isNotNull;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

/*
 * Binding converter that returns true when the bound value is non-null and an instance of the Type
 * passed as converter parameter, such as an interface; a missing or non-Type parameter gives
 * false.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RC600_Editor.Converters;

public sealed class InstanceOfConverter : IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
		if (parameter is not Type targetInterface) return false;
		return value is not null && targetInterface.IsInstanceOfType(value);
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}

/*
 * Generic binding converter that picks TrueObject or FalseObject from a bool and, in reverse,
 * reports whether a value equals TrueObject.
 */
using Microsoft.Maui.Controls;

namespace RC600_Editor.Converters;

public class BoolToObjectConverter<T> : IValueConverter
{
	public T? TrueObject { get; set; }

	public T? FalseObject { get; set; }

	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		if (value is bool boolean)
			return boolean ? TrueObject : FalseObject;

		// Non-bool input gives default(T), which is null for reference types.
		return default(T);
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		if (value is T t && TrueObject is not null)
			return t.Equals(TrueObject);

		return false;
	}
}

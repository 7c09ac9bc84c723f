/*
 * Converts a Color to a SolidColorBrush of that colour for bindings; any other value gives null.
 */
namespace RC600_Editor.Converters;

/// <summary>
/// A tint colour as a solid brush, and back.
/// </summary>
public sealed class TintColourToBrushConverter : Microsoft.Maui.Controls.IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return value is Microsoft.Maui.Graphics.Color colour ? new Microsoft.Maui.Controls.SolidColorBrush(colour) : null;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		// Reads the brush's Color back; anything that is not a SolidColorBrush gives null.
		return (value as Microsoft.Maui.Controls.SolidColorBrush)?.Color;
	}
}

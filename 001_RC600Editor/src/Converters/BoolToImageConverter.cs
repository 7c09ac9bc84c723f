/*
 * Binding converter that maps a bool to one of two image sources set in XAML; any non-bool value,
 * including null, yields null, and converting back always throws.
 */
using Microsoft.Maui.Controls;

namespace RC600_Editor.Converters;

public class BoolToImageConverter : IValueConverter
{
	public ImageSource? TrueImageSource { get; set; }
	public ImageSource? FalseImageSource { get; set; }

	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		if (value is bool boolean)
			return boolean ? TrueImageSource : FalseImageSource;

		return null;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

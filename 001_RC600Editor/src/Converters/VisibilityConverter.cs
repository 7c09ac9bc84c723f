namespace RC600_Editor.Converters;

/// <summary>
/// A count as visibility: visible once there is at least one item.
/// </summary>
public sealed class VisibilityConverter : Microsoft.Maui.Controls.IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return value is int count && count > 0;
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

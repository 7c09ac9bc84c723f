namespace RC600_Editor.Converters;

/// <summary>
/// Shows a text in capitals, as the dialog buttons do; null stays null.
/// </summary>
public sealed class StringUpperCaseConverter : Microsoft.Maui.Controls.IValueConverter
{
	public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		return (value as string)?.ToUpper(culture);
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

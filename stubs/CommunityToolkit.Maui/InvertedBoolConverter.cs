// Stands in for CommunityToolkit.Maui.Converters.InvertedBoolConverter, with the toolkit's XAML namespace.
using System.Globalization;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter
{
    /// <summary>
    /// Casts unchecked; the toolkit's converter checks the value type first.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
}

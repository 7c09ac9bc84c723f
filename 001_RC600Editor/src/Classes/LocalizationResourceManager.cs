/*
 * A singleton that serves AppResources entries for the culture it holds, starting from the current
 * culture. SetCulture switches that culture and raises a change for all properties, so bindings to
 * the indexer refresh.
 */
using System.ComponentModel;
using RC600_Editor.Resources.Languages;

namespace RC600_Editor.Classes;

// See https://learn.microsoft.com/en-us/dotnet/maui/xaml/markup-extensions/create
public class LocalizationResourceManager : INotifyPropertyChanged
{
    private LocalizationResourceManager()
    {
        AppResources.Culture = System.Globalization.CultureInfo.CurrentCulture;
    }

    public static LocalizationResourceManager Instance { get; } = new();

    /// <summary>
    /// A missing key yields an empty byte array instead of null.
    /// </summary>
    public object this[string resourceKey] =>
        AppResources.ResourceManager.GetObject(resourceKey, AppResources.Culture) ?? Array.Empty<byte>();

    public string GetString(string resourceKey)
    {
        try
        {
            // The resource is converted to text, and the literal sequence /r/n is replaced with
            // the platform newline. A missing key gives an empty string.
            return Convert.ToString(AppResources.ResourceManager.GetObject(resourceKey, AppResources.Culture) ?? string.Empty)
                    ?.Replace("/r/n", Environment.NewLine) ?? string.Empty;
        }
        catch (Exception)
        {
            return $"error getting resource '{resourceKey}'";
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void SetCulture(System.Globalization.CultureInfo culture)
    {
        AppResources.Culture = culture;
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(null));
    }
}

namespace RC600_Editor.Services;

/// <summary>Saves a generated document and opens it with the program the platform has for its type.</summary>
public class SaveService
{
    /// <summary>
    /// Writes the stream under the given name in the cache folder, then hands the file to the
    /// launcher. The launch is not awaited.
    /// </summary>
    public void SaveAndView(string fileName, string contentType, MemoryStream stream)
    {
        var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);
        File.WriteAllBytes(filePath, stream.ToArray());
        Launcher.Default.OpenAsync(new OpenFileRequest(fileName, new ReadOnlyFile(filePath, contentType)));
    }
}

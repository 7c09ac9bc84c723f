// Stands in for CommunityToolkit.Maui.Storage.FolderPicker; the platform (here the host) supplies Default.
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Storage;

public interface IFolderPicker
{
    Task<FolderPickerResult> PickAsync(CancellationToken cancellationToken = default);
}

/// <summary>Folder is null when the pick was cancelled.</summary>
public record FolderPickerResult(Folder Folder, Exception Exception);

public static class FolderPicker
{
    public static IFolderPicker Default { get; private set; }

    public static void SetDefault(IFolderPicker implementation) => Default = implementation;
}

// Stands in for CommunityToolkit.Maui.Core.Primitives.Folder, the picked folder.
namespace CommunityToolkit.Maui.Core.Primitives;

public record Folder(string Path, string Name);

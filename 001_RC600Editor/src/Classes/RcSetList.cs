using System.Collections.ObjectModel;

namespace RC600_Editor.Classes;

/// <summary>A set list: memory files gathered in a folder of their own.</summary>
public class RcSetList
{
    public ObservableCollection<RcSetListEntry> Items { get; } = new();

    /// <summary>Takes the entry off the list and, when asked, deletes its A and B files.</summary>
    public Task DeleteItem(RcSetListEntry item, bool deleteFiles)
    {
        Items.Remove(item);
        if (deleteFiles)
        {
            foreach (var file in new[] { item.FileNameA, item.FileNameB })
                if (File.Exists(file)) File.Delete(file);
        }
        return Task.CompletedTask;
    }
}

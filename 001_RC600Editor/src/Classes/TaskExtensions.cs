namespace RC600_Editor.Classes;

public static class TaskExtensions
{
    /// <summary>Lets a task run on without awaiting it; a failure goes to onError instead of being lost.</summary>
    public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> onError = null)
    {
        try
        {
            await task;
        }
        catch (Exception ex)
        {
            onError?.Invoke(ex);
        }
    }
}

namespace RC600_Editor.Classes;

public static class UiThreadHelper
{
    /// <summary>Runs the action on the UI thread: at once when called there, else posted to it.</summary>
    public static void Invoke(Action action)
    {
        if (MainThread.IsMainThread)
            action();
        else
            MainThread.BeginInvokeOnMainThread(action);
    }
}

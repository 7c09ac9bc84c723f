/*
 * Severity levels for notification messages: information, warning and error.
 */
namespace RC600_Editor.Classes
{
    public enum NotifyMessageLevel
    {
        Information,
        Warning,
        Error
    }
}

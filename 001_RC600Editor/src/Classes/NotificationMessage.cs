/*
 * Wraps a notice's level, text and optional exception in a payload, and carries that payload as
 * the Value of a toolkit ValueChangedMessage so it can be sent through the messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RC600_Editor.Classes
{
    public class NotificationMessagePayload
    {
        public NotifyMessageLevel NotifyMessageLevel { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        public NotificationMessagePayload(NotifyMessageLevel notifyMessageLevel, string message, Exception error = null)
        {
            NotifyMessageLevel = notifyMessageLevel;
            Message = message;
            // Exception stays null when the caller passes no error, so receivers must check it
            // before use.
            Exception = error;
        }
    }

    public class NotificationMessage : ValueChangedMessage<NotificationMessagePayload>
    {
        public NotificationMessage(NotificationMessagePayload message) : base(message)
        {
        }
    }
}

/*
 * Declares a notification contract with a NotificationSent event and methods to send leveled
 * messages with an optional exception, demo-operation notices and titled alerts.
 */
using RC600_Editor.Classes;

namespace RC600_Editor.Services
{
    public interface INotificationService
    {
        event EventHandler<NotificationEventArgs> NotificationSent;

        void SendNotificationMessage(NotifyMessageLevel messageLevel, string message, Exception exception = null);

        void SendDemoNotificationMessage(string operation);

        void SendNotificationAlert(string title, string message);
    }
}

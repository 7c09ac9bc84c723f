/*
 * Sends application messages through one path: each is logged, broadcast to NotificationSent
 * subscribers as a timestamped NotificationEventArgs, and, for errors that carry an exception,
 * also shown as an alert. The demo and alert helpers go through SendNotificationMessage, so they
 * share the logging and event steps.
 */
using RC600_Editor.Classes;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Event args raised when a notification message is posted.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotifyMessageLevel Level { get; }
        public string Message { get; }
        public Exception? Exception { get; }
        public DateTime Timestamp { get; }

        public NotificationEventArgs(
            NotifyMessageLevel level,
            string message,
            Exception? exception = null)
        {
            Level = level;
            Message = message;
            Exception = exception;
            // Local time taken when the args are built, which is the moment the message is sent.
            Timestamp = DateTime.Now;
        }
    }

    /// <summary>
    /// Concrete implementation of INotificationService.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly IDialogService _dialogService;
        public event EventHandler<NotificationEventArgs>? NotificationSent;

        public NotificationService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// An alert appears only for Error level with a non-null exception; an Error without an
        /// exception is just logged and raised.
        /// </summary>
        public void SendNotificationMessage(NotifyMessageLevel messageLevel, string message, Exception? exception = null)
        {
            // Log the message
            CommonObjectService.LogMessage(messageLevel, message, exception);

            // Raise notification event
            NotificationSent?.Invoke(this, new NotificationEventArgs(messageLevel, message, exception));

            // Show error dialogs for critical errors
            if (messageLevel == NotifyMessageLevel.Error && exception is not null)
            {
                // Started on the thread pool and not awaited, so this method returns before the
                // alert is dismissed.
                _ = Task.Run(async () =>
                    await _dialogService.DisplayAlert("Error", message, "OK"));
            }
        }

        public void SendDemoNotificationMessage(string operation)
        {
            var message = $"{operation} disabled in demo mode. Please purchase a license to enable this feature.";
            SendNotificationMessage(NotifyMessageLevel.Warning, message);
        }

        /// <summary>
        /// Logs and raises the event at Information level with title and message joined as title:
        /// message, then always shows an alert regardless of level.
        /// </summary>
        public void SendNotificationAlert(string title, string message)
        {
            SendNotificationMessage(NotifyMessageLevel.Information, $"{title}: {message}");
            _ = Task.Run(async () =>
                await _dialogService.DisplayAlert(title, message, "OK"));
        }
    }
}

/*
 * Tracks one busy flag plus an optional message, and raises ActivityChanged only when the flag
 * actually flips. ShowActivity and HideActivity set the message and then the flag. The
 * ExecuteWithActivityAsync overloads wrap an awaited operation between those two calls.
 */
using System;
using System.Threading.Tasks;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Implementation of activity indicator service
    /// </summary>
    public class ActivityIndicatorService : IActivityIndicatorService
    {
        private bool _showActivityIndicator;
        private string _currentMessage;

        public event EventHandler<ActivityIndicatorEventArgs> ActivityChanged;

        public bool ShowActivityIndicator
        {
            get => _showActivityIndicator;
            set
            {
                // Repeated ShowActivity calls raise no event, so a second message is never
                // reported while already active.
                if (_showActivityIndicator != value)
                {
                    _showActivityIndicator = value;
                    ActivityChanged?.Invoke(this, new ActivityIndicatorEventArgs(value, _currentMessage));
                }
            }
        }

        public void ShowActivity(string message = null)
        {
            // Set before the flag so the raised event carries this message.
            _currentMessage = message;
            ShowActivityIndicator = true;
        }

        public void HideActivity()
        {
            // Cleared first, so the hide event always reports a null message.
            _currentMessage = null;
            ShowActivityIndicator = false;
        }

        public async Task ExecuteWithActivityAsync(Func<Task> operation, string message = null)
        {
            ShowActivity(message);
            try
            {
                await operation();
            }
            finally
            {
                // Runs even if the operation throws, so the flag cannot stay on. There is no
                // nesting count, so an inner call's hide ends an outer call's activity.
                HideActivity();
            }
        }

        public async Task<T> ExecuteWithActivityAsync<T>(Func<Task<T>> operation, string message = null)
        {
            ShowActivity(message);
            try
            {
                return await operation();
            }
            finally
            {
                HideActivity();
            }
        }
    }

    public class ActivityIndicatorEventArgs : EventArgs
    {
        public bool IsActive { get; }
        public string Message { get; }

        public ActivityIndicatorEventArgs(bool isActive, string message = null)
        {
            IsActive = isActive;
            Message = message;
        }
    }
}

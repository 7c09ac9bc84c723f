namespace RC600_Editor.Services
{
    /// <summary>
    /// Drives a shared busy indicator for long-running work.
    /// </summary>
    public interface IActivityIndicatorService
    {
        /// <summary>
        /// Settable directly, alongside ShowActivity and HideActivity, so all three paths change
        /// the same visible state.
        /// </summary>
        public bool ShowActivityIndicator { get; set; }

        /// <summary>
        /// The message is optional. Null shows the indicator with no text.
        /// </summary>
        void ShowActivity(string message = null);

        /// <summary>
        /// Calls to ShowActivity need a matching HideActivity. The ExecuteWithActivityAsync
        /// overloads pair the two around an operation.
        /// </summary>
        void HideActivity();

        /// <summary>
        /// Executes an asynchronous operation while displaying an activity indicator.
        /// </summary>
        /// <param name="operation">The asynchronous operation to execute.</param>
        /// <param name="message">Optional message to display with the activity indicator.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task ExecuteWithActivityAsync(Func<Task> operation, string message = null);

        /// <summary>
        /// Executes an asynchronous operation that returns a value while displaying an activity indicator.
        /// </summary>
        /// <typeparam name="T">The type of the value returned by the operation.</typeparam>
        /// <param name="operation">The asynchronous operation to execute.</param>
        /// <param name="message">Optional message to display with the activity indicator.</param>
        /// <returns>A task representing the asynchronous operation with the return value.</returns>
        Task<T> ExecuteWithActivityAsync<T>(Func<Task<T>> operation, string message = null);
    }
}

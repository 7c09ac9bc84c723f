namespace RC600_Editor.Services
{
    /// <summary>
    /// Represents a dialog service for displaying various types of dialogs including alerts, prompts,
    /// file pickers, action sheets, and folder pickers.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// The most recent exception the dialog service recorded. This contract does not say which
        /// calls set or clear it, so read it straight after the call it should describe.
        /// </summary>
        Exception LastException { get; }

        /// <summary>
        /// Displays an alert dialog with a title, message, and an OK button.
        /// </summary>
        /// <param name="title">The title of the alert dialog.</param>
        /// <param name="message">The message content of the alert dialog.</param>
        /// <param name="cancel">The text for the cancel button.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task DisplayAlert(string title, string message, string cancel = "OK");

        /// <summary>
        /// Displays an alert dialog with a title, message, and customizable accept/cancel options.
        /// </summary>
        /// <param name="title">The title of the alert dialog.</param>
        /// <param name="message">The message content of the alert dialog.</param>
        /// <param name="accept">The text for the accept button.</param>
        /// <param name="cancel">The text for the cancel button.</param>
        /// <returns>A task that represents the asynchronous operation. The task result is true if the accept button was pressed; otherwise, false.</returns>
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

        /// <summary>
        /// Displays a prompt dialog with customizable options.
        /// </summary>
        /// <param name="title">The title of the prompt dialog.</param>
        /// <param name="message">The message content of the prompt dialog.</param>
        /// <param name="accept">The text for the accept button.</param>
        /// <param name="cancel">The text for the cancel button.</param>
        /// <param name="placeholder">The placeholder text for the input field.</param>
        /// <param name="maxLength">The maximum length of the input text.</param>
        /// <param name="keyboard">The keyboard type for the input field.</param>
        /// <param name="initialValue">The initial text value for the input field.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the input text or null if cancelled.</returns>
        Task<string> DisplayPromptAsync(
            string title,
            string message,
            string accept = "OK",
            string cancel = "Cancel",
            string placeholder = null,
            int maxLength = -1,
            Keyboard keyboard = null,
            string initialValue = "");

        /// <summary>
        /// Shows a file picker to select a WAV audio file.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the path to the selected WAV file or null if cancelled.</returns>
        Task<string> ShowWavFilePickerAsync();

        /// <summary>
        /// Shows a file picker to select an RC0 file.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the path to the selected RC0 file or null if cancelled.</returns>
        Task<string> ShowRc0FilePickerAsync();

        /// <summary>
        /// Shows a file picker to select a MIDI file.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the path to the selected MIDI file or null if cancelled.</returns>
        Task<string> ShowMidiFilePickerAsync();

        /// <summary>
        /// Shows a folder picker dialog.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the path to the selected folder or null if cancelled.</returns>
        Task<string> ShowFolderPickerAsync();

        /// <summary>
        /// Shows a folder picker dialog.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the path to the selected folder or null if cancelled.</returns>
        Task<string> PickFolder();

        /// <summary>
        /// Displays an action sheet with a title, message, cancel button, and additional options.
        /// </summary>
        /// <param name="title">The title of the action sheet.</param>
        /// <param name="message">The message content of the action sheet.</param>
        /// <param name="cancel">The text for the cancel button.</param>
        /// <param name="buttons">The additional buttons to display.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the text of the selected button or null if cancelled.</returns>
        Task<string> DisplayActionSheet(string title, string message, string cancel, params string[] buttons);
    }
}

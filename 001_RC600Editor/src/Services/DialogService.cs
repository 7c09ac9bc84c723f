using CommunityToolkit.Maui.Storage;
using RC600_Editor.Dialogs;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Services;

/// <summary>
/// Shows the program's own dialogs (Alert, Prompt, ActionSheet and the popups callers build) and
/// the platform's file and folder pickers. Callers without the service at hand use the statics;
/// everything runs on the main thread, so a background task may call it too.
/// </summary>
public class DialogService : IDialogService
{
    /// <summary>
    /// Set when a picker fails; the picker then returns null, as for a cancelled pick.
    /// </summary>
    public static Exception LastException { get; private set; }

    Exception IDialogService.LastException => LastException;

    /// <summary>
    /// Opens the popup and completes once it has closed; the caller then reads its result.
    /// </summary>
    public static Task ShowPopupAsync(SfPopup popup) =>
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            var closed = new TaskCompletionSource();
            void OnClosed(object sender, EventArgs e)
            {
                popup.Closed -= OnClosed;
                closed.TrySetResult();
            }
            popup.Closed += OnClosed;
            popup.Show();
            return closed.Task;
        });

    public static Task DisplayAlert(string title, string message, string cancel = "OK") =>
        DisplayAlert(title, message, null, cancel);

    /// <summary>
    /// True when accepted. With no accept text only the cancel button shows.
    /// </summary>
    public static Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            var alert = new Alert
            {
                HeaderTitle = title,
                Message = message,
                AcceptButtonText = accept,
                ShowAcceptButton = accept != null,
                DeclineButtonText = cancel,
            };
            alert.Show();
            return alert.Result;
        });

    /// <summary>
    /// The text typed, or null when cancelled.
    /// </summary>
    public static Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
        string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "") =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var prompt = new Prompt
            {
                HeaderTitle = title,
                Message = message,
                AcceptButtonText = accept,
                DeclineButtonText = cancel,
                Placeholder = placeholder,
                MaxLength = maxLength < 0 ? int.MaxValue : maxLength,
                InitialValue = initialValue,
            };
            if (keyboard != null)
                prompt.PromptEntry.Keyboard = keyboard;
            await ShowPopupAsync(prompt);
            return prompt.Result;
        });

    /// <summary>
    /// The text of the button chosen, or null when cancelled.
    /// </summary>
    public static Task<string> DisplayActionSheet(string title, string message, string cancel, params string[] buttons) =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var sheet = new ActionSheet { HeaderTitle = title, DeclineButtonText = cancel };
            sheet.SelectAvailableButtons(buttons, message);
            await ShowPopupAsync(sheet);
            return sheet.Result;
        });

    public static Task<string> ShowWavFilePickerAsync(string prompt = null) => PickFileAsync(prompt, ".wav", ".mp3", ".m4a");

    public static Task<string> ShowRc0FilePickerAsync(string prompt = null) => PickFileAsync(prompt, ".rc0");

    public static Task<string> ShowMidiFilePickerAsync(string prompt = null) => PickFileAsync(prompt, ".mid", ".midi");

    /// <summary>
    /// The folder's path, or null when cancelled.
    /// </summary>
    public static Task<string> PickFolder(string prompt = null) =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                var result = await FolderPicker.Default.PickAsync();
                LastException = result.Exception;
                return result.Folder?.Path;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        });

    private static Task<string> PickFileAsync(string prompt, params string[] extensions) =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                var fileTypes = new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    [DevicePlatform.WinUI] = extensions,
                    [DevicePlatform.MacCatalyst] = extensions,
                };
                var result = await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = prompt, FileTypes = new FilePickerFileType(fileTypes) });
                return result?.FullPath;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        });

    Task IDialogService.DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, cancel);

    Task<bool> IDialogService.DisplayAlert(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);

    Task<string> IDialogService.DisplayPromptAsync(string title, string message, string accept, string cancel, string placeholder, int maxLength, Keyboard keyboard, string initialValue) =>
        DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard, initialValue);

    Task<string> IDialogService.DisplayActionSheet(string title, string message, string cancel, params string[] buttons) =>
        DisplayActionSheet(title, message, cancel, buttons);

    Task<string> IDialogService.ShowWavFilePickerAsync() => ShowWavFilePickerAsync();

    Task<string> IDialogService.ShowRc0FilePickerAsync() => ShowRc0FilePickerAsync();

    Task<string> IDialogService.ShowMidiFilePickerAsync() => ShowMidiFilePickerAsync();

    Task<string> IDialogService.ShowFolderPickerAsync() => PickFolder();

    Task<string> IDialogService.PickFolder() => PickFolder();
}

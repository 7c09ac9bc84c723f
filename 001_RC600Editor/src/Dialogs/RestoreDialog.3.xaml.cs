using Microsoft.Maui.Controls;
using Microsoft.Win32;
using RC600_Editor.Resources.Localization;
using RC600_Editor.Storage;
using RC600_Editor.UI.Settings;
using Syncfusion.Maui.Popup;
using System.IO.Compression;

namespace RC600_Editor.Dialogs;

public partial class RestoreDialog : SfPopup
{
    /// <summary>
    /// Bindable backing store so XAML can bind the restore choices; SourceFolder has no default, so
    /// it reads null until set.
    /// </summary>
    public static readonly BindableProperty SourceFolderProperty =
        BindableProperty.Create(nameof(SourceFolder), typeof(string), typeof(RestoreDialog));

    public static readonly BindableProperty TargetFolderProperty =
        BindableProperty.Create(nameof(TargetFolder), typeof(string), typeof(RestoreDialog));

    /// <summary>
    /// False by default, so the dialog does not connect to the target unless asked.
    /// </summary>
    public static readonly BindableProperty ConnectToTargetProperty =
        BindableProperty.Create(nameof(ConnectToTarget), typeof(bool), typeof(RestoreDialog), false);

    /// <summary>
    /// All Include flags start false, so nothing is restored unless a part is explicitly selected.
    /// </summary>
    public static readonly BindableProperty IncludeLocationFilesProperty =
        BindableProperty.Create(nameof(IncludeLocationFiles), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeWavFilesProperty =
        BindableProperty.Create(nameof(IncludeWavFiles), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeSystemFileProperty =
        BindableProperty.Create(nameof(IncludeSystemFile), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeRhythmFileProperty =
        BindableProperty.Create(nameof(IncludeRhythmFile), typeof(bool), typeof(RestoreDialog), false);

    public static readonly BindableProperty IncludeEditorNotesFileProperty =
        BindableProperty.Create(nameof(IncludeEditorNotesFile), typeof(bool), typeof(RestoreDialog), false);

    /// <summary>
    /// The only property registered TwoWay, so edits in the dialog's location field flow back to
    /// the bound source; the others default to OneWay.
    /// </summary>
    public static readonly BindableProperty TargetLocationsProperty =
        BindableProperty.Create(nameof(TargetLocations), typeof(string), typeof(RestoreDialog), null, BindingMode.TwoWay);

    /// <summary>
    /// Defaults are read from AppResources once, when the static field initializes, so a culture
    /// change later does not update an instance's default title.
    /// </summary>
    public static readonly BindableProperty HeaderTitleProperty =
         BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(RestoreDialog), AppResources.Dialog_Title_Restore);

    /// <summary>
    /// The default message is the local backup text even though this is the restore dialog; callers
    /// set Message to override it.
    /// </summary>
    public static readonly BindableProperty MessageProperty =
        BindableProperty.Create(nameof(Message), typeof(string), typeof(RestoreDialog), AppResources.Dialog_LocalBackup_Message);

    public string HeaderTitle
    {
        get => (string)GetValue(HeaderTitleProperty);
        set => SetValue(HeaderTitleProperty, value);
    }
    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }
    public string SourceFolder
    {
        get => (string)GetValue(SourceFolderProperty);
        set => SetValue(SourceFolderProperty, value);
    }

    public string TargetFolder
    {
        get => (string)GetValue(TargetFolderProperty);
        set => SetValue(TargetFolderProperty, value);
    }

    public bool IncludeLocationFiles
    {
        get => (bool)GetValue(IncludeLocationFilesProperty);
        set => SetValue(IncludeLocationFilesProperty, value);
    }

    public bool IncludeWavFiles
    {
        get => (bool)GetValue(IncludeWavFilesProperty);
        set => SetValue(IncludeWavFilesProperty, value);
    }

    public bool IncludeSystemFile
    {
        get => (bool)GetValue(IncludeSystemFileProperty);
        set => SetValue(IncludeSystemFileProperty, value);
    }

    public bool IncludeRhythmFile
    {
        get => (bool)GetValue(IncludeRhythmFileProperty);
        set => SetValue(IncludeRhythmFileProperty, value);
    }

    public bool IncludeEditorNotesFile
    {
        get => (bool)GetValue(IncludeEditorNotesFileProperty);
        set => SetValue(IncludeEditorNotesFileProperty, value);
    }

    public bool ConnectToTarget
    {
        get => (bool)GetValue(ConnectToTargetProperty);
        set => SetValue(ConnectToTargetProperty, value);
    }

    /// <summary>
    /// May be null, since the registered default is null.
    /// </summary>
    public string TargetLocations
    {
        get => (string)GetValue(TargetLocationsProperty);
        set => SetValue(TargetLocationsProperty, value);
    }
}

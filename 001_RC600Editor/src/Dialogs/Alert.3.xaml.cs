namespace RC600_Editor.Dialogs;

/// <summary>
/// Records this popup's markup file; the path must match Dialogs\Alert.xaml.
/// </summary>
[Microsoft.Maui.Controls.Xaml.XamlFilePath("Dialogs\\Alert.xaml")]
public class Alert : Syncfusion.Maui.Popup.SfPopup
{
}

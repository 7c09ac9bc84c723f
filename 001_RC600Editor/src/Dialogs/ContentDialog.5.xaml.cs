using Microsoft.Maui.Controls;

namespace RC600_Editor.Dialogs;

/// <summary>
/// Full-screen dialog overlay that presents its dialog content.
/// </summary>
[ContentProperty("DialogContent")]
public partial class ContentDialog : Syncfusion.Maui.Popup.SfPopup
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ContentDialog"/> class.
	/// </summary>
	public ContentDialog()
	{
		// Applies the full-screen XAML setup, whose template shows this instance's DialogContent.
		InitializeComponent();
	}
}

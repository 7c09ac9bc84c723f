using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
	public BpmPickerDialog()
	{
		InitializeComponent();
		ApplyLocalization();
	}

	void ApplyLocalization()
	{
		txtTitle.Text = Loc["Bmp"];
		btnCancel.Text = Loc["Cancel"];
		btnOk.Text = Loc["Ok"];
	}

	DataTemplate CreateBpmItemTemplate()
	{
		return new DataTemplate(() =>
		{
			var button = new SfButton();
			button.Clicked += Button_Clicked;
			// A missing or non-Style resource leaves the button with default styling.
			if (FindStyle("BpmItemStyle") is Style style)
				button.Style = style;
			return button;
		});
	}

	/// <summary>
	/// Dialog resources take precedence over application resources; returns null when neither has
	/// the key.
	/// </summary>
	object FindStyle(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}

	/// <summary>
	/// Clicking any tempo button closes the popup.
	/// </summary>
	void Button_Clicked(object sender, EventArgs e)
	{
		Hide();
	}
}

using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs;

public partial class ActionSheet : SfPopup
{
	#region Properties

	public List<SfButton> Buttons
	{
		get { return _Buttons; }
		// Only replacing the list notifies; adding items to it does not.
		set { _Buttons = value; OnPropertyChanged(); }
	}
	private List<SfButton> _Buttons;

	#endregion

	#region Constructor

	public ActionSheet()
	{
		_Buttons = [];

		InitializeComponent();
	}

	#endregion

	#region Templates

	private DataTemplate ButtonTemplate => new DataTemplate(() =>
	{
		var button = new SfButton
		{
			Margin = new Thickness(6, 0)
		};
		// Text binds to the whole item, so each entry's own string is the label.
		button.SetBinding(SfButton.TextProperty, ".");
		button.Clicked += Button_Clicked;

		if (FindResource("AcceptButtonStyle") is Style style)
			button.Style = style;

		return button;
	});

	/// <summary>
	/// Popup resources shadow application ones; null when neither holds the key.
	/// </summary>
	private object? FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var localValue))
			return localValue;

		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			return appValue;

		return null;
	}

	#endregion

	#region Event Handlers

	private void Button_Clicked(object sender, EventArgs e)
	{
		Close();
	}

	#endregion
}

namespace RC600_Editor.Dialogs;

using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;

/// <summary>
/// Dialog for editing a WAV file in WAV Studio.
/// </summary>
public partial class WavStudioEditWavDialog : SfPopup
{
	/// <summary>
	/// Builds the button bar with the accept and decline buttons.
	/// </summary>
	private DataTemplate CreateFooterTemplate()
	{
		// The factory runs once per footer the popup creates, so each run builds fresh buttons and
		// subscribes the handlers again on those new instances.
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				Padding = new Thickness(0)
			};
			// A missing key yields null, which leaves the background unset instead of throwing.
			grid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

			var buttonStack = new HorizontalStackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				Spacing = 6,
				Padding = new Thickness(0)
			};

			var acceptButton = new SfButton();
			// Bindings use this dialog as source, so the footer follows the dialog's own
			// properties rather than whatever binding context the popup gives the template.
			acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
			acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
			acceptButton.SetBinding(SfButton.TextProperty, new Binding("AcceptButtonText", source: this));
			acceptButton.SetBinding(SfButton.CommandProperty, new Binding("AcceptCommand", source: this));
			acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
			acceptButton.Loaded += AcceptButton_Loaded;
			acceptButton.Focused += AcceptButton_Focused;
			acceptButton.Unfocused += AcceptButton_Unfocused;
			buttonStack.Children.Add(acceptButton);

			var declineButton = new SfButton();
			declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
			// Style is set before Text, Command and StrokeThickness bindings only by order here;
			// bound values take precedence over style setters either way.
			declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
			declineButton.SetBinding(SfButton.TextProperty, new Binding("DeclineButtonText", source: this));
			declineButton.SetBinding(SfButton.CommandProperty, new Binding("DeclineCommand", source: this));
			declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
			declineButton.Loaded += DeclineButton_Loaded;
			declineButton.Focused += DeclineButton_Focused;
			declineButton.Unfocused += DeclineButton_Unfocused;
			buttonStack.Children.Add(declineButton);

			grid.Children.Add(buttonStack);
			return grid;
		});
	}

	/// <summary>
	/// Looks up a resource in the dialog's resources, then in the application's.
	/// </summary>
	private object? FindStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;

		// The null-conditional compare treats a missing application as not found.
		if (Application.Current?.Resources.TryGetValue(key, out value) == true)
			return value;

		return null;
	}
}

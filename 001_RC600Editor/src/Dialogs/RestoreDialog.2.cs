using System.Windows.Input;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
	public partial class RestoreDialog : SfPopup
	{
		/// <summary>
		/// Each property here is registered with its own default, so a page that sets nothing shows
		/// both buttons, captioned RESTORE and CLEAR, with a 2.0 stroke.
		/// </summary>
		public static readonly BindableProperty ShowAcceptButtonProperty =
			BindableProperty.Create(nameof(ShowAcceptButton), typeof(bool), typeof(RestoreDialog), true);

		public static readonly BindableProperty AcceptButtonTextProperty =
			BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(RestoreDialog), "RESTORE");

		/// <summary>
		/// A null command, the default, leaves the button with nothing to run when tapped; the
		/// hosting page is expected to bind one.
		/// </summary>
		public static readonly BindableProperty AcceptCommandProperty =
			BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(RestoreDialog), null);

		public static readonly BindableProperty AcceptButtonStrokeThicknessProperty =
			BindableProperty.Create(nameof(AcceptButtonStrokeThickness), typeof(double), typeof(RestoreDialog), 2.0);

		public static readonly BindableProperty ShowDeclineButtonProperty =
			BindableProperty.Create(nameof(ShowDeclineButton), typeof(bool), typeof(RestoreDialog), true);

		public static readonly BindableProperty DeclineButtonTextProperty =
			BindableProperty.Create(nameof(DeclineButtonText), typeof(string), typeof(RestoreDialog), "CLEAR");

		public static readonly BindableProperty DeclineCommandProperty =
			BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(RestoreDialog), null);

		public static readonly BindableProperty DeclineButtonStrokeThicknessProperty =
			BindableProperty.Create(nameof(DeclineButtonStrokeThickness), typeof(double), typeof(RestoreDialog), 2.0);

		public bool ShowAcceptButton
		{
			get => (bool)GetValue(ShowAcceptButtonProperty);
			set => SetValue(ShowAcceptButtonProperty, value);
		}

		public string AcceptButtonText
		{
			get => (string)GetValue(AcceptButtonTextProperty);
			set => SetValue(AcceptButtonTextProperty, value);
		}

		/// <summary>
		/// Nullable because the registered default is null.
		/// </summary>
		public ICommand? AcceptCommand
		{
			get => (ICommand?)GetValue(AcceptCommandProperty);
			set => SetValue(AcceptCommandProperty, value);
		}

		public double AcceptButtonStrokeThickness
		{
			get => (double)GetValue(AcceptButtonStrokeThicknessProperty);
			set => SetValue(AcceptButtonStrokeThicknessProperty, value);
		}

		public bool ShowDeclineButton
		{
			get => (bool)GetValue(ShowDeclineButtonProperty);
			set => SetValue(ShowDeclineButtonProperty, value);
		}

		public string DeclineButtonText
		{
			get => (string)GetValue(DeclineButtonTextProperty);
			set => SetValue(DeclineButtonTextProperty, value);
		}

		public ICommand? DeclineCommand
		{
			get => (ICommand?)GetValue(DeclineCommandProperty);
			set => SetValue(DeclineCommandProperty, value);
		}

		public double DeclineButtonStrokeThickness
		{
			get => (double)GetValue(DeclineButtonStrokeThicknessProperty);
			set => SetValue(DeclineButtonStrokeThicknessProperty, value);
		}

		/// <summary>
		/// The partial class gets InitializeComponent from its markup file; the bindable properties
		/// below are available even before it runs.
		/// </summary>
		public RestoreDialog() => InitializeComponent();

		/// <summary>
		/// Sets HeaderTitle only after InitializeComponent has run through this(), so a header
		/// written in the markup is replaced by the given title and not the other way round.
		/// </summary>
		public RestoreDialog(string title) : this()
		{
			HeaderTitle = title;
		}
	}
}

using System.Windows.Input;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.Dialogs
{
    public partial class ContentDialog : SfPopup
    {
        /// <summary>
        /// Each property forwards to ContentDialogViewModel and keeps no state of its own. While
        /// that view model is null, getters return the type default (false, 0 or null) and setters
        /// drop the value without an error.
        /// </summary>
        public bool ShowAcceptButton
        {
            get => ContentDialogViewModel?.ShowAcceptButton ?? default;
            set
            {
                // A value set before the view model exists is lost, so it must be set again once
                // the view model is assigned.
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.ShowAcceptButton = value;
                }
            }
        }

        public string? AcceptButtonText
        {
            get => ContentDialogViewModel?.AcceptButtonText;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.AcceptButtonText = value;
                }
            }
        }

        public ICommand? AcceptCommand
        {
            get => ContentDialogViewModel?.AcceptCommand;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    // Only a Command instance is stored; any other ICommand implementation is
                    // passed on as null, so the view model ends up with no accept action.
                    ContentDialogViewModel.AcceptCommand = value as Command;
                }
            }
        }

        public double AcceptButtonStrokeThickness
        {
            get => ContentDialogViewModel?.AcceptButtonStrokeThickness ?? default;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.AcceptButtonStrokeThickness = value;
                }
            }
        }

        public bool ShowDeclineButton
        {
            get => ContentDialogViewModel?.ShowDeclineButton ?? default;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.ShowDeclineButton = value;
                }
            }
        }

        public string? DeclineButtonText
        {
            get => ContentDialogViewModel?.DeclineButtonText;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.DeclineButtonText = value;
                }
            }
        }

        public ICommand? DeclineCommand
        {
            get => ContentDialogViewModel?.DeclineCommand;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    // As with the accept action, an ICommand that is not a Command reaches the
                    // view model as null.
                    ContentDialogViewModel.DeclineCommand = value as Command;
                }
            }
        }

        public double DeclineButtonStrokeThickness
        {
            get => ContentDialogViewModel?.DeclineButtonStrokeThickness ?? default;
            set
            {
                if (ContentDialogViewModel is not null)
                {
                    ContentDialogViewModel.DeclineButtonStrokeThickness = value;
                }
            }
        }
    }
}

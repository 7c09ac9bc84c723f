using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Timers;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Rotator;
using Syncfusion.Maui.Sliders;
using Border = Microsoft.Maui.Controls.Border;
using Button = Microsoft.Maui.Controls.Button;
using Image = Microsoft.Maui.Controls.Image;
using Page = Microsoft.Maui.Controls.Page;

namespace RC600_Editor.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionSheet : global::Syncfusion.Maui.Popup.SfPopup
    {
        public ObservableCollection<string> Buttons { get; } = new();

        private string _result;
        public string Result
        {
            get => _result;
            set
            {
                _result = value;
                OnPropertyChanged();
            }
        }

        private SfButton _declineButton;
        private Point _panStart;

        public ActionSheet()
        {
            InitializeComponent();
            // A template rather than fixed content, so the grid is built by CreateContent when the
            // popup needs it. The bindings name this popup as their source, so they work whatever the
            // BindingContext is.
            ContentTemplate = new DataTemplate(CreateContent);
            FooterTemplate = CreateDeclineButtonTemplate();
            DeclineCommand = new Command(() =>
            {
                // cancelled, return null
                Result = null;
                IsOpen = false;
            });
            IEnumerable<string> buttons = new List<string> { "Button A", "Button B", "Button C" };
            // Default entries with an empty message until a caller supplies its own.
            SelectAvailableButtons(buttons, "");
        }

        /// <summary>
        /// Select a list of available button actions for the connected controller.
        /// </summary>
        /// <param name="buttons">The label of buttons that are implemented and currently unbound.</param>
        /// <param name="message">The message displayed together with the list of buttons.</param>
        public void SelectAvailableButtons(IEnumerable<string> buttons, string message)
        {
            // The collection is refilled in place, never replaced, so the list view bound to it sees
            // every change. An empty sequence leaves the list empty.
            Buttons.Clear();
            foreach (var button in buttons)
                Buttons.Add(button);
            Message = message;
        }

        private Grid CreateContent()
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                },
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(6, 2),
            };

            var messageLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                LineHeight = 1.2,
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            // The popup's own resources are searched before the application's. If neither defines the
            // key, the label keeps its default style.
            if (Resources.TryGetValue("PopupContentLabelStyle", out var labelStyle)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("PopupContentLabelStyle", out labelStyle)))
                messageLabel.Style = (Style)labelStyle;
            Grid.SetRow(messageLabel, 0);
            grid.Children.Add(messageLabel);

            var listView = new SfListView
            {
                StyleId = "listView",
                ItemSpacing = new Thickness(1),
                ItemSize = 44,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Single,
                ItemTemplate = ButtonTemplate,
            };
            // Buttons is get-only, so this binding keeps pointing at the same collection for the
            // popup's lifetime.
            listView.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(Buttons), source: this));
            Grid.SetRow(listView, 1);
            grid.Children.Add(listView);

            return grid;
        }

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

        #endregion

        #region Event Handlers

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The clicked entry's text becomes the chosen action; a null Result means cancelled.
            Result = (sender as SfButton)?.Text;
            IsOpen = false;
        }

        private void DeclineButton_Loaded(object sender, EventArgs e)
        {
            _declineButton = sender as SfButton;
            if (ShowDeclineButton) _declineButton?.Focus();
        }

        private void DeclineButton_Focused(object sender, FocusEventArgs e)
        {
            DeclineButtonStrokeThickness = 3;
        }

        private void DeclineButton_Unfocused(object sender, FocusEventArgs e)
        {
            DeclineButtonStrokeThickness = 0;
        }

        private void OnPanGestureUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Dragging the header moves the sheet by the distance panned since the drag began.
            if (e.StatusType == GestureStatus.Started)
                _panStart = new Point(TranslationX, TranslationY);
            else if (e.StatusType == GestureStatus.Running)
            {
                TranslationX = _panStart.X + e.TotalX;
                TranslationY = _panStart.Y + e.TotalY;
            }
        }

        #endregion

        private DataTemplate CreateDeclineButtonTemplate()
        {
            // The factory runs each time the template is realised, so every call builds a fresh grid
            // and button with its own handler subscriptions; nothing is shared between instances.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Microsoft.Maui.Thickness(0)
                };
                grid.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlackOpacityPoint01"));

                var stack = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 6,
                    Padding = new Microsoft.Maui.Thickness(0)
                };

                var declineButton = new SfButton();
                // Bindings use this sheet as source rather than the inherited BindingContext, so they
                // track the sheet's properties wherever the template is placed.
                declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ShowDeclineButton), source: this));
                declineButton.SetValue(VisualElement.StyleProperty, FindResource("DeclineButtonStyle"));
                declineButton.SetBinding(SfButton.TextProperty, new Binding(nameof(DeclineButtonText), source: this));
                declineButton.SetBinding(SfButton.CommandProperty, new Binding(nameof(DeclineCommand), source: this));
                declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(DeclineButtonStrokeThickness), source: this));
                declineButton.Loaded += DeclineButton_Loaded;
                declineButton.Focused += DeclineButton_Focused;
                declineButton.Unfocused += DeclineButton_Unfocused;

                stack.Children.Add(declineButton);
                grid.Children.Add(stack);
                return grid;
            });
        }

        /// <summary>
        /// Looks in the sheet's own resources first, then the application's; a key found in neither
        /// yields null, which then clears the background or style.
        /// </summary>
        private object? FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            return null;
        }
    }
}

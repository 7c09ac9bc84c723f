// Stands in for Syncfusion.Maui.Popup.SfPopup: opened (Show() or IsOpen = true), it lays out its header, content and
// footer and shows them as a modal page on the current window's Navigation; Close/Hide or IsOpen = false pops it.
using System.Windows.Input;

namespace Syncfusion.Maui.Popup;

public class SfPopup : ContentView
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopup), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfPopup)b).OnIsOpenChanged((bool)n));
    public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(SfPopup));
    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(SfPopup));
    public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty ShowCloseButtonProperty = BindableProperty.Create(nameof(ShowCloseButton), typeof(bool), typeof(SfPopup), false);
    public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SfPopup));
    public static readonly BindableProperty StaticHeaderTemplateProperty = BindableProperty.Create(nameof(StaticHeaderTemplate), typeof(DataTemplate), typeof(SfPopup));
    public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(SfPopup));
    public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(SfPopup));
    public static readonly BindableProperty FooterHeightProperty = BindableProperty.Create(nameof(FooterHeight), typeof(double), typeof(SfPopup), -1d);
    public static readonly BindableProperty ShowAcceptButtonProperty = BindableProperty.Create(nameof(ShowAcceptButton), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty ShowDeclineButtonProperty = BindableProperty.Create(nameof(ShowDeclineButton), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty AcceptButtonTextProperty = BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(SfPopup), "Accept");
    public static readonly BindableProperty DeclineButtonTextProperty = BindableProperty.Create(nameof(DeclineButtonText), typeof(string), typeof(SfPopup), "Decline");
    public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(SfPopup));
    public static readonly BindableProperty DeclineCommandProperty = BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(SfPopup));
    public static readonly BindableProperty AcceptButtonStrokeThicknessProperty = BindableProperty.Create(nameof(AcceptButtonStrokeThickness), typeof(double), typeof(SfPopup), 0d);
    public static readonly BindableProperty DeclineButtonStrokeThicknessProperty = BindableProperty.Create(nameof(DeclineButtonStrokeThickness), typeof(double), typeof(SfPopup), 0d);
    /// <summary>
    /// From here to PopupStyle, and likewise both stroke thicknesses, the values are only stored
    /// and nothing in this stub reads them, so it neither animates, dims the page behind it, goes
    /// full screen nor closes on a touch outside, as Syncfusion's popup does according to these
    /// properties.
    /// </summary>
    public static readonly BindableProperty StaysOpenProperty = BindableProperty.Create(nameof(StaysOpen), typeof(bool), typeof(SfPopup), false);
    public static readonly BindableProperty IsFullScreenProperty = BindableProperty.Create(nameof(IsFullScreen), typeof(bool), typeof(SfPopup), false);
    public static readonly BindableProperty ShowOverlayOnPopupProperty = BindableProperty.Create(nameof(ShowOverlayOnPopup), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfPopup), 0d);
    public static readonly BindableProperty AnimationModeProperty = BindableProperty.Create(nameof(AnimationMode), typeof(PopupAnimationMode), typeof(SfPopup), PopupAnimationMode.Fade);
    public static readonly BindableProperty AutoSizeModeProperty = BindableProperty.Create(nameof(AutoSizeMode), typeof(PopupAutoSizeMode), typeof(SfPopup), PopupAutoSizeMode.Height);
    public static readonly BindableProperty OutsideTouchActionProperty = BindableProperty.Create(nameof(OutsideTouchAction), typeof(PopupOutsideTouchAction), typeof(SfPopup), PopupOutsideTouchAction.Dismiss);
    public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(object), typeof(SfPopup));

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public string HeaderTitle { get => (string)GetValue(HeaderTitleProperty); set => SetValue(HeaderTitleProperty, value); }
    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
    public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
    public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
    public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }
    public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
    public DataTemplate StaticHeaderTemplate { get => (DataTemplate)GetValue(StaticHeaderTemplateProperty); set => SetValue(StaticHeaderTemplateProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
    public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
    public double FooterHeight { get => (double)GetValue(FooterHeightProperty); set => SetValue(FooterHeightProperty, value); }
    public bool ShowAcceptButton { get => (bool)GetValue(ShowAcceptButtonProperty); set => SetValue(ShowAcceptButtonProperty, value); }
    public bool ShowDeclineButton { get => (bool)GetValue(ShowDeclineButtonProperty); set => SetValue(ShowDeclineButtonProperty, value); }
    public string AcceptButtonText { get => (string)GetValue(AcceptButtonTextProperty); set => SetValue(AcceptButtonTextProperty, value); }
    public string DeclineButtonText { get => (string)GetValue(DeclineButtonTextProperty); set => SetValue(DeclineButtonTextProperty, value); }
    public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
    public ICommand DeclineCommand { get => (ICommand)GetValue(DeclineCommandProperty); set => SetValue(DeclineCommandProperty, value); }
    public double AcceptButtonStrokeThickness { get => (double)GetValue(AcceptButtonStrokeThicknessProperty); set => SetValue(AcceptButtonStrokeThicknessProperty, value); }
    public double DeclineButtonStrokeThickness { get => (double)GetValue(DeclineButtonStrokeThicknessProperty); set => SetValue(DeclineButtonStrokeThicknessProperty, value); }
    public bool StaysOpen { get => (bool)GetValue(StaysOpenProperty); set => SetValue(StaysOpenProperty, value); }
    public bool IsFullScreen { get => (bool)GetValue(IsFullScreenProperty); set => SetValue(IsFullScreenProperty, value); }
    public bool ShowOverlayOnPopup { get => (bool)GetValue(ShowOverlayOnPopupProperty); set => SetValue(ShowOverlayOnPopupProperty, value); }
    public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
    public PopupAnimationMode AnimationMode { get => (PopupAnimationMode)GetValue(AnimationModeProperty); set => SetValue(AnimationModeProperty, value); }
    public PopupAutoSizeMode AutoSizeMode { get => (PopupAutoSizeMode)GetValue(AutoSizeModeProperty); set => SetValue(AutoSizeModeProperty, value); }
    public PopupOutsideTouchAction OutsideTouchAction { get => (PopupOutsideTouchAction)GetValue(OutsideTouchActionProperty); set => SetValue(OutsideTouchActionProperty, value); }
    public object PopupStyle { get => GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

    public event EventHandler Opened;
    public event EventHandler Closed;

    ContentPage page;
    INavigation navigation;

    public void Show() => IsOpen = true;
    public void Close() => IsOpen = false;
    public void Hide() => IsOpen = false;

    async void OnIsOpenChanged(bool open)
    {
        if (open)
        {
            Content = BuildLayout();
            navigation = Application.Current?.Windows.FirstOrDefault()?.Navigation;
            if (navigation != null)
                await navigation.PushModalAsync(page = new ContentPage { Content = this, Title = HeaderTitle });
            Opened?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            // A popup opened while this one closed may already lie over it: those come off with it and go back on.
            if (navigation != null && navigation.ModalStack.Contains(page))
            {
                var above = navigation.ModalStack.SkipWhile(p => p != page).Skip(1).ToList();
                for (var i = 0; i <= above.Count; i++)
                    await navigation.PopModalAsync(false);
                foreach (var over in above)
                    await navigation.PushModalAsync(over, false);
            }
            if (page != null)
                page.Content = null;
            page = null;
            navigation = null;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    View BuildLayout()
    {
        var layout = new Grid { RowDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto) } };
        if (ShowHeader)
        {
            var header = new Grid { ColumnDefinitions = { new(GridLength.Star), new(GridLength.Auto) } };
            header.Add(Create(HeaderTemplate ?? StaticHeaderTemplate) ?? TextLabel(HeaderTitleProperty));
            if (ShowCloseButton)
                header.Add(new Button { Text = "X", StyleId = "CloseButton", Command = new Command(Close) }, 1);
            layout.Add(header);
        }
        layout.Add(Create(ContentTemplate) ?? TextLabel(MessageProperty), 0, 1);
        if (ShowFooter)
        {
            var footer = Create(FooterTemplate) ?? new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Children = { FooterButton("AcceptButton", AcceptButtonTextProperty, ShowAcceptButtonProperty, () => AcceptCommand),
                             FooterButton("DeclineButton", DeclineButtonTextProperty, ShowDeclineButtonProperty, () => DeclineCommand) }
            };
            if (FooterHeight >= 0)
                footer.HeightRequest = FooterHeight;
            layout.Add(footer, 0, 2);
        }
        return layout;
    }

    static View Create(DataTemplate template) => template?.CreateContent() as View;

    Label TextLabel(BindableProperty text)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, new Binding(text.PropertyName, source: this));
        return label;
    }

    // A default footer button runs its command (when it may), then closes the popup.
    Button FooterButton(string name, BindableProperty text, BindableProperty visible, Func<ICommand> command)
    {
        var button = new Button { StyleId = name };
        button.SetBinding(Button.TextProperty, new Binding(text.PropertyName, source: this));
        button.SetBinding(IsVisibleProperty, new Binding(visible.PropertyName, source: this));
        button.Clicked += (s, e) =>
        {
            if (command() is { } c && c.CanExecute(null))
                c.Execute(null);
            Close();
        };
        return button;
    }
}

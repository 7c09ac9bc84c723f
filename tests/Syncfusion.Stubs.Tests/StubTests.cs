/*
 * Loads XAML fragments and builds Syncfusion controls in code, checking behaviour the app's
 * dialogs and views use. The tests cover a popup closed by its templated footer button, list
 * selection with a selected-item template, checkable button and switch state bound back to a
 * model, numeric entry commit, and combo box value and item kept in step. The static constructor
 * installs an inline dispatcher and creates one window from a minimal Application before any test
 * runs; the popup test reads that window's modal stack. Find searches a visual tree for the first
 * matching Element.
 */
using System.Windows.Input;
using Microsoft.Maui.Dispatching;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;

namespace Syncfusion.Stubs.Tests;

// Behaviour of the Syncfusion stand-ins that 001's dialogs and views rely on, through snippets of 001's own XAML.
public class StubTests
{
    /// <summary>
    /// Runs every dispatched action at once on the calling thread, delayed ones too; asking it for
    /// a timer throws.
    /// </summary>
    class InlineDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public IDispatcher GetForCurrentThread() => this;
    }

    class TestApp : Application
    {
        /// <summary>
        /// A window over an empty ContentPage, which modal pages can be pushed above.
        /// </summary>
        protected override Window CreateWindow(IActivationState activationState) => new(new ContentPage());
    }

    /// <summary>
    /// Shared by all tests in the class.
    /// </summary>
    static readonly Window window;

    static StubTests()
    {
        // The dispatcher is set first, before the application and window are built.
        DispatcherProvider.SetCurrent(new InlineDispatcher());
        // CreateWindow is reached through IApplication because the override is protected; the
        // activation state is null.
        window = (Window)((IApplication)new TestApp()).CreateWindow(null);
    }

    /// <summary>
    /// Namespace declarations spliced into each XAML root, mapping the popup, buttons and lv
    /// prefixes to their Syncfusion assemblies.
    /// </summary>
    const string Xmlns = "xmlns=\"http://schemas.microsoft.com/dotnet/2021/maui\" xmlns:x=\"http://schemas.microsoft.com/winfx/2009/xaml\" "
        + "xmlns:popup=\"clr-namespace:Syncfusion.Maui.Popup;assembly=Syncfusion.Maui.Popup\" "
        + "xmlns:buttons=\"clr-namespace:Syncfusion.Maui.Buttons;assembly=Syncfusion.Maui.Buttons\" "
        + "xmlns:lv=\"clr-namespace:Syncfusion.Maui.ListView;assembly=Syncfusion.Maui.ListView\"";

    /// <summary>
    /// Depth first: returns root if it is a T that passes match, else the first hit among its
    /// visual children in order, or null when none matches.
    /// </summary>
    static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
        root is T t && (match == null || match(t)) ? t
            : ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().Select(e => Find(e, match)).FirstOrDefault(e => e != null);

    [Fact]
    public void PopupFooterFromXamlShowsOverThePageAndItsDeclineCommandClosesIt()
    {
        // ConnectionHistoryDialog.2.xaml's footer: its button reaches the popup's command through x:Reference.
        var popup = new SfPopup().LoadFromXaml($$$"""
            <popup:SfPopup {{{Xmlns}}} x:Name="instance" ShowHeader="False" StaysOpen="True" AnimationDuration="150" PopupStyle="Centered">
              <popup:SfPopup.Resources>
                <Style TargetType="buttons:SfButton" x:Key="DeclineButtonStyle">
                  <Setter Property="Text" Value="{Binding DeclineButtonText, Source={x:Reference instance}}"/>
                  <Setter Property="CornerRadius" Value="6"/>
                  <Setter Property="Stroke" Value="GhostWhite"/>
                </Style>
              </popup:SfPopup.Resources>
              <popup:SfPopup.FooterTemplate>
                <DataTemplate>
                  <buttons:SfButton Style="{StaticResource DeclineButtonStyle}"
                                    Command="{Binding Source={x:Reference instance}, Path=DeclineCommand}" />
                </DataTemplate>
              </popup:SfPopup.FooterTemplate>
            </popup:SfPopup>
            """);
        // The footer button's Text and Command bind to the popup through x:Reference instance, so
        // they pick up the values set after loading.
        var closed = 0;
        popup.Closed += (s, e) => closed++;
        popup.DeclineButtonText = "Close";
        // The decline command closes the popup by setting IsOpen to false, which must raise Closed
        // once and pop the modal page.
        popup.DeclineCommand = new Command(() => popup.IsOpen = false);

        popup.Show();
        // Show pushes the popup as the only modal page on the shared window.
        var page = Assert.Single(window.Navigation.ModalStack);
        var button = Find<SfButton>(page);
        Assert.Equal("Close", button.Text);
        // CornerRadius comes from the keyed style in the popup's own resources.
        Assert.Equal(new CornerRadius(6), button.GetValue(SfButton.CornerRadiusProperty));
        ((IButtonController)button).SendClicked();

        Assert.False(popup.IsOpen);
        Assert.Empty(window.Navigation.ModalStack);
        Assert.Equal(1, closed);
    }

    class Track
    {
        public List<string> Parts { get; } = ["Intro", "Verse"];
        public string SelectedPart { get; set; }
    }

    [Fact]
    public void ListViewTapSelectsTheItemAndShowsItWithTheSelectedTemplate()
    {
        // DrumTrackLayoutView.xaml's list of track parts.
        var view = new ContentView().LoadFromXaml($$"""
            <ContentView {{Xmlns}}>
              <lv:SfListView x:Name="listView" SelectionMode="Single" ItemSize="36" ItemSpacing="2"
                             ItemsSource="{Binding Parts}" SelectedItem="{Binding SelectedPart}">
                <lv:SfListView.ItemTemplate>
                  <DataTemplate><Label Text="{Binding .}" /></DataTemplate>
                </lv:SfListView.ItemTemplate>
                <lv:SfListView.SelectedItemTemplate>
                  <DataTemplate><Label Text="{Binding .}" FontAttributes="Bold" /></DataTemplate>
                </lv:SfListView.SelectedItemTemplate>
              </lv:SfListView>
            </ContentView>
            """);
        // The binding context is set after loading, so ItemsSource and SelectedItem bind to this
        // Track.
        var track = new Track();
        view.BindingContext = track;
        var list = (SfListView)view.FindByName("listView");

        var verse = Find<Label>(list, l => l.Text == "Verse");
        // A tap is simulated by running the command of the single TapGestureRecognizer on the
        // label's parent item view, with its own parameter.
        var tap = (TapGestureRecognizer)((View)verse.Parent).GestureRecognizers.Single();
        tap.Command.Execute(tap.CommandParameter);

        // Selection writes back through the SelectedItem binding to SelectedPart.
        Assert.Equal("Verse", track.SelectedPart);
        // Labels are found again after the tap, so the checks read the rows as now drawn, Verse
        // from the bold selected template.
        Assert.Equal(FontAttributes.Bold, Find<Label>(list, l => l.Text == "Verse").FontAttributes);
        Assert.Equal(FontAttributes.None, Find<Label>(list, l => l.Text == "Intro").FontAttributes);
    }

    class Row
    {
        public bool Muted { get; set; }
        public bool RouteOn { get; set; }
        public double? Bpm { get; set; }
    }

    [Fact]
    public void CheckableButtonAndSwitchWriteTheirStateBackToTheModel()
    {
        // InstrumentRowCellView's toggle button and RouteMapView's route switch.
        var row = new Row();
        // A click on a checkable button flips IsChecked, and the binding must carry it to Muted.
        var toggle = new SfButton { IsCheckable = true, BindingContext = row };
        toggle.SetBinding(SfButton.IsCheckedProperty, nameof(Row.Muted));
        var route = new SfSwitch { BindingContext = row };
        route.SetBinding(SfSwitch.IsOnProperty, nameof(Row.RouteOn));

        ((IButtonController)toggle).SendClicked();
        // The switch is toggled through IsToggled while the binding is on IsOn, so the two must
        // stay linked for RouteOn to change.
        route.IsToggled = true;

        Assert.True(row.Muted);
        Assert.True(row.RouteOn);
    }

    [Fact]
    public void NumericEntryTakesTheTypedValueOnCompletionAndRaisesValueChanged()
    {
        // BpmPickerDialog's BPM entry.
        var entry = new SfNumericEntry { CustomFormat = "N1" };
        double? changedTo = null;
        entry.ValueChanged += (s, e) => changedTo = e.NewValue;

        // Text is set as typing would, and SendCompleted commits it: 120.5 parses into Value, and
        // ValueChanged reports it as NewValue.
        entry.Text = "120.5";
        entry.SendCompleted();
        Assert.Equal(120.5, entry.Value);
        Assert.Equal(120.5, changedTo);

        entry.Value = 98;
        // Setting Value writes Text back through N1, compared with the current culture's
        // formatting of 98.
        Assert.Equal(98d.ToString("N1"), entry.Text);
    }

    class Instrument
    {
        public string Name { get; set; }
        public int Note { get; set; }
    }

    [Fact]
    public void ComboBoxKeepsSelectedValueAndPickedItemInStep()
    {
        // InstrumentRowCellView's drum picker.
        var kick = new Instrument { Name = "Kick", Note = 36 };
        var snare = new Instrument { Name = "Snare", Note = 38 };
        // SelectedValue 38 matches snare's Note through SelectedValuePath, so snare becomes
        // SelectedItem.
        var box = new SfComboBox { SelectedValuePath = "Note", DisplayMemberPath = "Name", ItemsSource = new List<Instrument> { kick, snare }, SelectedValue = 38 };
        Assert.Same(snare, box.SelectedItem);

        // Index 0 is kick, whose Note 36 becomes SelectedValue.
        box.SelectedIndex = 0;
        Assert.Equal(36, box.SelectedValue);
    }
}

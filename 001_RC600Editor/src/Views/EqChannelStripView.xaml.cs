/*
 * Defines a reusable view with one text label and thirteen RcValue bindable properties, so a
 * parent page can hand each slot of a channel strip its own value object through data binding.
 * Every property is a thin wrapper that reads and writes through GetValue and SetValue on its
 * static BindableProperty, so bindings, styles and direct assignment all share one stored value.
 * No property declares a default value, validation or change callback, so each reads as null until
 * a binding or setter supplies it. The view adds no logic beyond loading its markup.
 */
namespace RC600_Editor.Views;

using RC600_Editor.Classes;

public partial class EqChannelStripView : ContentView
{
    public EqChannelStripView()
    {
        // Builds the markup-defined child elements, and must run before any named element is
        // touched, since those fields stay null until it does.
        this.InitializeComponent();
    }

    /// <summary>
    /// The registered name must match the wrapper property's name, and nameof keeps the two in step
    /// on a rename. The binding mode is left at the library default of one-way, so a binding to
    /// this property only carries changes back from the view if it asks for two-way itself.
    /// </summary>
    public static readonly BindableProperty StripNameProperty =
        BindableProperty.Create(nameof(StripName), typeof(string), typeof(EqChannelStripView));
    /// <summary>
    /// The getter casts the stored object, which is null until set, so callers should expect a null
    /// string.
    /// </summary>
    public string StripName
    {
        get => (string)this.GetValue(StripNameProperty);
        set => this.SetValue(StripNameProperty, value);
    }

    /// <summary>
    /// Holds a reference to the value object. Assigning an object not equal to the current one
    /// replaces it and notifies bindings, while changes made inside the same object are not seen by
    /// this property.
    /// </summary>
    public static readonly BindableProperty GainSwitchRcValueProperty =
        BindableProperty.Create(nameof(GainSwitchRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue GainSwitchRcValue
    {
        // A null stored value passes the cast, so an unbound slot returns null rather than
        // throwing.
        get => (RcValue)this.GetValue(GainSwitchRcValueProperty);
        set => this.SetValue(GainSwitchRcValueProperty, value);
    }

    public static readonly BindableProperty VisibilityRcValueProperty =
        BindableProperty.Create(nameof(VisibilityRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue VisibilityRcValue
    {
        get => (RcValue)this.GetValue(VisibilityRcValueProperty);
        set => this.SetValue(VisibilityRcValueProperty, value);
    }

    public static readonly BindableProperty GainLoRcValueProperty =
        BindableProperty.Create(nameof(GainLoRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue GainLoRcValue
    {
        get => (RcValue)this.GetValue(GainLoRcValueProperty);
        set => this.SetValue(GainLoRcValueProperty, value);
    }

    public static readonly BindableProperty GainHiRcValueProperty =
        BindableProperty.Create(nameof(GainHiRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue GainHiRcValue
    {
        get => (RcValue)this.GetValue(GainHiRcValueProperty);
        set => this.SetValue(GainHiRcValueProperty, value);
    }

    public static readonly BindableProperty LoMidFreqRcValueProperty =
        BindableProperty.Create(nameof(LoMidFreqRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue LoMidFreqRcValue
    {
        get => (RcValue)this.GetValue(LoMidFreqRcValueProperty);
        set => this.SetValue(LoMidFreqRcValueProperty, value);
    }

    public static readonly BindableProperty LoMidQRcValueProperty =
        BindableProperty.Create(nameof(LoMidQRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue LoMidQRcValue
    {
        get => (RcValue)this.GetValue(LoMidQRcValueProperty);
        set => this.SetValue(LoMidQRcValueProperty, value);
    }

    public static readonly BindableProperty LoMidGainRcValueProperty =
        BindableProperty.Create(nameof(LoMidGainRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue LoMidGainRcValue
    {
        get => (RcValue)this.GetValue(LoMidGainRcValueProperty);
        set => this.SetValue(LoMidGainRcValueProperty, value);
    }

    public static readonly BindableProperty HiMidFreqRcValueProperty =
        BindableProperty.Create(nameof(HiMidFreqRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue HiMidFreqRcValue
    {
        get => (RcValue)this.GetValue(HiMidFreqRcValueProperty);
        set => this.SetValue(HiMidFreqRcValueProperty, value);
    }

    public static readonly BindableProperty HiMidQRcValueProperty =
        BindableProperty.Create(nameof(HiMidQRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue HiMidQRcValue
    {
        get => (RcValue)this.GetValue(HiMidQRcValueProperty);
        set => this.SetValue(HiMidQRcValueProperty, value);
    }

    public static readonly BindableProperty HiMidGainRcValueProperty =
        BindableProperty.Create(nameof(HiMidGainRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue HiMidGainRcValue
    {
        get => (RcValue)this.GetValue(HiMidGainRcValueProperty);
        set => this.SetValue(HiMidGainRcValueProperty, value);
    }

    /// <summary>
    /// The three cut properties follow the same shape as the gain and mid-band ones: each has its
    /// own BindableProperty, has no default, and stays null until bound.
    /// </summary>
    public static readonly BindableProperty CutLevelRcValueProperty =
        BindableProperty.Create(nameof(CutLevelRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue CutLevelRcValue
    {
        get => (RcValue)this.GetValue(CutLevelRcValueProperty);
        set => this.SetValue(CutLevelRcValueProperty, value);
    }

    public static readonly BindableProperty CutLoRcValueProperty =
        BindableProperty.Create(nameof(CutLoRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue CutLoRcValue
    {
        get => (RcValue)this.GetValue(CutLoRcValueProperty);
        set => this.SetValue(CutLoRcValueProperty, value);
    }

    /// <summary>
    /// Declared last, but registration order has no effect: each static field is independent, and
    /// no property reads another.
    /// </summary>
    public static readonly BindableProperty CutHiRcValueProperty =
        BindableProperty.Create(nameof(CutHiRcValue), typeof(RcValue), typeof(EqChannelStripView));
    public RcValue CutHiRcValue
    {
        get => (RcValue)this.GetValue(CutHiRcValueProperty);
        set => this.SetValue(CutHiRcValueProperty, value);
    }
}

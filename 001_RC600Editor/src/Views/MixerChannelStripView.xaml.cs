/*
 * Exposes the inputs of one mixer channel strip as bindable properties so a host can bind them: a
 * track name, three RcValue objects for level, mute and pan, and a flag for showing the name.
 * InitializeComponent loads the strip's markup, and each property wrapper only gets or sets its
 * bindable value.
 */
using Microsoft.Maui.Controls;

using Microsoft.Maui.Graphics;

using CommunityToolkit.Mvvm.ComponentModel;

using RC600_Editor.Classes;



namespace RC600_Editor.Views;



public partial class MixerChannelStripView : ContentView

{

    public MixerChannelStripView()

    {

        InitializeComponent();

    }



    // Bindable Properties

    public static readonly BindableProperty TrackNameProperty = BindableProperty.Create(

        nameof(TrackName),

        typeof(string),

        typeof(MixerChannelStripView),

        null,

        BindingMode.OneWay);



    public string TrackName

    {

        get => (string)GetValue(TrackNameProperty);

        set => SetValue(TrackNameProperty, value);

    }



    /// <summary>
    /// Level, mute and pan take whole RcValue objects rather than plain numbers. Each defaults to
    /// null until a host binds or sets it.
    /// </summary>
    public static readonly BindableProperty LevelRcValueProperty = BindableProperty.Create(

        nameof(LevelRcValue),

        typeof(RcValue),

        typeof(MixerChannelStripView),

        null,

        BindingMode.OneWay);



    public RcValue LevelRcValue

    {

        get => (RcValue)GetValue(LevelRcValueProperty);

        set => SetValue(LevelRcValueProperty, value);

    }



    public static readonly BindableProperty MuteRcValueProperty = BindableProperty.Create(

        nameof(MuteRcValue),

        typeof(RcValue),

        typeof(MixerChannelStripView),

        null,

        BindingMode.OneWay);



    public RcValue MuteRcValue

    {

        get => (RcValue)GetValue(MuteRcValueProperty);

        set => SetValue(MuteRcValueProperty, value);

    }



    public static readonly BindableProperty PanRcValueProperty = BindableProperty.Create(

        nameof(PanRcValue),

        typeof(RcValue),

        typeof(MixerChannelStripView),

        null,

        BindingMode.OneWay);



    public RcValue PanRcValue

    {

        get => (RcValue)GetValue(PanRcValueProperty);

        set => SetValue(PanRcValueProperty, value);

    }



    /// <summary>
    /// This is the only property with a non-null default: the flag starts true, so the name shows
    /// unless a host sets it to false.
    /// </summary>
    public static readonly BindableProperty ShowTrackNameProperty = BindableProperty.Create(

        nameof(ShowTrackName),

        typeof(bool),

        typeof(MixerChannelStripView),

        true,

        BindingMode.OneWay);



    public bool ShowTrackName

    {

        get => (bool)GetValue(ShowTrackNameProperty);

        set => SetValue(ShowTrackNameProperty, value);

    }

}

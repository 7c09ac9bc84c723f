/*
 * Handles knob twists in a reusable mixer view: each command handler takes the touched view,
 * checks that the matching mixer setting on the shared App.DataContext.TaskMixerViewModel exists,
 * and only then passes the view a getter for that setting. The handlers keep no state of their
 * own. They read the view model anew on every call. The inputs, tracks and outputs handlers all
 * follow one pattern; only the track 6 and right main output handlers add extra conditions.
 */
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace RC600_Editor.Views;

/// <summary>
/// Reusable Task Mixer view.
/// </summary>
public partial class TaskViewSectionMixer : ContentView
{
    public TaskViewSectionMixer()
    {
        // Loads the XAML-defined layout; this must run before any named element of the view is
        // used.
        InitializeComponent();
    }

    #region ICommands

    #region Inputs section

    /// <summary>
    /// CommunityToolkit's RelayCommand generates a command property for each handler, here
    /// TwistedEqInst2RCutHiCommand, and passes its parameter through as the view.
    /// </summary>
    [RelayCommand]
    void TwistedEqInst2RCutHi(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.InputsEqInst2RCutHi != null)
        {
            // The lambda reads the view model property when the knob turns, so the knob changes the
            // value the view model holds at that time. EqImpedanceOnly is passed in addition, unlike
            // the other knobs here.
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.InputsEqInst2RCutHi!, EqImpedanceOnly!);
        }
    }

    [RelayCommand]
    void TwistedInputsInst2RightLevel(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.InputsInst2RightLevelRcValue != null)
        {
            // The non-null check runs once, when the command fires, so the null-forgiving
            // operators in the lambda rely on it.
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.InputsInst2RightLevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedInputsInst2RightMute(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.InputsInst2RightMuteRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.InputsInst2RightMuteRcValue!);
        }
    }

    #endregion

    #region Tracks section

    /// <summary>
    /// Track handlers differ only in which TracksTrackNLevelRcValue they hand to the view.
    /// </summary>
    [RelayCommand]
    void TwistedTracksTrack1Level(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.TracksTrack1LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack1LevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedTracksTrack2Level(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.TracksTrack2LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack2LevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedTracksTrack3Level(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.TracksTrack3LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack3LevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedTracksTrack4Level(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.TracksTrack4LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack4LevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedTracksTrack5Level(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.TracksTrack5LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack5LevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedTracksTrack6Level(ITouchGestureRecognizerAware view)
    {
        // Track 6 is acted on only when HasSixTrack is true; a missing view model makes the
        // comparison false, so nothing happens.
        if (App.DataContext.TaskMixerViewModel?.HasSixTrack == true && App.DataContext.TaskMixerViewModel?.TracksTrack6LevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.TracksTrack6LevelRcValue!);
        }
    }

    #endregion

    #region Outputs section

    [RelayCommand]
    void TwistedOutMainLeftLevel(ITouchGestureRecognizerAware view)
    {
        if (App.DataContext.TaskMixerViewModel?.OutMainLeftLevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.OutMainLeftLevelRcValue!);
        }
    }

    [RelayCommand]
    void TwistedOutMainRightLevel(ITouchGestureRecognizerAware view)
    {
        // The right main output knob is passed on only while its value reports IsVisible as true;
        // a null value or a hidden one leaves the view untouched.
        if (App.DataContext.TaskMixerViewModel?.OutMainRightLevelRcValue?.IsVisible == true && App.DataContext.TaskMixerViewModel?.OutMainRightLevelRcValue != null)
        {
            view.UpdateCurrentKnobValue(() => App.DataContext.TaskMixerViewModel!.OutMainRightLevelRcValue!);
        }
    }
    #endregion

    #endregion
}

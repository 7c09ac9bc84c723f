/*
 * Code-behind for a .NET MAUI track strip view that holds typed bindings for the track's settings.
 * Most settings use two bindings: one picks an RcValue from the TaskTrackViewModel, and another
 * reads a member of that RcValue, such as its display name, choice list, selected item or checked
 * state. The track name binds straight to the view model. Two small nested helpers pair a string
 * with true.
 */
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

public partial class TrackStripView : ContentView {
    /// <summary>
    /// InitializeComponent builds the XAML-declared tree, so it must run before any named element
    /// of the view is used.
    /// </summary>
    public TrackStripView() => InitializeComponent();

    #region Track strip bindings

    /// <summary>
    /// Each property is expression-bodied, so every read builds a new binding object instead of
    /// sharing one. Binding.Create takes its path from the typed lambda, so the source type in each
    /// lambda must match the object being bound.
    /// </summary>
    private static BindingBase TempoSyncDisplayNameBinding => Binding.Create(static (RcValue v) => v.DisplayName);
    private static BindingBase TempoSyncDisplayValuesBinding => Binding.Create(static (RcValue v) => v.DisplayValues);
    private static BindingBase TempoSyncSelectedListItemBinding => Binding.Create(static (RcValue v) => v.SelectedDisplayValue);
    /// <summary>
    /// Supplies the single RcValue that the three tempo-sync list bindings above all read from.
    /// </summary>
    private static BindingBase TempoSyncRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.TempoSyncRcValue);

    /// <summary>
    /// Read through the RcValue picked by the binding below; each input pair further down repeats
    /// this two-step shape.
    /// </summary>
    private static BindingBase TempoSyncModeCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase TempoSyncModeRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.TempoSyncModeRcValue);

    private static BindingBase TempoSyncSpeedDisplayNameBinding => Binding.Create(static (RcValue v) => v.DisplayName);
    private static BindingBase TempoSyncSpeedDisplayValuesBinding => Binding.Create(static (RcValue v) => v.DisplayValues);
    private static BindingBase TempoSyncSpeedSelectedListItemBinding => Binding.Create(static (RcValue v) => v.SelectedDisplayValue);
    private static BindingBase TempoSyncSpeedRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.TempoSyncSpeedRcValue);

    private static BindingBase InputsMic1CheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsMic1RcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsMic1RcValue);

    private static BindingBase InputsMic2CheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsMic2RcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsMic2RcValue);

    private static BindingBase InputsRhythmCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsRhythmRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsRhythmRcValue);

    private static BindingBase InputsInst1LeftCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsInst1LeftRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsInst1LeftRcValue);

    private static BindingBase InputsInst1RightCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsInst1RightRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsInst1RightRcValue);

    private static BindingBase InputsInst2LeftCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsInst2LeftRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsInst2LeftRcValue);

    private static BindingBase InputsInst2RightCheckedBinding => Binding.Create(static (RcValue v) => v.IsChecked);
    private static BindingBase InputsInst2RightRcValueBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.InputsInst2RightRcValue);

    /// <summary>
    /// Binds the name straight off the view model, with no RcValue step between.
    /// </summary>
    private static BindingBase TrackNameTextBinding => Binding.Create(static (TaskTrackViewModel vm) => vm.TrackName);

    #endregion

    private sealed class FlaggedTextFactory
    {
        /// <summary>
        /// Returns the given text paired with true.
        /// </summary>
        private static (string, bool) CreateFlagged(string text) => (text, true);
    }

    private sealed partial class EntryHelpers
    {
        private static (string, bool) ToEnabledEntry(string value) => (value, true);
    }
}

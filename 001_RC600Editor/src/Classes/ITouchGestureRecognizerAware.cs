namespace RC600_Editor.Classes;

/// <summary>
/// A knob that a twist gesture turns: it changes the value the getter gives at the time of the
/// twist, within the value's range; eqImpedanceOnly is the control that limits an EQ knob.
/// </summary>
public interface ITouchGestureRecognizerAware
{
    void UpdateCurrentKnobValue(Func<RcValue> currentValue, object eqImpedanceOnly = null);
}

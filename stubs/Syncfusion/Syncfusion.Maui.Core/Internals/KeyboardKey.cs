// Stand-in for Syncfusion.Maui.Core.Internals.KeyboardKey: the keys the controls react to.
namespace Syncfusion.Maui.Core.Internals
{
    public enum KeyboardKey
    {
        None,
        A,
        F,
        Command,
        Ctrl,
        Shift,
        Up,
        Down,
        Left,
        Right,
        Home,
        End,
        PageUp,
        PageDown,
        Enter,
        Space,
        Tab,
    }
}

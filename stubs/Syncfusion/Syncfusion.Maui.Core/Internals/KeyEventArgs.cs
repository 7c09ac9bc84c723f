// Stand-in for Syncfusion.Maui.Core.Internals.KeyEventArgs: a key with its modifiers; Handled stops further handling.
namespace Syncfusion.Maui.Core.Internals
{
    public partial class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(KeyboardKey key) => Key = key;

        public KeyboardKey Key { get; }

        public bool Handled { get; set; }

        public bool IsShiftKeyPressed { get; set; }

        public bool IsCtrlKeyPressed { get; set; }

        public bool IsAltKeyPressed { get; set; }

        public bool IsCommandKeyPressed { get; set; }
    }
}

// Stand-in for Syncfusion.Maui.Core.Internals.IKeyboardListener: receives key presses while focused.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface IKeyboardListener
    {
        bool CanBecomeFirstResponder => false;

        void OnKeyDown(KeyEventArgs e);

        void OnKeyUp(KeyEventArgs e);
    }
}

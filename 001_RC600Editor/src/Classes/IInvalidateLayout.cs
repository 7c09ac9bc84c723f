/*
 * Contract for objects that can be told to recompute their layout.
 */
namespace RC600_Editor.Classes
{
    public interface IInvalidateLayout
    {
        void InvalidateLayout();
    }
}
